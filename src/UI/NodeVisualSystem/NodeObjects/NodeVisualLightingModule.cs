/*
 * Draws a lighting-module node whose body shows a row of lamp icons for side lights, dipped beam,
 * main beam, front fog and rear fog. An icon appears only when its output is nonzero. Dipped and
 * main beam each show when either the left or the right output is set.
 */
using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Text.Json;

namespace EVLAZA.UI.NodeVisualSystem.NodeObjects
{
	public class NodeVisualLightingModule : NodeVisualBase
	{

		public NodeVisualLightingModule(PDMobjBaseClass obj)
		{
			// Set theme colors for lighting modules
			NodeColor = Color.FromArgb(192, 255, 0);
			nodeObj = obj;
			offerContextMenu = false;
		}

		protected override string GetNodeTitleText()
		{
			return "[LIGHTING] " + nodeObj.Name;
		}

		protected override void DrawBodyExtras(Graphics g, RectangleF rect)
		{
			// The icon row is anchored 25 right of the body's left edge and 40 up from its bottom.
			// Each icon sits at a fixed X offset within the row and is 15 tall.
			var basePos = new Rectangle((int)rect.X + 25, (int)rect.Y + (int)(rect.Height) - 40, 210, 30);

			// Relies on nodeObj being an objModuleLighting, because the as-cast gives null for any
			// other type.
			if ((nodeObj as objModuleLighting).LeftSideLightOut != 0)
			{
				var img = Properties.Resources.Mod_Lighting_SideLights;

				int offsetX = 0;
				// Only the width varies per icon. The offsets 0, 38, 65, 95 and 119 with widths
				// 30, 21, 20, 16 and 15 keep the icons from overlapping.
				int spriteSize = 30;
				var targetRect = new RectangleF(basePos.X + offsetX, basePos.Y, spriteSize, 15); // x, y, width, height
				g.DrawImage(img, targetRect);
			}

			if ((nodeObj as objModuleLighting).LeftDippedOut != 0 || (nodeObj as objModuleLighting).RightDippedOut != 0)
			{
				var img = Properties.Resources.Mod_Lighting_DippedBeam;

				int offsetX = 38;
				int spriteSize = 21;
				var targetRect = new RectangleF(basePos.X + offsetX, basePos.Y, spriteSize, 15); // x, y, width, height
				g.DrawImage(img, targetRect);
			}

			if ((nodeObj as objModuleLighting).LeftMainOut != 0 || (nodeObj as objModuleLighting).RightMainOut != 0)
			{
				var img = Properties.Resources.Mod_Lighting_MainBeam2;

				int offsetX = 65;
				int spriteSize = 20;
				var targetRect = new RectangleF(basePos.X + offsetX, basePos.Y, spriteSize, 15); // x, y, width, height
				g.DrawImage(img, targetRect);
			}

			if ((nodeObj as objModuleLighting).FrontFogOut != 0)
			{
				var img = Properties.Resources.Mod_Lighting_FrontFog;

				int offsetX = 95;
				int spriteSize = 16;
				var targetRect = new RectangleF(basePos.X + offsetX, basePos.Y, spriteSize, 15); // x, y, width, height
				g.DrawImage(img, targetRect);
			}

			if ((nodeObj as objModuleLighting).RearFogOut != 0)
			{
				var img = Properties.Resources.Mod_Lighting_RearFog;

				int offsetX = 119;
				int spriteSize = 15;
				var targetRect = new RectangleF(basePos.X + offsetX, basePos.Y, spriteSize, 15); // x, y, width, height
				g.DrawImage(img, targetRect);
			}
		}
	}
}
