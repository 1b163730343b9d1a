/*
 * Renders an analog-input node: a title carrying the pin naming, the source pin in the body, and a
 * connector highlight while the node is selected. The pop-out shows two rolling histograms: raw
 * voltage on a fixed 0–5 V scale, and the calibrated value on the object's own range and unit.
 * During simulation, GetNodeBounds grows the node by a strip that holds a voltage slider.
 * GetSimulationControlBounds derives that strip from the grown bounds, so drawing and hit testing
 * share one rectangle. SetVoltageFromPoint and DrawVoltageSlider use the same 50/88 offsets and
 * the same 0–5 V scale, so a click and the drawn thumb agree.
 */
using EVLAZA.Core;
using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;
using EVLAZA.PDMObjects.Pins;
using EVLAZA.UI.VisualElements;
using System;
using System.Drawing;
using System.Windows.Forms; 

namespace EVLAZA.UI.NodeVisualSystem.NodeObjects
{
    public class NodeVisualAnalogInput : NodeVisualBase
    {

        /// <summary>
        /// History of the raw pin voltage, fixed at 0–5 V with unit "V".
        /// </summary>
        private NodeHistogram histoRawVoltage;
        /// <summary>
        /// History of the transferred value; its min/max and unit are read from the object at
        /// construction and read again after every pop-out draw.
        /// </summary>
        private NodeHistogram histoAfterTransfer;
        private const float SimulationControlHeight = 38f;
        private string  menaming = ""; 
        public NodeVisualAnalogInput(PDMobjBaseClass obj) : base()
        {
            NodeColor = Color.FromArgb(255, 138, 53);
            this.nodeObj = obj;
            // The 100×100 rectangle is only an initial value; SetTraceRect replaces it before each
            // pop-out draw.
            histoRawVoltage = new NodeHistogram(new RectangleF(0, 0, 100, 100), false, false);
            histoRawVoltage.TraceColor = this.NodeColor;
            histoRawVoltage.SetMinMax(0.0f, 5.0f);
            histoRawVoltage.SetUnit("V");
            histoRawVoltage.SetTimeBase(10);
            histoAfterTransfer = new NodeHistogram(new RectangleF(0, 0, 100, 100), false, false);
            histoAfterTransfer.TraceColor = this.NodeColor;
            histoAfterTransfer.SetTimeBase(10);
            var obj_ = (objAnalogInput)nodeObj;

            histoAfterTransfer.SetMinMax(obj_.GetMinTfrValue(), obj_.GetMaxTfrValue()); 

            histoAfterTransfer.SetUnit(obj_.ReportingUnit);


            offerContextMenu = true;

        }
        protected override string GetNodeTitleText()
        {
               return "[Analog "+GetMENaming()+"] " + nodeObj.Name;
        }

        /// <summary>
        /// A blank pin or "0" is treated as unassigned and yields an empty string. Otherwise the
        /// pin is looked up by connection name, and a missing pin or a null MENaming also gives an
        /// empty string.
        /// </summary>
        private string GetMENaming()
        {
            var sourcePin = ((objAnalogInput)nodeObj).SourcePin;
            if (string.IsNullOrWhiteSpace(sourcePin) || sourcePin == "0") return string.Empty;

            return PDMObjects.Pins.PinsController.Instance.GetPinbyConnectionPinName(sourcePin)?.MENaming ?? string.Empty;
        }
        protected override void DrawBodyExtras(Graphics g, System.Drawing.RectangleF rect)
        {
            var obj = (objAnalogInput)nodeObj;
            string msg = "SET PIN!";
            string pin_ = obj.SourcePin.ToString();
            msg = "PIN: " + pin_;
            menaming = GetMENaming();
            g.DrawString(msg, this.customFont12, NodeVisualTheme.NodeTextBrush, new PointF(displayX +5, displayY +  HeaderHeight + ComponentPadding));


 


            // The connector highlight is drawn in a 200×60 box 70 units above the body rectangle,
            // only while the node is selected and a pin other than "0" is set.
            if (IsSelected && pin_ != "0")
            {
                RectangleF rS = new RectangleF(rect.X, rect.Y - 70, 200, 60);
                VisualisorPDMConnectorDisplay.Instance.DisplayAndHighlightPin(g, rS, 0.3f, pin_);
            }
        }

        /// <summary>
        /// The strip height is added only in non-compact mode while simulation runs, scaled by
        /// DpiScale; at a DpiScale of 1.5 that adds 57.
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
            if (!IsSimulationActive)
            {
                return;
            }

            var analog = (objAnalogInput)nodeObj;
            // The slider shows the simulation stimulus stored under this object's ID, not the
            // object's measured RawVoltage.
            float voltage = PDMApplicationCoordinator.Instance.SimulationService.Stimuli.GetAnalogVoltage(analog.ObjectID);
            DrawVoltageSlider(g, rect, "SIM V", voltage);
        }

        /// <summary>
        /// Returns null while simulation is off or when the point is outside the strip. Otherwise
        /// it returns a target whose Handle turns the clicked point into a simulated voltage.
        /// </summary>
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

