/*
 * Draws a logic-block node. When its expression string exactly equals one of three forms
 * (two-input AND, two-input OR, or one-input NOT), a gate symbol is centred in the body with input
 * and output stubs and a label. Matching is plain string equality, so other spacing or forms draw
 * no symbol. Each gate routine receives the top-left of its symbol box and strokes with a pen in
 * the node colour.
 */
using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using System.Drawing;

namespace EVLAZA.UI.NodeVisualSystem.NodeObjects
{
	public class NodeVisualLogicBlock : NodeVisualBase
	{
		/// <summary>
		/// Starts as the theme text brush; the constructor replaces it with a brush in the node
		/// colour, used for the gate labels.
		/// </summary>
		private Brush NodeBaseBrush = NodeVisualTheme.NodeTextBrush;

		public NodeVisualLogicBlock(PDMobjBaseClass obj)
		{
			// Set theme colors for logic blocks
			NodeColor = Color.FromArgb(204, 0, 204);
			NodeBaseBrush = new SolidBrush(NodeColor);
			nodeObj = obj;
			offerContextMenu = false;
		}


		protected override string GetNodeTitleText()
		{
			return "[LOGIC] " + nodeObj.Name;
		}


		protected override void DrawBodyExtras(Graphics g, RectangleF rect)
		{ 
			var logicBlock = (objLogicBlock)nodeObj;

			float width = rect.Width;
			// Body height only, used to centre the symbol vertically below the header.
			float height = rect.Height - NodeVisualBase.HeaderHeight; // Subtract header height

			if (logicBlock.Expression == "($A AND $B)")
			{
				float symbolWidth = 40f;
				float symbolHeight = 30f;

				// Center the symbol in the node body
				float x = displayX + (width - symbolWidth) / 2;
				// Example: a body 60 tall with a 30-tall symbol puts the symbol 15 below the
				// header.
				float y = displayY + NodeVisualBase.HeaderHeight + (height - symbolHeight) / 2;

				DrawAndGateOutline(g, x, y);
			}
			else if (logicBlock.Expression == "($A OR $B)")
			{
				float symbolWidth = 40f;
				float symbolHeight = 30f;

				// Center the symbol in the node body
				float x = displayX + (width - symbolWidth) / 2;
				float y = displayY + NodeVisualBase.HeaderHeight + (height - symbolHeight) / 2;

				DrawOrGateOutline(g, x, y);
			}
			else if (logicBlock.Expression == "NOT($A)")
			{
				float symbolWidth = 30f;
				float symbolHeight = 18f;

				// Center the symbol in the node body
				float x = displayX + (width - symbolWidth) / 2;
				float y = displayY + NodeVisualBase.HeaderHeight + (height - symbolHeight) / 2;

				DrawNotGateOutline(g, x, y);
			}
		}


		/// <summary>
		/// AND shape: a straight left edge, plus the right half of a 40x30 ellipse centred at x+20.
		/// The top and bottom lines run to x+20, where the arc's ends lie.
		/// </summary>
		private void DrawAndGateOutline(Graphics g, float x, float y)
		{
			using (Pen pen = new Pen(NodeColor))
			using (Font font = new Font("Arial", 8, FontStyle.Bold))
			{
				float width = 40f;
				float height = 30f;

				// Vertical line on left
				g.DrawLine(pen, x, y, x, y + height);

				// Arc for right side
				g.DrawArc(pen, x, y, width, height, 270, 180);

				// Top horizontal line
				g.DrawLine(pen, x, y, x + width / 2, y);

				// Bottom horizontal line
				g.DrawLine(pen, x, y + height, x + width / 2, y + height);

				// Top input line
				g.DrawLine(pen, x - 10, y + 7, x, y + 7);

				// Bottom input line
				g.DrawLine(pen, x - 10, y + height - 5, x, y + height - 5);

				// Output line
				g.DrawLine(pen, x + width, y + height / 2, x + width + 10, y + height / 2);
				// The output stub runs 10 right, then 10 up, then 15 right, ending at x+65, 10
				// above mid-height.
				g.DrawLine(pen, x + width + 10, y + height / 2, x + width + 10, -10 + y + height / 2);
				g.DrawLine(pen, x + width + 10, -10 + y + height / 2, x + width + 25, -10 + y + height / 2);

				// "AND" label inside symbol
				g.DrawString("AND", font, NodeBaseBrush, (x - 5 + width / 4), (y + height / 4));
			}
		}

		/// <summary>
		/// OR shape: the back edge is the right half of an ellipse spanning x-20..x, bulging to x.
		/// The front is the right half of an ellipse spanning x-5..x+35. The top and bottom lines
		/// start at x-10, which is that back ellipse's centre line.
		/// </summary>
		private void DrawOrGateOutline(Graphics g, float x, float y)
		{
			using (Pen pen = new Pen(NodeColor))
			using (Font font = new Font("Arial", 8, FontStyle.Bold))
			{
				float width = 40f;
				float height = 30f;

				// Left concave curve
				g.DrawArc(pen, x - width / 2, y, width / 2, height, 90, -180);
				// This arc's rightmost point is x+35, so the output stub starts at x+33 to meet
				// it.
				g.DrawArc(pen, x - 5, y, width, height, 270, 180);

				// Top horizontal line
				g.DrawLine(pen, x - width / 4, y, x + width / 2, y);

				// Bottom horizontal line
				g.DrawLine(pen, x - width / 4, y + height, x + width / 2, y + height);

				// Top input line
				g.DrawLine(pen, x - 10, y + 7, x, y + 7);

				// Bottom input line
				g.DrawLine(pen, x - 10, y + height - 5, x, y + height - 5);

				// Output line
				g.DrawLine(pen, -7 + x + width, y + height / 2, x + width + 10, y + height / 2);
				g.DrawLine(pen, x + width + 10, y + height / 2, x + width + 10, -10 + y + height / 2);
				g.DrawLine(pen, x + width + 10, -10 + y + height / 2, x + width + 25, -10 + y + height / 2);

				// "OR" label
				g.DrawString("OR", font, NodeBaseBrush, (-7 + x + width / 4), (y + height / 4));
			}
		}

		/// <summary>
		/// NOT shape: a triangle with its apex at x+30, mid-height.
		/// </summary>
		private void DrawNotGateOutline(Graphics g, float x, float y)
		{
			using (Pen pen = new Pen(NodeColor))
			using (Font font = new Font("Arial", 5, FontStyle.Bold))
			{
				float width = 30f;
				float height = 18f;

				// Triangle body
				PointF p1 = new PointF(x, y);
				PointF p2 = new PointF(x + width, y + height / 2);
				PointF p3 = new PointF(x, y + height);

				g.DrawPolygon(pen, new PointF[] { p1, p2, p3 });

				// Input line
				g.DrawLine(pen, x - 10, y + height / 2, x, y + height / 2);

				// Output (inversion) circle
				float centerX = x + width + 5;
				float centerY = y + height / 2;
				g.DrawEllipse(pen, centerX - 3, centerY - 3, 6, 6);

				// Output line
				g.DrawLine(pen, centerX + 3, centerY, centerX + 15, centerY);

				// Label
				g.DrawString("NOT", font, NodeBaseBrush, (x - 6 + width / 4), y + 1 + height / 4);
			}
		}
	}

}
