/*
 * During simulation, adds a status row to a bidirectional-motor node with a state word and two
 * lamps, all read from the motor's output values. Outputs 0 and 1 drive the "MOTOR" and "RELAY"
 * lamps; 2, 3, 5 and 6 give running, direction, stalled and fault. Output 4 is not read. Each
 * output counts as on above 0.5. The node colour and title are left to the base class, since the
 * constructor only sets nodeObj.
 */
using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using EVLAZA.UI.NodeVisualSystem.Common;

namespace EVLAZA.UI.NodeVisualSystem.NodeObjects
{
    /// <summary>
    /// Simulation feedback for objBiDirMotor. The body strip adds a compact status row.
    /// </summary>
    public class NodeVisualBiDirMotor : NodeVisualBase
    {
        private const float SimStatusHeight = 30f;

        public NodeVisualBiDirMotor(PDMobjBaseClass obj) : base()
        {
            nodeObj = obj;
        }

        /// <summary>
        /// The row height is added only in non-compact mode during simulation; at a DpiScale of 2
        /// that adds 60.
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

            var motor = (objBiDirMotor)nodeObj;
            float scale = DpiScale;

            // The row is inset 8·scale on each side, starts 26·scale above the bottom and is
            // 22·scale tall, inside the 30·scale added by GetNodeBounds.
            RectangleF rowRect = new RectangleF(
                nodeRect.Left  + 8  * scale,
                nodeRect.Bottom - 26 * scale,
                nodeRect.Width  - 16 * scale,
                22 * scale);

            bool motorFwd  = motor.GetOutputValue(0) > 0.5f;
            bool motorRev  = motor.GetOutputValue(1) > 0.5f;
            bool running2  = motor.GetOutputValue(2) > 0.5f;
            bool motorDir  = motor.GetOutputValue(3) > 0.5f;
            bool stalled   = motor.GetOutputValue(5) > 0.5f;
            bool fault     = motor.GetOutputValue(6) > 0.5f;

            // FAULT takes priority over STALL over running state over STOPPED.
            string stateText;
            Color stateColor;
            if (fault)
            {
                stateText  = "FAULT";  stateColor = Color.Red;
            }
            else if (stalled)
            {
                stateText  = "STALL";  stateColor = Color.OrangeRed;
            }
            else if (running2)
            {
                (stateText, stateColor) = motorDir
                    ? ("RUN FWD", Color.LawnGreen)
                    : ("RUN REV", Color.LawnGreen);
            }
            else
            {
                stateText  = "STOPPED";
                stateColor = Color.SlateGray;
            }

            using (Font stateFont    = CustomFontLoader.GetCustomFont(9f * scale, FontStyle.Bold))
            using (Font indicatorFont = CustomFontLoader.GetCustomFont(7f * scale, FontStyle.Bold))
            {
                float indW = 44f * scale;
                float gap  = 4f  * scale;
                // The state text gets the row width minus two lamp widths and two gaps; at scale 1
                // with a row width of 184 that leaves 184 − 96 = 88.
                RectangleF stateRect = new RectangleF(
                    rowRect.Left, rowRect.Top,
                    rowRect.Width - (indW + gap) * 2f, rowRect.Height);
                SimStatusGlyphs.DrawCenteredText(g, stateRect, stateText, stateColor, stateFont);

                // Lamp height is capped at 16·scale and centred vertically in the row.
                float lampH = Math.Min(rowRect.Height, 16f * scale);
                float lampY = rowRect.Top + (rowRect.Height - lampH) / 2f;
                // The MOTOR lamp sits one lamp and one gap in from the right edge and shows output
                // 0; the RELAY lamp is flush right and shows output 1.
                SimStatusGlyphs.DrawLamp(g,
                    new RectangleF(rowRect.Right - indW * 2f - gap, lampY, indW, lampH),
                    "MOTOR", motorFwd, indicatorFont, scale);
                SimStatusGlyphs.DrawLamp(g,
                    new RectangleF(rowRect.Right - indW, lampY, indW, lampH),
                    "RELAY", motorRev, indicatorFont, scale);
            }
        }
    }
}
