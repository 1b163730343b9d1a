/*
 * Draws a square-wave blinker trace into a WinForms PictureBox. SetBlinkParameters validates and
 * stores the on time, off time and cycle count, then invalidates the box. The Paint handler then
 * runs DrawBlinkerGraph, which rebuilds the layout from the box's current size and draws the grid,
 * the trace and the time labels. Until parameters are set, cycles is 0, so only the grid and
 * labels reading 0.00 appear.
 */
using System.Drawing.Drawing2D;

namespace EVLAZA.UI.VisualElements
{
    public class VisualisorBlinkerGraph
    {
        private PictureBox pictureBox;

        // Simulation parameters
        private float onTime;
        private float offTime;
        private int cycles;
        /// <summary>
        /// Vmax is both the trace's high level and, through vMax, the top of the vertical scale, so
        /// each pulse touches the plot's top edge.
        /// </summary>
        private const float Vmax = 5.0f;

        // Graph layout
        private RectangleF graphRect;
        private RectangleF plotRect;
        /// <summary>
        /// tMin and vMin are never assigned, so both stay 0 and the axes start at zero time and
        /// zero volts.
        /// </summary>
        private float tMin;
        private float tMax;
        private float vMin;
        private float vMax = Vmax;
        private float xScale;
        private float yScale;

        public VisualisorBlinkerGraph(PictureBox pictureBox)
        {
            // The handler closes over this object, so the PictureBox's Paint event keeps the graph
            // alive and drawing. Unlike the input graphs, no Resize handler is added here.
            this.pictureBox = pictureBox ?? throw new ArgumentNullException(nameof(pictureBox));

            // Attach paint event
            pictureBox.Paint += (s, e) => DrawBlinkerGraph(e.Graphics);
        }

        /// <summary>
        /// Set blinker simulation parameters and refresh graph
        /// </summary>
        public void SetBlinkParameters(float onTime, float offTime, int cycles)
        {
            // Zero times are allowed; onTime and offTime both 0 give a zero period and tMax,
            // in which case the paint uses an xScale of 0.
            if (onTime < 0 || offTime < 0 || cycles <= 0)
                throw new ArgumentException("Times must be non-negative and cycles must be positive.");

            this.onTime = onTime;
            this.offTime = offTime;
            this.cycles = cycles;

            // Invalidate only queues a repaint, so the new values appear on the next Paint rather
            // than during this call.
            pictureBox.Invalidate();  // triggers redraw
        }

        private void DrawBlinkerGraph(Graphics g)
        {
            g.Clear(Color.FromArgb(20, 20, 30));
            g.SmoothingMode = SmoothingMode.AntiAlias;

            int pad = 5;
            graphRect = new RectangleF(pad, pad, pictureBox.Width - 2 * pad, pictureBox.Height - 2 * pad);

            float axisPad = 40f;
            float xLabelPad = 60f;
            plotRect = new RectangleF(graphRect.X + axisPad, graphRect.Y, graphRect.Width - axisPad, graphRect.Height - xLabelPad);


            float period = onTime + offTime;
            tMax = cycles * period;

            // Example: onTime 1, offTime 2 and cycles 2 give period 3 and tMax 6, so on a 400 px
            // wide plot xScale is about 66.7 px per unit. The guard keeps a zero tMax from
            // dividing by zero.
            xScale = tMax > tMin ? plotRect.Width / (tMax - tMin) : 0f;
            yScale = plotRect.Height / (vMax - vMin);

            // Draw grid
            using (Pen gridPen = new Pen(Color.FromArgb(50, 80, 100)))
            {
                int steps = 5;
                for (int i = 0; i <= steps; i++)
                {
                    float y = plotRect.Y + i * (plotRect.Height / steps);
                    g.DrawLine(gridPen, plotRect.X, y, plotRect.X + plotRect.Width, y);

                    float x = plotRect.X + i * (plotRect.Width / steps);
                    g.DrawLine(gridPen, x, plotRect.Y, x, plotRect.Y + plotRect.Height);
                }
            }

            // Prepare blinker points
            List<PointF> points = new List<PointF>();
            for (int i = 0; i < cycles; i++)
            {
                float tStart = i * period;
                float tHigh = tStart + onTime;
                float tEnd = tStart + period;

                // A cycle rises at tStart, stays at Vmax until tStart + onTime, then falls and
                // stays at 0 until tEnd. Only later cycles add a leading low point, so the trace
                // starts high at the left edge. In the example the points are (0,5) (1,5) (1,0)
                // (3,0), then (3,0) (3,5) (4,5) (4,0) (6,0); the repeated (3,0) adds only a
                // zero-length segment.
                if (i > 0) points.Add(new PointF(tStart, 0));
                points.Add(new PointF(tStart, Vmax));
                points.Add(new PointF(tHigh, Vmax));
                points.Add(new PointF(tHigh, 0));
                points.Add(new PointF(tEnd, 0));
            }

            // Time maps right from plotRect.X, and volts map up from the plot's bottom because
            // screen y grows downward, so 5 V lands on plotRect.Y.
            PointF[] plotPoints = points.Select(p => new PointF(
                plotRect.X + (p.X - tMin) * xScale,
                plotRect.Y + plotRect.Height - (p.Y - vMin) * yScale
            )).ToArray();

            if (plotPoints.Length > 1)
            {
                using (Pen pen = new Pen(Color.FromArgb(0, 255, 127), 2))
                {
                    g.DrawLines(pen, plotPoints);
                }
            }


            using (Font axisFont = new Font("Arial", 10, FontStyle.Bold))
            using (Font gridFont = new Font("Arial", 8, FontStyle.Bold))
            using (Brush labelBrush = new SolidBrush(Color.White))
            using (Brush gridBrush = new SolidBrush(Color.White))
            {
                // --- X axis label below ---
                string xAxisLabel = "Time (s)";
                SizeF xSize = g.MeasureString(xAxisLabel, axisFont);
                float xPos = plotRect.X + plotRect.Width / 2 - xSize.Width / 2;
                float yPos = graphRect.Y + graphRect.Height - xSize.Height - 5;
                g.DrawString(xAxisLabel, axisFont, labelBrush, xPos, yPos);

                // --- Gridlines and numeric labels ---
                int steps = 5;
                for (int i = 0; i <= steps; i++)
                {
                    // Time labels along X
                    float t = tMin + (tMax - tMin) * i / steps;
                    // The labels use the grid's five intervals, so each value sits under a
                    // vertical grid line. With tMax 6 they read 0.00, 1.20 and so on up to 6.00,
                    // and the -10 shift roughly centres each label on its line.
                    float xCanvas = plotRect.X + i * (plotRect.Width / steps);
                    g.DrawString(t.ToString("0.00"), gridFont, gridBrush, xCanvas - 10, plotRect.Y + plotRect.Height + 5);
                }
            }
        }

        /// <summary>
        /// Call this whenever you want to refresh the graph externally
        /// </summary>
        public void Refresh()
        {
            pictureBox.Invalidate();
        }
    }
}
