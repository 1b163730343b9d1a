using LANBERALib;
using LANBERARuntime;
using EVLAZA.UI.Helpers;
using cnControls;
using System.Collections.Generic;


namespace EVLAZA.Core
{
    /// <summary>
    /// Lets presenters drive the UI without referencing the Form directly.
    /// </summary>
    public interface IMainFormView
    {
        // Encapsulate page switching to keep MainForm internals private
        void SwitchToPage(uint pageId);
        /// <summary>
        /// Pages can be selected by numeric id or by name; both forms must stay in the view
        /// contract.
        /// </summary>
        void SwitchPageTo(string pageName);

        // Tree building / refresh
        void PopulateCircuitTreeForCurrentPage(
            bool expandFolders,
            ComponentTreeFolder.SortMode sortMode,
            cnVisualDesigner designer,
            global::EVLAZA.UI.Helpers.CategorizedObjectPropertyGrid propertyGrid,
            Dictionary<uint, (dynamic Instance, Dictionary<string, object> Props)> map);

        // Project path hooks
        void SetDesignPath(string path);
        /// <summary>
        /// The HTTP port is 8080 unless the caller passes another one.
        /// </summary>
        void InitCloudFS(string deviceIp, int httpPort = 8080);
    }
}
