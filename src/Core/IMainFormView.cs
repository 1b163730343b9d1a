using EVLAZA.UI;
using EVLAZA.UI.Component.PortScan;

namespace EVLAZA.Core
{
    public enum MessageType { Info, Error, Warning }

    /// <summary>
    /// Operations the main form exposes to the rest of the application.
    /// </summary>
    public interface IMainFormView
    {
        void RefreshDisplay();
        PortScanForm CreatePortScanForm();

        frmStartHub CreateStartHubForm();

        /// <summary>
        /// Both values are percentages of the respective memory pool in use.
        /// </summary>
        void UpdateMemoryUse(double percUsedUtaskerMemory, double percUsedMallocMemory);

        void UpdateRefreshRate(double fps);

        void ShowMessage(string title, string message, MessageType type = MessageType.Info);

        /// <summary>Shows a progress bar with a title, a message and the given range and value</summary>
        void ShowProgressBar(string title, string message, int min, int max, int val);

        /// <summary>
        /// Hides the bar shown by ShowProgressBar.
        /// </summary>
        void HideProgressBar();
    }
}
