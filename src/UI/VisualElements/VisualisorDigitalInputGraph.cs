/*
 * Simulates a noisy analog voltage over a fixed window of 0 to 1000 time units. It draws that
 * voltage with the digital state a hysteresis-and-debounce stage derives from it, using the
 * objDigitalInput's thresholds, debounce time and trigger direction. The constructor hooks Paint
 * and Resize. Each paint recomputes the layout and draws the grid and labels, then
 * RunSimulationAndDraw replays the whole simulation from an Off state. The simulation state is
 * local to each paint, so the picture shows the input's properties as they are when painted, and
 * Refresh is the way to show a change.
 */
using EVLAZA.PDMObjects;
using System.Drawing.Drawing2D;
using System.Reflection;

namespace EVLAZA.UI.VisualElements
{
    public class VisualisorDigitalInputGraph
    {
        private PictureBox pictureBox;
        private objDigitalInput digitalInput;

        /// <summary>
        /// T sets both the window width (tMax) and the divisor that turns t into a phase in
        /// GetSimulatedVoltage.
        /// </summary>
        private const float T = 1000.0f; 
        private const float Vmax = 5.0f;
        private const float SimFreq = 1.5f; // Target 1.5Hz frequency (a bit slow so we can see them changing states in sim)

        private RectangleF graphRect;
        private RectangleF plotRect;
        private float tMin = 0f;
        private float tMax = T;
        private float vMin = 0f;
        private float vMax = Vmax;
        private float xScale;
        private float yScale;

        public VisualisorDigitalInputGraph(PictureBox pictureBox, objDigitalInput digitalInput)
        {
            this.pictureBox = pictureBox ?? throw new ArgumentNullException(nameof(pictureBox));
            this.digitalInput = digitalInput ?? throw new ArgumentNullException(nameof(digitalInput));

            // Set DoubleBuffered via reflection
            PropertyInfo prop = pictureBox.GetType().GetProperty("DoubleBuffered", BindingFlags.NonPublic | BindingFlags.Instance);
            // DoubleBuffered is protected on Control, so it is reached through reflection with
            // NonPublic. If the property is not found, the box keeps its default buffering.
            if (prop != null)
            {
                prop.SetValue(pictureBox, true, null);
            }

            pictureBox.Paint += (s, e) => DrawGraph(e.Graphics);
            // A resize changes plotRect, so the whole graph is repainted at the new size.
            pictureBox.Resize += (s, e) => pictureBox.Invalidate();
        }

        public void Refresh() => pictureBox.Invalidate();

        private void DrawGraph(Graphics g)
        {
            g.Clear(Color.FromArgb(20, 20, 30));
            g.SmoothingMode = SmoothingMode.AntiAlias;

            int pad = 5;
            graphRect = new RectangleF(pad, pad, pictureBox.Width - 2 * pad, pictureBox.Height - 2 * pad);
            float axisPad = 40f;
            float yLabelHeight = 50f; // Extra space at bottom for the digital state translation
            
            plotRect = new RectangleF(graphRect.X + axisPad, graphRect.Y, graphRect.Width - axisPad, graphRect.Height - yLabelHeight);
            
            xScale = plotRect.Width / (tMax - tMin);
            yScale = plotRect.Height / (vMax - vMin);

            DrawGrid(g);
            DrawAxesLabels(g);

            // Simulate the data interactively
            RunSimulationAndDraw(g);
        }

