using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using System.Drawing;

namespace EVLAZA.UI.NodeVisualSystem.NodeObjects
{
    /// <summary>
    /// Node card for a state decoder; only the title and colour are drawn, and the body stays empty.
    /// </summary>
    public class NodeVisualDenumerator : NodeVisualBase
    {
        public NodeVisualDenumerator(PDMobjBaseClass obj)
        {
            NodeColor = Color.FromArgb(255, 220, 120);
            nodeObj = obj;
            offerContextMenu = false;
        }

        protected override string GetNodeTitleText()
        {
            return "[STATE DECODER] " + nodeObj.Name;
        }

        protected override void DrawBodyExtras(Graphics g, RectangleF rect)
        {
        }
    }
}
