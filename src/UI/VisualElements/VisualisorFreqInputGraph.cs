/*
 * Draws a clean sine test signal over a fixed window of 0 to 1000 time units and marks where it
 * crosses the objFreqInput's trigger level in the chosen edge direction. Each paint rebuilds the
 * layout from the box size and draws the grid. It then samples the sine at 201 points to build the
 * trace and collect crossing times. Next it draws the trace, the dashed trigger line, and a dot
 * and timeline tick for each crossing, and finally the labels. The samples and crossing list are
 * rebuilt on every paint, so Refresh or a resize shows the input's current settings.
 */
using EVLAZA.PDMObjects;
using System.Drawing.Drawing2D;
using System.Reflection;

namespace EVLAZA.UI.VisualElements
{
    public class VisualisorFreqInputGraph
    {
        private PictureBox pictureBox;
        private objFreqInput freqInput;

        private const float T = 1000.0f; // 1 Second/Period, represent as ms
        private const float Vmax = 5.0f;
        private const float SimFreq = 2.5f; // Target 2.5Hz (so 400ms period)

        private RectangleF graphRect;
        private RectangleF plotRect;
        private float tMin = 0;
        private float tMax = T;
        private float vMin = 0;
        private float vMax = Vmax;
        private float xScale;
        private float yScale;

        public VisualisorFreqInputGraph(PictureBox pictureBox, objFreqInput freqInput)
        {
            this.pictureBox = pictureBox ?? throw new ArgumentNullException(nameof(pictureBox));
            this.freqInput = freqInput ?? throw new ArgumentNullException(nameof(freqInput));

            // Double Buffering fixes potential flicker during simulation
            PropertyInfo prop = pictureBox.GetType().GetProperty("DoubleBuffered", BindingFlags.NonPublic | BindingFlags.Instance);
            // DoubleBuffered is protected on Control, hence the reflection. If the property is not
            // found, the box keeps its default buffering.
            if (prop != null)
            {
                prop.SetValue(pictureBox, true, null);
            }

            pictureBox.Paint += (s, e) => DrawGraph(e.Graphics);
            // A resize changes plotRect, so the whole graph is redrawn.
            pictureBox.Resize += (s, e) => pictureBox.Invalidate();
        }

        public void Refresh()
        {
            pictureBox.Invalidate();
        }

        private void DrawGraph(Graphics g)
        {
            g.Clear(Color.FromArgb(20, 20, 30));
            g.SmoothingMode = SmoothingMode.AntiAlias;

            int pad = 5;
            graphRect = new RectangleF(pad, pad, pictureBox.Width - 2 * pad, pictureBox.Height - 2 * pad);
            
            float axisPad = 40f;
            // Height reserved for the X-axis timeline
            float yLabelHeight = 40f; 
            
            // The 40 px strip on the left holds the 5V and 0V labels, and the 40 px band below
            // holds the event timeline and the bottom labels.
            plotRect = new RectangleF(graphRect.X + axisPad, graphRect.Y, graphRect.Width - axisPad, graphRect.Height - yLabelHeight);
            
            xScale = plotRect.Width / (tMax - tMin);
            yScale = plotRect.Height / (vMax - vMin);

            DrawGrid(g);

            // Simulate the highly detailed wave
            int steps = 200;
            List<PointF> analogPoints = new List<PointF>();

            // Transition tracking
            List<float> triggerTimes = new List<float>();
            // prevV starts as the first sample's own value, so no crossing can be reported at t =
            // tMin, even when the signal sits exactly on the trigger level there.
            float prevV = GetVoltageAt(tMin);

            for (int i = 0; i <= steps; i++)
            {
                // With 200 steps the samples fall every 5 units: 0, 5, and so on up to 1000.
                float t = tMin + (tMax - tMin) * i / steps;
                float v = GetVoltageAt(t);

                float xCanvas = plotRect.X + (t - tMin) * xScale;
                float yCanvas = plotRect.Y + plotRect.Height - (v - vMin) * yScale;
                analogPoints.Add(new PointF(xCanvas, yCanvas));

                // Check if a trigger event occurred between this and the previous step
                float trigLvl = freqInput.TriggerLevelVoltage;
                bool triggered = false;

                if (freqInput.TriggerEdge == objFreqInput.EdgeMode.Rising)
                {
                    // A rising edge needs the previous sample strictly below the level and the
                    // current one at or above it; any other TriggerEdge takes the mirrored falling
                    // test. The later sample's time is recorded, so a marker can sit up to 5 units
                    // after the true crossing. Example: Rising at 3.0 V finds one crossing per
                    // cycle, near t = 16, 416 and 816. A level outside 0.5 to 4.5 V is never
                    // crossed and gives no markers.
                    if (prevV < trigLvl && v >= trigLvl) triggered = true;
                }
                else // Falling
                {
                    if (prevV > trigLvl && v <= trigLvl) triggered = true;
                }

                if (triggered)
                {
                    // Record trigger time
                    triggerTimes.Add(t);
                }
                prevV = v;
            }
            
            // Draw the high-fidelity analog line
            if (analogPoints.Count > 1)
            {
                using (Pen pen = new Pen(Color.FromArgb(0, 255, 127), 2))
                    g.DrawLines(pen, analogPoints.ToArray());
            }

            // Draw trigger line
            float yTrigger = plotRect.Y + plotRect.Height - (freqInput.TriggerLevelVoltage - vMin) * yScale;
            using (Pen pen = new Pen(Color.Orange, 1) { DashStyle = DashStyle.Dash })
            {
                g.DrawLine(pen, plotRect.X, yTrigger, plotRect.Right, yTrigger);

                // Trigger level text
                string textTrig = $"Trig: {freqInput.TriggerLevelVoltage:F1}V";
                using (Font font = new Font("Arial", 8f))
                {
                    SizeF tSize = g.MeasureString(textTrig, font);
                    // The label is right-aligned 2 px inside the plot's right edge and sits just
                    // above the dashed line.
                    g.DrawString(textTrig, font, Brushes.Orange, plotRect.Right - tSize.Width - 2, yTrigger - tSize.Height - 2);
                }
            }

            // Draw Time Axis visualization directly below the graph
            float xAxisY = plotRect.Bottom + 10; // Top of time axis region
            // The timeline runs along xTickBottom, 25 px below the plot, and each tick rises from
            // it to xAxisY, 10 px below the plot.
            float xTickBottom = xAxisY + 15;     // Bottom of time tick region
            
            using (Pen axisPen = new Pen(Color.Cyan, 1.5f))
            {
                // Horizontal line
                g.DrawLine(axisPen, plotRect.X, xTickBottom, plotRect.Right, xTickBottom);
                
                // Draw timeline markers where events occurred
                foreach (float tEvent in triggerTimes)
                {
                    float xEvent = plotRect.X + (tEvent - tMin) * xScale;
                    
                    // Track where the signal was at this trigger
                    float ySig = GetVoltageAt(tEvent);
                    // GetVoltageAt returns the same value that was sampled at this time, so the
                    // red dot lands on the trace.
                    float ySigPixel = plotRect.Y + plotRect.Height - (ySig - vMin) * yScale;

                    // Mark the exact trigger dot
                    g.FillEllipse(Brushes.Red, xEvent - 4, ySigPixel - 4, 8, 8);
                    
                    // Dotted vertically down
                    using (Pen dottedPen = new Pen(Color.FromArgb(100, Color.Gray)) { DashStyle = DashStyle.Dot })
                    {
                        // The dotted guide links the dot to the top of the timeline tick directly
                        // below it.
                        g.DrawLine(dottedPen, xEvent, ySigPixel, xEvent, xAxisY);
                    }

                    // Timeline Tick
                    g.DrawLine(axisPen, xEvent, xTickBottom, xEvent, xAxisY);
                }
            }
            
            // Labels are drawn last so they stay on top of the trace and markers.
            DrawAxesLabels(g);
        }

