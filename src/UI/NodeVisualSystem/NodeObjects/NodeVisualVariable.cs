/*
 * Draws a graph-editor node for a PDM variable and, while a simulation runs, lets the user drive
 * that variable's input. ResolveSourceKind sorts the wrapped variable into one of three cases: fed
 * by a keypad button, by a CAN input variable, or by another object's output link. It caches a
 * kind, title, colour and mode text for that case, and each drawing override calls
 * EnsureTriggerResolved first so a failed classification is tried again on later draws. Title,
 * body, pop-out and simulation strip all branch on the cached kind, while broken-link checks query
 * the variable afresh each time. For CAN and keypad sources the node grows to hold a simulation
 * strip whose geometry is shared by drawing, hit testing and click handling.
 */
using EVLAZA.PDMObjects;
using EVLAZA.Core;
using EVLAZA.Core.Simulation;
using EVLAZA.NodeLibrary;
using EVLAZA.UI.VisualElements;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace EVLAZA.UI.NodeVisualSystem.NodeObjects
{
    public class NodeVisualVariable : NodeVisualBase
    {
        /// <summary>
        /// Unscaled height of the simulation strip; callers multiply it by DpiScale, so at a scale
        /// of 1.5 the node grows by 57 units.
        /// </summary>
        private const float SimulationControlHeight = 38f;
        public bool IsPlainVariable => sourceKind == VariableSourceKind.PlainVariable;
        public bool IsFromCANVariable => sourceKind == VariableSourceKind.FromCANVariable;
        public bool IsFromKeypadButton => sourceKind == VariableSourceKind.FromKeypadButton;
        private string displayName = "";
        /// <summary>
        /// Second line of the body for keypad sources, and a status word for the other cases;
        /// ResolveSourceKind rewrites it on every pass.
        /// </summary>
        private string StateModeText = "NN";

        /// <summary>
        /// Cached classification from ResolveSourceKind; it becomes Unknown only when the wrapped
        /// object is not an objVariable.
        /// </summary>
        private VariableSourceKind sourceKind = VariableSourceKind.PlainVariable;
        private NodeHistogram histogram;
        /// <summary>
        /// Holds the keypad for button sources, the CAN input variable for CAN sources, or the
        /// linked source object for plain variables.
        /// </summary>
        private object triggerSource;
        /// <summary>
        /// The keypad and button fields are filled only for keypad sources and are cleared at the
        /// start of every resolve pass.
        /// </summary>
        private objCANKeyPad triggerKeypad;
        private objCANKeyPadButton triggerKeypadButton;
        /// <summary>
        /// True while classification has not yet succeeded, so the draw methods keep retrying it.
        /// </summary>
        private bool needsTriggerResolve;

        public NodeVisualVariable(PDMobjBaseClass obj)
        {
            nodeObj = obj;
            NodeColor = Color.LightGray;
            offerContextMenu = true;
            // Resolution runs before the histogram is built so the trace colour below picks up the
            // colour chosen for the resolved kind rather than the LightGray default.
            needsTriggerResolve = !ResolveSourceKind();
            histogram = new NodeHistogram(new RectangleF(0, 0, 100, 100), false, true)
            {
                TraceColor = NodeColor
            };

            // The trace scale starts at 0 to 1 with no unit label.
            histogram.SetMinMax(0.0f, 1.0f);
            histogram.SetUnit("");

        }

        /// <summary>
        /// After one success the cached kind, name, colour and trigger fields stay as they are;
        /// only a failed pass is repeated on the next draw.
        /// </summary>
        private void EnsureTriggerResolved()
        {
            if (!needsTriggerResolve)
                return;
            if (ResolveSourceKind())
                needsTriggerResolve = false;
        }

        /// <summary>
        /// Re-reads the variable's links on every call instead of trusting the cached fields, so a
        /// link removed after resolution still shows as broken. Plain and Unknown kinds both defer
        /// to the variable's own IsValueSourceBroken check.
        /// </summary>
        private bool IsSourceBrokenNow(objVariable v)
        {
            switch (sourceKind)
            {
                case VariableSourceKind.FromKeypadButton:
                {
                    var (keyPad, btn) = v.GetKeyPadAndButton();
                    return keyPad == null || btn == null;
                }

                case VariableSourceKind.FromCANVariable:
                {
                    var (canMsg, canVar) = v.GetCANMessageAndVariable();
                    return canMsg == null || canVar == null;
                }

                case VariableSourceKind.Unknown:
                default:
                    return v.IsValueSourceBroken();
            }
        }

        /// <summary>
        /// Tries the sources in a fixed order: keypad button, then CAN message and variable, then
        /// any linked output. The first complete pair wins, so a variable with both a button and a
        /// CAN link is shown as a button. Returns false for a non-variable object or when no source
        /// is found, which leaves needsTriggerResolve set.
        /// </summary>
        private bool ResolveSourceKind()
        {
            if (nodeObj is not objVariable v)
            {
                sourceKind = VariableSourceKind.Unknown;
                displayName = "[VARIABLE] (invalid object)";
                NodeColor = Color.Gray;
                StateModeText = "Invalid";
                return false;
            }

            // Clear earlier trigger references so a re-resolve never keeps a keypad from a
            // previous classification.
            triggerKeypad = null;
            triggerKeypadButton = null;
            triggerSource = null;
            sourceKind = VariableSourceKind.Unknown;

            var (keyPad, btn) = v.GetKeyPadAndButton();
            if (keyPad != null && btn != null)
            {
                sourceKind = VariableSourceKind.FromKeypadButton;
                triggerKeypad = keyPad;
                triggerKeypadButton = btn;
                triggerSource = keyPad;
                displayName = "[BUTTON] " + v.Name;
                NodeColor = Color.Magenta;
                // A missing ValueSource counts as mode 0. Above 2 the text shifts the number down
                // by one; for example, OutputLinkID 3 gives "TRUE When In State 2".
                int curMode = v.ValueSource?.OutputLinkID ?? 0;
                StateModeText = curMode switch
                {
                    0 => "Output is Button State",
                    1 => "TRUE When In State 0 - OFF",
                    2 => "TRUE When In State 1 - ON",
                    _ => $"TRUE When In State {curMode - 1}",
                };
                return true;
            }

            var (canMsg, canVar) = v.GetCANMessageAndVariable();
            if (canMsg != null && canVar != null)
            {
                sourceKind = VariableSourceKind.FromCANVariable;
                // X3 pads the CAN ID to at least three hex digits, so ID 26 becomes "0x01A", and
                // the title reads like "[CAN 0x01A] Name (start:length)".
                string idHex = $"0x{canMsg.CANID:X3}";
                displayName = $"[CAN {idHex}] {canVar.Name} ({canVar.StartBit}:{canVar.BitLength})";
                NodeColor = Color.Goldenrod;
                triggerSource = canVar;
                StateModeText = "From CAN Variable";
                return true;
            }

            var (sourceObj, link) = v.GetValueSourceObjectAndLink();
            if (sourceObj != null && link != null)
            {
                sourceKind = VariableSourceKind.PlainVariable;
                triggerSource = sourceObj;
                displayName = "[VARIABLE] from " + sourceObj.Name;
                NodeColor = Color.LightBlue;
                StateModeText = "From Source";
                return true;
            }

            // With no source found the kind is still PlainVariable, not Unknown, so the body and
            // pop-out use the plain-variable paths.
            sourceKind = VariableSourceKind.PlainVariable;
            displayName = "[VARIABLE] (no source)";
            NodeColor = Color.Gray;
            StateModeText = "No Trigger Source";
            return false;
        }
        
        /// <summary>
        /// The broken-link check comes first, so even a node cached as a button or CAN source shows
        /// "BROKEN LINK" once its live link is gone.
        /// </summary>
        protected override string GetNodeTitleText() {
            EnsureTriggerResolved();

            if (nodeObj is objVariable variableObject)
            {
                if (IsSourceBrokenNow(variableObject))
                    return "BROKEN LINK";
            }

            if (sourceKind == VariableSourceKind.FromKeypadButton || sourceKind == VariableSourceKind.FromCANVariable){
                return displayName;
            }

            
            // Plain variables rebuild the title from the current source object on each call rather
            // than using the cached displayName.
            if (nodeObj is objVariable v){
                var src = v.GetValueSourceObjectAndLink().obj;
                if (src != null) return "[VARIABLE] from " + src.Name;
            }
            return "BROKEN LINK";
        }

        // ============================================================
        //  BODY DRAWING
        // ============================================================
        protected override void DrawBodyExtras(Graphics g, RectangleF rect)
        {
            EnsureTriggerResolved();

            if (nodeObj is not objVariable v)
                return;


            // The state text starts 20 units above the body bottom and is 40 tall, so it may run
            // past the body edge. While simulating it sits above the SIM control strip.
            RectangleF stateTileRect = new RectangleF(
                rect.Left + 4,
                rect.Bottom - 20 - (IsSimulationActive && CanDrawSimulationControl() ? SimulationControlHeight * DpiScale : 0),
                rect.Width,
                40
            );
            using var sf = new StringFormat
            {
                Alignment = StringAlignment.Near,
                LineAlignment = StringAlignment.Near
            };

            {
                // A broken source replaces the whole body with a red notice and returns before the
                // per-kind text is drawn.
                if (IsSourceBrokenNow(v))
                {

                    using var txtBrushRed = new SolidBrush(Color.Red);
                    using var font = CustomFontLoader.GetCustomFont(8f, FontStyle.Bold);
                    g.DrawString("SOURCE NOT SET", font, txtBrushRed, stateTileRect, sf);
                    return;
                }

                using var textBrush = new SolidBrush(NodeVisualTheme.NodeText);

                switch (sourceKind)
                {
                    case VariableSourceKind.FromKeypadButton:
                        DrawKeypadBody(g, v, stateTileRect, sf, textBrush);
                        break;

                    case VariableSourceKind.FromCANVariable:
                        DrawCANBody(g, v, stateTileRect, sf, textBrush);
                        break;

                    // PlainVariable has no case of its own and reaches DrawPlainBody through the
                    // default branch.
                    case VariableSourceKind.Unknown:
                    default:
                        DrawPlainBody(g, v, stateTileRect, sf, textBrush);
                        break;
                }
            }
        }

        /// <summary>
        /// Shows the name of the output link feeding the variable, or "No Source" when either the
        /// object or the link is missing.
        /// </summary>
        private void DrawPlainBody(Graphics g, objVariable v, RectangleF stateTileRect, StringFormat sf, Brush textBrush)
        {
            var (srcObj, link) = v.GetValueSourceObjectAndLink();
            using var font = CustomFontLoader.GetCustomFont(8f, FontStyle.Bold);
            if (srcObj != null && link != null)
            {
                g.DrawString(
                    link.OutputLinkName,
                    font,
                    textBrush,
                    stateTileRect,
                    sf
                );
            }
            else
            {
                g.DrawString(
                    "No Source",
                    font,
                    textBrush,
                    stateTileRect,
                    sf
                );
            }
        }

        /// <summary>
        /// If the CAN pair cannot be read, this falls back to the value-source link name, and then
        /// to the literal "CAN Source".
        /// </summary>
        private void DrawCANBody(Graphics g, objVariable v, RectangleF stateTileRect, StringFormat sf, Brush textBrush)
        {
            var (canMsg, canVar) = v.GetCANMessageAndVariable();
            string displayText;

            if (canMsg != null && canVar != null)
            {
                displayText = "CAN Var: " + canVar.Name;
            }
            else
            {
                var (_, link) = v.GetValueSourceObjectAndLink();
                displayText = link?.OutputLinkName ?? "CAN Source";
            }

            using var font = CustomFontLoader.GetCustomFont(8f, FontStyle.Bold);
            g.DrawString(
                displayText,
                font,
                textBrush,
                stateTileRect,
                sf
            );
        }

        /// <summary>
        /// Keypad bodies show the mode text cached by ResolveSourceKind, not a value read live from
        /// the variable.
        /// </summary>
        private void DrawKeypadBody(Graphics g, objVariable v, RectangleF stateTileRect, StringFormat sf, Brush textBrush)
        {
            using var font = CustomFontLoader.GetCustomFont(8f, FontStyle.Bold);
            g.DrawString(
                StateModeText,
                font,
                textBrush,
                stateTileRect,
                sf
            );
        }

        /// <summary>
        /// The extra strip height is added only in the full layout and only for kinds that have a
        /// simulation control, so the compact size is unchanged.
        /// </summary>
        public override SizeF GetNodeBounds(bool isCompact = false)
        {
            SizeF bounds = base.GetNodeBounds(isCompact);
            if (!isCompact && IsSimulationActive && CanDrawSimulationControl())
                bounds.Height += SimulationControlHeight * DpiScale;

            return bounds;
        }

        protected override void DrawSimulationControls(Graphics g, RectangleF rect)
        {
            EnsureTriggerResolved();

            if (!IsSimulationActive || !CanDrawSimulationControl())
                return;

            // CAN sources draw a value slider. Keypad sources draw the current stimulus state of
            // the cached button, looked up by its ObjectID.
            if (sourceKind == VariableSourceKind.FromCANVariable && nodeObj is objVariable variable)
            {
                var (_, canVar) = variable.GetCANMessageAndVariable();
                if (canVar == null)
                    return;

                float value = GetDisplayedCANSimulationValue(canVar);
                DrawValueSlider(g, "SIM Val", canVar, value);
            }
            else if (sourceKind == VariableSourceKind.FromKeypadButton && triggerKeypadButton != null)
            {
                int state = PDMApplicationCoordinator.Instance.SimulationService.Stimuli
                    .GetKeypadButtonStimulus(triggerKeypadButton.ObjectID).State;
                DrawKeypadStateControl(g, triggerKeypadButton, state);
            }
        }

        /// <summary>
        /// Returns null unless a simulation runs, the kind has a control, and the point lies inside
        /// the strip. On a hit, the returned handle passes the click point to
        /// HandleSimulationControl.
        /// </summary>
        public override SimulationNodeHitTarget HitTestSimulationControl(PointF worldPoint)
        {
            EnsureTriggerResolved();

            if (!IsSimulationActive || !CanDrawSimulationControl())
                return null;

            RectangleF control = GetSimulationControlBounds();
            if (!control.Contains(worldPoint))
                return null;

            return new SimulationNodeHitTarget
            {
                Bounds = control,
                Cursor = Cursors.Hand,
                Handle = HandleSimulationControl
            };
        }

        private bool CanDrawSimulationControl()
        {
            return sourceKind == VariableSourceKind.FromCANVariable || sourceKind == VariableSourceKind.FromKeypadButton;
        }

        /// <summary>
        /// GetNodeBounds is called with its non-compact default, so the body already includes the
        /// strip height. The strip is inset 8 units on each side, 24 tall, and ends 8 units above
        /// the body bottom, all scaled by DPI. A 200-wide body at scale 1 gives a strip 184 wide.
        /// </summary>
        private RectangleF GetSimulationControlBounds()
        {
            float dpiScale = DpiScale;
            RectangleF body = new RectangleF(new PointF(displayX, displayY), GetNodeBounds());
            return new RectangleF(
                body.Left + 8 * dpiScale,
                body.Bottom - 32 * dpiScale,
                body.Width - 16 * dpiScale,
                24 * dpiScale);
        }

        private void HandleSimulationControl(PointF point)
        {
            if (sourceKind == VariableSourceKind.FromCANVariable && nodeObj is objVariable variable)
            {
                var (_, canVar) = variable.GetCANMessageAndVariable();
                if (canVar == null)
                    return;

                RectangleF control = GetSimulationControlBounds();
                float dpiScale = DpiScale;
                // The track offsets of 54 and 92 must match DrawValueSlider so a click lands where
                // the thumb is drawn. Math.Max keeps the width at least 1 to avoid dividing by
                // zero. For example, a strip at Left 100 and 184 wide gives a track from 154, 92
                // wide, so a click at X 200 gives (200-154)/92 = 0.5.
                float trackLeft = control.Left + 54 * dpiScale;
                float trackWidth = Math.Max(1, control.Width - 92 * dpiScale);
                // The fraction is clamped to 0 to 1, so clicks on the label or value text pick the
                // track ends.
                float fraction = Math.Max(0, Math.Min(1, (point.X - trackLeft) / trackWidth));
                SimulationCANValueRange range = SimulationCANValueRangeCalculator.GetOutputRange(canVar);
                // The parent message stimulus is set to missing before the variable value is
                // written. GetDisplayedCANSimulationValue reads the per-variable stimulus only
                // when the parent frame is not marked as received.
                ClearParentFrameStimulus(canVar);
                PDMApplicationCoordinator.Instance.SimulationService.Stimuli
                    .SetCANInputVariableValue(canVar.ObjectID, range.FromUnitInterval(fraction));
            }
            else if (sourceKind == VariableSourceKind.FromKeypadButton && triggerKeypadButton != null)
            {
                // Each click moves the button stimulus on through its NumStates states.
                PDMApplicationCoordinator.Instance.SimulationService.Stimuli
                    .CycleKeypadButtonState(triggerKeypadButton.ObjectID, triggerKeypadButton.NumStates);
            }
        }

        private void DrawValueSlider(Graphics g, string label, objCANInputVariable canVar, float value)
        {
            RectangleF control = GetSimulationControlBounds();
            float dpiScale = DpiScale;
            float trackLeft = control.Left + 54 * dpiScale;
            float trackY = control.Top + 12 * dpiScale;
            float trackWidth = Math.Max(1, control.Width - 92 * dpiScale);
            SimulationCANValueRange range = SimulationCANValueRangeCalculator.GetOutputRange(canVar);
            // The value is snapped to the range first, so the thumb position and the printed
            // number agree.
            value = range.Snap(value);
            float thumbX = trackLeft + range.ToUnitInterval(value) * trackWidth;

            using var font = CustomFontLoader.GetCustomFont(8f * dpiScale, FontStyle.Bold);
            using var textBrush = new SolidBrush(NodeVisualTheme.NodeText);
            using var pen = new Pen(Color.FromArgb(180, NodeColor), 3f * dpiScale);
            using var thumbBrush = new SolidBrush(NodeColor);
            using var thumbPen = new Pen(NodeVisualTheme.NodeBorder, 1f * dpiScale);

            g.DrawString(label, font, textBrush, control.Left, control.Top + 2 * dpiScale);
            g.DrawLine(pen, trackLeft, trackY, trackLeft + trackWidth, trackY);
            // The thumb is a circle 10 units across, centred on the track at thumbX.
            g.FillEllipse(thumbBrush, thumbX - 5 * dpiScale, trackY - 5 * dpiScale, 10 * dpiScale, 10 * dpiScale);
            g.DrawEllipse(thumbPen, thumbX - 5 * dpiScale, trackY - 5 * dpiScale, 10 * dpiScale, 10 * dpiScale);
            g.DrawString(FormatCANValue(value), font, textBrush, control.Right - 36 * dpiScale, control.Top + 2 * dpiScale);
        }

        /// <summary>
        /// If the parent CAN input message's stimulus is marked received, the value comes from the
        /// variable's own output calculation. Otherwise, including when the parent is not a CAN
        /// input message, it comes from the per-variable stimulus.
        /// </summary>
        private static float GetDisplayedCANSimulationValue(objCANInputVariable canVar)
        {
            PDMApplicationCoordinator coordinator = PDMApplicationCoordinator.Instance;
            objCANInputMessage parentVariableMsg = coordinator.Repository.GetParentOf(canVar.ObjectID) as objCANInputMessage;
            if (parentVariableMsg != null)
            {
                bool isFrameRunning = coordinator.SimulationService.Stimuli.GetCANInputMessageStimulus(parentVariableMsg.ObjectID).Received;
                if (isFrameRunning)
                    return canVar.GetOutputValue(1);
            }

            return coordinator.SimulationService.Stimuli.GetCANInputVariableStimulus(canVar.ObjectID).Value;
        }

        private static void ClearParentFrameStimulus(objCANInputVariable canVar)
        {
            PDMApplicationCoordinator coordinator = PDMApplicationCoordinator.Instance;
            objCANInputMessage parentVariableMsg = coordinator.Repository.GetParentOf(canVar.ObjectID) as objCANInputMessage;
            if (parentVariableMsg != null)
                coordinator.SimulationService.Stimuli.SetCANInputMessageMissing(parentVariableMsg.ObjectID);
        }

        /// <summary>
        /// Values of magnitude 100 or more are shown with no decimals, so 123.456 becomes "123".
        /// Smaller ones keep up to three decimals with trailing zeros dropped, so 12.34567 becomes
        /// "12.346" and 2.5 stays "2.5".
        /// </summary>
        private static string FormatCANValue(float value)
        {
            return Math.Abs(value) >= 100 ? $"{value:0}" : $"{value:0.###}";
        }

        private void DrawKeypadStateControl(Graphics g, objCANKeyPadButton button, int state)
        {
            RectangleF control = GetSimulationControlBounds();
            float dpiScale = DpiScale;
            using var font = CustomFontLoader.GetCustomFont(8f * dpiScale, FontStyle.Bold);
            using var textBrush = new SolidBrush(NodeVisualTheme.NodeText);
            using var boxBrush = new SolidBrush(Color.FromArgb(55, NodeColor));
            using var boxPen = new Pen(Color.FromArgb(190, NodeColor), 1f * dpiScale);
            g.DrawString("SIM State", font, textBrush, control.Left, control.Top + 2 * dpiScale);
            // The box leaves 62 units on the left for the label and ends 36 units short of the
            // right edge, where the "state/NumStates" text, such as "1/3", is drawn.
            RectangleF stateBox = new RectangleF(control.Left + 62 * dpiScale, control.Top + 1 * dpiScale, control.Width - 98 * dpiScale, control.Height - 2 * dpiScale);
            g.FillRectangle(boxBrush, stateBox);
            g.DrawRectangle(boxPen, Rectangle.Round(stateBox));
            g.DrawString($"{state}/{button.NumStates}", font, textBrush, control.Right - 32 * dpiScale, control.Top + 2 * dpiScale);

        }

        // ============================================================
        //  POPOUT (Keypad thumbnail, plain variable histogram)
        // ============================================================
        protected override void DrawObjectPopOutWindow(Graphics g, RectangleF nodeRect)
        {
            EnsureTriggerResolved();
            switch (sourceKind)
            {
                case VariableSourceKind.FromKeypadButton:

                    {
                        DrawKeyPadButtonPopOutInfo(g, nodeRect, triggerKeypadButton);
                    }
                    break;
                case VariableSourceKind.FromCANVariable:
                    DrawCANInputVariablePopOut(g, nodeRect);
                    break;
                // PlainVariable also takes the default branch here and gets the histogram pop-out.
                case VariableSourceKind.Unknown:
                default:

                    DrawPlainVariablePopOut(g, nodeRect);
                    break;
            }

        }


        /// <summary>
        /// Each call appends one sample stamped in local-time milliseconds, so the trace fills at
        /// the redraw rate. The same histogram instance serves the CAN pop-out.
        /// </summary>
        private void DrawPlainVariablePopOut(Graphics g, RectangleF nodeRect)
        {
            float graphHeight = 70f;
            var backing = DrawPopOutBacking(g, nodeRect, nodeRect.Width, graphHeight);
            var graphRect = new RectangleF(backing.X, backing.Y, backing.Width, graphHeight);

            long t = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            float val = (nodeObj as objVariable)?.curValue ?? 0f;

            histogram.AddData(t, val);
            histogram.SetTraceRect(graphRect);
            histogram.Draw(g, NodeColor, true);
        }

        /// <summary>
        /// Uses the same history as the plain pop-out: curValue sampled once per draw into the
        /// shared histogram.
        /// </summary>
        private void DrawCANInputVariablePopOut(Graphics g, RectangleF nodeRect)
        {
            float graphHeight = 70f;
            var backing = DrawPopOutBacking(g, nodeRect, nodeRect.Width, graphHeight);
            var graphRect = new RectangleF(backing.X, backing.Y, backing.Width, graphHeight);

            long t = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            float val = (nodeObj as objVariable)?.curValue ?? 0f; 

            histogram.AddData(t, val);
            histogram.SetTraceRect(graphRect);
            histogram.Draw(g, NodeColor, true);
        }

        private void DrawKeyPadButtonPopOutInfo(Graphics g, RectangleF nodeRect, objCANKeyPadButton btn)
        {
            // The pop-out is at least 300 units wide and 200 tall, regardless of how narrow the
            // node is.
            float w = Math.Max(nodeRect.Width, 300f);
            float h = 200f;
            var backing = DrawPopOutBacking(g, nodeRect, w, h);
            Rectangle thumbRect = Rectangle.Round(backing);

            // The variable's current value is truncated to an int and passed to the thumbnail
            // alongside the cached keypad and button.
            int curValue = (int)(nodeObj as objVariable).curValue;

            VisualisorKeyPadThumbNail.DrawKeyPadThumbnail(
                g,
                thumbRect,
                triggerKeypad,
                btn,
                curValue,
                false
            );
        }

        // ============================================================
        //  DATA BOX
        // ============================================================
        public void DrawRealTimeDataBox(
            Graphics g,
            RectangleF bounds,
            Font font,
            Brush textBrush)
        {
            if (nodeObj is not objVariable v)
                return;

            var trigger = v.GetMyTriggerObject();
            if (trigger == null)
                return;

            // Reflection picks every public property on the trigger object that carries a Category
            // of "Real-Time Data", including attributes it inherits.
            var propertiesToDisplay = trigger.GetType().GetProperties()
                .Where(p => p.GetCustomAttributes(typeof(CategoryAttribute), true)
                            .OfType<CategoryAttribute>()
                            .Any(a => a.Category == "Real-Time Data"))
                .ToList();

            if (!propertiesToDisplay.Any())
                return;

            using var boxBrush = new SolidBrush(NodeVisualTheme.PopOutBack);
            using var boxPen = new Pen(NodeColor);

            g.FillRectangle(boxBrush, bounds);
            g.DrawRectangle(boxPen, bounds.X, bounds.Y, bounds.Width, bounds.Height);

            float y = bounds.Y + 5f;
            float x = bounds.X + 5f;
            float lineHeight = font.GetHeight(g) + 2f;

            g.DrawString("Source: " + trigger.Name, font, textBrush, x, y);
            y += lineHeight;

            // Each line is drawn before the bounds check, so the last line drawn can reach into
            // the 5-unit bottom margin; later properties are skipped.
            foreach (var prop in propertiesToDisplay)
            {
                string text = $"{prop.Name}: {prop.GetValue(trigger)}";
                g.DrawString(text, font, textBrush, x, y);
                y += lineHeight;

                if (y > bounds.Bottom - 5)
                    break;
            }
        }

        // ============================================================
        //  CONTEXT MENU
        // ============================================================
        protected override void DrawContextMenu(Graphics g, RectangleF a, bool isActive)
        {
            // The Info grip hangs below the node body: one HeaderHeight tall, with a slanted left
            // edge running from Left+1 at the bottom to Left+30, and the last point closing the
            // outline.
            RectangleF bounds = new RectangleF(new PointF(displayX, displayY), GetNodeBounds());

            PointF[] gripHandle =
            [
                new (bounds.Left + 1, bounds.Bottom),
                new (bounds.Right, bounds.Bottom),
                new (bounds.Right, bounds.Bottom + NodeVisualBase.HeaderHeight),
                new (bounds.Left + 30, bounds.Bottom + NodeVisualBase.HeaderHeight),
                new (bounds.Left + 1, bounds.Bottom)
            ];

            // The grip is filled with the node colour while active and with the theme's context
            // colour otherwise.
            using var backBrush = new SolidBrush(isActive ? NodeColor : NodeVisualTheme.ContextBack);
            g.FillPolygon(backBrush, gripHandle);

            using var textBrush = new SolidBrush(NodeVisualTheme.NodeText);
            using var font = CustomFontLoader.GetCustomFont(10f, FontStyle.Bold);

            using var sfCenter = new StringFormat
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Near
            };

            RectangleF textRect = new RectangleF(
                bounds.Left,
                bounds.Bottom,
                bounds.Width,
                NodeVisualBase.HeaderHeight
            );
            g.DrawString("Info", font, textBrush, textRect, sfCenter);

            using var handlePen = new Pen(NodeVisualTheme.NodeBorder, 2f);
            g.DrawPolygon(handlePen, gripHandle);
        }

        /// <summary>
        /// Unknown is set only for a wrapped object that is not an objVariable; a variable with no
        /// source is still PlainVariable.
        /// </summary>
        private enum VariableSourceKind
        {
            Unknown,
            PlainVariable,
            FromCANVariable,
            FromKeypadButton
        }
    }
}
