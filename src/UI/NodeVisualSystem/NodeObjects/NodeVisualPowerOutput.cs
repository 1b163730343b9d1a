/*
 * Draws a power output node. The title shows the digits from the bound pin's naming and the fuse
 * current. The body shows a STATUS label, the output state in a colour chosen per state, and the
 * pin name. The pop-out plots measured current in amps, with dashed lines at the fuse current and
 * the minimum current. During simulation the node grows by a load strip with a 0.1 to 50 ohm
 * slider and SHORT and OPEN buttons. The drawing code and the click handling both take their
 * geometry from GetSimulationControlBounds, and clicks write the load through the simulation
 * stimuli service.
 */
using EVLAZA.Core;
using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using EVLAZA.PDMObjects.Pins;
using EVLAZA.UI.NodeVisualSystem.Common;
using System.Text.RegularExpressions;
using System.Drawing.Drawing2D;

namespace EVLAZA.UI.NodeVisualSystem.NodeObjects
{
    public class NodeVisualPowerOutput : NodeVisualBase
    {
        /// <summary>
        /// Kept for the node's whole life, so current samples build up across pop-out draws.
        /// </summary>
        private NodeHistogram histoCurrent;

        private const float DefaultMaxA = 25;
        /// <summary>
        /// Height of the simulation load strip; it both grows the node bounds and lifts the status
        /// text above the strip.
        /// </summary>
        private const float SimulationControlHeight = 62f;

        private string menaming = "";
        public NodeVisualPowerOutput(PDMobjBaseClass obj)
        {
            NodeColor = Color.FromArgb(0xE6, 0x00, 0x00);
            nodeObj = obj;

            histoCurrent = new NodeHistogram(new RectangleF(0, 0, 100, 100), false, false);
            histoCurrent.SetTimeBase(10);
            histoCurrent?.SetUnit("A");
            histoCurrent.TraceColor = NodeColor;
            ApplyPinMaxCurrentToHistogram();

            offerContextMenu = true;
        }

        /// <summary>
        /// 根据节点绑定的输出Pin的 MaxCurrent 配置直方图的 Y 轴范围：
        /// </summary>
        public void ApplyPinMaxCurrentToHistogram()
        {
            float max = DefaultMaxA;

            // The pin lookup is skipped when the node has no output pin name set.
            if (nodeObj is objPowerOutput po && !string.IsNullOrWhiteSpace(po.OutputPin))
            {
                var outputPin = PinsController.Instance.GetPinbyConnectionPinName(po.OutputPin);
                // A pin that is missing, of another type, or whose MaxCurrent is zero or less
                // keeps the 25 A default; a power-output pin with MaxCurrent 15 sets the axis to 0
                // to 15 A.
                if (outputPin != null
                    && outputPin.pinType == PDMPinsType.PowerOutput
                    && outputPin.MaxCurrent > 0f)
                {
                    max = (float)outputPin.MaxCurrent;
                }
            }

            histoCurrent?.SetMinMax(0f, max);
        }


        protected override string GetNodeTitleText()
        {
            // Example: pin naming digits 3 and FuseCurrent 10 give "[PO3 MAX: 10A] " followed by
            // the node name; when no pin is found, the digits are left out.
            return "[PO" +GetMENaming()+ " MAX: " + GetFuseCurrent() + "A] " + nodeObj.Name;
            
        }

        private string GetFuseCurrent()
        {
            var inputObj = nodeObj as objPowerOutput;
            return inputObj.FuseCurrent.ToString();
        }

        private string GetMENaming()
        {
            var inputObj = (objPowerOutput)nodeObj;
            // The pin is looked up again on each call; with no matching pin the result is an empty
            // string.
            var pinStimuli = PinsController.Instance.GetPinbyConnectionPinName(inputObj.OutputPin);

            if (pinStimuli == null)
                return string.Empty;

            menaming = pinStimuli.MENaming ?? string.Empty;

            // Only the first run of digits is kept, so a naming such as "OUT12B3" yields "12".
            Match match = Regex.Match(menaming, @"\d+");

            if (match.Success)
            {
                return match.Value;
            }
            return string.Empty;
        }


        protected override void DrawBodyExtras(Graphics g, RectangleF rect)
        {
            Brush statusBrush = new SolidBrush(NodeVisualTheme.NodeText);
            using Font font = CustomFontLoader.GetCustomFont(10, FontStyle.Bold);

            var outputNode = (objPowerOutput)nodeObj;

            StringFormat format = new StringFormat
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Near
            };

            float scale = DpiScale;
            // When the simulation strip is present, the status block is lifted by the strip's
            // scaled height so it stays above the strip.
            float statusBottomReserve = IsSimulationActive ? SimulationControlHeight * scale : 0f;
            float statusBottom = rect.Bottom - statusBottomReserve;