        private void RunSimulationAndDraw(Graphics g)
        {
            int steps = 300; // Plot resolution
            
            bool currentState = false; // False = Off, True = On
            // wantToBeOn holds the last threshold decision and carries it across samples whose
            // voltage lies between rstLevel and tripLevel.
            bool wantToBeOn = false;
            float transitionTimer = 0f;

            // Compute voltage thresholds and debounce time
            float tripLevel = digitalInput.TripLevel;
            // Example: TripLevel 3.0 and Hysteresis 0.5 give rstLevel 2.5. A sample at 2.8 changes
            // nothing; the wanted state turns on only at 3.0 or above and off only at 2.5 or
            // below.
            float rstLevel = digitalInput.TripLevel - digitalInput.Hysteresis;
            float debounceTimeSeconds = (digitalInput.DebounceTime / T) * T;

            List<PointF> analogPoints = new List<PointF>();
            List<PointF> digitalPoints = new List<PointF>();

            // The digital trace sits in the 50 px band under the plot. On screen vDigitalBottom
            // (Bottom + 10) is above vDigitalHigh (Bottom + 30), since y grows downward.
            float vDigitalBottom = plotRect.Bottom + 10;
            float vDigitalHigh = plotRect.Bottom + 30;
            
            // Simulate time step
            for (int i = 0; i <= steps; i++)
            {
                float t = tMin + (tMax - tMin) * i / steps;
                float v = GetSimulatedVoltage(t);
                
                // 1. Evaluate what the instantaneous semantic variable wants to be
                if (v >= tripLevel) wantToBeOn = true;
                else if (v <= rstLevel) wantToBeOn = false;

                // 2. Debounce check
                if (wantToBeOn != currentState)
                {
                    // Each disagreeing sample adds 1000 / 300, about 3.33 units. A DebounceTime of
                    // 10 therefore needs roughly three disagreeing samples in a row to flip the
                    // state, and a DebounceTime of 0 or less flips on the first one. A sample that
                    // agrees again resets the timer in the else branch.
                    transitionTimer += (tMax - tMin) / steps; // Accumulate elapsed time
                    float xSimPos = plotRect.X + (t - tMin) * xScale;
                    
                    if (transitionTimer < debounceTimeSeconds)
                    {
                        // Highlight debounce staging zone
                        using (Pen pDebounce = new Pen(Color.FromArgb(100, 0, 191, 255), 2f)) {
                            // These ticks are drawn inside the loop, before the thresholds and
                            // traces, so the traces are painted over them.
                            g.DrawLine(pDebounce, xSimPos, vDigitalBottom, xSimPos, vDigitalHigh);
                        }
                    }
                    
                    if (transitionTimer >= debounceTimeSeconds)
                    {
                        currentState = wantToBeOn;
                        transitionTimer = 0f;
                    }
                }
                else
                {
                    transitionTimer = 0f;
                }

                // 3. Resolve Level vs Edge mapping for display
                bool displayState = currentState;
                if (digitalInput.TriggerDir == objDigitalInput.DigitalInputTriggerDir.GoingLow)
                {
                    displayState = !currentState; // Active LOW
                }

                // Map visuals
                float xCanvas = plotRect.X + (t - tMin) * xScale;
                float yCanvasAnalog = plotRect.Y + plotRect.Height - (v - vMin) * yScale;

                // displayState true draws on the upper line (vDigitalBottom) and false on the
                // lower one. GoingLow inverts only this display, not the simulated state.
                float yCanvasDigital = displayState ? vDigitalBottom : vDigitalHigh;

                analogPoints.Add(new PointF(xCanvas, yCanvasAnalog));
                digitalPoints.Add(new PointF(xCanvas, yCanvasDigital));
            }
            
            // Draw threshold lines in the plot
            float ytrip = plotRect.Y + plotRect.Height - (tripLevel - vMin) * yScale;
            float yrst = plotRect.Y + plotRect.Height - (rstLevel - vMin) * yScale;

            // Clip the thresholds if out of bounds for visualization
            ytrip = Math.Max(plotRect.Top, Math.Min(plotRect.Bottom, ytrip));
            // The clamp pins a threshold outside 0 to 5 V to the plot's top or bottom edge, while
            // the text labels still print the real value.
            yrst = Math.Max(plotRect.Top, Math.Min(plotRect.Bottom, yrst));

            using (Pen threshPen = new Pen(Color.Yellow, 1f) { DashStyle = DashStyle.Dash })
            using (Pen rstPen = new Pen(Color.Orange, 1f) { DashStyle = DashStyle.Dash })
            {
                g.DrawLine(threshPen, plotRect.Left, ytrip, plotRect.Right, ytrip);
                g.DrawLine(rstPen, plotRect.Left, yrst, plotRect.Right, yrst);
            }
            
            using (Font textFont = new Font("Arial", 8f))
            {
                // The Trip text goes just above its line and the Rst text just below its line,
                // both 55 px in from the plot's right edge.
                g.DrawString($"Trip: {tripLevel:F1}V", textFont, Brushes.Yellow, plotRect.Right - 55, ytrip - 12);
                g.DrawString($"Rst: {rstLevel:F1}V", textFont, Brushes.Orange, plotRect.Right - 55, yrst + 2);
            }

            // Draw analog
            if (analogPoints.Count > 1)
            {
                using (Pen pen = new Pen(Color.FromArgb(0, 255, 127), 2))
                    g.DrawLines(pen, analogPoints.ToArray());
                
                // Draw digital using bright cyan to differentiate
                using (Pen pen = new Pen(Color.Cyan, 2))
                    g.DrawLines(pen, digitalPoints.ToArray());
            }
        }

        /// <summary>
        /// Returns 2.5 V plus a 2.2 V sine and a 0.15 V ripple. Together these stay between 0.15
        /// and 4.85 V before the clamp.
        /// </summary>
        private float GetSimulatedVoltage(float t)
        {
            // phase runs from 0 to 1 across the window, so SimFreq 1.5 gives one and a half cycles
            // of the base wave and the ripple term gives 15 cycles.
            float phase = t / T; // 0.0 to 1.0
            
            // Base wave (passes through trips and debounce different ways)
            double wave1 = 2.5 + 2.2 * Math.Sin(2 * Math.PI * SimFreq * phase);
            
            // High frequency noise representing line crosstalk (e.g. Hysteresis chatter)
            double noise = 0.15 * Math.Sin(2 * Math.PI * 15 * phase);

            // Clipped so it stays within [0, 5]
            return (float)Math.Clamp(wave1 + noise, 0, Vmax);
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
                // Left Y Labels
                g.DrawString("5V", axisFont, axisBrush, graphRect.X, plotRect.Y - 6);
                // The 5V and 0V labels are fixed text matching vMax and vMin, each raised 6 px to
                // centre it on its grid line.
                g.DrawString("0V", axisFont, axisBrush, graphRect.X, plotRect.Bottom - 6);

                // Analog Top label
                StringFormat sfCenter = new StringFormat { Alignment = StringAlignment.Center };
                g.DrawString("Analog Voltage (with noise)", axisFont, Brushes.LightGray, plotRect.X + plotRect.Width / 2, plotRect.Y + 2, sfCenter);

                // Digital Bottom label
                g.DrawString("Digital Result", axisFont, Brushes.Cyan, graphRect.X + 15, plotRect.Bottom + 15);
            }
        }
    }
}
