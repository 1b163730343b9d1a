/*
 * Draws a level-switch node whose pop-out lists the mode, the threshold and the current result,
 * stacked one line below another. The result is read from output index 0.
 */
using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using System;
using System.Drawing;
using System.Drawing.Design;

namespace EVLAZA.UI.NodeVisualSystem.NodeObjects
{
	public class NodeVisualLevelSwitch : NodeVisualBase
	{
		/// <summary>
		/// The cast runs on every read; it is null only when nodeObj is null, and any other type
		/// throws.
		/// </summary>
		private objLevelSwitch _levelSwitch => (objLevelSwitch)nodeObj;

		public NodeVisualLevelSwitch(PDMobjBaseClass obj)
		{
			nodeObj = obj ?? throw new ArgumentNullException(nameof(obj));
			NodeColor = Color.FromArgb(120, 190, 255);
			offerContextMenu = true;
		}

		protected override string GetNodeTitleText()
		{
			return "[LEVEL SWITCH] " + nodeObj.Name;
		}

		protected override void DrawBodyExtras(Graphics g, RectangleF rect)
		{
		}

		protected override void DrawObjectPopOutWindow(Graphics g, RectangleF nodeRect)
		{
			// The backing is 10 wider and 34 taller than the node, then inset by 2 on each side.
			RectangleF popOutBounds = DrawPopOutBacking(g, nodeRect, nodeRect.Width + 10f, nodeRect.Height + 34f);

			popOutBounds.X += 2f;
			popOutBounds.Y += 2f;
			popOutBounds.Height -= 4f;
			popOutBounds.Width -= 4f;

			if (_levelSwitch == null)
			{
				return;
			}

			const float Padding = 8f;
			float x = popOutBounds.Left + Padding;
			float y = popOutBounds.Top + Padding;

			using var brush = new SolidBrush(NodeVisualTheme.NodeText);
			using var font = CustomFontLoader.GetCustomFont(11f, FontStyle.Bold);

			string modeLine = $"Mode: {_levelSwitch.Mode}";
			g.DrawString(modeLine, font, brush, x, y);
			// Each line moves down by the font height plus a 4-unit gap.
			y += font.GetHeight(g) + 4f;

			string thresholdLine = $"Threshold: {_levelSwitch.Threshold:0.###}";
			g.DrawString(thresholdLine, font, brush, x, y);
			y += font.GetHeight(g) + 4f;

			float output = _levelSwitch.GetOutputValue(0);
			// An output of 0.5 or more reads as On. Example: 0.7 shows "Result: On (0.7)".
			string outputLine = $"Result: {(output >= 0.5f ? "On" : "Off")} ({output:0.##})";
			g.DrawString(outputLine, font, brush, x, y);
		}

	}
}