            // The STATUS label sits 50 scaled units above the status bottom, shifted 10 units
            // left, in a box a little over a third of the node width.
            RectangleF titleRect = new RectangleF(rect.Left - 10, statusBottom - 50 * scale, rect.Width / 2.75f, 20 * scale);
            using (Font statusFont = CustomFontLoader.GetCustomFont(8, FontStyle.Bold))
                g.DrawString("STATUS", statusFont, statusBrush, titleRect, format);
            
            // The state text goes 30 units above the status bottom, under the label, in a box two
            // thirds of the node width that starts at the label's left edge.
            RectangleF outputRect = new RectangleF(titleRect.Left, statusBottom - 30 * scale, rect.Width / 1.5f, HeaderHeight);

            string triggerTypeText = "";
            // Trigger-driven outputs get no suffix; AlwaysOn reads FORCED ON, and every other mode
            // reads FORCED OFF.
            if (outputNode.TriggerMode != TriggerMode.TriggerDriven)
            {
                triggerTypeText = outputNode.TriggerMode == TriggerMode.AlwaysOn ? "FORCED ON" : "FORCED OFF";
            }

            // State and ErrState are cast to their enums; a state that matches none of the
            // branches below is drawn as [-ERROR-].
            objPowerOutput.OutputStates curPowerOutput = (objPowerOutput.OutputStates)outputNode.State;
            objPowerOutput.ErrorStates curOutputError = (objPowerOutput.ErrorStates)outputNode.ErrState;

            if (curPowerOutput == objPowerOutput.OutputStates.On)
            {
                g.DrawString("[ON] " + triggerTypeText, font, new SolidBrush(Color.LawnGreen), outputRect, format);
            }
            else if (curPowerOutput == objPowerOutput.OutputStates.Off)
            {
                // An Off output whose error state is ForcedOff shows [IGN OFF], without the
                // trigger suffix.
                if (curOutputError == objPowerOutput.ErrorStates.ForcedOff)
                {
                    g.DrawString("[IGN OFF]", font, new SolidBrush(Color.SlateGray), outputRect, format);
                }
                else
                {
                    g.DrawString("[OFF] " + triggerTypeText, font, new SolidBrush(Color.SlateGray), outputRect, format);
                }
            }
            else if (curPowerOutput == objPowerOutput.OutputStates.InRushTmr)
            {
                g.DrawString("[IN-RUSH]", font, new SolidBrush(Color.YellowGreen), outputRect, format);
            }
            else if (curPowerOutput == objPowerOutput.OutputStates.OvercurrentRetryTimeout)
            {
                g.DrawString("[OVERCUR]", font, new SolidBrush(Color.Red), outputRect, format);
            }
            else if (curPowerOutput == objPowerOutput.OutputStates.Fault)
            {
                g.DrawString("[FAULT]", font, new SolidBrush(Color.Red), outputRect, format);
            }
            else if (curPowerOutput == objPowerOutput.OutputStates.Invalid)
            {
                g.DrawString("[INVALID] " + triggerTypeText, font, new SolidBrush(Color.DeepSkyBlue), outputRect, format);
            }else
            {
                g.DrawString("[-ERROR-]", font, new SolidBrush(Color.Red), outputRect, format);
            }

            string pinText = "SET PIN!";
            string outputPin = outputNode.OutputPin;

            pinText = "PIN: " + outputPin;
            menaming = GetMENaming();
            // The pin name is drawn at a fixed offset from the node's top-left corner, below the
            // header and socket row, rather than inside rect.
            g.DrawString(pinText, customFont12, NodeVisualTheme.NodeTextBrush, new PointF(displayX + 5, displayY + HeaderHeight + SocketVisual.SocketHeight + ComponentPadding * 2));
        }

        public override SizeF GetNodeBounds(bool isCompact = false)
        {
            SizeF size = base.GetNodeBounds(isCompact);
            if (!isCompact && IsSimulationActive)
            {
                size.Height += SimulationControlHeight * DpiScale;
            }

            return size;
        }

        protected override void DrawSimulationControls(Graphics g, RectangleF rect)
        {
            if (!IsSimulationActive)
            {
                return;
            }

            // The drawn load is read from the simulation stimuli, keyed by this node's ObjectID,
            // on every draw.
            float loadOhms = PDMApplicationCoordinator.Instance.SimulationService.Stimuli.GetPowerOutputLoad(nodeObj.ObjectID);
            DrawLoadControl(g, loadOhms);
        }

