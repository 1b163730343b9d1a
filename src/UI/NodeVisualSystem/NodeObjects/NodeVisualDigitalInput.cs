/*
 * Draws a digital input's node card and, while a simulation is active, lets the user set the
 * input's stimulus voltage from the card itself. GetNodeBounds grows the card by the height of the
 * control strip. Drawing and hit testing both derive the strip and its two buttons from that grown
 * size, through GetSimulationControlBounds and GetButtonRects, so the painted buttons and the
 * clickable areas line up. A click in the strip goes to SetVoltageFromPoint, which writes 0 V or
 * HighVoltage to the simulation stimuli under the object's ID. The next paint reads that voltage
 * back.
 */
using EVLAZA.Core;
using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EVLAZA.UI.NodeVisualSystem.NodeObjects
{
    /// <summary>
    /// Node card for a digital input, showing its source pin in the body and, while simulation
    /// runs, a SIM control with LOW (0 V) and HIGH (5 V) buttons at the bottom.
    /// </summary>
    public class NodeVisualDigitalInput : NodeVisualBase
    {
        /// <summary>
        /// Unscaled extra card height for the SIM strip; it is multiplied by DpiScale when
        /// GetNodeBounds adds it.
        /// </summary>
        private const float SimulationControlHeight = 38f;
        /// <summary>
        /// Voltage written by the HIGH button; the LOW button writes 0.
        /// </summary>
        private const float HighVoltage = 5f;

        public NodeVisualDigitalInput(PDMobjBaseClass obj)
        {
            NodeColor = Color.FromArgb(255, 200, 40);
            nodeObj = obj;
            offerContextMenu = false;
        }

        protected override string GetNodeTitleText()
        {
            return "[DIGITAL] " + nodeObj.Name;
        }

        protected override void DrawBodyExtras(Graphics g, RectangleF rect)
        {
            var input = (objDigitalInput)nodeObj;
            g.DrawString("PIN: " + input.GetFormattedSourcePin(), customFont12, NodeVisualTheme.NodeTextBrush, new PointF(displayX + 5, displayY + HeaderHeight + ComponentPadding));
        }

        public override SizeF GetNodeBounds(bool isCompact = false)
        {
            SizeF bounds = base.GetNodeBounds(isCompact);
            // Compact cards, and cards outside simulation, keep the base size, so the extra height
            // is added only when the strip is drawn.
            if (!isCompact && IsSimulationActive)
            {
                bounds.Height += SimulationControlHeight * DpiScale;
            }

            return bounds;
        }

        protected override void DrawSimulationControls(Graphics g, RectangleF rect)
        {
            if (!IsSimulationActive)
            {
                return;
            }

            var input = (objDigitalInput)nodeObj;
            // The current stimulus voltage decides which button is lit and what the readout shows.
            float volts = PDMApplicationCoordinator.Instance.SimulationService.Stimuli.GetDigitalVoltage(input.ObjectID);
            RectangleF bounds = GetSimulationControlBounds();
            float scale = DpiScale;
            GetButtonRects(bounds, out RectangleF lowRect, out RectangleF highRect);
            // HIGH is lit while the stimulus reaches the trip level, as the tutorial checks it.
            bool high = volts >= input.TripLevel;

            using (Font font = CustomFontLoader.GetCustomFont(8 * scale, FontStyle.Bold))
            using (SolidBrush textBrush = new SolidBrush(NodeVisualTheme.NodeText))
            using (SolidBrush activeBrush = new SolidBrush(NodeColor))
            using (SolidBrush activeTextBrush = new SolidBrush(Color.Black))
            using (Pen borderPen = new Pen(NodeVisualTheme.NodeBorder, 1 * scale))
            using (StringFormat centre = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                g.DrawString("SIM", font, textBrush, bounds.Left, bounds.Top + 5 * scale);
                // Exactly one button is filled: LOW below the trip level, HIGH at or above it.
                if (!high) g.FillRectangle(activeBrush, lowRect);
                if (high) g.FillRectangle(activeBrush, highRect);
                g.DrawRectangle(borderPen, lowRect.X, lowRect.Y, lowRect.Width, lowRect.Height);
                g.DrawRectangle(borderPen, highRect.X, highRect.Y, highRect.Width, highRect.Height);
                // The lit button's label turns black so it stands out against the filled node
                // colour.
                g.DrawString("LOW", font, high ? textBrush : activeTextBrush, lowRect, centre);
                g.DrawString("HIGH", font, high ? activeTextBrush : textBrush, highRect, centre);
                // The readout sits 34 scaled units from the strip's right edge, inside the 38
                // units GetButtonRects leaves free; 4.96 V shows as "5.0V".
                g.DrawString($"{volts:0.0}V", font, textBrush, bounds.Right - 34 * scale, bounds.Top + 5 * scale);
            }
        }

        public override SimulationNodeHitTarget HitTestSimulationControl(PointF worldPoint)
        {
            if (!IsSimulationActive)
            {
                return null;
            }

            RectangleF bounds = GetSimulationControlBounds();
            // Null means this card's simulation control was not hit.
            if (!bounds.Contains(worldPoint))
            {
                return null;
            }

            // The target covers the whole strip, not just the buttons; SetVoltageFromPoint ignores
            // points that miss both buttons, such as the SIM label.
            return new SimulationNodeHitTarget
            {
                Bounds = bounds,
                Cursor = Cursors.Hand,
                Handle = SetVoltageFromPoint
            };
        }

        private RectangleF GetSimulationControlBounds()
        {
            float scale = DpiScale;
            // GetNodeBounds() is called with isCompact false, so during simulation the height
            // includes SimulationControlHeight and the strip falls inside that added area.
            var rect = new RectangleF(new PointF(displayX, displayY), GetNodeBounds());
            // The strip is inset 8 units from each side and from the bottom, and is 24 units tall.
            // For a 200-wide card at scale 1 it spans X+8 to X+192 and Bottom-32 to Bottom-8.
            return new RectangleF(rect.Left + 8 * scale, rect.Bottom - 32 * scale, rect.Width - 16 * scale, 24 * scale);
        }

        /// <summary>
        /// The two buttons sit side by side after the 30-unit label, leaving 38 on the right for
        /// the voltage text.
        /// </summary>
        private void GetButtonRects(RectangleF bounds, out RectangleF lowRect, out RectangleF highRect)
        {
            float scale = DpiScale;
            // Each button gets half of what remains after 30 units for the label, 4 for the gap
            // and 38 for the readout. A 184-wide strip at scale 1 gives (184-72)/2 = 56, and the
            // floor of 1 stops a narrow card from producing zero or negative widths.
            float width = Math.Max(1, (bounds.Width - 72 * scale) / 2f);
            // The buttons sit 2 units inside the strip's top and bottom.
            lowRect = new RectangleF(bounds.Left + 30 * scale, bounds.Top + 2 * scale, width, bounds.Height - 4 * scale);
            highRect = new RectangleF(lowRect.Right + 4 * scale, lowRect.Top, width, lowRect.Height);
        }

        private void SetVoltageFromPoint(PointF point)
        {
            GetButtonRects(GetSimulationControlBounds(), out RectangleF lowRect, out RectangleF highRect);
            var stimuli = PDMApplicationCoordinator.Instance.SimulationService.Stimuli;
            // LOW is tested first; the rectangles never overlap, because HIGH starts 4 units past
            // LOW's right edge.
            if (lowRect.Contains(point))
            {
                stimuli.SetDigitalVoltage(nodeObj.ObjectID, 0f);
            }
            else if (highRect.Contains(point))
            {
                stimuli.SetDigitalVoltage(nodeObj.ObjectID, HighVoltage);
            }
        }
    }
}
