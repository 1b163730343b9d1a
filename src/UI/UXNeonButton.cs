/*
 * Draws a clickable tile with a neon outline, a gradient panel and a centred title over an
 * optional subtitle, all painted in OnPaint. The mouse and key handlers only set the _hot and
 * _pressed flags or raise Click, then call Invalidate, so OnPaint redraws from those flags and
 * from the Enabled and Focused state. Every appearance setter also invalidates, so a property
 * change shows on the next paint. Fonts come from CustomFontLoader with a Segoe UI pixel-size
 * fallback and are created and disposed on each paint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace EVLAZA.UI
{
	/// <summary>
	/// Tile button: a chamfered neon panel with a Title and an optional Subtitle below it. It lights
	/// up under the mouse and darkens while pressed; Click comes from Control.
	/// </summary>
	[ToolboxItem(true)]
	[DefaultProperty(nameof(Title))]
	[DefaultEvent(nameof(Click))]
	[DesignerCategory("Code")]
	public class UXNeonButton : Control
	{
		private Color _accent = Color.FromArgb(0, 146, 255);
		/// <summary>
		/// Gradient colours for the idle panel; OnPaint uses fixed colours in their place while the
		/// tile is hovered or pressed.
		/// </summary>
		private Color _panelStart = Color.FromArgb(24, 24, 24);
		private Color _panelEnd = Color.FromArgb(34, 34, 34);
		/// <summary>
		/// Chamfer sizes for the outer glow path and the inner panel path; Chamfer clamps them to
		/// half the shorter side.
		/// </summary>
		private int _corner = 18;
		private int _innerCorner = 14;
		private string _title = string.Empty;
		private string _subtitle = string.Empty;
		/// <summary>
		/// Pixel sizes passed to GetFont for the title and the subtitle.
		/// </summary>
		private float _titleFontSizePx = 16f;
		private float _subtitleFontSizePx = 12f;
		private PointF _textOffset = PointF.Empty;
		/// <summary>
		/// _hot is set while the mouse is over the tile, and _pressed while the left button is held
		/// on it.
		/// </summary>
		private bool _hot;
		private bool _pressed;

		[Category("Appearance")]
		public Color AccentColor { get => _accent; set { _accent = value; Invalidate(); } }

		[Category("Appearance"), DefaultValue(18)]
		public int CornerRadius { get => _corner; set { _corner = Math.Max(0, value); Invalidate(); } }

		[Category("Appearance"), DefaultValue(14)]
		public int InnerCornerRadius { get => _innerCorner; set { _innerCorner = Math.Max(0, value); Invalidate(); } }

		[Category("Appearance"), DefaultValue("")]
		public string Title { get => _title; set { _title = value ?? string.Empty; Invalidate(); } }

		[Category("Appearance"), DefaultValue("")]
		public string Subtitle { get => _subtitle; set { _subtitle = value ?? string.Empty; Invalidate(); } }

		[Category("Appearance"), DefaultValue(16f)]
		public float TitleFontSizePx { get => _titleFontSizePx; set { _titleFontSizePx = Math.Max(6f, value); Invalidate(); } }

		/// <summary>
		/// Shifts the title and subtitle from the centre of the tile, in pixels.
		/// </summary>
		[Category("Layout")]
		public PointF TextOffset { get => _textOffset; set { _textOffset = value; Invalidate(); } }

		public UXNeonButton()
		{
			// UserPaint, AllPaintingInWmPaint and double buffering let OnPaint draw the whole
			// control without flicker; Selectable lets the tile take focus for keyboard use.
			SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint |
					 ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.Selectable, true);
			BackColor = Color.Transparent;
			ForeColor = Color.White;
			TabStop = true;
			Cursor = Cursors.Hand;
			Size = new Size(220, 90);
		}

		protected override void OnMouseEnter(EventArgs e) { base.OnMouseEnter(e); _hot = true; Invalidate(); }
		/// <summary>
		/// Leaving the tile also clears the pressed look, so dragging off and releasing elsewhere
		/// does not leave the tile dark.
		/// </summary>
		protected override void OnMouseLeave(EventArgs e) { base.OnMouseLeave(e); _hot = false; _pressed = false; Invalidate(); }
		/// <summary>
		/// Only the left button presses the tile. Pressing also takes focus, so the thicker focus
		/// border and the Enter and Space keys apply.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e) { base.OnMouseDown(e); if (e.Button == MouseButtons.Left) { _pressed = true; Focus(); Invalidate(); } }
		protected override void OnMouseUp(MouseEventArgs e) { base.OnMouseUp(e); _pressed = false; Invalidate(); }
		protected override void OnEnabledChanged(EventArgs e) { base.OnEnabledChanged(e); Invalidate(); }

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			// Enter and space press the focused tile like a button.
			if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Space) OnClick(EventArgs.Empty);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;

			// Width and Height minus one keep the right and bottom strokes inside the client area.
			Rectangle fill = new Rectangle(0, 0, Width - 1, Height - 1);
			Rectangle inner = Rectangle.Inflate(fill, -3, -3);
			// A tile 9 px or less in width or height paints nothing, since its inner rectangle
			// would then be 2 px or less.
			if (inner.Width <= 2 || inner.Height <= 2) return;

			// A disabled tile drops the accent and is drawn in grey.
			Color accent = Enabled ? _accent : Color.FromArgb(90, 90, 90);

			using (GraphicsPath outer = Chamfer(fill, _corner))
			using (Pen glow = new Pen(Color.FromArgb(_hot ? 160 : 90, accent), _hot ? 6 : 4))
			{
				// The glow is stronger under the mouse: alpha 160 and 6 px wide instead of 90 and
				// 4.
				g.DrawPath(glow, outer);
			}

			// Pressed takes priority over hot, so a held tile shows the darkest gradient even
			// while hovered.
			Color start = _pressed ? Color.FromArgb(14, 14, 14) : _hot ? Color.FromArgb(30, 40, 50) : _panelStart;
			Color end = _pressed ? Color.FromArgb(24, 24, 24) : _hot ? Color.FromArgb(36, 52, 68) : _panelEnd;
			using (GraphicsPath innerPath = Chamfer(inner, _innerCorner))
			using (LinearGradientBrush panelBrush = new LinearGradientBrush(inner, start, end, 90f))
			using (Pen border = new Pen(accent, Focused ? 3 : 2))
			{
				g.FillPath(panelBrush, innerPath);
				g.DrawPath(border, innerPath);
			}

			using Font titleFont = GetFont(_titleFontSizePx, FontStyle.Bold);
			using Font subFont = GetFont(_subtitleFontSizePx, FontStyle.Regular);
			SizeF titleSize = g.MeasureString(_title, titleFont);
			// An empty subtitle measures as zero, so the title alone is centred.
			SizeF subSize = _subtitle.Length > 0 ? g.MeasureString(_subtitle, subFont) : SizeF.Empty;

			// Title and subtitle are centred together as one block, then moved by TextOffset.
			float blockTop = inner.Top + (inner.Height - titleSize.Height - subSize.Height) / 2f + _textOffset.Y;
			Color textColor = Enabled ? ForeColor : Color.Gray;
			using (var titleBrush = new SolidBrush(textColor))
			using (var subBrush = new SolidBrush(Color.FromArgb(180, textColor)))
			using (var sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Near, Trimming = StringTrimming.EllipsisCharacter })
			{
				// The rect spans the full inner width, so centre alignment centres the title
				// horizontally, and EllipsisCharacter cuts a title that is too long.
				var titleRect = new RectangleF(inner.Left + _textOffset.X, blockTop, inner.Width, titleSize.Height);
				g.DrawString(_title, titleFont, titleBrush, titleRect, sf);
				if (_subtitle.Length > 0)
				{
					// The subtitle starts directly under the title's measured height.
					var subRect = new RectangleF(inner.Left + _textOffset.X, titleRect.Bottom, inner.Width, subSize.Height);
					g.DrawString(_subtitle, subFont, subBrush, subRect, sf);
				}
			}
		}

		private static GraphicsPath Chamfer(Rectangle r, int chamfer)
		{
			// Limited to half the shorter side so the corners cannot cross. The default 18 fits a
			// 220x90 tile, but a 30-tall tile cuts it to 29/2 = 14.
			chamfer = Math.Max(0, Math.Min(Math.Min(r.Width, r.Height) / 2, chamfer));
			var path = new GraphicsPath();
			// Eight points run clockwise from the start of the top edge and cut each corner with a
			// 45-degree diagonal.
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

		private Font GetFont(float sizePx, FontStyle style)
		{
			try
			{
				// A null or an exception from the custom loader falls through to the system font;
				// the caller disposes the returned font through its using.
				var f = CustomFontLoader.GetCustomFont(sizePx, style);
				if (f != null) return f;
			}
			catch { }

			// GraphicsUnit.Pixel makes the size a pixel height, which matches the Px property
			// names.
			return new Font("Segoe UI", sizePx, style, GraphicsUnit.Pixel);
		}
	}
}
