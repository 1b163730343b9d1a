/*
 * Paints a panel as a framed group: a faint outer glow, a gradient inner panel with an accent
 * border and, when Text has visible characters, a header at the top left with an accent underline.
 * Child controls are hosted as in any Panel, and only the background drawing is custom. The
 * header's position depends on InnerCornerRadius so that it clears the chamfered corner.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace EVLAZA.UI
{
	/// <summary>
	/// Container with a chamfered neon frame and its Text as a header along the top edge.
	/// </summary>
	[ToolboxItem(true)]
	[DefaultProperty(nameof(Text))]
	[DesignerCategory("Code")]
	public class UXNeonGroupBox : Panel
	{
		private Color _accent = Color.FromArgb(0, 146, 255);
		private Color _panelStart = Color.FromArgb(24, 24, 24);
		private Color _panelEnd = Color.FromArgb(34, 34, 34);
		/// <summary>
		/// Outer chamfer for the glow; the inner chamfer sets both the panel shape and the header's
		/// left offset.
		/// </summary>
		private int _corner = 18;
		private int _innerCorner = 14;
		private float _headerFontSizePx = 14f;

		[Category("Appearance")]
		public Color AccentColor { get => _accent; set { _accent = value; Invalidate(); } }

		[Category("Appearance"), DefaultValue(18)]
		public int CornerRadius { get => _corner; set { _corner = Math.Max(0, value); Invalidate(); } }

		[Category("Appearance"), DefaultValue(14)]
		public int InnerCornerRadius { get => _innerCorner; set { _innerCorner = Math.Max(0, value); Invalidate(); } }

		[Category("Appearance"), DefaultValue(14f)]
		public float HeaderFontSizePx { get => _headerFontSizePx; set { _headerFontSizePx = Math.Max(6f, value); Invalidate(); } }

		[Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override string Text { get => base.Text; set { base.Text = value; Invalidate(); } }

		public UXNeonGroupBox()
		{
			// Double buffering and full user painting let OnPaint draw the whole frame; the
			// transparent back colour lets the parent show around the chamfers.
			SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint |
					 ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
			BackColor = Color.Transparent;
			ForeColor = Color.White;
			Size = new Size(300, 200);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;

			// A 2 px inset leaves room for the glow around the frame.
			Rectangle inner = Rectangle.Inflate(ClientRectangle, -2, -2);
			// A box 6 px or smaller in either direction draws nothing.
			if (inner.Width <= 2 || inner.Height <= 2) return;

			// The glow uses the full client rectangle with a fixed alpha of 90; there is no hover
			// state here.
			using (GraphicsPath outer = Chamfer(ClientRectangle, _corner))
			using (Pen glow = new Pen(Color.FromArgb(90, _accent), 4))
			{
				g.DrawPath(glow, outer);
			}

			using (GraphicsPath innerPath = Chamfer(inner, _innerCorner))
			using (LinearGradientBrush panelBrush = new LinearGradientBrush(inner, _panelStart, _panelEnd, 90f))
			using (Pen border = new Pen(_accent, 2))
			{
				g.FillPath(panelBrush, innerPath);
				g.DrawPath(border, innerPath);
			}

			// Empty or whitespace Text draws no header and no underline.
			if (string.IsNullOrWhiteSpace(Text)) return;

			// The header sits just inside the top edge, past the chamfer, with an accent underline.
			using Font font = GetHeaderFont();
			SizeF measured = g.MeasureString(Text, font);
			// With inner.Left at 2 and the default radius of 14, the header starts at x = 2 + 14 +
			// 2 = 18.
			float x = inner.Left + _innerCorner + 2;
			float y = inner.Top + 4;
			using (var brush = new SolidBrush(ForeColor))
			using (var line = new Pen(Color.FromArgb(160, _accent), 1))
			{
				g.DrawString(Text, font, brush, x, y);
				// The underline sits 1 px below the text. It ends at the measured text width or at
				// the start of the right chamfer, whichever comes first, so a long header stops
				// short of the corner.
				g.DrawLine(line, x, y + measured.Height + 1, Math.Min(inner.Right - _innerCorner, x + measured.Width), y + measured.Height + 1);
			}
		}

		private static GraphicsPath Chamfer(Rectangle r, int chamfer)
		{
			// Clamped to half the shorter side so the corners cannot overlap.
			chamfer = Math.Max(0, Math.Min(Math.Min(r.Width, r.Height) / 2, chamfer));
			// Width/Height minus one keeps the right and bottom strokes inside the client area.
			r = new Rectangle(r.Left, r.Top, r.Width - 1, r.Height - 1);
			var path = new GraphicsPath();
			path.AddPolygon(new[]
			{
				new Point(r.Left + chamfer, r.Top),
				new Point(r.Right - chamfer, r.Top),
				new Point(r.Right, r.Top + chamfer),
				new Point(r.Right, r.Bottom - chamfer),
				new Point(r.Right - chamfer, r.Bottom),
				new Point(r.Left + chamfer, r.Bottom),
				new Point(r.Left, r.Bottom - chamfer),
				new Point(r.Left, r.Top + chamfer),
			});
			return path;
		}

		private Font GetHeaderFont()
		{
			try
			{
				// A null or an exception from the custom loader falls through to the bold Segoe UI
				// pixel font.
				var f = CustomFontLoader.GetCustomFont(_headerFontSizePx, FontStyle.Bold);
				if (f != null) return f;
			}
			catch { }

			return new Font("Segoe UI", _headerFontSizePx, FontStyle.Bold, GraphicsUnit.Pixel);
		}
	}
}
