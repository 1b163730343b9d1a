/*
 * Connects a firmware-update view with a FirmwareUpdateModel built from the repository's device
 * info, and with a protocol message handler that carries out the transfer. Model and view sit in
 * bindable properties, so setting either one raises PropertyChanged. The controller's own handler
 * then moves event subscriptions from the old object to the new one and pushes current info,
 * target info and the compatibility report into the view. Loading a file parses it into an image
 * for the handler and sets the model's target info. Starting runs a chain of checks and saves a
 * calibration backup before handing off to the handler. When the view is disposed, the controller
 * disposes the handler and the model and drops both references.
 */
using EVLAZA.Core;
using EVLAZA.Resources;
using EVLAZA.UI.Model.Tools;
using EVLAZA.UI.Views.Tools;
using EVLAZA.Util.ComponentModel;
using System;
using System.IO;
using System.Windows.Forms;
using PropertyValueChangedEventArgs = EVLAZA.Util.ComponentModel.PropertyValueChangedEventArgs;

namespace EVLAZA.UI.Controllers.Tools
{
    public class FirmwareUpdateController : BindableBase, IFirmwareUpdateController, IDisposable
    {
        private IFirmwareUpdateModel firmwareUpdateModel;
        private IFirmwareUpdateView firmwareUpdateView;

        /// <summary>
        /// FW Update Model
        /// </summary>
        private IFirmwareUpdateModel FirmwareUpdateModel
        {
            get { return firmwareUpdateModel; }
            // SetProperty raises PropertyChanged with old and new values, which
            // FirmwareUpdateController_PropertyChanged uses to move the model subscription.
            set { SetProperty(ref firmwareUpdateModel, value); }
        }
        /// <summary>
        /// View
        /// </summary>
        private IFirmwareUpdateView FirmwareUpdateView
        {
            get { return firmwareUpdateView; }
            // Like the model setter, this raises PropertyChanged, and the controller's handler
            // then moves the view's LoadFile and Start subscriptions.
            set { SetProperty(ref firmwareUpdateView, value); }
        }
        /// <summary>
        /// Handles Firmware Update Protocol messages.
        /// It is an independent instance of the controller.
        /// Clients can just instantiate this class to get FW Protocol messages processed.
        /// </summary>
        private FirmwareUpdateProtocolMessageHandler FirmwareUpdateProtocolMessageHandler { get; set; }

        #region Construction and cleanup

        public FirmwareUpdateController(IFirmwareUpdateView view)
        {
            // Listen to property change events
            PropertyChanged += FirmwareUpdateController_PropertyChanged;

            // PropertyChanged is hooked above, so this assignment already subscribes to the
            // model's events; UpdateView does nothing yet because the view is still null.
            FirmwareUpdateModel = new FirmwareUpdateModel(PDMApplicationCoordinator.Instance.Repository.DeviceInfo);
            // This assignment hooks LoadFile and Start and fills the view from the model, which
            // exists by now; with the two assignments swapped, the first UpdateView would have no
            // model to read.
            FirmwareUpdateView = view ?? throw new NullReferenceException("View is null"); ;
            FirmwareUpdateView.Disposed += FirmwareUpdateView_Disposed;

            // Created after the view is set so the handler gets the same view for progress and
            // dialogs.
            FirmwareUpdateProtocolMessageHandler = new FirmwareUpdateProtocolMessageHandler(FirmwareUpdateView);
        }

        private void FirmwareUpdateView_Disposed(object sender, EventArgs e)
        {
            Dispose();
        }

        #endregion

        #region Event Handlers, Callbacks

