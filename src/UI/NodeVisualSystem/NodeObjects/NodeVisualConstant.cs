/*
 * Draws a constant's node card with a "[CONST]" title and one body line showing the value. Sizing,
 * the header and the sockets come from NodeVisualBase.
 */
using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using System.Drawing;

namespace EVLAZA.UI.NodeVisualSystem.NodeObjects
{
    /// <summary>
    /// Node card for a constant, showing its value in the body.
    /// </summary>
    public class NodeVisualConstant : NodeVisualBase
    {
        public NodeVisualConstant(PDMobjBaseClass obj)
        {
            NodeColor = Color.FromArgb(160, 160, 255);
            nodeObj = obj;
            offerContextMenu = false;
        }

        protected override string GetNodeTitleText()
        {
            return "[CONST] " + nodeObj.Name;
        }

        protected override void DrawBodyExtras(Graphics g, RectangleF rect)
        {
            // The cast assumes the card was built for an objConstant; any other object type throws
            // InvalidCastException here.
            var constant = (objConstant)nodeObj;
            // The "0.###" format keeps up to three decimals and drops trailing zeros, so 2.5 shows
            // as "Value: 2.5" and 1.23456 as "Value: 1.235".
            g.DrawString("Value: " + constant.ConstantValue.ToString("0.###"), customFont12, NodeVisualTheme.NodeTextBrush, new PointF(displayX + 5, displayY + HeaderHeight + ComponentPadding));
        }
    }
}
