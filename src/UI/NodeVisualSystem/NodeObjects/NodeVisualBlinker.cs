/*
 * Draws the blinker node with its own colour and title, no body extras and no context menu. During
 * simulation it adds a status row: left and right arrows, each lit when LeftOut or RightOut is
 * above 0.5, and a centred mode label taken from the object's Status.
 */
using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using EVLAZA.UI.NodeVisualSystem.Common;

namespace EVLAZA.UI.NodeVisualSystem.NodeObjects
{
    /// <summary>
    /// Simulation feedback for objModuleBlinker. The status is categorical, so the
    /// badge renders a mode label and a pair of L/R indicator lamps.
    /// </summary>
    public class NodeVisualBlinker : NodeVisualBase
    {
        private const float SimStatusHeight = 30f;

        public NodeVisualBlinker(PDMobjBaseClass obj) : base()
        {
            NodeColor = Color.FromArgb(192, 255, 0);
            this.nodeObj = obj;
            offerContextMenu = false;
        }

        protected override string GetNodeTitleText()
        {
            return "[BLINKER] " + nodeObj.Name;
        }

        protected override void DrawBodyExtras(Graphics g, RectangleF rect)
        {
        }

        /// <summary>
        /// The row height is added only in non-compact mode during simulation, scaled by DpiScale.
        /// </summary>
        public override SizeF GetNodeBounds(bool isCompact = false)
        {
            SizeF bounds = base.GetNodeBounds(isCompact);
            if (!isCompact && IsSimulationActive)
            {
                bounds.Height += SimStatusHeight * DpiScale;
            }

            return bounds;
        }

        protected override void DrawSimulationControls(Graphics g, RectangleF nodeRect)
        {
            if (!IsSimulationActive) return;

            var blinker = (objModuleBlinker)nodeObj;
            float scale = DpiScale;

            // The row geometry matches the other simulation status rows: inset 8·scale on each
            // side, 26·scale above the bottom, 22·scale tall.
            RectangleF rowRect = new RectangleF(
                nodeRect.Left  + 8  * scale,
                nodeRect.Bottom - 26 * scale,
                nodeRect.Width  - 16 * scale,
                22 * scale);

            float gap      = 18f * scale;   // room for an arrow glyph on each side
            // Arrow height is capped at 16·scale and centred vertically in the row.
            float lampSize = Math.Min(rowRect.Height, 16f * scale);
            float lampY    = rowRect.Top + (rowRect.Height - lampSize) / 2f;

            bool leftOn  = blinker.LeftOut  > 0.5f;
            bool rightOn = blinker.RightOut > 0.5f;
            // The boolean after the rectangle picks the left-pointing arrow; the next one says
            // whether it is lit.
            SimStatusGlyphs.DrawArrow(g, new RectangleF(rowRect.Left, lampY, gap, lampSize),   true,  leftOn,  scale);
            SimStatusGlyphs.DrawArrow(g, new RectangleF(rowRect.Right - gap, lampY, gap, lampSize), false, rightOn, scale);

            // Status is cast to OutputStates; any value outside the listed states shows "?" in
            // red.
            var status = (objModuleBlinker.OutputStates)blinker.Status;
            (string label, Color color) = status switch
            {
                objModuleBlinker.OutputStates.Off             => ("OFF",        Color.SlateGray),
                objModuleBlinker.OutputStates.LeftFlashing    => ("LEFT",       Color.LawnGreen),
                objModuleBlinker.OutputStates.RightFlashing   => ("RIGHT",      Color.LawnGreen),
                objModuleBlinker.OutputStates.HazardsFlashing => ("HAZARD",     Color.Orange),
                objModuleBlinker.OutputStates.FastModeActive  => ("FAST FLASH", Color.Yellow),
                objModuleBlinker.OutputStates.Fault           => ("FAULT",      Color.Red),
                _                                             => ("?",          Color.Red),
            };

            // The label fills the space between the two arrows; at scale 1 with a row width of 184
            // that is 184 − 36 = 148.
            RectangleF labelRect = new RectangleF(rowRect.Left + gap, rowRect.Top, rowRect.Width - gap * 2, rowRect.Height);
            using (Font font = CustomFontLoader.GetCustomFont(9f * scale, FontStyle.Bold))
            {
                SimStatusGlyphs.DrawCenteredText(g, labelRect, label, color, font);
            }
        }
    }
}