        public override SimulationNodeHitTarget HitTestSimulationControl(PointF worldPoint)
        {
            // Returns null outside simulation and for points outside the load strip.
            if (!IsSimulationActive)
            {
                return null;
            }

            RectangleF sliderRect = GetSimulationControlBounds();
            if (!sliderRect.Contains(worldPoint))
            {
                return null;
            }

            // The handler runs SetLoadFromPoint with the point it receives, and that method
            // decides between the buttons and the slider.
            return new SimulationNodeHitTarget
            {
                Bounds = sliderRect,
                Cursor = Cursors.Hand,
                Handle = point =>
                {
                    SetLoadFromPoint(point);
                    return;
                }
            };
        }

        private RectangleF GetSimulationControlBounds()
        {
            float scale = DpiScale;
            var nodeRect = new RectangleF(new PointF(displayX, displayY), GetNodeBounds());
            // A 50-unit strip inset 8 units on each side, with its top 58 units above the node
            // bottom, so it lies inside the 62-unit area added by GetNodeBounds; all sizes are
            // scaled.
            return new RectangleF(
                nodeRect.Left + 8f * scale,
                nodeRect.Bottom - 58f * scale,
                nodeRect.Width - 16f * scale,
                50f * scale);
        }

        private void SetLoadFromPoint(PointF point)
        {
            var rect = GetSimulationControlBounds();
            float scale = DpiScale;
            // These button rectangles match the ones DrawLoadControl draws: 44 by 15 units in the
            // strip's bottom-left and bottom-right corners.
            var shortRect = new RectangleF(rect.Left, rect.Bottom - 16f * scale, 44f * scale, 15f * scale);
            var openRect = new RectangleF(rect.Right - 44f * scale, rect.Bottom - 16f * scale, 44f * scale, 15f * scale);

            // The buttons are tested before the track, so a click on a button never moves the
            // slider.
            if (shortRect.Contains(point))
            {
                PDMApplicationCoordinator.Instance.SimulationService.Stimuli.SetPowerOutputShortCircuit(nodeObj.ObjectID);
                return;
            }

            if (openRect.Contains(point))
            {
                PDMApplicationCoordinator.Instance.SimulationService.Stimuli.SetPowerOutputOpenCircuit(nodeObj.ObjectID);
                return;
            }

            // The track starts 54 units in from each end, clear of the 44-unit buttons; its width
            // is kept at 1 or more so the division below never divides by zero on a narrow node.
            float trackLeft = rect.Left + 54f * scale;
            float trackWidth = Math.Max(1f, rect.Width - 108f * scale);
            // The click's x position becomes a fraction clamped to 0..1, so a click left of the
            // track gives 0.
            float fraction = Math.Max(0f, Math.Min(1f, (point.X - trackLeft) / trackWidth));
            // The fraction maps linearly onto 0.1 to 50 ohms; for example, fraction 0.5 gives 0.1
            // + 24.95 = 25.05 ohms.
            float loadOhms = 0.1f + fraction * 49.9f;
            PDMApplicationCoordinator.Instance.SimulationService.Stimuli.SetPowerOutputLoad(nodeObj.ObjectID, loadOhms);
        }

        private void DrawLoadControl(Graphics g, float loadOhms)
        {
            var rect = GetSimulationControlBounds();
            float scale = DpiScale;
            float trackLeft = rect.Left + 54f * scale;
            float trackY = rect.Top + 24f * scale;
            float trackWidth = Math.Max(1f, rect.Width - 108f * scale);
            // An infinite load (open circuit) puts the knob at the 50-ohm end; other values are
            // clamped to 0.1..50, so a short of 0 sits at the left end.
            float clampedLoad = float.IsPositiveInfinity(loadOhms) ? 50f : Math.Max(0.1f, Math.Min(50f, loadOhms));
            // This inverts the mapping in SetLoadFromPoint: 25.05 ohms gives (25.05 - 0.1) / 49.9
            // = 0.5, the middle of the track.
            float knobX = trackLeft + ((clampedLoad - 0.1f) / 49.9f) * trackWidth;
            // Infinity reads OPEN, 0.001 or less reads SHORT, and any other value shows one
            // decimal followed by R, such as 4.7R.
            string text = float.IsPositiveInfinity(loadOhms) ? "OPEN" : (loadOhms <= 0.001f ? "SHORT" : $"{loadOhms:0.0}R");

            using (Font smallFont = CustomFontLoader.GetCustomFont(8f * scale, FontStyle.Bold))
            using (SolidBrush textBrush = new SolidBrush(NodeVisualTheme.NodeText))
            using (Pen trackPen = new Pen(Color.FromArgb(180, NodeColor), 3f * scale))
            using (SolidBrush knobBrush = new SolidBrush(NodeColor))
            using (Pen knobPen = new Pen(NodeVisualTheme.NodeBorder, 1f * scale))
            using (SolidBrush actionBrush = new SolidBrush(Color.FromArgb(55, NodeColor)))
            {
                g.DrawString("SIM LOAD", smallFont, textBrush, rect.Left, rect.Top + 2f * scale);
                g.DrawString(text, smallFont, textBrush, rect.Right - 44f * scale, rect.Top + 2f * scale);
                g.DrawLine(trackPen, trackLeft, trackY, trackLeft + trackWidth, trackY);
                g.FillEllipse(knobBrush, knobX - 5f * scale, trackY - 5f * scale, 10f * scale, 10f * scale);
                g.DrawEllipse(knobPen, knobX - 5f * scale, trackY - 5f * scale, 10f * scale, 10f * scale);
                DrawButton(g, new RectangleF(rect.Left, rect.Bottom - 16f * scale, 44f * scale, 15f * scale), "SHORT", smallFont, actionBrush, knobPen, textBrush);
                DrawButton(g, new RectangleF(rect.Right - 44f * scale, rect.Bottom - 16f * scale, 44f * scale, 15f * scale), "OPEN", smallFont, actionBrush, knobPen, textBrush);
            }
        }

