/*
 * Draws a multiplexer node with a "[MUX]" title prefix and its own colour. The body adds nothing
 * and there is no context menu.
 */
using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Text.Json;

namespace EVLAZA.UI.NodeVisualSystem.NodeObjects
{
	public class NodeVisualMultiplexer : NodeVisualBase
	{

		public NodeVisualMultiplexer(PDMobjBaseClass obj)
		{
			nodeObj = obj;
			// Set theme colors for multiplexer nodes
			NodeColor = Color.FromArgb(120, 200, 255);
			offerContextMenu = false;
		}
		protected override string GetNodeTitleText()
		{
			return "[MUX] " + nodeObj.Name;
		}

		/// <summary>
		/// Left empty, so only the base drawing shows in the body.
		/// </summary>
		protected override void DrawBodyExtras(Graphics g, RectangleF rect)
		{
		}

	}
}
