/*
 * Draws a maths-block node. When the expression is exactly one of the four basic binary operations
 * on $A and $B, with or without outer parentheses, a short formula is centred in the body; any
 * other expression leaves the body blank.
 */
using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using System.Drawing;

namespace EVLAZA.UI.NodeVisualSystem.NodeObjects
{
	public class NodeVisualMathsBlock : NodeVisualBase
	{
		private Brush NodeBaseBrush = NodeVisualTheme.NodeTextBrush;

		public NodeVisualMathsBlock(PDMobjBaseClass obj)
		{
			// Set theme colors for maths blocks
			NodeColor = Color.FromArgb(230, 230, 165);
			NodeBaseBrush = new SolidBrush(NodeColor);
			nodeObj = obj;
			offerContextMenu = false;
		}

		protected override string GetNodeTitleText()
		{
			return "[MATHS] " + nodeObj.Name;
		}

		protected override void DrawBodyExtras(Graphics g, RectangleF rect)
		{
			var mathsBlock = (objMathsBlock)nodeObj;
			string symbol = null;

			if (mathsBlock.Expression == "($A + $B)" || mathsBlock.Expression == "$A + $B")
			{
				symbol = "A + B";
			}
			else if (mathsBlock.Expression == "($A - $B)" || mathsBlock.Expression == "$A - $B")
			{
				symbol = "A - B";
			}
			else if (mathsBlock.Expression == "($A * $B)" || mathsBlock.Expression == "$A * $B")
			{
				// Multiplication is shown with a letter X.
				symbol = "A X B";
			}
			else if (mathsBlock.Expression == "($A / $B)" || mathsBlock.Expression == "$A / $B")
			{
				symbol = "A / B";
			}

			if (symbol != null)
			{
				// Just draw the symbol text, larger font
				using (Font bigFont = CustomFontLoader.GetCustomFont(12f, FontStyle.Regular))
				{
					// Measured so the text can be centred in both directions.
					SizeF symSize = g.MeasureString(symbol, bigFont);

					float headerHeight = NodeVisualBase.HeaderHeight;
					float width = rect.Width;
					float height = rect.Height - headerHeight;

					// Example: a 120-wide body and 40-wide text put the text 40 in from displayX.
					float x = displayX + (width - symSize.Width) / 2;
					float y = displayY + headerHeight + (height - symSize.Height) / 2;

					g.DrawString(symbol, bigFont, NodeVisualTheme.NodeTextBrush, x, y);
				}
			}
		}
	}


}
