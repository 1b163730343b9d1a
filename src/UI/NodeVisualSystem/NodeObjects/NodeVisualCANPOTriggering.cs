using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using System.Drawing;

namespace EVLAZA.UI.NodeVisualSystem.NodeObjects
{
    /// <summary>
    /// Node card for a power-output CAN controller; only the title and colour are drawn, and the body stays empty.
    /// </summary>
    public class NodeVisualCANPOTriggering : NodeVisualBase
    {
        public NodeVisualCANPOTriggering(PDMobjBaseClass obj)
        {
            NodeColor = Color.FromArgb(230, 80, 80);
            nodeObj = obj;
            offerContextMenu = false;
        }

        protected override string GetNodeTitleText()
        {
            return "[PO CAN CTRL] " + nodeObj.Name;
        }

        protected override void DrawBodyExtras(Graphics g, RectangleF rect)
        {
        }
    }
}
