using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace EVLAZA.UI.NodeVisualSystem.Common
{
	/// <summary>
	/// Data model for a single bar in a bar graph display.
	/// </summary>
	public class BarGraphValue
	{
		public float Min { get; set; }

		public float Max { get; set; }

		public float Warn { get; set; }

		public float Current { get; set; }

		public string Label { get; set; }
	}

	/// <summary>
	/// Simple vertical bar graph on a rounded dark panel with rotated labels.
	/// Labels are drawn in Segoe UI Semibold.
	/// </summary>
	public class NodeVerticalBarGraph
	{
		/// <summary>
		/// Collection of bars drawn left-to-right across the graph area.
		/// </summary>
		private List<BarGraphValue> bars;

		/// <summary>
		/// This font is never used by Draw, which creates its own Segoe UI font on each call.
		/// </summary>
		private Font customFont = CustomFontLoader.GetCustomFont(10f, FontStyle.Bold);

		private RectangleF area;

		/// <summary>
		/// Builds an empty graph bounded to the supplied rectangle.
		/// </summary>
		public NodeVerticalBarGraph(RectangleF rect)
		{
			bars = new List<BarGraphValue>();
			area = rect;
		}

		/// <summary>
		/// Replaces the bar list with a new data set; call <see cref="M:EVLAZA.UI.NodeVisualSystem.Common.NodeVerticalBarGraph.Draw(System.Drawing.Graphics)" /> to re-render.
		/// </summary>
		public void SetBars(List<BarGraphValue> values)
		{
			// The caller's list is stored by reference, so later changes to it show on the next
			// Draw.
			bars = values;
		}

		/// <summary>
		/// Updates the visualisation area without changing data.
		/// </summary>
		public void SetBounds(RectangleF rect)
		{
			area = rect;
		}

		/// <summary>
		/// Renders the bar chart into <paramref name="g" />. Does nothing if no bars are assigned.
		/// </summary>
		public void Draw(Graphics g)
		{
			if (bars == null || bars.Count == 0)
			{
				return;
			}
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
			// Each bar gets an equal slot. Six units per slot form the gap, with 2 on the left and
			// 4 on the right.
			float slotWidth = area.Width / bars.Count;
			using Font font = new Font("Segoe UI Semibold", 10f, FontStyle.Bold);
			using StringFormat stringFormat = new StringFormat();
			stringFormat.Alignment = StringAlignment.Center;
			stringFormat.LineAlignment = StringAlignment.Center;
			using (GraphicsPath path = RoundedRect(area, 12f))
			{
				using LinearGradientBrush brush = new LinearGradientBrush(area, Color.FromArgb(35, 35, 35), Color.FromArgb(15, 15, 15), 90f);
				using Pen pen = new Pen(Color.FromArgb(100, 255, 255, 255), 1.2f);
				g.FillPath(brush, path);
				g.DrawPath(pen, path);
			}
			for (int i = 0; i < bars.Count; i++)
			{
				BarGraphValue bar = bars[i];
				float x = area.Left + i * slotWidth + 2f;
				// 10 px is reserved at the top and bottom of the area.
				float maxBarHeight = area.Height - 20f;
				// There is no guard for Max == Min. That gives an infinite or NaN fraction, and
				// Math.Clamp with NaN yields a NaN height.
				float fraction = (bar.Current - bar.Min) / (bar.Max - bar.Min);
				float warnFraction = (bar.Warn - bar.Min) / (bar.Max - bar.Min);
				// For example, Min 0, Max 100, Current 50 and an area 120 high give a bar (120 -
				// 20) * 0.5 = 50 tall.
				float barHeight = Math.Clamp(fraction, 0f, 1f) * maxBarHeight;
				RectangleF barRect = new RectangleF(x, area.Bottom - barHeight - 10f, slotWidth - 6f, barHeight);
				RectangleF trackRect = new RectangleF(x, area.Top + 10f, slotWidth - 6f, maxBarHeight);
				// The warn colour applies once the value reaches or passes Warn, and the track
				// colour follows the same test.
				Color barColor = ((fraction >= warnFraction) ? Color.FromArgb(255, 100, 80, 140) : Color.FromArgb(0, 200, 255));
				using (SolidBrush trackBrush = new SolidBrush((fraction >= warnFraction) ? Color.FromArgb(80, 60, 60, 90) : Color.FromArgb(80, 40, 80, 110)))
				{
					g.FillRectangle(trackBrush, trackRect);
				}
				if (barHeight > 0f)
				{
					using LinearGradientBrush fillBrush = new LinearGradientBrush(barRect, Color.FromArgb(180, barColor), barColor, 90f);
					g.FillRectangle(fillBrush, barRect);
				}
				using (Pen outlinePen = new Pen(Color.FromArgb(100, 255, 255, 255), 1f))
				{
					g.DrawRectangle(outlinePen, Rectangle.Round(barRect));
				}
				using (Pen highlightPen = new Pen(Color.FromArgb(150, Color.White), 1f))
				{
					g.DrawLine(highlightPen, barRect.Left, barRect.Top, barRect.Right, barRect.Top);
				}
				float labelX = x + (slotWidth - 6f) / 2f;
				float labelY = area.Top + area.Height / 2f;
				// Labels are rotated to read bottom-to-top, centred in the slot. The black copy
				// drawn 1 px off acts as a drop shadow.
				GraphicsState labelState = g.Save();
				g.TranslateTransform(labelX, labelY);
				g.RotateTransform(-90f);
				g.DrawString(bar.Label, font, Brushes.Black, 1f, 1f, stringFormat);
				g.DrawString(bar.Label, font, Brushes.White, 0f, 0f, stringFormat);
				// Restore brings back the caller's transform, undoing only the one applied here.
				g.Restore(labelState);
			}
		}

		/// <summary>
		/// Returns a closed <see cref="T:System.Drawing.Drawing2D.GraphicsPath" /> with rounded corners of <paramref name="radius" /> pixels.
		/// </summary>
		public static GraphicsPath RoundedRect(RectangleF bounds, float radius)
		{
			float diameter = radius * 2f;
			GraphicsPath graphicsPath = new GraphicsPath();
			// The arcs run clockwise from the top-left corner. A radius more than half the width
			// or height makes the arcs overlap.
			graphicsPath.AddArc(bounds.X, bounds.Y, diameter, diameter, 180f, 90f);
			graphicsPath.AddArc(bounds.Right - diameter, bounds.Y, diameter, diameter, 270f, 90f);
			graphicsPath.AddArc(bounds.Right - diameter, bounds.Bottom - diameter, diameter, diameter, 0f, 90f);
			graphicsPath.AddArc(bounds.X, bounds.Bottom - diameter, diameter, diameter, 90f, 90f);
			graphicsPath.CloseFigure();
			return graphicsPath;
		}
	}
}
