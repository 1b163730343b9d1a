/*
 * Draws a delay's node card with a "[DELAY]" title and the delay time in milliseconds near the
 * bottom of the body. Layout and sockets are left to NodeVisualBase.
 */
using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using System.Drawing;

namespace EVLAZA.UI.NodeVisualSystem.NodeObjects
{
    /// <summary>
    /// Node card for a delay, showing its delay time at the bottom of the body.
    /// </summary>
    public class NodeVisualDelay : NodeVisualBase
    {
        public NodeVisualDelay(PDMobjBaseClass obj)
        {
            NodeColor = Color.FromArgb(0, 180, 120);
            nodeObj = obj;
            offerContextMenu = false;
        }

        protected override string GetNodeTitleText()
        {
            return "[DELAY] " + nodeObj.Name;
        }

        protected override void DrawBodyExtras(Graphics g, RectangleF rect)
        {
            var delay = (objDelay)nodeObj;
            // The font is created on each draw and disposed when the method ends, through the
            // using declaration.
            using var font = CustomFontLoader.GetCustomFont(8f, FontStyle.Bold);
            // The text is placed from the rect passed in, 5 units right of its left edge and 20
            // above its bottom, so a 100-tall body puts it at rect.Y + 80.
            g.DrawString("Delay: " + delay.DelayTimeMs + " ms", font, NodeVisualTheme.NodeTextBrush, rect.X + 5, rect.Bottom - 20);
        }
    }
}
