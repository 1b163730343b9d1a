/*
 * Firmware-update model that holds current and target device information and a compatibility
 * report. It raises property change notifications and must be disposed.
 */
using EVLAZA.Comms;
using EVLAZA.Util.ComponentModel;
using System;

namespace EVLAZA.UI.Model.Tools
{
    public interface IFirmwareUpdateModel : INotifyPropertyValueChanged, IDisposable
    {
        DeviceInformationModel? CurrentModelInformation { get; set; }

        DeviceInformationModel? TargetModelInformation { get; set; }

        FirmwareUpdateCompatibilityReport CompatibilityReport { get; }
    }
}
