using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace EVLAZA.UI.NodeVisualSystem.Common
{
	/// <summary>
	/// Steel-like bar graph with optional min/max reference lines.
	/// Uses CustomFontLoader for consistent font rendering.
	/// </summary>
	public class NodeSteelBarGraph
	{
		/// <summary>
		/// Controls visibility of a line at the minimum bar height (bottom of chart).
		/// </summary>
		public bool ShowMinLine { get; set; }

		/// <summary>
		/// Controls visibility of a line at the maximum bar height (top of chart).
		/// </summary>
		public bool ShowMaxLine { get; set; }

		/// <summary>
		/// Collection of bars drawn left-to-right across the graph area.
		/// </summary>
		private List<BarGraphValue> bars = new List<BarGraphValue>();

		/// <summary>
		/// The timer runs from construction and drives the warn pulse, so animation needs Draw to
		/// be called repeatedly.
		/// </summary>
		private Stopwatch pulseTimer = new Stopwatch();

		private RectangleF area;

		/// <summary>
		/// Initialises graph geometry and optional reference lines.
		/// </summary>
		public NodeSteelBarGraph(RectangleF rect, bool showMinLine = false, bool showMaxLine = false)
		{
			area = rect;
			pulseTimer.Start();
			ShowMinLine = showMinLine;
			ShowMaxLine = showMaxLine;
		}

		/// <summary>
		/// Replaces the current bars and prepares for re-render via Draw.
		/// </summary>
		public void SetBars(List<BarGraphValue> values)
		{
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
			float slotWidth = area.Width / bars.Count;
			using Font font = CustomFontLoader.GetCustomFont(10f, FontStyle.Bold);
			using StringFormat stringFormat = new StringFormat();
			stringFormat.Alignment = StringAlignment.Center;
			stringFormat.LineAlignment = StringAlignment.Center;
			float elapsedMs = pulseTimer.ElapsedMilliseconds;
			for (int i = 0; i < bars.Count; i++)
			{
				BarGraphValue bar = bars[i];
				float x = area.Left + i * slotWidth + 2f;
				float maxBarHeight = area.Height - 20f;
				float range = bar.Max - bar.Min;
				// A zero or inverted range is replaced by 1 so the division cannot fail. The clamp
				// on Current then keeps the fraction at 0.
				if (range <= 0.0001f)
				{
					range = 1f;
				}
				float fraction = (Math.Clamp(bar.Current, bar.Min, Math.Max(bar.Min, bar.Max)) - bar.Min) / range;
				float warnFraction = (bar.Warn - bar.Min) / range;
				float barHeight = Math.Clamp(fraction, 0f, 1f) * maxBarHeight;
				// Bars never vanish: the height is at least 1 px at zero and 2 px for any positive
				// value.
				if (barHeight < 2f)
				{
					barHeight = ((!(fraction > 0f)) ? 1f : 2f);
				}
				// This repeats the previous rule. After it, a positive fraction already has a
				// height of 2 or more.
				if (fraction > 0f && barHeight < 2f)
				{
					barHeight = 2f;
				}
				RectangleF barRect = new RectangleF(x, area.Bottom - barHeight - 10f, slotWidth - 6f, barHeight);
				// The track starts 3 px from the top but bars are anchored 10 px from the bottom,
				// so the two are offset by 7 px.
				RectangleF trackRect = new RectangleF(x, area.Top + 3f, slotWidth - 6f, maxBarHeight);
				Color barColor = ((fraction >= warnFraction) ? Color.FromArgb(255, 200, 50, 50) : Color.FromArgb(0, 200, 255));
				using (SolidBrush trackBrush = new SolidBrush((fraction >= warnFraction) ? Color.FromArgb(80, 100, 20, 20) : Color.FromArgb(80, 40, 80, 110)))
				{
					g.FillRectangle(trackBrush, trackRect);
				}
				using (Pen linePen = new Pen(Color.FromArgb(150, 180, 180, 180), 1f))
				{
					if (ShowMinLine)
					{
						g.DrawLine(linePen, trackRect.Left, area.Bottom - 10f, trackRect.Right, area.Bottom - 10f);
					}
					if (ShowMaxLine)
					{
						float maxLineY = area.Bottom - 10f - maxBarHeight;
						g.DrawLine(linePen, trackRect.Left, maxLineY, trackRect.Right, maxLineY);
					}
				}
				if (fraction >= warnFraction)
				{
					// The alpha pulses between 50 and 200 with a period of about 1.9 s. The bar
					// index shifts the phase so adjacent bars do not pulse in sync.
					int alpha = (int)((float)(Math.Sin((double)elapsedMs / 300.0 + (double)i) * 0.5 + 0.5) * 150f) + 50;
					// The glow is drawn before the fill, so only a 3 px halo shows around the bar.
					RectangleF glowRect = RectangleF.Inflate(barRect, 3f, 3f);
					using SolidBrush glowBrush = new SolidBrush(Color.FromArgb(alpha, 255, 60, 80));
					g.FillRectangle(glowBrush, glowRect);
				}
				using (LinearGradientBrush fillBrush = new LinearGradientBrush(barRect, Color.FromArgb(180, barColor), barColor, 90f))
				{
					g.FillRectangle(fillBrush, barRect);
				}
				using (Pen outlinePen = new Pen(Color.FromArgb(180, 255, 255, 255), 1f))
				{
					g.DrawRectangle(outlinePen, Rectangle.Round(barRect));
				}
				using (Pen highlightPen = new Pen(Color.FromArgb(180, Color.White), 1f))
				{
					g.DrawLine(highlightPen, barRect.Left, barRect.Top, barRect.Right, barRect.Top);
				}
				float labelX = x + (slotWidth - 6f) / 2f;
				float labelY = area.Top + area.Height / 2f;
				// Save and Restore bring back the caller's own transform after the label is drawn.
				GraphicsState gstate = g.Save();
				g.TranslateTransform(labelX, labelY);
				g.RotateTransform(-90f);
				g.DrawString(bar.Label, font, Brushes.Black, 1f, 1f, stringFormat);
				g.DrawString(bar.Label, font, Brushes.White, 0f, 0f, stringFormat);
				g.Restore(gstate);
			}
		}

		/// <summary>
		/// Returns a closed <see cref="T:System.Drawing.Drawing2D.GraphicsPath" /> with rounded corners of <paramref name="radius" /> pixels.
		/// </summary>
		private static GraphicsPath RoundedRect(RectangleF bounds, float radius)
		{
			float diameter = radius * 2f;
			GraphicsPath graphicsPath = new GraphicsPath();
			graphicsPath.AddArc(bounds.X, bounds.Y, diameter, diameter, 180f, 90f);
			graphicsPath.AddArc(bounds.Right - diameter, bounds.Y, diameter, diameter, 270f, 90f);
			graphicsPath.AddArc(bounds.Right - diameter, bounds.Bottom - diameter, diameter, diameter, 0f, 90f);
			graphicsPath.AddArc(bounds.X, bounds.Bottom - diameter, diameter, diameter, 90f, 90f);
			graphicsPath.CloseFigure();
			return graphicsPath;
		}
	}
}
