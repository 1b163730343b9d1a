using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using System.Drawing;

namespace EVLAZA.UI.NodeVisualSystem.NodeObjects
{
    /// <summary>
    /// Node card for a digital input, showing its source pin in the body.
    /// </summary>
    public class NodeVisualDigitalInput : NodeVisualBase
    {
        public NodeVisualDigitalInput(PDMobjBaseClass obj)
        {
            NodeColor = Color.FromArgb(255, 200, 40);
            nodeObj = obj;
            offerContextMenu = false;
        }

        protected override string GetNodeTitleText()
        {
            return "[DIGITAL] " + nodeObj.Name;
        }

        protected override void DrawBodyExtras(Graphics g, RectangleF rect)
        {
            var input = (objDigitalInput)nodeObj;
            g.DrawString("PIN: " + input.GetFormattedSourcePin(), customFont12, NodeVisualTheme.NodeTextBrush, new PointF(displayX + 5, displayY + HeaderHeight + ComponentPadding));
        }
    }
}
