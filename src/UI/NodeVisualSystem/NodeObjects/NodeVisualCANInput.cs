/*
 * Renders a CAN input variable node. During simulation it offers a slider whose range comes from
 * SimulationCANValueRangeCalculator. The shown value is the variable's output 1 when the parent
 * message's stimulus is marked received, and otherwise the variable's own stimulus. Dragging first
 * marks the parent message missing and then writes the variable stimulus, which makes the slider
 * value the one displayed. Drawing and hit testing do nothing unless nodeObj is an
 * objCANInputVariable.
 */
using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using EVLAZA.Core;
using EVLAZA.Core.Simulation;
using System.Windows.Forms;

namespace EVLAZA.UI.NodeVisualSystem.NodeObjects
{
    public class NodeVisualCANInput : NodeVisualBase
    {

        private const float SimulationControlHeight = 38f;
        public NodeVisualCANInput(PDMobjBaseClass obj) : base()
        {
            NodeColor = Color.FromArgb(49, 255, 0);
            this.nodeObj = obj;
            offerContextMenu = false;

        }
        protected override string GetNodeTitleText()
        {
            return "[CANINPUT] " + nodeObj.Name;
        }

        protected override void DrawBodyExtras(Graphics g, System.Drawing.RectangleF rect)
        {

        }

        /// <summary>
        /// The strip height is added only in non-compact mode during simulation, scaled by
        /// DpiScale.
        /// </summary>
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
            if (!IsSimulationActive) return;
            if (nodeObj is not objCANInputVariable canVar) return;

            float value = GetDisplayedSimulationValue(canVar);
            DrawValueSlider(g, canVar, value);
        }

        public override SimulationNodeHitTarget HitTestSimulationControl(PointF worldPoint)
        {
            if (!IsSimulationActive || nodeObj is not objCANInputVariable) return null;
            RectangleF bounds = GetSimulationControlBounds();
            if (!bounds.Contains(worldPoint)) return null;
            return new SimulationNodeHitTarget
            {
                Bounds = bounds,
                Cursor = Cursors.Hand,
                Handle = SetValueFromPoint
            };
        }

        private RectangleF GetSimulationControlBounds()
        {
            float scale = DpiScale;
            var rect = new RectangleF(new PointF(displayX, displayY), GetNodeBounds());
            // The strip is inset 8·scale on each side, starts 32·scale above the bottom and is
            // 24·scale tall, inside the added 38·scale.
            return new RectangleF(rect.Left + 8 * scale, rect.Bottom - 32 * scale, rect.Width - 16 * scale, 24 * scale);
        }

        private void SetValueFromPoint(PointF point)
        {
            RectangleF bounds = GetSimulationControlBounds();
            // The 54/92 offsets must stay equal to those in DrawValueSlider, so a click lands on
            // the value the thumb shows.
            float sliderLeft = bounds.Left + 54 * DpiScale;
            float sliderWidth = Math.Max(1, bounds.Width - 92 * DpiScale);
            float ratio = Math.Max(0, Math.Min(1, (point.X - sliderLeft) / sliderWidth));

            if (nodeObj is not objCANInputVariable canVar) return;
            // The clamped 0–1 ratio is mapped into the variable's output range through
            // FromUnitInterval.
            var range = SimulationCANValueRangeCalculator.GetOutputRange(canVar);
            // The parent frame is cleared before the value is set, so GetDisplayedSimulationValue
            // falls through to the variable stimulus just written.
            ClearParentFrameStimulus(canVar);
            PDMApplicationCoordinator.Instance.SimulationService.Stimuli
                .SetCANInputVariableValue(canVar.ObjectID, range.FromUnitInterval(ratio));
        }

        private static float GetDisplayedSimulationValue(objCANInputVariable canVar)
        {
            var coordinator = PDMApplicationCoordinator.Instance;
            // Output 1 is used only when the parent is a message whose stimulus reports received;
            // any other parent, or none, uses the variable stimulus.
            if (coordinator.Repository.GetParentOf(canVar.ObjectID) is objCANInputMessage message &&
                coordinator.SimulationService.Stimuli.GetCANInputMessageStimulus(message.ObjectID).Received)
            {
                return canVar.GetOutputValue(1);
            }

            return coordinator.SimulationService.Stimuli.GetCANInputVariableStimulus(canVar.ObjectID).Value;
        }

        private static void ClearParentFrameStimulus(objCANInputVariable canVar)
        {
            var coordinator = PDMApplicationCoordinator.Instance;
            if (coordinator.Repository.GetParentOf(canVar.ObjectID) is objCANInputMessage message)
            {
                coordinator.SimulationService.Stimuli.SetCANInputMessageMissing(message.ObjectID);
            }
        }

        private void DrawValueSlider(Graphics g, objCANInputVariable canVar, float value)
        {
            RectangleF bounds = GetSimulationControlBounds();
            float scale = DpiScale;
            float sliderLeft = bounds.Left + 54 * scale;
            float sliderTop = bounds.Top + 12 * scale;
            float sliderWidth = Math.Max(1, bounds.Width - 92 * scale);
            var range = SimulationCANValueRangeCalculator.GetOutputRange(canVar);
            // The value is snapped to the range before placing the thumb, so the thumb and the
            // text both show the snapped value.
            value = range.Snap(value);
            float thumbX = sliderLeft + range.ToUnitInterval(value) * sliderWidth;

            using (Font font = CustomFontLoader.GetCustomFont(8 * scale, FontStyle.Bold))
            using (SolidBrush textBrush = new SolidBrush(NodeVisualTheme.NodeText))
            using (Pen trackPen = new Pen(Color.FromArgb(180, NodeColor), 3 * scale))
            using (SolidBrush thumbBrush = new SolidBrush(NodeColor))
            using (Pen borderPen = new Pen(NodeVisualTheme.NodeBorder, 1 * scale))
            {
                g.DrawString("SIM Val", font, textBrush, bounds.Left, bounds.Top + 2 * scale);
                g.DrawLine(trackPen, sliderLeft, sliderTop, sliderLeft + sliderWidth, sliderTop);
                g.FillEllipse(thumbBrush, thumbX - 5 * scale, sliderTop - 5 * scale, 10 * scale, 10 * scale);
                g.DrawEllipse(borderPen, thumbX - 5 * scale, sliderTop - 5 * scale, 10 * scale, 10 * scale);
                g.DrawString(FormatValue(value), font, textBrush, bounds.Right - 36 * scale, bounds.Top + 2 * scale);
            }
        }

        private static string FormatValue(float value)
        {
            // Magnitudes of 100 or more are shown without decimals and smaller ones with up to
            // three; for example 123.4 gives "123" and 1.23456 gives "1.235".
            return Math.Abs(value) >= 100 ? $"{value:0}" : $"{value:0.###}";
        }

    }
}