        private static void DrawButton(Graphics g, RectangleF rect, string text, Font font, Brush fill, Pen border, Brush textBrush)
        {
            using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                g.FillRectangle(fill, rect);
                // The border uses the rectangle rounded to whole units, while the fill and text
                // use the exact float rectangle.
                g.DrawRectangle(border, Rectangle.Round(rect));
                g.DrawString(text, font, textBrush, rect, format);
            }
        }

        protected override void DrawContextMenu(Graphics g, RectangleF contextMenuRect, bool contextBoxActive)
        {
            // The tab hangs below the current node bounds, so it moves down when the simulation
            // strip is added.
            var nodeRect = new RectangleF(new PointF(displayX, displayY), GetNodeBounds());

            PointF[] arrowPoints = new PointF[]
            {
                new PointF(nodeRect.Left + 1, nodeRect.Bottom),
                new PointF(nodeRect.Right, nodeRect.Bottom),
                new PointF(nodeRect.Right, nodeRect.Bottom + HeaderHeight),
                new PointF(nodeRect.Left + 30, nodeRect.Bottom + HeaderHeight),
                new PointF(nodeRect.Left + 1, nodeRect.Bottom)
            };

            using (Brush arrowBrush = new SolidBrush(contextBoxActive ? NodeColor : NodeVisualTheme.ContextBack))
            {
                g.FillPolygon(arrowBrush, arrowPoints);
            }

            using (Brush textBrush = new SolidBrush(NodeVisualTheme.NodeText))
            using (Font font = CustomFontLoader.GetCustomFont(10, FontStyle.Bold))
            {
                RectangleF textRect = new RectangleF(nodeRect.Left, nodeRect.Bottom, nodeRect.Width, HeaderHeight);
                StringFormat strFormat = new StringFormat
                {
                    Alignment = StringAlignment.Far,
                    LineAlignment = StringAlignment.Near
                };

                g.DrawString("Real-Time Current", font, textBrush, textRect, strFormat);
            }

            using (Pen borderPen = new Pen(NodeVisualTheme.NodeBorder, 2))
            {
                g.DrawPolygon(borderPen, arrowPoints);
            }
        }

        protected override void DrawObjectPopOutWindow(Graphics g, RectangleF nodeRect)
        {
            // The window is 10 units wider than the node and as tall as the node, then inset by 2
            // units on every side.
            var popoutRect = DrawPopOutBacking(g, nodeRect, nodeRect.Width + 10f, nodeRect.Height);
            popoutRect.X += 2;
            popoutRect.Y += 2;
            popoutRect.Height -= 4;
            popoutRect.Width -= 4;

            long timestamp = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            var outputNode = (objPowerOutput)nodeObj;

            // The Y range is recomputed from the bound pin on every frame, so a changed pin or
            // MaxCurrent takes effect on the next draw.
            ApplyPinMaxCurrentToHistogram();

            histoCurrent.SetOnline(IsLiveDataActive);
            histoCurrent.AddData(timestamp, (float)outputNode.curCurrentA);

            histoCurrent.SetTraceRect(popoutRect);
            histoCurrent.Draw(g, NodeColor, true);

            // The trip lines are drawn after the trace, so they lie on top of it: red at the fuse
            // current and orange at the minimum current.
            histoCurrent.DrawTripLine(g, outputNode.FuseCurrent, Color.Red, 1.75f, DashStyle.Dash);
            histoCurrent.DrawTripLine(g, outputNode.MinCurrent, Color.Orange, 1.75f, DashStyle.Dash);
        }

        protected override void UpdateHistogramRange()
        {
            // This resets the axis to 0 to 25 A; the next pop-out draw reapplies the pin's
            // MaxCurrent.
            histoCurrent?.SetMinMax(0f, DefaultMaxA);
        }
    }
}