        private void DrawGrid(Graphics g)
        {
            using (Pen gridPen = new Pen(Color.FromArgb(50, 80, 100)))
            {
                int steps = 5;
                for (int i = 0; i <= steps; i++)
                {
                    float y = plotRect.Y + i * (plotRect.Height / steps);
                    g.DrawLine(gridPen, plotRect.X, y, plotRect.Right, y);

                    float x = plotRect.X + i * (plotRect.Width / steps);
                    g.DrawLine(gridPen, x, plotRect.Y, x, plotRect.Bottom);
                }
            }
        }

        private void DrawAxesLabels(Graphics g)
        {
            using (Font axisFont = new Font("Arial", 8f))
            using (Brush axisBrush = new SolidBrush(Color.White))
            {
                // Y Labels
                g.DrawString("5V", axisFont, axisBrush, graphRect.X, plotRect.Y - 5);
                g.DrawString("0V", axisFont, axisBrush, graphRect.X, plotRect.Bottom - 10);

                // X axis text
                string xLabel = "Time / Signal Phase";
                SizeF xSize = g.MeasureString(xLabel, axisFont);
                // Shifted text down slightly since the "Time" timeline marker legend is below
                g.DrawString(xLabel, axisFont, axisBrush, plotRect.X + (plotRect.Width - xSize.Width) / 2, plotRect.Bottom + 25);

                // Edge label
                string edgeText = freqInput.TriggerEdge == objFreqInput.EdgeMode.Rising ? "Detecting Rising Edge" : "Detecting Falling Edge";
                // The edge text starts at the plot's left edge, on the same row as the centred
                // axis title 25 px below the plot.
                g.DrawString(edgeText, axisFont, Brushes.Cyan, plotRect.X, plotRect.Bottom + 25);
            }
        }

        // Sine wave simulation of the input signal
        private float GetVoltageAt(float t)
        {
            // phase runs from 0 to 1 across the window, so SimFreq 2.5 gives two and a half
            // cycles. At 2.5 V ± 2.0 V the value stays between 0.5 and 4.5 V, inside the clamp.
            float phase = t / T; 
            double twoPiF = 2 * Math.PI * SimFreq;

            double wave = Math.Sin(twoPiF * phase);
            
            // Clean sine wave output
            double analog = 2.5 + 2.0 * (float)wave;
            return (float)Math.Clamp(analog, 0.0, 5.0);
        }
    }
}
