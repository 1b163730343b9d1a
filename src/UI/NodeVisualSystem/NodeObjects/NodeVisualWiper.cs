using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using System.Drawing;
using static EVLAZA.PDMObjects.objModuleWiper;

namespace EVLAZA.UI.NodeVisualSystem.NodeObjects
{
	/// <summary>
	/// Visual tile for a Wiper module at normal node width; taller when simulation
	/// is active so the sim‑status panel fits.
	/// </summary>
	public class NodeVisualWiper : NodeVisualBase
	{
		/// <summary>
		/// Extra body height added in simulation mode so the sim status panel
		/// fits inside the tile.
		/// </summary>
		private const float SimStatusHeight = 46f;

		/// <summary>
		/// Creates the tile for a wiper module with a cyan title bar.
		/// </summary>
		public NodeVisualWiper(PDMobjBaseClass obj)
		{
			NodeColor = Color.FromArgb(0, 255, 255);
			nodeObj = obj;
			offerContextMenu = false;
		}

		/// <summary>
		/// Title tag shown on the tile.
		/// </summary>
		protected override string GetNodeTitleText()
		{
			return "[WIPER] " + nodeObj.Name;
		}

		/// <summary>
		/// Wipers take no body extras; this override is intentionally empty.
		/// </summary>
		protected override void DrawBodyExtras(Graphics g, RectangleF rect)
		{
		}

		/// <summary>
		/// Adds the sim panel height when simulation is active; otherwise delegates to
		/// the base implementation.
		/// </summary>
		public override SizeF GetNodeBounds(bool isCompact = false)
		{
			// Compact tiles never grow, because the sim panel is drawn only at full size.
			SizeF bounds = base.GetNodeBounds(isCompact);
			if (!isCompact && IsSimulationActive)
			{
				// SimStatusHeight is in unscaled units, so it is multiplied by DpiScale to match
				// the rest of the tile geometry.
				bounds.Height += SimStatusHeight * DpiScale;
			}
			return bounds;
		}

		/// <summary>
		/// Draws the wiper simulation panel: current mode label on top, then a lamp grid
		/// for the SLOW / FAST / PARK / WASH outputs.
		/// </summary>
		protected override void DrawSimulationControls(Graphics g, RectangleF rect)
		{
			if (!IsSimulationActive)
			{
				return;
			}
			objModuleWiper wiper = (objModuleWiper)nodeObj;
			float scale = DpiScale;
			// The panel sits 42 scaled px above the bottom and is 38 high, which leaves a 4 px
			// margin inside the extra 46 px added by GetNodeBounds.
			RectangleF panel = new RectangleF(rect.Left + 8f * scale, rect.Bottom - 42f * scale, rect.Width - 16f * scale, 38f * scale);
			// Any status value outside the listed cases falls through to a red "?" label instead
			// of throwing.
			OutputStates status = (OutputStates)wiper.Status;
			(string, Color) modeDisplay;
			switch (status)
			{
			case OutputStates.Off:
				modeDisplay = ("OFF", Color.SlateGray);
				break;
			case OutputStates.RunningSlow:
				modeDisplay = ("SLOW", Color.LawnGreen);
				break;
			case OutputStates.RunningFast:
				modeDisplay = ("FAST", Color.LawnGreen);
				break;
			case OutputStates.ParkSeek:
				modeDisplay = ("PARK SEEK", Color.YellowGreen);
				break;
			case OutputStates.Brake:
				modeDisplay = ("BRAKE", Color.Orange);
				break;
			case OutputStates.Washer:
				modeDisplay = ("WASHER", Color.DeepSkyBlue);
				break;
			case OutputStates.IntermittentWipe:
				modeDisplay = ("INT WIPE", Color.LawnGreen);
				break;
			case OutputStates.IntermittentWait:
				modeDisplay = ("INT WAIT", Color.YellowGreen);
				break;
			case OutputStates.PostWashWait:
				modeDisplay = ("WASH WAIT", Color.DeepSkyBlue);
				break;
			case OutputStates.PostWashWipe:
				modeDisplay = ("WASH WIPE", Color.DeepSkyBlue);
				break;
			case OutputStates.SingleSwipe:
				modeDisplay = ("SINGLE", Color.LawnGreen);
				break;
			default:
				modeDisplay = ("?", Color.Red);
				break;
			}
			var (modeText, modeColor) = modeDisplay;
			using Font headerFont = CustomFontLoader.GetCustomFont(9f * scale, FontStyle.Bold);
			using Font lampFont = CustomFontLoader.GetCustomFont(7f * scale, FontStyle.Bold);
			RectangleF headerRect = new RectangleF(panel.Left, panel.Top, panel.Width, 16f * scale);
			UI.NodeVisualSystem.Common.SimStatusGlyphs.DrawCenteredText(g, headerRect, modeText, modeColor, headerFont);
			(string Label, bool Lit)[] lamps = new (string, bool)[4]
			{
			("SLOW", wiper.SlowWiperOut > 0.5f),
			("FAST", wiper.FastWiperOut > 0.5f),
			("PARK", wiper.ParkWiperOut > 0.5f),
			("WASH", wiper.WasherPumpOut > 0.5f)
			};
			float gap = 4f * scale;
			// With four lamps there are three gaps. For example, with a panel 200 wide and a scale
			// of 1, each lamp is (200 - 12) / 4 = 47 wide.
			float lampWidth = (panel.Width - gap * (lamps.Length - 1)) / lamps.Length;
			// The lamps start 20 px down, below the 16 px header, leaving a 4 px gap.
			float lampTop = panel.Top + 20f * scale;
			float lampHeight = panel.Bottom - lampTop;
			for (int i = 0; i < lamps.Length; i++)
			{
				RectangleF lampRect = new RectangleF(panel.Left + i * (lampWidth + gap), lampTop, lampWidth, lampHeight);
				UI.NodeVisualSystem.Common.SimStatusGlyphs.DrawLamp(g, lampRect, lamps[i].Label, lamps[i].Lit, lampFont, scale);
			}
		}
	}
}