            return new SimulationNodeHitTarget
            {
                Bounds = bounds,
                Cursor = Cursors.Hand,
                Handle = point => SetVoltageFromPoint(point)
            };
        }

        private RectangleF GetSimulationControlBounds()
        {
            float scale = DpiScale;
            var rect = new RectangleF(new PointF(displayX, displayY), GetNodeBounds());
            // The strip is inset 8·scale on each side, starts 32·scale above the bottom and is
            // 24·scale tall, so it lies inside the 38·scale added by GetNodeBounds.
            return new RectangleF(rect.Left + 8 * scale, rect.Bottom - 32 * scale, rect.Width - 16 * scale, 24 * scale);
        }

        private void SetVoltageFromPoint(PointF point)
        {
            RectangleF bounds = GetSimulationControlBounds();
            float sliderLeft = bounds.Left + 50 * DpiScale;
            // The track starts 50·scale in, after the label, and is 88·scale narrower than the
            // strip to leave room for the value text; a floor of 1 keeps the division below from
            // dividing by zero.
            float sliderWidth = Math.Max(1, bounds.Width - 88 * DpiScale);
            // The ratio is clamped to 0–1 and multiplied by 5 V. For example, at scale 1 with the
            // strip at Left 100 and width 200, the track runs from 150 with width 112, so X = 206
            // gives a ratio of 0.5 and 2.5 V.
            float ratio = Math.Max(0, Math.Min(1, (point.X - sliderLeft) / sliderWidth));
            PDMApplicationCoordinator.Instance.SimulationService.Stimuli.SetAnalogVoltage(nodeObj.ObjectID, ratio * 5.0f);
        }

        private void DrawVoltageSlider(Graphics g, RectangleF nodeRect, string label, float value)
        {
            RectangleF bounds = GetSimulationControlBounds();
            float scale = DpiScale;
            float sliderLeft = bounds.Left + 50 * scale;
            float sliderTop = bounds.Top + 12 * scale;
            float sliderWidth = Math.Max(1, bounds.Width - 88 * scale);
            // This is the inverse of SetVoltageFromPoint: the value is clamped to 0–5 and placed
            // at value/5 along the track, so out-of-range voltages pin the thumb to an end.
            float thumbX = sliderLeft + Math.Max(0, Math.Min(5, value)) / 5.0f * sliderWidth;

            using (Font font = CustomFontLoader.GetCustomFont(8 * scale, FontStyle.Bold))
            using (SolidBrush textBrush = new SolidBrush(NodeVisualTheme.NodeText))
            using (Pen trackPen = new Pen(Color.FromArgb(180, NodeColor), 3 * scale))
            using (SolidBrush thumbBrush = new SolidBrush(NodeColor))
            using (Pen borderPen = new Pen(NodeVisualTheme.NodeBorder, 1 * scale))
            {
                g.DrawString(label, font, textBrush, bounds.Left, bounds.Top + 2 * scale);
                g.DrawLine(trackPen, sliderLeft, sliderTop, sliderLeft + sliderWidth, sliderTop);
                g.FillEllipse(thumbBrush, thumbX - 5 * scale, sliderTop - 5 * scale, 10 * scale, 10 * scale);
                g.DrawEllipse(borderPen, thumbX - 5 * scale, sliderTop - 5 * scale, 10 * scale, 10 * scale);
                g.DrawString($"{value:0.00}V", font, textBrush, bounds.Right - 34 * scale, bounds.Top + 2 * scale);
            }
        }


        protected override void DrawObjectPopOutWindow(Graphics g, RectangleF nodeRect)
        {
            // The backing is 120 tall. The raw histogram gets the backing height minus 65, and the
            // calibrated one sits 6 below it with the same height.
            RectangleF bounds = DrawPopOutBacking(g, nodeRect, nodeRect.Width + 10, 120);
            bounds.X += 2;
            bounds.Y += 2;
            bounds.Height -= 65;
            bounds.Width -= 4;

            RectangleF bounds2 = bounds;
            bounds2.Y += bounds.Height + 6;

            // A millisecond timestamp; each pop-out draw appends one sample to both histograms, so
            // the sample rate follows the redraw rate.
            long ticks = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

            var obj = (objAnalogInput)nodeObj;

            histoRawVoltage.SetOnline(IsLiveDataActive);
            histoAfterTransfer.SetOnline(IsLiveDataActive);

            histoRawVoltage.AddData(ticks, obj.RawVoltage);
            histoAfterTransfer.AddData(ticks, obj.TransferredValue);


            histoRawVoltage.SetTraceRect(bounds);
            histoRawVoltage.Draw(g, this.NodeColor,true );

            histoAfterTransfer.SetTraceRect(bounds2);
            histoAfterTransfer.Draw(g, this.NodeColor , true);

            // Range and unit are refreshed after drawing, so a change on the object shows from the
            // next draw onward.
            histoAfterTransfer.SetMinMax(obj.GetMinTfrValue(), obj.GetMaxTfrValue());

            histoAfterTransfer.SetUnit(obj.ReportingUnit);



            using (Brush textBrush = new SolidBrush(NodeVisualTheme.NodeText))
            {


                g.DrawString("Voltage", customFont10, textBrush, bounds.X, bounds.Y);
                g.DrawString("Calibrated", customFont10, textBrush, bounds2.X, bounds2.Y);

            }


        }       

    }
}
