/*
 * Keeps a sliding window of (millisecond timestamp, value) samples and renders them as a scrolling
 * trace inside traceRect. Samples come in through AddData, which drops anything older than
 * timeBaseSeconds before the newest sample. Draw paints the background, grid, a value tag at the
 * newest point, a fading line, an optional filled area and the stored trip lines, then an OFFLINE
 * overlay when offline. In demo mode a WinForms timer produces smoothed random samples every 10 ms
 * and raises OnDataUpdated so the host can repaint. The Y range is fixed through SetMinMax, or
 * recomputed on every Draw when autoScaleY is set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using EVLAZA.NodeLibrary;
using EVLAZA;

public class NodeHistogram
{
    /// <summary>
    /// Kept in insertion order; Draw treats the last entry as the newest sample and the right edge
    /// of the trace.
    /// </summary>
    private List<(long Time, float Value)> data = new();
    /// <summary>
    /// Width of the visible window and of the retention window in AddData; SetTimeBase keeps it at
    /// 1 second or more.
    /// </summary>
    private float timeBaseSeconds = 10.0f;
    /// <summary>
    /// The range is overwritten on every Draw when autoScaleY is set, and it also bounds the demo
    /// target values.
    /// </summary>
    private float minValue = 0.0f;
    private float maxValue = 25.0f;
    private RectangleF traceRect;
    /// <summary>
    /// Created only in demo mode, so it is null otherwise.
    /// </summary>
    private readonly System.Windows.Forms.Timer? demoTimer;
    private readonly bool demoMode;
    private bool isOnline = true;
    private Random random = new();
    /// <summary>
    /// Demo state: each tick moves currentValue a fraction smoothingFactor of the way toward
    /// targetValue.
    /// </summary>
    private float currentValue = 5.0f;
    private float targetValue = 5.0f;
    private float smoothingFactor = 0.01f;
    public event Action? OnDataUpdated;
    public int DataCount => data.Count;
    public bool DemoMode => demoMode;
    public Color TraceColor { get; set; } = Color.LimeGreen;
    /// <summary>
    /// Values are clamped to the range that applies when SetTripLine is called.
    /// </summary>
    private readonly List<(float Value, Color Color)> tripLines = new();
    private readonly bool autoScaleY;
    private string unitLabel = "A";


    /// <summary>
    /// In demo mode the timer starts at once, so samples begin arriving before any call to
    /// SetOnline.
    /// </summary>
    public NodeHistogram(RectangleF traceRect, bool demoMode = false, bool autoScaleY = false)
    {
        this.traceRect = traceRect;
        this.demoMode = demoMode;
        this.autoScaleY = autoScaleY;

        if (demoMode)
        {
            demoTimer = new System.Windows.Forms.Timer { Interval = 10 };
            demoTimer.Tick += DemoTimer_Tick;
            demoTimer.Start();
        }
    }


    public void SetTraceRect(RectangleF newRect)
    {
        traceRect = newRect;
    }

    public void SetTimeBase(float seconds)
    {
        // Keeps the window at least 1 second (0.2 becomes 1), so scaleX and the cutoff in AddData
        // stay positive.
        timeBaseSeconds = Math.Max(1f, seconds);
    }

    /// <summary>
    /// Outside demo mode this only controls whether AddData accepts samples; in demo mode it also
    /// starts or stops sample generation.
    /// </summary>
    public void SetOnline(bool online)
    {
        isOnline = online;

        if (demoMode && demoTimer != null)
        {
            if (isOnline)
                demoTimer.Start();
            else
                demoTimer.Stop();
        }
    }

    public bool IsOnline() => isOnline;
    private bool lockMinValue = false;
    private float lockedMinValue = 0.0f;

    /// <summary>
    /// Passing null unlocks. The lock is applied only inside the autoScaleY block of Draw, so it
    /// has no effect with a fixed range.
    /// </summary>
    public void LockMinValue(float? fixedMin = null)
    {
        if (fixedMin.HasValue)
        {
            lockMinValue = true;
            lockedMinValue = fixedMin.Value;
        }
        else
        {
            lockMinValue = false;
        }
    }

    /// <summary>
    /// Samples arriving while offline are discarded. Example: with a 10 s window and timestamp
    /// 50000, cutoff is 40000, so a sample at 39999 is removed and one at 40000 is kept.
    /// </summary>
    public void AddData(long timestampMs, float value)
    {
        if (!isOnline)
            return;

        data.Add((timestampMs, value));
        long cutoff = timestampMs - (long)(timeBaseSeconds * 1000f);
        data.RemoveAll(d => d.Time < cutoff);

        // The event fires only for demo data; callers feeding real data must trigger their own
        // repaint.
        if (demoMode)
            OnDataUpdated?.Invoke();
    }


    private void DemoTimer_Tick(object? sender, EventArgs e)
    {
        if (!isOnline)
            return; // Don't generate data if offline

        // Wall-clock milliseconds taken from DateTime ticks, which are 100 ns each.
        long nowMs = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

        currentValue = Lerp(currentValue, targetValue, smoothingFactor);

        // About one tick in five picks a new target within ±3 of the current value, clamped to the
        // range; e.g. current 5 and delta 2.4 give target 7.4.
        if (random.NextDouble() < 0.2)
        {
            float delta = (float)(random.NextDouble() * 6.0 - 3.0);
            targetValue = Math.Clamp(currentValue + delta, minValue, maxValue);
        }

        AddData(nowMs, currentValue);
    }
    /// <summary>
    /// With fewer than two samples no line can be built, so only the OFFLINE overlay is drawn, even
    /// while online.
    /// </summary>
    public void Draw(Graphics g, Color traceColor, bool showHistogram = true)
    {
        if (data.Count < 2)
        {
            DrawOfflineOverlay(g);
            return;
        }

        if (autoScaleY)
        {
            // Autoscale adds 5% padding: values 10..20 give range 10 and axis 9.5..20.5; a flat
            // value of 7 is widened to 6..8 first, giving 5.9..8.1.
            float newMin = float.MaxValue;
            float newMax = float.MinValue;

            foreach (var d in data)
            {
                if (d.Value < newMin) newMin = d.Value;
                if (d.Value > newMax) newMax = d.Value;
            }

            if (newMin == newMax) { newMin -= 1; newMax += 1; }

            float range = newMax - newMin;
            minValue = newMin - 0.05f * range;
            maxValue = newMax + 0.05f * range;

            // 🔒 Lock the minimum if required
            if (lockMinValue)
                minValue = lockedMinValue;
        }

        g.SmoothingMode = SmoothingMode.AntiAlias;

        // Background
        using (var bgBrush = new LinearGradientBrush(traceRect, Color.FromArgb(20, 20, 30), Color.FromArgb(40, 40, 50), 90f))
            g.FillRectangle(bgBrush, traceRect);

        // Border
        g.DrawRectangle(new Pen(Color.FromArgb(80, 80, 80)), Rectangle.Round(traceRect));
        DrawGridAndLabels(g);


        using (var path = new GraphicsPath())
        {
            // x is measured from the start of the window (newest minus timebase), so the newest
            // sample sits at the right edge. Example: width 500 and 10 s give 0.05 px/ms; a sample
            // 4000 ms older than the newest has ageMs 6000, so x = X + 300.
            float scaleX = traceRect.Width / (timeBaseSeconds * 1000f);
            float scaleY = traceRect.Height / (maxValue - minValue);
            long newestTime = data[data.Count - 1].Time;

            PointF[] points = new PointF[data.Count];
            float[] gradientPositions = new float[data.Count];
            float[] fadeFactors = new float[data.Count];
            PointF lastPoint = new PointF(0, 0);

            for (int i = 0; i < data.Count; i++)
            {
                float ageMs = data[i].Time - (newestTime - (long)(timeBaseSeconds * 1000f));
                float x = traceRect.X + ageMs * scaleX;
                // Clamping keeps out-of-range values on the top or bottom edge instead of outside
                // the rectangle.
                float clampedValue = Math.Clamp(data[i].Value, minValue, maxValue);
                float y = traceRect.Y + traceRect.Height - (clampedValue - minValue) * scaleY;
                points[i] = new PointF(x, y);
                gradientPositions[i] = (data[i].Value - minValue) / (maxValue - minValue);
                float normalizedAge = ageMs / (timeBaseSeconds * 1000f);
                // Alpha grows from 50 at the left edge of the window to 255 at the newest point;
                // only the first and last factors are used, as gradient end colors.
                fadeFactors[i] = 50f + 205f * Math.Clamp(normalizedAge, 0f, 1f); // Alpha between 50 and 255
            }
            lastPoint = points[data.Count - 1];
            float lastValue = data[data.Count - 1].Value;
            using var valueFont = CustomFontLoader.GetCustomFont(10f, FontStyle.Bold);
            string valueText = lastValue.ToString("F1");
            var textSize = g.MeasureString(valueText, valueFont);


            // The value tag starts at the newest point, is the text width plus 3 px on each side,
            // and is 19 px tall with a slanted left edge.
            float paddingX = 3f; // extra padding inside rectangle
            float rectWidth = textSize.Width + paddingX * 2;
            float rectHeight = 19f;
          

            // Draw thicker arrow base (value line)
            g.DrawLine(new Pen(TraceColor, 3f), lastPoint.X, lastPoint.Y, lastPoint.X + rectWidth, lastPoint.Y);

            // Arrowhead
            g.DrawLine(new Pen(TraceColor, 1f), lastPoint.X + rectWidth, lastPoint.Y, lastPoint.X + rectWidth, lastPoint.Y - rectHeight);
            g.DrawLine(new Pen(TraceColor, 1f), lastPoint.X + rectWidth, lastPoint.Y - rectHeight, lastPoint.X + 5, lastPoint.Y - rectHeight);
            g.DrawLine(new Pen(TraceColor, 1f), lastPoint.X + 5, lastPoint.Y - rectHeight, lastPoint.X, lastPoint.Y);

            // Text
            var textBrush = NodeVisualTheme.NodeTextBrush;

            var sf = new StringFormat
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center
            };

            // Correct Center of the arrow
            float centerX = lastPoint.X + rectWidth / 2;
            float centerY = lastPoint.Y - rectHeight / 2;

            g.DrawString(valueText, valueFont, textBrush, new PointF(centerX, centerY), sf);


            // The trace and fill are painted after the tag, so they cover it where they overlap.
            path.AddLines(points);

            // A horizontal gradient across the rectangle, fading from the oldest point's alpha to
            // the newest point's alpha.
            using (var gradientPen = new LinearGradientBrush(
                new PointF(traceRect.X, traceRect.Y + traceRect.Height / 2),
                new PointF(traceRect.X + traceRect.Width, traceRect.Y + traceRect.Height / 2),
                Color.FromArgb((int)fadeFactors[0], TraceColor),
                Color.FromArgb((int)fadeFactors[data.Count - 1], TraceColor)))
            {
                var pen = new Pen(gradientPen, 3f) { LineJoin = LineJoin.Round };
                using (pen)
                    g.DrawPath(pen, path);
            }

            if (showHistogram)
            {
                // The line path is extended down to the bottom of the rectangle under the newest
                // point, then back under the oldest point, closing the area beneath the curve; the
                // fill uses half the line alphas.
                PointF bottomRight = new PointF(points[points.Length - 1].X, traceRect.Y + traceRect.Height);
                path.AddLine(points[points.Length - 1], bottomRight);
                path.AddLine(bottomRight, new PointF(points[0].X, bottomRight.Y));
                path.CloseFigure();

                using (LinearGradientBrush fillBrush = new LinearGradientBrush(
                    new PointF(traceRect.X, traceRect.Y + traceRect.Height / 2),
                    new PointF(traceRect.X + traceRect.Width, traceRect.Y + traceRect.Height / 2),
                    Color.FromArgb((int)(fadeFactors[0] / 2), TraceColor),
                    Color.FromArgb((int)(fadeFactors[data.Count - 1] / 2), TraceColor)))
                {
                    g.FillPath(fillBrush, path);
                }
            }

            // Draw Trip Lines
            foreach (var (triggerValue, color) in tripLines)
            {
                // Positions use the range at draw time, so a value stored under an earlier range
                // can land outside traceRect after autoscaling.
                float y = traceRect.Y + traceRect.Height - (triggerValue - minValue) / (maxValue - minValue) * traceRect.Height;
                using (Pen triggerPen = new Pen(color, 1.5f) { DashStyle = DashStyle.Dash })
                {
                    g.DrawLine(triggerPen, traceRect.X, y, traceRect.X + traceRect.Width, y);
                }
            }

        }

        // The overlay is drawn over the finished trace, so the last data stays visible beneath it.
        if (!isOnline)
        {
            DrawOfflineOverlay(g);
            return;
        }
    }






    /// <summary>
    /// A faint gray wash, with the text centered 7 px below the rectangle's center.
    /// </summary>
    private void DrawOfflineOverlay(Graphics g)
    {
        using (var overlay = new SolidBrush(Color.FromArgb(30, Color.Gray)))
            g.FillRectangle(overlay, traceRect);

        using (var offlineFont = CustomFontLoader.GetCustomFont(32f, FontStyle.Regular))
        using (var sf = new StringFormat())
        {
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;

            RectangleF offlineRect = new RectangleF(
                traceRect.X,
                traceRect.Y + 7,
                traceRect.Width,
                traceRect.Height);

            g.DrawString("OFFLINE", offlineFont, NodeVisualTheme.NodeTextBrush, offlineRect, sf);
        }
    }

    /// <summary>
    /// Draws immediately and stores nothing; it skips values outside the current range, unlike the
    /// stored lines in Draw.
    /// </summary>
    public void DrawTripLine(Graphics g, float value, Color color, float thickness = 1.5f, DashStyle dashStyle = DashStyle.Dash)
    {
        if (g == null || value < minValue || value > maxValue)
            return;

        // Compute Y coordinate
        float y = traceRect.Y + traceRect.Height - (value - minValue) / (maxValue - minValue) * traceRect.Height;

        using (Pen triggerPen = new Pen(color, thickness) { DashStyle = dashStyle })
        {
            g.DrawLine(triggerPen, traceRect.X, y, traceRect.X + traceRect.Width, y);
        }
    }
    /// <summary>
    /// Each call adds another entry, even for the same value; only ClearTripLines removes them.
    /// </summary>
    public void SetTripLine(float value, Color color)
    {
        // Clamp value within minValue and maxValue
        value = Math.Clamp(value, minValue, maxValue);

        // The line is only stored here; it is drawn by the next call to Draw().
        tripLines.Add((value, color));
    }

    /// <summary>
    /// Clear all trip lines
    /// </summary>
    public void ClearTripLines()
    {
        tripLines.Clear();
    }
    /// <summary>
    /// The red channel swings between 20 and 80. Ticks divided by 1,000,000 advance by 1 every 0.1
    /// s, giving a period of about 0.63 s.
    /// </summary>
    private void DrawGridAndLabels(Graphics g)
    {
        // Slowly pulsing grid color
        double pulse = 50 + 30 * Math.Sin(DateTime.Now.Ticks / 1_000_000.0);
        Color pulsingGridColor = Color.FromArgb((int)pulse, 80, 100);
        using Pen gridPen = new Pen(pulsingGridColor);

        // Slightly bigger + Bold font for axis labels
        using (var labelFont = CustomFontLoader.GetCustomFont(8f, FontStyle.Bold))
        using (var labelBrush = new SolidBrush(NodeVisualTheme.NodeText))
        {
            var valueStringFormat = new StringFormat
            {
                Alignment = StringAlignment.Far,
                LineAlignment = StringAlignment.Center
            };

            // Six horizontal lines divide the height into five bands, but only the top and bottom
            // lines are labeled.
            float gridStep = traceRect.Height / 5f;
            float valueRange = maxValue - minValue;

            for (int i = 0; i <= 5; i++)
            {
                float y = traceRect.Y + i * gridStep;

                // Draw horizontal grid line
                g.DrawLine(gridPen, traceRect.X, y, traceRect.X + traceRect.Width, y);

                // Value label
                float labelValue = maxValue - (i * valueRange / 5f);
                // Ranges under 5 get one decimal place, e.g. 0..2.5 shows "2.5A"; wider ranges are
                // rounded, e.g. "25A".
                string label = valueRange < 5 ? $"{labelValue:0.0}" : $"{labelValue:0}";

                if (i == 0) // top value
                {
                    g.DrawString(label+unitLabel, labelFont, labelBrush, traceRect.X - 3, y + 5, valueStringFormat); // shifted down slightly (+5)
                }
                if (i == 5) // bottom value
                {
                    g.DrawString(label+unitLabel, labelFont, labelBrush, traceRect.X - 3, y - 3, valueStringFormat);  // shifted up slightly (-3)
                }

            }
        }
    }

 


    /// <summary>
    /// When autoScaleY is set, these values last only until the next Draw replaces them.
    /// </summary>
    public void SetMinMax(float newMin, float newMax)
    {
        minValue = newMin;
        maxValue = newMax;
    }

    /// <summary>
    /// Only a demo timer needs releasing; non-demo instances hold no timer.
    /// </summary>
    public void Dispose()
    {
        if (demoMode && demoTimer != null)
        {
            demoTimer.Stop();
            demoTimer.Dispose();
        }
    }

    /// <summary>
    /// With t = 0.01, moving from 5 toward 8 gives 5.03, so the demo trace drifts gradually instead
    /// of jumping.
    /// </summary>
    private float Lerp(float start, float end, float t)
    {
        return start + t * (end - start);
    }

    /// <summary>
    /// The unit text is appended directly to the top and bottom axis labels.
    /// </summary>
    internal void SetUnit(string v)
    {
        unitLabel = v;
    }
}
