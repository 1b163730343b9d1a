using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using System.Drawing;
using EVLAZA.UI.NodeVisualSystem.Common;

namespace EVLAZA.UI.NodeVisualSystem.NodeObjects
{
    /// <summary>
    /// Node card for a connector, a wire that passes its input through; its sockets show "&gt;&gt;" in place of their names.
    /// </summary>
    public class NodeVisualConnector : NodeVisualBase
    {
        public NodeVisualConnector(PDMobjBaseClass obj)
        {
            NodeColor = Color.FromArgb(200, 200, 200);
            nodeObj = obj;
            offerContextMenu = false;
        }

        protected override string GetNodeTitleText()
        {
            return "[CONNECTOR] " + nodeObj.Name;
        }

        protected override void DrawBodyExtras(Graphics g, RectangleF rect)
        {
        }

        protected override void DrawSocket(Graphics g, SocketVisual socket, Point mouseLocation, MouseButtons mouseButtons)
        {
            socket.DrawForConnector(g, mouseLocation, mouseButtons, NodeColor, this);
        }
    }
}