        /// <summary>
        /// Whenever a bounded property on this controller changes, do something.
        ///     - Model changed: Remove old listener, listen to new model, update View
        ///     - View changed: Remove old listener, listen to new model, update View
        /// </summary>
        private void FirmwareUpdateController_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            // Names are compared through nameof, so the match follows a rename of the property.
            if (e.PropertyName.Equals(nameof(FirmwareUpdateModel)))
            {
                // Remove model old event listener
                if (e.OldValue is IFirmwareUpdateModel oldModel)
                {
                    oldModel.PropertyChanged -= Model_PropertyChanged;
                }

                // Add new model event listener
                if (e.NewValue is IFirmwareUpdateModel newModel)
                {
                    newModel.PropertyChanged += Model_PropertyChanged;
                }

                // New model, update View
                UpdateView();
            }
            else if (e.PropertyName.Equals(nameof(FirmwareUpdateView)))
            {
                // Remove old event listeners
                if (e.OldValue is IFirmwareUpdateView oldView)
                {
                    oldView.LoadFile -= View_LoadFile;
                    oldView.Start -= View_Start;
                }

                // Add new event listeners
                if (e.NewValue is IFirmwareUpdateView newView)
                {
                    newView.LoadFile += View_LoadFile;
                    newView.Start += View_Start;
                }

                // New view, update View
                UpdateView();
            }
        }

        /// <summary>
        /// Handles Model's events
        /// </summary>
        private void Model_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            // The view is null once Dispose has run, and model changes are then ignored.
            if (FirmwareUpdateView == null)
            {
                return;
            }

