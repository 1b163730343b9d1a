using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using System.Drawing;

namespace EVLAZA.UI.NodeVisualSystem.NodeObjects
{
    /// <summary>
    /// Node card for a counter; only the title and colour are drawn, and the body stays empty.
    /// </summary>
    public class NodeVisualCounter : NodeVisualBase
    {
        public NodeVisualCounter(PDMobjBaseClass obj)
        {
            NodeColor = Color.FromArgb(255, 120, 160);
            nodeObj = obj;
            offerContextMenu = false;
        }

        protected override string GetNodeTitleText()
        {
            return "[COUNTER] " + nodeObj.Name;
        }

        protected override void DrawBodyExtras(Graphics g, RectangleF rect)
        {
        }
    }
}
