/*
 * Bindable model that holds the current and target device information and a compatibility report
 * derived from them. The report is rebuilt whenever this object's PropertyChanged names
 * CurrentModelInformation or TargetModelInformation. It is also rebuilt on any property change of
 * the expert-mode singleton, passing that singleton's FWUpdateIgnoreCheck. Dispose removes both
 * subscriptions before clearing the properties. Without that, the singleton's handler list would
 * keep this instance reachable.
 */
using EVLAZA.Comms;
using EVLAZA.Models.App;
using EVLAZA.Util.ComponentModel;
using PropertyValueChangedEventArgs = EVLAZA.Util.ComponentModel.PropertyValueChangedEventArgs;
using System;

namespace EVLAZA.UI.Model.Tools
{

    public class FirmwareUpdateModel : BindableBase, IFirmwareUpdateModel, INotifyPropertyValueChanged, IDisposable
    {
        DeviceInformationModel currentModelInformation;
        public DeviceInformationModel CurrentModelInformation
        {
            get { return currentModelInformation; }
            set { SetProperty(ref currentModelInformation, value); }
        }

        DeviceInformationModel targetModelInformation;
        public DeviceInformationModel TargetModelInformation
        {
            get { return targetModelInformation; }
            set { SetProperty(ref targetModelInformation, value); }
        }

        FirmwareUpdateCompatibilityReport compatibilityReport;
        public FirmwareUpdateCompatibilityReport CompatibilityReport
        {
            get { return compatibilityReport; }
            private set { SetProperty(ref compatibilityReport, value); }
        }

        /// <summary>
        /// Both handlers are attached before CurrentModelInformation is set, so that assignment can
        /// already produce the first report, with a null target giving FAIL.
        /// </summary>
        public FirmwareUpdateModel(DeviceInformationModel current)
        {
            ExpertModeModel.GetInstance().PropertyChanged += FirmwareUpdateModel_PropertyChanged1;
            PropertyChanged += FirmwareUpdateModel_PropertyChanged;
            CurrentModelInformation = current;
        }

        /// <summary>
        /// Ignores which property changed; any change on the expert-mode singleton rebuilds the
        /// report with its current ignore flag.
        /// </summary>
        private void FirmwareUpdateModel_PropertyChanged1(object sender, PropertyValueChangedEventArgs? e)
        {
            CompatibilityReport = FirmwareUpdateCompatibilityReport.GetCompatibilityReport(TargetModelInformation, CurrentModelInformation, ExpertModeModel.GetInstance().FWUpdateIgnoreCheck);
        }


        /// <summary>
        /// Setting CompatibilityReport also comes back through this handler, but its name matches
        /// neither branch, so there is no recursion.
        /// </summary>
        private void FirmwareUpdateModel_PropertyChanged(object sender, PropertyValueChangedEventArgs? e)
        {
            if (e.PropertyName.Equals("CurrentModelInformation"))
            {
                CompatibilityReport = FirmwareUpdateCompatibilityReport.GetCompatibilityReport(TargetModelInformation, CurrentModelInformation, ExpertModeModel.GetInstance().FWUpdateIgnoreCheck);
            }
            else if (e.PropertyName.Equals("TargetModelInformation"))
            {
                CompatibilityReport = FirmwareUpdateCompatibilityReport.GetCompatibilityReport(TargetModelInformation, CurrentModelInformation, ExpertModeModel.GetInstance().FWUpdateIgnoreCheck);
            }
        }

        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// Runs its body once; disposedValue makes later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Unsubscribing first means the null assignments below no longer trigger a
                    // rebuild of the report.
                    ExpertModeModel.GetInstance().PropertyChanged -= FirmwareUpdateModel_PropertyChanged1;
                    PropertyChanged -= FirmwareUpdateModel_PropertyChanged;

                    CurrentModelInformation = null;
                    TargetModelInformation = null;
                    CompatibilityReport = null;

                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