            // Only these three model properties are forwarded; any other change name is ignored.
            if (e.PropertyName.Equals(nameof(FirmwareUpdateModel.CurrentModelInformation)))
            {
                FirmwareUpdateView.CurrentModelInformation = FirmwareUpdateModel.CurrentModelInformation;
            }
            else if (e.PropertyName.Equals(nameof(FirmwareUpdateModel.TargetModelInformation)))
            {
                FirmwareUpdateView.TargetModelInformation = FirmwareUpdateModel.TargetModelInformation;
            }
            else if (e.PropertyName.Equals(nameof(FirmwareUpdateModel.CompatibilityReport)))
            {
                FirmwareUpdateView.CompatibilityReport = FirmwareUpdateModel.CompatibilityReport;
            }
        }

        /// <summary>
        /// Copies all three values at once; used whenever the model or the view is replaced.
        /// </summary>
        private void UpdateView()
        {
            if (FirmwareUpdateView != null)
            {
                FirmwareUpdateView.CurrentModelInformation = FirmwareUpdateModel.CurrentModelInformation;
                FirmwareUpdateView.TargetModelInformation = FirmwareUpdateModel.TargetModelInformation;
                FirmwareUpdateView.CompatibilityReport = FirmwareUpdateModel.CompatibilityReport;
            }
        }

        /// <summary>
        /// Verify all data is correct and send FW Update command to PDM
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void View_Start(object sender, EventArgs e)
        {
            StartFirmwareUpdate();
        }

        /// <summary>
        /// Load a new FW image file
        /// </summary>
        private void View_LoadFile(object sender, string e)
        {
            LoadFirmwareFile(e);
        }
        #endregion

        #region Public API
        public void LoadFirmwareFile(string file)
        {
            // A null or missing path shows an error and keeps the previously loaded image and
            // target info.
            if (file is null || !File.Exists(file))
            {
                FirmwareUpdateView.MessageBoxDialog.ShowError($"{Strings.Failure}" +
                    $"{Environment.NewLine}File does not exist.",
                    $"{Strings.StartFWUpdateFileTitle}");
                return;
            }

            try
            {
                // If parsing throws, none of the next three lines run, so the view's path, the
                // handler's image and the target info stay as they were.
                Models.Firmware.FWImageFile fwImageFile = new Models.Firmware.FWImageFile(file);
                FirmwareUpdateView.FilePath = file;
                FirmwareUpdateProtocolMessageHandler.FWImageFile = fwImageFile;

                // The view's target info follows through Model_PropertyChanged when the model
                // reports this change.
                FirmwareUpdateModel.TargetModelInformation = fwImageFile.FWInformation;
            }
            catch (Exception ex)
            {
                FirmwareUpdateView.MessageBoxDialog.ShowError($"{Strings.Failure}" +
                    $"{Environment.NewLine}{Strings.GenericErrorLogMessage}",
                    $"{Strings.StartFWUpdateFileTitle}");
            }
        }

        /// <summary>
        /// Checks run in order: coordinator permission, then the view, the device info and the
        /// loaded file. User consent comes next, then a calibration backup, then a final Yes/No
        /// question. Any failure returns before the handler sends anything.
        /// </summary>
        private void StartFullFirmwareUpdate()
        {
            // The coordinator decides whether a firmware update may run now and returns the reason
            // shown when it may not.
            var (result, errorMessage) = PDMApplicationCoordinator.Instance.CanPerformOperation(PDMApplicationCoordinator.PDMOperation.FirmwareUpdate);
            if(!result)
            {
                FirmwareUpdateView.MessageBoxDialog.ShowError(errorMessage, "Error");
                return;
            }

            if (FirmwareUpdateView == null)
            {
                return;
            }


            // Missing current device info is reported to the user as no connected device.
            if (FirmwareUpdateModel.CurrentModelInformation == null)
            {
                FirmwareUpdateView.MessageBoxDialog.ShowError("Device not connected.", "Error");
                return;
            }
            else if (FirmwareUpdateModel.TargetModelInformation == null)
            {
                // Target info is only set by a successful LoadFirmwareFile, so this means no valid
                // file has been loaded.
                FirmwareUpdateView.MessageBoxDialog.ShowError("Please select a firmware file.", "Error");
                return;
            }

            // Get user consent to contunue
            if (!FirmwareUpdateView.ContinueOnWarning())
            {
                return;
            }

            // The backup name comes from the repository and is placed in the user calibration
            // folder.
            string calibFilePath = Path.Combine(Util.Config.Defaults.USER_CALIBS_FOLDER_PATH, PDMApplicationCoordinator.Instance.Repository.GetBackupCalibrationFileName());

            // The calibs folder is made on first use; nothing else creates it.
            Directory.CreateDirectory(Util.Config.Defaults.USER_CALIBS_FOLDER_PATH);
            // The update goes ahead only if the current configuration was saved to that file.
            if (PDMApplicationCoordinator.Instance.SaveConfiguration(calibFilePath))
            {
                FirmwareUpdateView.MessageBoxDialog.ShowInformation("Saved current calibration file to: \n" + calibFilePath,
                    Strings.StartFWUpdateFileTitle);
            }
            else
            {
                FirmwareUpdateView.MessageBoxDialog.ShowError("Couldn't save current calibration file. Aborting",
                    Strings.StartFWUpdateFileTitle);
                return;
            }

            // Anything but Yes cancels, even after the backup has been written.
            if (FirmwareUpdateView.MessageBoxDialog.ShowQuestion(Strings.FWUpdateDialogLast,
                    Strings.StartFWUpdateFileTitle, false) != DialogResult.Yes)
            {
                return;
            }
            // From here the transfer is driven by device messages that reach the handler.
            FirmwareUpdateProtocolMessageHandler.StartFirmwareUpdate(); // Start firmware update!
        }
        /// <summary>
        /// Public entry point used by the view's Start event; it delegates to the full sequence.
        /// </summary>
        public void StartFirmwareUpdate()
        {
            StartFullFirmwareUpdate();
        }
        #endregion

        #region IDispose
        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The handler is disposed first so no further protocol messages reach the view
                    // being released.
                    FirmwareUpdateProtocolMessageHandler.Dispose();
                    FirmwareUpdateProtocolMessageHandler = null;

                    // Remove all events listeners
                    PropertyChanged -= FirmwareUpdateController_PropertyChanged;

                    // Deregister View events
                    FirmwareUpdateView.Disposed -= FirmwareUpdateView_Disposed;

                    FirmwareUpdateView = null;

                    FirmwareUpdateModel.Dispose();
                    FirmwareUpdateModel = null;
                }

                // Set even when disposing is false, so a repeated Dispose call does nothing.
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put clean-up code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
        }
        #endregion

    }
}
