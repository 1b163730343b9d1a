/*
 * Draws three node types on the node canvas: a system-stats node, a timer node and a toggle-latch
 * node. The system-stats node grows when a simulation is active and draws ignition and accessory
 * toggles plus a battery-voltage slider. Clicks on these write into the shared simulation
 * environment and then advance the simulation one step. `GetSimulationControlBounds` anchors both
 * drawing and hit testing. The button rectangles and slider track are computed separately in
 * `SetSystemStimulusFromPoint` and `DrawSystemStimulus`, so their offsets must change together.
 * The pop-out window shows the node's live readings as a bar graph.
 */
using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using EVLAZA.UI.NodeVisualSystem.Common;
using EVLAZA.Core;
using EVLAZA.Core.Simulation;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace EVLAZA.UI.NodeVisualSystem.NodeObjects
{
    internal class NodeVisualSystemStats : NodeVisualBase
    {
        /// <summary>
        /// Created with placeholder 100x100 bounds. `DrawObjectPopOutWindow` gives it real bounds
        /// and new bars each time it draws.
        /// </summary>
        NodeSteelBarGraph barGraph;
        /// <summary>
        /// Extra height added below the node body for the stimulus controls. The 44-unit control
        /// strip inset 8 from the bottom fits inside this.
        /// </summary>
        private const float SimulationControlHeight = 58f;
        /// <summary>
        /// Together with `SliderMaxVoltage`, sets the slider's 18 V span, used both to turn a click
        /// position into a voltage and to place the knob.
        /// </summary>
        private const float SliderMinVoltage = 6.0f;
        private const float SliderMaxVoltage = 24.0f;

        public NodeVisualSystemStats(PDMobjBaseClass obj)
        {
            NodeColor = Color.FromArgb(70, 130, 180); // SteelBlue
            this.nodeObj = obj;
            this.barGraph = new NodeSteelBarGraph(new RectangleF(0, 0, 100, 100), true, true);
            offerContextMenu = true;
        }

        protected override string GetNodeTitleText() => $"[SYSTEM]";

        protected override void DrawBodyExtras(Graphics g, RectangleF rect)
        {
        }

        public override SizeF GetNodeBounds(bool isCompact = false)
        {
            // The control strip is only added in full (non-compact) layout. At a DPI scale of 1.5
            // it adds 87 units of height.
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

            DrawSystemStimulus(g);
        }

        public override SimulationNodeHitTarget? HitTestSimulationControl(PointF worldPoint)
        {
            if (!IsSimulationActive)
            {
                return null;
            }

            // Hit testing uses the same rectangle that drawing uses, so the clickable area matches
            // what is drawn.
            RectangleF controlBounds = GetSimulationControlBounds();
            if (!controlBounds.Contains(worldPoint))
            {
                return null;
            }

            // The handler recomputes the layout from the clicked point, so one target covers both
            // buttons and the slider.
            return new SimulationNodeHitTarget
            {
                Bounds = controlBounds,
                Cursor = Cursors.Hand,
                Handle = point => SetSystemStimulusFromPoint(point)
            };
        }

        private RectangleF GetSimulationControlBounds()
        {
            float scale = DpiScale;
            // The rectangle is rebuilt from the node's display position and full-size bounds,
            // including the extra simulation height. The strip therefore spans from 52 to 8 units
            // above the bottom, inset 8 on each side.
            RectangleF bounds = new RectangleF(new PointF(this.displayX, this.displayY), GetNodeBounds(false));
            return new RectangleF(
                bounds.Left + 8f * scale,
                bounds.Bottom - 52f * scale,
                bounds.Width - 16f * scale,
                44f * scale);
        }

        private void SetSystemStimulusFromPoint(PointF point)
        {
            RectangleF bounds = GetSimulationControlBounds();
            float scale = DpiScale;
            EVLAZA.Core.PDMApplicationCoordinator coordinator = EVLAZA.Core.PDMApplicationCoordinator.Instance;
            SimulationEnvironment environment = coordinator.SimulationService.Environment;
            // These two rectangles must match the ones `DrawSystemStimulus` passes to
            // `DrawToggleButton`, or clicks will miss the drawn buttons.
            RectangleF ignitionButton = new RectangleF(bounds.Left, bounds.Top + 2f * scale, 42f * scale, 16f * scale);
            RectangleF accessoryButton = new RectangleF(bounds.Left + 48f * scale, bounds.Top + 2f * scale, 42f * scale, 16f * scale);
            if (ignitionButton.Contains(point))
            {
                // Each branch toggles one flag and steps the simulation once, so outputs update
                // without waiting for a run. The `return` keeps a button click from also moving
                // the slider.
                environment.IgnitionOn = !environment.IgnitionOn;
                coordinator.SimulationService.StepOnce();
                return;
            }

            if (accessoryButton.Contains(point))
            {
                environment.AccessoryOn = !environment.AccessoryOn;
                coordinator.SimulationService.StepOnce();
                return;
            }

            // Any click in the strip outside both buttons sets the voltage. Positions left or
            // right of the track clamp to 6 V or 24 V.
            float trackLeft = bounds.Left + 44f * scale;
            // Clamped to at least 1 so a very narrow node cannot divide by zero or flip the
            // ratio's sign.
            float trackWidth = Math.Max(1f, bounds.Width - 84f * scale);
            float ratio = Math.Max(0f, Math.Min(1f, (point.X - trackLeft) / trackWidth));
            // Worked example at scale 1 with a strip width of 200: the track is 116 wide. A click
            // 58 units into it gives a ratio of 0.5 and a voltage of 6 + 0.5 × 18 = 15 V.
            environment.BatteryVoltage = SliderMinVoltage + (ratio * (SliderMaxVoltage - SliderMinVoltage));
            coordinator.SimulationService.StepOnce();
        }

        private void DrawSystemStimulus(Graphics g)
        {
            RectangleF controlBounds = GetSimulationControlBounds();
            float scale = DpiScale;
            SimulationEnvironment environment = PDMApplicationCoordinator.Instance.SimulationService.Environment;
            // The stored voltage is clamped only for display, so a value outside 6–24 V pins the
            // knob at a track end without changing the environment.
            float supplyVoltage = Math.Max(SliderMinVoltage, Math.Min(SliderMaxVoltage, environment.BatteryVoltage));
            // Above 20 V the knob and voltage text turn red, matching the supply bar's warn level
            // in the pop-out.
            bool showAlert = supplyVoltage > 20.0f;

            float sliderLeft = controlBounds.Left + 44f * scale;
            float sliderY = controlBounds.Top + 34f * scale;
            float sliderWidth = Math.Max(1f, controlBounds.Width - 84f * scale);
            // Inverse of the click mapping. With 15 V on a 116-wide track, the knob sits 58 units
            // from `sliderLeft`.
            float knobX = sliderLeft + ((supplyVoltage - SliderMinVoltage) / (SliderMaxVoltage - SliderMinVoltage)) * sliderWidth;

            using Font controlFont = CustomFontLoader.GetCustomFont(8f * scale, FontStyle.Bold);
            using SolidBrush textBrush = new SolidBrush(NodeVisualTheme.NodeText);
            using Pen trackPen = new Pen(Color.FromArgb(180, NodeColor), 3f * scale);
            using SolidBrush knobBrush = new SolidBrush(showAlert ? Color.Firebrick : NodeColor);
            using SolidBrush voltageBrush = new SolidBrush(showAlert ? Color.Red : NodeVisualTheme.NodeText);
            using Pen buttonBorderPen = new Pen(NodeVisualTheme.NodeBorder, 1f * scale);
            using SolidBrush activeButtonBrush = new SolidBrush(Color.FromArgb(130, NodeColor));
            using SolidBrush inactiveButtonBrush = new SolidBrush(Color.FromArgb(35, NodeColor));

            DrawToggleButton(g, new RectangleF(controlBounds.Left, controlBounds.Top + 2f * scale, 42f * scale, 16f * scale), $"IGN {(environment.IgnitionOn ? "ON" : "OFF")}", environment.IgnitionOn ? activeButtonBrush : inactiveButtonBrush, buttonBorderPen, textBrush, controlFont);
            DrawToggleButton(g, new RectangleF(controlBounds.Left + 48f * scale, controlBounds.Top + 2f * scale, 42f * scale, 16f * scale), $"ACC {(environment.AccessoryOn ? "ON" : "OFF")}", environment.AccessoryOn ? activeButtonBrush : inactiveButtonBrush, buttonBorderPen, textBrush, controlFont);
            g.DrawString("VBAT", controlFont, textBrush, controlBounds.Left, controlBounds.Top + 26f * scale);
            g.DrawLine(trackPen, sliderLeft, sliderY, sliderLeft + sliderWidth, sliderY);
            g.FillEllipse(knobBrush, knobX - 5f * scale, sliderY - 5f * scale, 10f * scale, 10f * scale);
            g.DrawEllipse(buttonBorderPen, knobX - 5f * scale, sliderY - 5f * scale, 10f * scale, 10f * scale);
            g.DrawString($"{supplyVoltage:0.0}V", controlFont, voltageBrush, controlBounds.Right - 36f * scale, controlBounds.Top + 26f * scale);
        }

        private static void DrawToggleButton(Graphics g, RectangleF rect, string text, Brush fill, Pen border, Brush textBrush, Font font)
        {
            using StringFormat format = new StringFormat
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center
            };
            g.FillRectangle(fill, rect);
            // The fill uses the exact float rectangle, while the border is rounded to whole
            // pixels.
            g.DrawRectangle(border, Rectangle.Round(rect));
            g.DrawString(text, font, textBrush, rect, format);
        }

        protected override void DrawContextMenu(Graphics g, RectangleF contextMenuRect, bool contextBoxActive)
        {
            // Draws a tab hanging below the node, one header-height deep. Its lower edge runs from
            // the right side to 30 units from the left, then slants back up to the node's
            // bottom-left corner.
            RectangleF nodeRect = new RectangleF(new PointF(this.displayX, this.displayY), GetNodeBounds(false));
            PointF[] segments = new PointF[]
            {
                new PointF(nodeRect.Left + 1, nodeRect.Bottom),
                new PointF(nodeRect.Right, nodeRect.Bottom),
                new PointF(nodeRect.Right, nodeRect.Bottom + NodeVisualBase.HeaderHeight),
                new PointF(nodeRect.Left + 30, nodeRect.Bottom + NodeVisualBase.HeaderHeight),
                new PointF(nodeRect.Left + 1, nodeRect.Bottom)
            };

            // The tab is filled with the node color while the context box is active, otherwise
            // with the theme's context background.
            using (Brush brs = new SolidBrush(contextBoxActive ? NodeColor : NodeVisualTheme.ContextBack))
            {
                g.FillPolygon(brs, segments);
            }

            using (Brush brs = new SolidBrush(NodeVisualTheme.NodeText))
            using (Font fnt = CustomFontLoader.GetCustomFont(10, FontStyle.Bold))
            {
                RectangleF textRect = new RectangleF(nodeRect.Left, nodeRect.Bottom, nodeRect.Width, NodeVisualBase.HeaderHeight);
                StringFormat sf = new StringFormat();
                sf.Alignment = StringAlignment.Far;
                sf.LineAlignment = StringAlignment.Near;
                g.DrawString("Real-Time Status", fnt, brs, textRect, sf);
            }

            using (Pen pen = new Pen(NodeVisualTheme.NodeBorder, 2f))
            {
                g.DrawPolygon(pen, segments);
            }
        }

        protected override void DrawObjectPopOutWindow(Graphics g, RectangleF nodeRect)
        {
            // The backing is sized from the node width. The returned area is then shrunk by 2 on
            // each side so the bars sit inside the backing's edge.
            RectangleF bounds = DrawPopOutBacking(g, nodeRect, nodeRect.Width + 10, nodeRect.Width - 30);

            bounds.X += 2; bounds.Y += 2;
            bounds.Height -= 4; bounds.Width -= 4;

            this.barGraph.SetBounds(bounds);

            // The cast assumes this visual was built for an `objSystemStats`. Any other object
            // type throws here when the pop-out draws.
            objSystemStats systemStats = (objSystemStats)this.nodeObj;

            // Each bar carries its own scale and warn threshold. The bars are rebuilt on every
            // draw, so they always show the object's current readings.
            List<BarGraphValue> values = new List<BarGraphValue>
            {
                new BarGraphValue { Label = "Supply Voltage", Min = 0.0f, Max = 24.0f, Warn = 20.0f, Current = systemStats.MainSupplyV },
                new BarGraphValue { Label = "Total Current", Min = 0.0f, Max = 175.0f, Warn = 160.0f, Current = systemStats.TotalSystemCurrent },
                new BarGraphValue { Label = "T1", Min = 0.0f, Max = 110.0f, Warn = 100.0f, Current = systemStats.InternalTemp1 },
                new BarGraphValue { Label = "T2", Min = 0.0f, Max = 110.0f, Warn = 100.0f, Current = systemStats.InternalTemp2 },
                new BarGraphValue { Label = "T3", Min = 0.0f, Max = 110.0f, Warn = 85.0f, Current = systemStats.InternalTemp3 },
                new BarGraphValue { Label = "CPU", Min = 0.0f, Max = 100.0f, Warn = 75.0f, Current = systemStats.ProcessorLoad }
            };

            this.barGraph.SetBars(values);
            this.barGraph.Draw(g);
        }

        protected override void UpdateHistogramRange()
        {
        }
    }

    public class NodeVisualTimer : NodeVisualBase
    {
        public NodeVisualTimer(PDMobjBaseClass obj)
        {
            NodeColor = Color.FromArgb(0, 204, 0);
            this.nodeObj = obj;
            offerContextMenu = false;
        }
        protected override string GetNodeTitleText() => $"[TIMER] {nodeObj.Name}";

        protected override void DrawBodyExtras(Graphics g, RectangleF rect)
        {
            // The node must wrap an `objTimer`. Only when its name equals the literal below is an
            // extra effect drawn at the node's display origin.
            objTimer timer = (objTimer)nodeObj;
            if (timer.Name == "Jordan")
            {                
                EVLAZA.UI.NodeVisualSystem.Common.NodeEffects.NodeEEA(g, new PointF(this.displayX, this.displayY));
            }
        }
    }

    public class NodeVisualToggleLatch : NodeVisualBase
    {
        private objToggleLatch _toggleLatch => (objToggleLatch)nodeObj;

        public NodeVisualToggleLatch(PDMobjBaseClass obj)
        {
            // Unlike the other two visuals, a null object is rejected at construction.
            nodeObj = obj ?? throw new ArgumentNullException(nameof(obj));
            NodeColor = Color.FromArgb(255, 170, 90);
            offerContextMenu = false;
        }

        protected override string GetNodeTitleText() => $"[TOGGLE] {nodeObj.Name}";

        protected override void DrawBodyExtras(Graphics g, RectangleF rect)
        {
            if (_toggleLatch == null)
            {
                return;
            }

            // Output channel 0 counts as on at 0.5 or above, so any value from 0.5 up lights the
            // LED green.
            bool isOn = _toggleLatch.GetOutputValue(0) >= 0.5f;
            const float ledRadius = 15f;
            // Keep LED fixed near top-right so it doesn't shift with text rendering.
            float x = rect.Right - (ledRadius + 10f) - 50;
            float y = rect.Top + 30;

            using (SolidBrush ledBrush = new SolidBrush(isOn ? Color.LimeGreen : Color.DarkRed))
            {
                g.FillEllipse(ledBrush, x, y, ledRadius * 2f, ledRadius * 2f);
            }
        }
    }
}
