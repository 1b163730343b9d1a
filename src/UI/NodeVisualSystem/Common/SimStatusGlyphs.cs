/*
 * Draws small status graphics with GDI+ into a caller's rectangle: a filled, bordered lamp with a
 * centred label, plain centred text, and a direction triangle. Each call creates and disposes its
 * own brushes, pens and string format, so callers pass only the graphics, bounds, font and scale.
 * Lamps and idle arrows share the same dark fill. Both use a translucent white border whose width
 * follows scale but is never below one pixel.
 */
using System;
using System.Drawing;

namespace EVLAZA.UI.NodeVisualSystem.Common
{
    /// <summary>
    /// Small drawing helpers for the grid's state lamps and direction
    /// arrow — a green lamp when active, muted when idle.
    /// </summary>
    internal static class SimStatusGlyphs
    {
        static readonly Color LampOnFill = Color.FromArgb(0, 180, 0);
        static readonly Color LampOffFill = Color.FromArgb(70, 70, 70);
        /// <summary>
        /// White at partial alpha, so an idle lamp's label is dimmed against the dark fill.
        /// </summary>
        static readonly Color LampOffText = Color.FromArgb(150, 255, 255, 255);

        /// <summary>
        /// Fills, then outlines, then writes the label, so the border and text stay on top of the
        /// fill; the label is centred on both axes.
        /// </summary>
        public static void DrawLamp(Graphics g, RectangleF rect, string label, bool on,
                                    Font font, float scale)
        {
            using (var fill = new SolidBrush(on ? LampOnFill : LampOffFill))
            using (var border = new Pen(Color.FromArgb(140, 255, 255, 255), Math.Max(1f, scale)))
            using (var text = new SolidBrush(on ? Color.White : LampOffText))
            using (var fmt = new StringFormat
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center
            })
            {
                g.FillRectangle(fill, rect);
                g.DrawRectangle(border, rect.Left, rect.Top, rect.Width, rect.Height);
                g.DrawString(label, font, text, rect, fmt);
            }
        }

        /// <summary>
        /// Draws with no fill or border, only the text centred on both axes.
        /// </summary>
        public static void DrawCenteredText(Graphics g, RectangleF rect, string text, Color color, Font font)
        {
            using (var brush = new SolidBrush(color))
            using (var fmt = new StringFormat
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center
            })
            {
                g.DrawString(text, font, brush, rect, fmt);
            }
        }

        /// <summary>
        /// A solid triangle showing data direction — green when active, muted when idle.
        /// <paramref name="pointLeft"/> true for RX (arrow ←), false for TX (→).
        /// </summary>
        public static void DrawArrow(Graphics g, RectangleF rect, bool pointLeft, bool on, float scale)
        {
            // For a rectangle at (0,0) sized 10×8, a left arrow uses (10,0), (10,8) and (0,4): the
            // flat side is on the right and the tip at the left middle. A right arrow mirrors
            // this.
            PointF[] pts;
            if (pointLeft)
            {
                pts = new[]
                {
                    new PointF(rect.Right, rect.Top),
                    new PointF(rect.Right, rect.Bottom),
                    new PointF(rect.Left, rect.Top + rect.Height / 2f)
                };
            }
            else
            {
                pts = new[]
                {
                    new PointF(rect.Left, rect.Top),
                    new PointF(rect.Left, rect.Bottom),
                    new PointF(rect.Right, rect.Top + rect.Height / 2f)
                };
            }

            // An active arrow uses LawnGreen, not the lamp's on colour; fill comes before the
            // outline so the border stays visible.
            using (var fill = new SolidBrush(on ? Color.LawnGreen : LampOffFill))
            using (var border = new Pen(Color.FromArgb(140, 255, 255, 255), Math.Max(1f, scale)))
            {
                g.FillPolygon(fill, pts);
                g.DrawPolygon(border, pts);
            }
        }
    }
}
