/*
 * Draws a PID regulator node whose pop-out plots the regulator's current output over time, with
 * its output limits drawn as dashed lines. The plot's vertical range follows OutputMin and
 * OutputMax when they form a valid range, and otherwise falls back to 0 to 100. This range is
 * reapplied on every pop-out draw, so a change to the limits shows on the next frame. Each pop-out
 * draw also appends one output sample stamped with wall-clock milliseconds, so samples arrive at
 * the redraw rate.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using EVLAZA.NodeLibrary;
using EVLAZA.PDMObjects;

namespace EVLAZA.UI.NodeVisualSystem.NodeObjects
{
    /// <summary>
    /// Node visual for <see cref="objPidRegulator"/>: the popout window shows
    /// an output history graph with the configured output limits drawn as
    /// trip lines.
    /// </summary>
    public class NodeVisualPidRegulator : NodeVisualBase
    {
        /// <summary>
        /// Created once in the constructor, so its sample history builds up across redraws.
        /// </summary>
        private readonly NodeHistogram histoOutput;

        private const float DefaultOutMin = 0f;
        private const float DefaultOutMax = 100f;

        public NodeVisualPidRegulator(PDMobjBaseClass obj)
        {
            NodeColor = Color.FromArgb(0, 120, 215);
            nodeObj = obj;

            // The placeholder bounds here are replaced by SetTraceRect on each pop-out draw.
            histoOutput = new NodeHistogram(new RectangleF(0, 0, DefaultOutMax, DefaultOutMax), false, false);
            histoOutput.SetTimeBase(10f);
            // Unit is %; the configured limits override the range when set.
            histoOutput.SetUnit("%");
            histoOutput.TraceColor = NodeColor;
            // This runs after nodeObj is assigned, so the initial range can already use the
            // regulator's limits.
            ApplyOutputRangeToHistogram();

            offerContextMenu = true;
        }

        /// <summary>Scales the popout ticks to the configured limits (%-like fallback when unset).</summary>
        private void ApplyOutputRangeToHistogram()
        {
            float min = DefaultOutMin;
            float max = DefaultOutMax;

            // The limits are used only when OutputMax is strictly greater than OutputMin; equal or
            // inverted limits, such as 0 and 0, keep the 0 to 100 default.
            if (nodeObj is objPidRegulator pid && pid.OutputMax > pid.OutputMin)
            {
                min = pid.OutputMin;
                max = pid.OutputMax;
            }

            histoOutput?.SetMinMax(min, max);
        }

        protected override string GetNodeTitleText()
        {
            return "[PID] " + nodeObj.Name;
        }

        protected override void DrawBodyExtras(Graphics g, RectangleF rect)
        {
        }

        protected override void DrawContextMenu(Graphics g, RectangleF contextMenuRect, bool contextBoxActive)
        {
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
            using (Pen borderPen = new Pen(NodeVisualTheme.NodeBorder, 2))
            using (Brush textBrush = new SolidBrush(NodeVisualTheme.NodeText))
            using (Font font = CustomFontLoader.GetCustomFont(10, FontStyle.Bold))
            {
                g.FillPolygon(arrowBrush, arrowPoints);
                g.DrawPolygon(borderPen, arrowPoints);

                RectangleF textRect = new RectangleF(nodeRect.Left, nodeRect.Bottom, nodeRect.Width, HeaderHeight);
                StringFormat strFormat = new StringFormat
                {
                    Alignment = StringAlignment.Far,
                    LineAlignment = StringAlignment.Near
                };
                g.DrawString("PID Output", font, textBrush, textRect, strFormat);
            }
        }

        protected override void DrawObjectPopOutWindow(Graphics g, RectangleF nodeRect)
        {
            // If the node object is not a PID regulator, nothing is drawn, not even the backing.
            if (nodeObj is not objPidRegulator pid)
                return;

            // The window is 10 units wider than the node and as tall as the node, then inset by 2
            // units on every side.
            var popoutRect = DrawPopOutBacking(g, nodeRect, nodeRect.Width + 10f, nodeRect.Height);
            popoutRect.X += 2;
            popoutRect.Y += 2;
            popoutRect.Height -= 4;
            popoutRect.Width -= 4;

            // DateTime ticks are 100 ns each, so dividing by 10,000 ticks per millisecond gives a
            // millisecond timestamp.
            long timestamp = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            // The range is refreshed before the sample is added, so new limits apply to this
            // frame's trace.
            ApplyOutputRangeToHistogram();
            histoOutput.SetOnline(IsLiveDataActive);
            histoOutput.AddData(timestamp, pid.CurrentOutput);

            histoOutput.SetTraceRect(popoutRect);
            histoOutput.Draw(g, NodeColor, true);

            // Threshold lines for the configured output limits (same options
            // as PowerOutput's trip lines).
            histoOutput.DrawTripLine(g, pid.OutputMin, Color.Orange, 1.5f, DashStyle.Dash);
            histoOutput.DrawTripLine(g, pid.OutputMax, Color.Red, 1.5f, DashStyle.Dash);
        }

        protected override void UpdateHistogramRange()
        {
            // This resets the range to 0 to 100 whatever the configured limits are; the next
            // pop-out draw reapplies the limits through ApplyOutputRangeToHistogram.
            histoOutput?.SetMinMax(DefaultOutMin, DefaultOutMax);
        }
    }
}
