/*
 * Draws an editable plot of a TransferFunction's paired input/output arrays on a PictureBox, with
 * point dragging, middle-button panning and wheel zoom. The constructor hooks Paint and MouseWheel
 * itself, but the public mouse down/move/up handlers must be wired by the owner. The view range
 * (xMin…yMax) is changed by the input handlers; each Paint rebuilds plotRect and the pixel scales
 * from it, and CalculatePoints, hit-testing and panning reuse the values from the last paint.
 * Dragging writes straight into the TransferFunction's arrays. miniMode disables input and hides
 * points and tooltips, and lockXVolts freezes the x range and the x of dragged points. A static
 * method draws a non-interactive thumbnail with an optional interpolated crosshair.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using System.Drawing.Drawing2D;
using EVLAZA.PDMObjects;

namespace EVLAZA
{
    public class VisualisorTransferFunctionGraph
    {
        private PictureBox pictureBox;
        private TransferFunction tfrFunction;

        // Interaction State
        private bool isDraggingPoint = false;
        private bool isPanning = false;
        /// <summary>
        /// Pixel offset between the cursor and the grabbed point's centre at mouse-down; it is
        /// subtracted on each move so the point does not jump under the cursor.
        /// </summary>
        private PointF dragOffset;
        private Point lastMousePos;

        // View State
        private RectangleF graphRect;
        /// <summary>
        /// Inner plot area left after label margins, set on every paint; before the first paint it
        /// is empty and the scales are zero.
        /// </summary>
        private RectangleF plotRect;
        private float xMin, xMax, yMin, yMax;
        /// <summary>
        /// Pixels per data unit on each axis, derived from plotRect and the current range.
        /// </summary>
        private float xScale, yScale;
        /// <summary>
        /// -1 means no point is being dragged or hovered.
        /// </summary>
        private int draggedPointIndex = -1;
        private int hoveredPointIndex = -1;
        private readonly bool lockXVolts;
        private readonly bool miniMode;
        /// <summary>
        /// Fraction of the data range added as padding on each side by Rescale.
        /// </summary>
        private const float scaleExpansionFactor = 0.1f;

        // Constructor accepting TransferFunction and lockXVolts option
        public VisualisorTransferFunctionGraph(PictureBox pictureBox, TransferFunction tfrFunction, bool lockXVolts = false, bool miniMode = false)
        {
            this.pictureBox = pictureBox ?? throw new ArgumentNullException(nameof(pictureBox));
            this.tfrFunction = tfrFunction ?? throw new ArgumentNullException(nameof(tfrFunction));
            this.lockXVolts = lockXVolts;
            this.miniMode = miniMode;

            // Enable DoubleBuffering on PictureBox to prevent flicker
            var prop = pictureBox.GetType().GetProperty("DoubleBuffered", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            prop?.SetValue(pictureBox, true);

            pictureBox.Paint += (s, e) => DrawTransferFunction(e.Graphics);
            // Focus is taken on enter because WinForms delivers wheel events to the focused
            // control.
            pictureBox.MouseEnter += (s, e) => pictureBox.Focus();
            pictureBox.MouseWheel += (s, e) => HandleMouseWheel(e);

            // Sets an initial range from the data; the scales are only filled in at the first
            // paint.
            Rescale();
        }

        /// <summary>
        /// Resets the view to the data bounds plus 10% padding per side. Example: inputs 0…5 give
        /// range 5, so xMin −0.5 and xMax 5.5. With lockXVolts the x range is the bare min and max.
        /// It assumes OutputArray is non-empty whenever InputArray is.
        /// </summary>
        public void Rescale()
        {
             if (tfrFunction == null || tfrFunction.InputArray.Count == 0) return;

            float rawMinX = tfrFunction.InputArray.Min();
            float rawMaxX = tfrFunction.InputArray.Max();
            float rawMinY = tfrFunction.OutputArray.Min();
            float rawMaxY = tfrFunction.OutputArray.Max();

            float rangeX = rawMaxX - rawMinX;
            float rangeY = rawMaxY - rawMinY;
            // A flat axis (range under 0.001) is given range 1, so its padding becomes 0.1 each
            // side instead of almost nothing.
            if (rangeX < 0.001f) rangeX = 1.0f;
            if (rangeY < 0.001f) rangeY = 1.0f;

            xMin = rawMinX - (rangeX * scaleExpansionFactor);
            xMax = rawMaxX + (rangeX * scaleExpansionFactor);
            yMin = rawMinY - (rangeY * scaleExpansionFactor);
            yMax = rawMaxY + (rangeY * scaleExpansionFactor);

            if (lockXVolts)
            {
                xMin = rawMinX;
                xMax = rawMaxX;
            }

            pictureBox.Invalidate();
        }

        #region Input Handling

        public void HandleMouseDown(MouseEventArgs e)
        {
            if (miniMode) return;

            if (tfrFunction == null || tfrFunction.InputArray.Count == 0) return;

            // Middle button starts a pan and never a point drag.
            if (e.Button == MouseButtons.Middle)
            {
                isPanning = true;
                lastMousePos = e.Location;
                pictureBox.Cursor = Cursors.SizeAll;
                return;
            }

            if (e.Button == MouseButtons.Left)
            {
                var points = CalculatePoints();
                // Hit-test uses the positions from the last painted mapping, within the default 15
                // px radius.
                int closest = GetClosestPointIndex(points, e.Location);

                if (closest != -1)
                {
                    isDraggingPoint = true;
                    draggedPointIndex = closest;
                    dragOffset = new PointF(e.X - points[closest].X, e.Y - points[closest].Y);
                    pictureBox.Invalidate();
                }
            }
        }

        public void HandleMouseMove(MouseEventArgs e)
        {
            if (miniMode) return;

            if (isPanning)
            {
                // The pixel delta since the last event is converted to data units. x is subtracted
                // so the content follows the cursor, and y is added because screen y grows
                // downward. Example: at 50 px per unit, a 10 px move right lowers xMin and xMax by
                // 0.2.
                float dx = e.X - lastMousePos.X;
                float dy = e.Y - lastMousePos.Y;
                lastMousePos = e.Location;

                float dataDx = dx / xScale;
                float dataDy = dy / yScale;

                if (!lockXVolts) { xMin -= dataDx; xMax -= dataDx; }
                yMin += dataDy; yMax += dataDy;

                pictureBox.Invalidate();
                return;
            }

            var points = CalculatePoints();

            if (isDraggingPoint && draggedPointIndex >= 0)
            {
                float visualX = e.X - dragOffset.X;
                float visualY = e.Y - dragOffset.Y;

                // Inverse of the CalculatePoints mapping, turning the offset-corrected pixel
                // position back into data values.
                float logicalX = xMin + (visualX - plotRect.X) / xScale;
                float logicalY = yMin + (plotRect.Y + plotRect.Height - visualY) / yScale;

                // Neighbouring inputs bound the new x, keeping InputArray in ascending order with
                // at least 0.001 between points. The first and last points are bounded on one side
                // only.
                float minX = draggedPointIndex > 0 ? tfrFunction.InputArray[draggedPointIndex - 1] : float.MinValue;
                float maxX = draggedPointIndex < tfrFunction.InputArray.Count - 1 ? tfrFunction.InputArray[draggedPointIndex + 1] : float.MaxValue;

                logicalX = Math.Max(minX + 0.001f, Math.Min(maxX - 0.001f, logicalX));
                // Under lockXVolts the clamped x is discarded and the stored value restored, so
                // only y changes.
                if (lockXVolts) logicalX = tfrFunction.InputArray[draggedPointIndex];

                tfrFunction.InputArray[draggedPointIndex] = logicalX;
                tfrFunction.OutputArray[draggedPointIndex] = logicalY;

                // Expands the view if the point is dragged past the current range.
                UpdateAutoScaling(logicalX, logicalY);
                pictureBox.Invalidate();
            }
            else
            {
                // Hover repaints only when the hovered index actually changes, avoiding a redraw
                // on every move.
                int hovered = GetClosestPointIndex(points, e.Location);
                if (hovered != hoveredPointIndex)
                {
                    hoveredPointIndex = hovered;
                    pictureBox.Invalidate();
                }
            }
        }

        public void HandleMouseUp(MouseEventArgs e)
        {
            if (miniMode) return;

            if (isPanning)
            {
                isPanning = false;
                pictureBox.Cursor = Cursors.Default;
            }
            // Releasing any button ends both the pan and the drag.
            if (isDraggingPoint)
            {
                isDraggingPoint = false;
                draggedPointIndex = -1;
            }
            pictureBox.Invalidate();
        }

        private void HandleMouseWheel(MouseEventArgs e)
        {
            if (miniMode) return;

            // A positive delta (wheel up) shrinks the range by 10%, which zooms in; a negative one
            // widens it by 10%.
            float zoom = e.Delta > 0 ? 0.9f : 1.1f;

            // Cursor position as a fraction of the plot, clamped to −0.5…1.5 so a cursor far
            // outside the plot does not anchor the zoom far away.
            float relX = (e.X - plotRect.X) / plotRect.Width;
            float relY = (plotRect.Bottom - e.Y) / plotRect.Height;
            relX = Math.Max(-0.5f, Math.Min(1.5f, relX));
            relY = Math.Max(-0.5f, Math.Min(1.5f, relY));

            float mouseDataX = xMin + relX * (xMax - xMin);
            float mouseDataY = yMin + relY * (yMax - yMin);

            // Zoom Logic
            float newYRange = (yMax - yMin) * zoom;
            // The new range is clamped to 0.001…100000 data units to bound the zoom depth.
            if (newYRange < 0.001f) newYRange = 0.001f;
            if (newYRange > 100000.0f) newYRange = 100000.0f;
            // The data value under the cursor keeps its relative position. Example: yMin 0, yMax
            // 10, relY 0.5 and zoom 0.9 give mouseDataY 5 and range 9, so the new bounds are
            // 0.5…9.5.
            yMin = mouseDataY - (relY * newYRange);
            yMax = mouseDataY + ((1 - relY) * newYRange);

            if (!lockXVolts)
            {
                float newXRange = (xMax - xMin) * zoom;
                if (newXRange < 0.001f) newXRange = 0.001f;
                if (newXRange > 100000.0f) newXRange = 100000.0f;
                xMin = mouseDataX - (relX * newXRange);
                xMax = mouseDataX + ((1 - relX) * newXRange);
            }

            pictureBox.Invalidate();
        }

        /// <summary>
        /// Returns the point nearest by pixel distance, or -1 if none lies within the radius or
        /// there are no points. The strict comparison keeps the lower index on ties.
        /// </summary>
        private int GetClosestPointIndex(PointF[] points, PointF loc, float radius = 15f)
        {
            if (points == null) return -1;
            float minD = float.MaxValue;
            int best = -1;
            for (int i = 0; i < points.Length; i++)
            {
                float dx = points[i].X - loc.X;
                float dy = points[i].Y - loc.Y;
                float d = (float)Math.Sqrt(dx * dx + dy * dy);
                if (d < minD) { minD = d; best = i; }
            }
            return (minD <= radius) ? best : -1;
        }

        /// <summary>
        /// Only widens the range, never shrinks it. The scales are recomputed at once so the next
        /// move event maps pixels with the new range before any repaint.
        /// </summary>
        private void UpdateAutoScaling(float currentX, float currentY)
        {
            bool changed = false;
            if (!lockXVolts)
            {
                if (currentX < xMin) { xMin = currentX; changed = true; }
                if (currentX > xMax) { xMax = currentX; changed = true; }
            }
            if (currentY < yMin) { yMin = currentY; changed = true; }
            if (currentY > yMax) { yMax = currentY; changed = true; }

            if (changed && plotRect.Width > 0 && plotRect.Height > 0)
            {
                xScale = plotRect.Width / (xMax - xMin);
                yScale = plotRect.Height / (yMax - yMin);
            }
        }
        #endregion

        #region Drawing

        private void DrawTransferFunction(Graphics g)
        {
            if (tfrFunction == null || tfrFunction.InputArray.Count == 0 || tfrFunction.OutputArray.Count == 0) return;

            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            g.Clear(Color.FromArgb(30, 30, 35));

            // Avoid divide by zero
            if (Math.Abs(xMax - xMin) < 0.0001f) { xMin -= 0.5f; xMax += 0.5f; }
            if (Math.Abs(yMax - yMin) < 0.0001f) { yMin -= 0.5f; yMax += 0.5f; }

            int margin = 5;
            graphRect = new RectangleF(margin, margin, pictureBox.Width - 2 * margin, pictureBox.Height - 2 * margin);

            float currentScaleFontSize = miniMode ? 8f : 9f;

            // Calculate layout based on actual labels to prevent shrinking
            using (Font tempFont = new Font("Segoe UI", currentScaleFontSize, FontStyle.Regular))
            {
                string s1 = yMin.ToString("0.##");
                string s2 = yMax.ToString("0.##");
                float w1 = g.MeasureString(s1, tempFont).Width;
                float w2 = g.MeasureString(s2, tempFont).Width;
                float maxYLabelWidth = Math.Max(w1, w2);

                float leftLabelSpace = maxYLabelWidth + 25f;
                float bottomLabelSpace = 35f;
                float rightLabelSpace = 10f;
                float topLabelSpace = 10f;

                plotRect = new RectangleF(
                    graphRect.X + leftLabelSpace, graphRect.Y + topLabelSpace,
                    graphRect.Width - leftLabelSpace - rightLabelSpace, graphRect.Height - bottomLabelSpace - topLabelSpace
                );

                // These scales are the ones CalculatePoints and the input handlers use until the
                // next paint.
                xScale = plotRect.Width / (xMax - xMin);
                yScale = plotRect.Height / (yMax - yMin);

                DrawGrid(g, tempFont);

                // The curve is clipped to the plot so a panned or zoomed curve does not draw over
                // the labels; points and tooltip are drawn unclipped.
                Region oldClip = g.Clip;
                g.SetClip(plotRect);
                DrawCurve(g);
                g.Clip = oldClip;

                if (!miniMode)
                {
                    DrawPoints(g);
                    DrawTooltip(g);
                }

                // Axis Labels
                using (SolidBrush textBrush = new SolidBrush(Color.FromArgb(200, 200, 200)))
                using (Font labelFont = new Font("Segoe UI", currentScaleFontSize, FontStyle.Bold))
                {
                    string xLabel = $"{tfrFunction.InputUnit ?? "Input"}";
                    SizeF xLabelSize = g.MeasureString(xLabel, labelFont);
                    g.DrawString(xLabel, labelFont, textBrush, plotRect.X + (plotRect.Width - xLabelSize.Width) / 2, graphRect.Bottom - xLabelSize.Height - 2);

                    string yLabel = $"{tfrFunction.OutputUnit ?? "Output"}";
                    SizeF yLabelSize = g.MeasureString(yLabel, labelFont);
                    var gs = g.Save();
                    // The origin moves to the left edge and down by half the text width, so after
                    // the −90° rotation the label reads upward, centred on the plot height.
                    g.TranslateTransform(graphRect.X + 5, plotRect.Y + (plotRect.Height + yLabelSize.Width) / 2);
                    g.RotateTransform(-90);
                    g.DrawString(yLabel, labelFont, textBrush, 0, 0);
                    g.Restore(gs);
                }
            }
        }
        private void DrawGrid(Graphics g, Font font)
        {
            using (Pen gridPen = new Pen(Color.FromArgb(60, 60, 65)))
            using (Pen axisPen = new Pen(Color.FromArgb(100, 100, 100), 1.5f))
            using (SolidBrush textBrush = new SolidBrush(Color.Gray))
            {
                g.DrawRectangle(Pens.Gray, plotRect.X, plotRect.Y, plotRect.Width, plotRect.Height);

                // Five intervals give six grid lines per axis. Each y label shows the value at its
                // fraction of the range, and each x label sits centred under its line.
                int count = 5;
                for (int i = 0; i <= count; i++)
                {
                    float t = (float)i / count;
                    float valY = yMin + t * (yMax - yMin);
                    float py = plotRect.Bottom - (t * plotRect.Height);
                    g.DrawLine(gridPen, plotRect.Left, py, plotRect.Right, py);
                    string s = valY.ToString("0.##");
                    var sz = g.MeasureString(s, font);
                    g.DrawString(s, font, textBrush, plotRect.Left - sz.Width - 5, py - sz.Height / 2);
                }

                for (int i = 0; i <= count; i++)
                {
                    float t = (float)i / count;
                    float valX = xMin + t * (xMax - xMin);
                    float px = plotRect.Left + (t * plotRect.Width);
                    g.DrawLine(gridPen, px, plotRect.Top, px, plotRect.Bottom);
                    string s = valX.ToString("0.##");
                    var sz = g.MeasureString(s, font);
                    g.DrawString(s, font, textBrush, px - sz.Width / 2, plotRect.Bottom + 5);
                }

                // The zero axis is only drawn when zero lies strictly inside the visible range.
                if (yMin < 0 && yMax > 0)
                {
                    float zeroY = plotRect.Bottom - ((0 - yMin) * yScale);
                    g.DrawLine(axisPen, plotRect.Left, zeroY, plotRect.Right, zeroY);
                }
                if (xMin < 0 && xMax > 0)
                {
                    float zeroX = plotRect.Left + ((0 - xMin) * xScale);
                    g.DrawLine(axisPen, zeroX, plotRect.Top, zeroX, plotRect.Bottom);
                }
            }
        }

        private void DrawCurve(Graphics g)
        {
            var pts = CalculatePoints();
            // DrawLines needs at least two points, so a single point draws no curve.
            if (pts.Length < 2) return;

            using (GraphicsPath fillPath = new GraphicsPath())
            {
                // The path follows the curve, drops to the plot bottom under the last point,
                // returns under the first point and closes, enclosing the area under the curve for
                // the gradient fill.
                fillPath.AddLines(pts);
                fillPath.AddLine(pts.Last(), new PointF(pts.Last().X, plotRect.Bottom));
                fillPath.AddLine(new PointF(pts.First().X, plotRect.Bottom), pts.First());
                fillPath.CloseFigure();
                using (LinearGradientBrush brush = new LinearGradientBrush(plotRect,
                    Color.FromArgb(100, 0, 120, 200), Color.Transparent, LinearGradientMode.Vertical))
                {
                    g.FillPath(brush, fillPath);
                }
            }

            using (Pen linePen = new Pen(Color.Cyan, 2f))
            {
                g.DrawLines(linePen, pts);
            }
        }

        private void DrawPoints(Graphics g)
        {
            var points = CalculatePoints();
            for (int i = 0; i < points.Length; i++)
            {
                PointF p = points[i];
                // Points more than 10 px outside the plot horizontally are skipped; the vertical
                // position is not checked.
                if (p.X < plotRect.Left - 10 || p.X > plotRect.Right + 10) continue;

                bool isHover = (i == hoveredPointIndex);
                bool isDrag = (i == draggedPointIndex);
                int size = (isHover || isDrag) ? 8 : 6;

                // Colour priority is dragged, then hovered, then normal.
                Color c = isDrag ? Color.Yellow : (isHover ? Color.White : Color.Red);

                float halfSize = size / 2.0f;
                float x = p.X - halfSize;
                float y = p.Y - halfSize;
                g.FillEllipse(new SolidBrush(c), x, y, size, size);
                g.DrawEllipse(Pens.Black, x, y, size, size);
            }
        }

        private void DrawTooltip(Graphics g)
        {
            // The dragged point takes precedence over the hovered one.
            int activeIndex = draggedPointIndex != -1 ? draggedPointIndex : hoveredPointIndex;
            if (activeIndex != -1)
            {
                var points = CalculatePoints();
                if (activeIndex >= points.Length) return;
                PointF p = points[activeIndex];
                float dataX = tfrFunction.InputArray[activeIndex];
                float dataY = tfrFunction.OutputArray[activeIndex];

                string text = $"X: {dataX:0.00}\nY: {dataY:0.00}";

                using (Font f = new Font("Consolas", 9))
                {
                    SizeF size = g.MeasureString(text, f);
                    // The box is placed up and to the right of the point, flipped left if it would
                    // pass the right edge, and below the point if it would pass the top.
                    RectangleF box = new RectangleF(p.X + 10, p.Y - 30, size.Width + 10, size.Height + 10);
                    if (box.Right > pictureBox.Width) box.X = p.X - box.Width - 10;
                    if (box.Top < 0) box.Y = p.Y + 10;

                    g.FillRectangle(new SolidBrush(Color.FromArgb(220, 40, 40, 40)), box);
                    g.DrawRectangle(Pens.Gray, box.X, box.Y, box.Width, box.Height);
                    g.DrawString(text, f, Brushes.White, box.X + 5, box.Y + 5);
                }
            }
        }

        /// <summary>
        /// Maps each data pair to pixels using the current xMin, yMin and scales, reading
        /// OutputArray at the same indices as InputArray.
        /// </summary>
        private PointF[] CalculatePoints()
        {
            PointF[] pts = new PointF[tfrFunction.InputArray.Count];
            for (int i = 0; i < tfrFunction.InputArray.Count; i++)
            {
                float dataX = tfrFunction.InputArray[i];
                float dataY = tfrFunction.OutputArray[i];
                float screenX = plotRect.Left + ((dataX - xMin) * xScale);
                float screenY = plotRect.Bottom - ((dataY - yMin) * yScale);
                pts[i] = new PointF(screenX, screenY);
            }
            return pts;
        }
        #endregion

        // --- Static Thumbnail Method ---
        public static void DrawThumbnail(Graphics g, RectangleF rect, TransferFunction tfrFunction, float? inValue = null, bool showCrossHairs = false)
        {
            // With fewer than two points only an empty framed panel is drawn.
            if (tfrFunction == null || tfrFunction.InputArray.Count < 2)
            {
                using (SolidBrush b = new SolidBrush(Color.FromArgb(30, 30, 35)))
                    g.FillRectangle(b, rect);
                g.DrawRectangle(Pens.DarkGray, rect.X, rect.Y, rect.Width, rect.Height);
                return;
            }

            // Graphics state is saved because clipping and smoothing change; it is restored before
            // the border so the border is drawn unclipped.
            GraphicsState oldState = g.Save();
            g.SmoothingMode = SmoothingMode.AntiAlias;

            using (SolidBrush b = new SolidBrush(Color.FromArgb(30, 30, 35)))
                g.FillRectangle(b, rect);

            g.SetClip(rect);

            // The thumbnail always fits the full data bounds, with no padding and independent of
            // any view state.
            float xMin = tfrFunction.InputArray.Min();
            float xMax = tfrFunction.InputArray.Max();
            float yMin = tfrFunction.OutputArray.Min();
            float yMax = tfrFunction.OutputArray.Max();

            // A flat axis is widened by one unit upward so the scale stays finite.
            if (Math.Abs(xMax - xMin) < 0.001) xMax++;
            if (Math.Abs(yMax - yMin) < 0.001) yMax++;

            float xScale = rect.Width / (xMax - xMin);
            float yScale = rect.Height / (yMax - yMin);

            PointF[] pts = new PointF[tfrFunction.InputArray.Count];
            for (int i = 0; i < tfrFunction.InputArray.Count; i++)
            {
                float screenX = rect.Left + ((tfrFunction.InputArray[i] - xMin) * xScale);
                float screenY = rect.Bottom - ((tfrFunction.OutputArray[i] - yMin) * yScale);
                pts[i] = new PointF(screenX, screenY);
            }

            if (yMin < 0 && yMax > 0)
            {
                float zeroY = rect.Bottom - ((0 - yMin) * yScale);
                using (Pen zeroPen = new Pen(Color.FromArgb(50, 255, 255, 255), 1f))
                    g.DrawLine(zeroPen, rect.Left, zeroY, rect.Right, zeroY);
            }

            using (GraphicsPath gp = new GraphicsPath())
            {
                // The curve is closed along the bottom edge and filled with a vertical gradient
                // fading to transparent.
                gp.AddLines(pts);
                gp.AddLine(pts.Last().X, rect.Bottom, pts.Last().X, rect.Bottom);
                gp.AddLine(rect.Left, rect.Bottom, pts.First().X, rect.Bottom);
                gp.CloseFigure();

                using (LinearGradientBrush lgb = new LinearGradientBrush(rect,
                    Color.FromArgb(100, 0, 204, 204), Color.FromArgb(0, 0, 204, 204), LinearGradientMode.Vertical))
                {
                    g.FillPath(lgb, gp);
                }
            }

            using (Pen p = new Pen(Color.Cyan, 1.5f))
                g.DrawLines(p, pts);

            // The crosshair needs both the flag and a value, and is drawn only when the value lies
            // within the data x range.
            if (showCrossHairs && inValue.HasValue)
            {
                float val = inValue.Value;
                if (val >= xMin && val <= xMax)
                {
                    float outVal = Interpolate(tfrFunction, val);
                    float sx = rect.Left + ((val - xMin) * xScale);
                    float sy = rect.Bottom - ((outVal - yMin) * yScale);

                    using (Pen ch = new Pen(Color.Yellow, 1f) { DashStyle = DashStyle.Dash })
                    {
                        g.DrawLine(ch, sx, rect.Top, sx, rect.Bottom);
                        g.DrawLine(ch, rect.Left, sy, rect.Right, sy);
                    }

                    float dotSize = 5f;
                    g.FillEllipse(Brushes.Yellow, sx - dotSize / 2, sy - dotSize / 2, dotSize, dotSize);
                    g.DrawEllipse(Pens.Black, sx - dotSize / 2, sy - dotSize / 2, dotSize, dotSize);
                }
            }

            g.Restore(oldState);
            using (Pen borderPen = new Pen(Color.Gray))
                g.DrawRectangle(borderPen, rect.X, rect.Y, rect.Width, rect.Height);
        }

        /// <summary>
        /// Scans for the first segment whose endpoints enclose x and blends the outputs linearly.
        /// Example: inputs 0 and 10 with outputs 0 and 100 at x = 2.5 give t = 0.25 and a result of
        /// 25. Outside all segments it returns the first output below the first input, and the last
        /// output otherwise.
        /// </summary>
        private static float Interpolate(TransferFunction tf, float x)
        {
            for (int i = 0; i < tf.InputArray.Count - 1; i++)
            {
                if (x >= tf.InputArray[i] && x <= tf.InputArray[i + 1])
                {
                    float t = (x - tf.InputArray[i]) / (tf.InputArray[i + 1] - tf.InputArray[i]);
                    return tf.OutputArray[i] + t * (tf.OutputArray[i + 1] - tf.OutputArray[i]);
                }
            }
            if (x < tf.InputArray[0]) return tf.OutputArray[0];
            return tf.OutputArray.Last();
        }
    }
}
