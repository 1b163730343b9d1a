/*
 * View contract for firmware updating. It raises LoadFile with a file path and raises Start, shows
 * progress as a message with a count out of a total, and closes on request.
 */
using EVLAZA.Comms;
using EVLAZA.UI.Forms.MessageBoxes;
using EVLAZA.UI.Model.Tools;
using System;

namespace EVLAZA.UI.Views.Tools
{
    public interface IFirmwareUpdateView
    {
        /// <summary>
        /// These properties have setters only, so the presenter pushes state into the view and
        /// never reads it back.
        /// </summary>
        DeviceInformationModel? CurrentModelInformation { set; }

        DeviceInformationModel? TargetModelInformation { set; }

        FirmwareUpdateCompatibilityReport? CompatibilityReport { set; }

        string FilePath { set; }

        MessageBoxDialog MessageBoxDialog { get; }

        event EventHandler<string>? LoadFile;

        event EventHandler? Start;

        event EventHandler? Disposed;

        void UpdateProgress(string message, int progress, int total);

        bool ContinueOnWarning();

        void CloseView();
    }
}
