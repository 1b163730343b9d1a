using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using System.Drawing;

namespace EVLAZA.UI.NodeVisualSystem.NodeObjects
{
    /// <summary>
    /// Node card for a CAN output message, showing its message ID at the bottom of the body.
    /// </summary>
    public class NodeVisualCANOutput : NodeVisualBase
    {
        public NodeVisualCANOutput(PDMobjBaseClass obj)
        {
            NodeColor = Color.FromArgb(49, 200, 120);
            nodeObj = obj;
            offerContextMenu = false;
        }

        protected override string GetNodeTitleText()
        {
            return "[CANOUTPUT] " + nodeObj.Name;
        }

        protected override void DrawBodyExtras(Graphics g, RectangleF rect)
        {
            var message = (objCANOutputMessage)nodeObj;
            using var font = CustomFontLoader.GetCustomFont(8f, FontStyle.Bold);
            g.DrawString("ID: 0x" + message.MessageID.ToString("X3"), font, NodeVisualTheme.NodeTextBrush, rect.X + 5, rect.Bottom - 20);
        }
    }
}
