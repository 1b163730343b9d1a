/*
 * Draws a hysteresis node with a fixed title prefix and a body line showing its falling and rising
 * thresholds. When nodeObj is not an objHysteresis, the body stays blank.
 */
using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using System.Drawing;

namespace EVLAZA.UI.NodeVisualSystem.NodeObjects
{
	public class NodeVisualHysteresis : NodeVisualBase
    {

		public NodeVisualHysteresis(PDMobjBaseClass obj)
		{
			// Set theme colors for hysteresis nodes
			NodeColor = Color.FromArgb(200, 100, 255);
			nodeObj = obj;
			offerContextMenu = false;
		}

		protected override string GetNodeTitleText()
		{
			return "[HYSTERESIS] " + nodeObj.Name;
		}

		protected override void DrawBodyExtras(Graphics g, RectangleF rect)
		{
			var hysNode = nodeObj as EVLAZA.PDMObjects.objHysteresis;
			if (hysNode != null)
			{
				string info = $"Falling: {hysNode.FallingThreshold} Rising: {hysNode.RisingThreshold}";
				using var font = CustomFontLoader.GetCustomFont(8f, System.Drawing.FontStyle.Bold);
				// The offset from the body rectangle is fixed and unscaled by DPI.
				g.DrawString(info, font, NodeVisualTheme.NodeTextBrush, rect.X + 15, rect.Y + 40);
			}
		}
	}
}
