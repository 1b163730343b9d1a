using EVLAZA.Core;
using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using System.Drawing;
using System.Windows.Forms;

namespace EVLAZA.UI.NodeVisualSystem.NodeObjects
{
    /// <summary>
    /// Node card for a digital input, showing its source pin in the body and, while a simulation
    /// runs, a LOW / HIGH control that drives the input's simulated voltage.
    /// </summary>
    public class NodeVisualDigitalInput : NodeVisualBase
    {
        private const float SimulationControlHeight = 38f;

        /// <summary>
        /// The voltage a HIGH click sets; above the default 2.5 V trip level.
        /// </summary>
        private const float HighVolts = 5.0f;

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
            bool high = PDMApplicationCoordinator.Instance.SimulationService.Stimuli.GetDigitalVoltage(input.ObjectID) >= input.TripLevel;
            RectangleF bounds = GetSimulationControlBounds();
            float half = bounds.Width / 2f;
            DrawLevelButton(g, new RectangleF(bounds.Left, bounds.Top, half, bounds.Height), "LOW", !high);
            DrawLevelButton(g, new RectangleF(bounds.Left + half, bounds.Top, half, bounds.Height), "HIGH", high);
        }

        public override SimulationNodeHitTarget HitTestSimulationControl(PointF worldPoint)
        {
            if (!IsSimulationActive)
            {
                return null;
            }

            RectangleF bounds = GetSimulationControlBounds();
            if (!bounds.Contains(worldPoint))
            {
                return null;
            }

            // The left half sets LOW (0 V), the right half HIGH.
            return new SimulationNodeHitTarget
            {
                Bounds = bounds,
                Cursor = Cursors.Hand,
                Handle = point => PDMApplicationCoordinator.Instance.SimulationService.Stimuli.SetDigitalVoltage(
                    nodeObj.ObjectID, point.X >= bounds.Left + bounds.Width / 2f ? HighVolts : 0f)
            };
        }

        /// <summary>
        /// The strip is inset 8 on each side and is 24 tall, with its top 32 above the bottom, all
        /// scaled, as on the analog input.
        /// </summary>
        private RectangleF GetSimulationControlBounds()
        {
            float scale = DpiScale;
            var rect = new RectangleF(new PointF(displayX, displayY), GetNodeBounds());
            return new RectangleF(rect.Left + 8 * scale, rect.Bottom - 32 * scale, rect.Width - 16 * scale, 24 * scale);
        }

        private void DrawLevelButton(Graphics g, RectangleF box, string label, bool active)
        {
            float scale = DpiScale;
            using (Font font = CustomFontLoader.GetCustomFont(8 * scale, FontStyle.Bold))
            using (SolidBrush backBrush = new SolidBrush(active ? NodeColor : NodeVisualTheme.ContextBack))
            using (SolidBrush textBrush = new SolidBrush(active ? Color.Black : NodeVisualTheme.NodeText))
            using (Pen borderPen = new Pen(NodeVisualTheme.NodeBorder, 1 * scale))
            using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                g.FillRectangle(backBrush, box);
                g.DrawRectangle(borderPen, box.X, box.Y, box.Width, box.Height);
                g.DrawString(label, font, textBrush, box, format);
            }
        }
    }
}
