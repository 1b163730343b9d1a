/*
 * Draws a custom progress bar with a chamfered, glowing frame and either a filled value bar or, in
 * wait state, a scrolling highlight over moving stripes. The Minimum, Maximum and Value setters
 * keep Minimum <= Value <= Maximum and invalidate. OnPaint reads the fields back to draw the
 * frame, then the bar or the animation, then the overlay text. InWaitState starts or stops a
 * WinForms timer whose ticks advance _animOffset and repaint; at design time the timer is never
 * started. Stripe tiles, brushes and fonts are created and disposed within each paint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace EVLAZA.UI
{
	[ToolboxItem(true)]
	[DefaultProperty(nameof(Value))]
	public class UXNeonProgressBar : Control
	{
		/// <summary>
		/// Paired with _maximum further down; the property setters keep _minimum &lt;= _value &lt;=
		/// _maximum at all times.
		/// </summary>
		private int _minimum = 0;
		private int _value = 0;
		private bool _inWaitState;
		/// <summary>
		/// Horizontal scroll position in pixels for the wait animation. Each tick adds
		/// AnimationSpeedPx, and once it passes Width + 200 it wraps back to -200.
		/// </summary>
		private int _animOffset;
		/// <summary>
		/// Created in the constructor, then stopped, disposed and nulled in Dispose; the null
		/// checks elsewhere skip it after that.
		/// </summary>
		private System.Windows.Forms.Timer _animTimer;

		[Category("Appearance")]
		public Color AccentColor { get => _accent; set { _accent = value; Invalidate(); } }

		[Category("Appearance")]
		public int CornerRadius { get => _corner; set { _corner = Math.Max(0, value); Invalidate(); } }

		[Category("Appearance")]
		public int InnerCornerRadius { get => _innerCorner; set { _innerCorner = Math.Max(0, value); Invalidate(); } }

		// Behavior like ProgressBar
		[Category("Behavior"), DefaultValue(0)]
		public int Minimum
		{
			get => _minimum;
			set
			{
				// Raising Minimum above Maximum drags Maximum up with it, so Minimum = 150 with
				// Maximum 100 gives a 150..150 range.
				if (value > _maximum) _maximum = value;
				_minimum = value;
				if (_value < _minimum) _value = _minimum;
				Invalidate();
			}
		}

		[Category("Behavior"), DefaultValue(100)]
		public int Maximum
		{
			get => _maximum;
			set
			{
				// Mirror of Minimum: lowering Maximum below Minimum drags Minimum down, and Value
				// is then clamped to the new top.
				if (value < _minimum) _minimum = value;
				_maximum = value;
				if (_value > _maximum) _value = _maximum;
				Invalidate();
			}
		}

		[Category("Behavior"), DefaultValue(0)]
		public int Value
		{
			get => _value;
			set
			{
				// Out-of-range input is clamped rather than rejected: with range 0..100, setting
				// 130 stores 100 and setting -5 stores 0.
				int newValue = Math.Min(Math.Max(value, _minimum), _maximum);
				// Skips the repaint when clamping yields the value already stored.
				if (_value == newValue) return;
				_value = newValue;
				Invalidate();
			}
		}

		// Text options
		[Category("Appearance"), DefaultValue(true)]
		public bool ShowText { get => _showText; set { _showText = value; Invalidate(); } }

		[Category("Appearance"), DefaultValue("{0}%")]
		public string TextFormat { get => _textFormat; set { _textFormat = value ?? "{0}%"; Invalidate(); } }

		[Category("Appearance"), DefaultValue(14f)]
		public float TextSizePx { get => _textSizePx; set { _textSizePx = Math.Max(6, value); Invalidate(); } }

		[Category("Appearance"), DefaultValue(FontStyle.Bold)]
		public FontStyle TextStyle { get => _textStyle; set { _textStyle = value; Invalidate(); } }

		[Category("Appearance")]
		public Color TextColor { get => _textColor; set { _textColor = value; Invalidate(); } }

		// WaitState toggles the continuous stripe animation
		[Category("Behavior"), DefaultValue(false)]
		public bool InWaitState
		{
			get => _inWaitState;
			set
			{
				if (_inWaitState == value) return;
				_inWaitState = value;
				ToggleTimer(_inWaitState);
				Invalidate();
			}
		}

		// Text displayed in wait state
		[Category("Appearance"), DefaultValue("Please wait…")]
		[Description("Text displayed when InWaitState is true.")]
		public string WaitStateText { get => _waitStateText; set { _waitStateText = value ?? string.Empty; Invalidate(); } }

		// Animation controls
		[Category("Behavior"), DefaultValue(20)] // ms per tick
		public int AnimationIntervalMs
		{
			get => _animIntervalMs;
			// Floors at 5 ms and applies to the timer at once, even while it is running.
			set { _animIntervalMs = Math.Max(5, value); if (_animTimer != null) _animTimer.Interval = _animIntervalMs; }
		}

		[Category("Behavior"), DefaultValue(6)] // px per tick
		public int AnimationSpeedPx
		{
			get => _animSpeedPx;
			set { _animSpeedPx = Math.Max(1, value); }
		}

		private Color _accent = Color.FromArgb(0, 146, 255);
		private Color _panelStart = Color.FromArgb(24, 24, 24);
		private Color _panelEnd = Color.FromArgb(34, 34, 34);

		private int _corner = 12;
		private int _innerCorner = 10;

		private int _maximum = 100;
		private bool _showText = true;
		private string _textFormat = "{0}%";
		private float _textSizePx = 14f;
		private FontStyle _textStyle = FontStyle.Bold;
		private Color _textColor = Color.White;

		private int _animIntervalMs = 20;
		private int _animSpeedPx = 6;
		private string _waitStateText = "Please wait…"; // backing field

		public UXNeonProgressBar()
		{
			SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint |
					 ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
			// Transparent BackColor is accepted only because SupportsTransparentBackColor is set
			// above; WinForms throws otherwise.
			BackColor = Color.Transparent;
			Size = new Size(300, 26);
			TabStop = false;

			_animTimer = new System.Windows.Forms.Timer();
			_animTimer.Interval = _animIntervalMs;
			_animTimer.Tick += (_, __) =>
			{
				_animOffset += _animSpeedPx;
				// Restarting at -200 rather than 0 lets the highlight segment, whose right edge
				// sits at _animOffset, enter from beyond the left edge instead of appearing
				// mid-bar.
				if (_animOffset > Width + 200) _animOffset = -200;
				Invalidate();
			};
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_animTimer != null)
				{
					_animTimer.Stop();
					_animTimer.Dispose();
					// Nulled so that ToggleTimer and the AnimationIntervalMs setter skip the
					// disposed timer.
					_animTimer = null;
				}
			}
			base.Dispose(disposing);
		}

		private void ToggleTimer(bool on)
		{
			if (_animTimer == null) return;
			// In the designer the timer is never started and the control repaints once, so it
			// shows a static stripe frame.
			if (DesignMode)
			{
				Invalidate();
				return;
			}
			if (on) _animTimer.Start(); else _animTimer.Stop();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;

			Rectangle fill = ClientRectangle;
			Rectangle inner = Rectangle.Inflate(fill, -2, -2);
			// Controls too small for a 2 px inset draw nothing at all, not even text.
			if (inner.Width <= 2 || inner.Height <= 2) return;

			using (GraphicsPath outer = Chamfer(fill, _corner))
			using (Pen glow = new Pen(Color.FromArgb(90, _accent), 6))
			{
				// The 6 px glow pen is centred on the client-rectangle outline, so the control's
				// edge clips roughly half of it.
				g.DrawPath(glow, outer);
			}

			using (GraphicsPath innerPath = Chamfer(inner, _innerCorner))
			using (LinearGradientBrush panelBrush = new LinearGradientBrush(inner, _panelStart, _panelEnd, 90f))
			using (Pen border = new Pen(_accent, 2))
			{
				g.FillPath(panelBrush, innerPath);
				g.DrawPath(border, innerPath);
			}

			// The bar area sits 6 px inside the inner frame. At the default 300x26 size, inner is
			// 296x22 and bar is 284x10.
			var bar = Rectangle.Inflate(inner, -6, -6);

			// Wait state replaces the value bar entirely; Value is neither drawn nor changed while
			// waiting.
			if (bar.Width > 0 && bar.Height > 0 && _inWaitState)
				DrawWaitAnimation(g, bar);
			else if (bar.Width > 0 && bar.Height > 0)
				DrawValueBar(g, bar);

			if (_showText)
				DrawOverlayText(g, bar);
		}

		private void DrawValueBar(Graphics g, Rectangle bar)
		{
			// The range floor of 1 keeps equal Minimum and Maximum from dividing by zero; in that
			// case ratio is 0 and no fill is drawn.
			float range = Math.Max(1, _maximum - _minimum);
			float ratio = (_value - _minimum) / range;
			// Example: with range 0..200, Value 50 and a 284 px bar, ratio is 0.25 and fillW is
			// 71.
			int fillW = (int)Math.Round(bar.Width * ratio);
			if (fillW <= 0) return;

			Rectangle fillRect = new Rectangle(bar.Left, bar.Top, fillW, bar.Height);
			using (GraphicsPath fillPath = new GraphicsPath())
			{
				fillPath.AddRectangle(fillRect);

				using (var fillBrush = new LinearGradientBrush(
					fillRect, Color.FromArgb(60, _accent), Color.FromArgb(180, _accent), 0f))
				{
					g.FillPath(fillBrush, fillPath);

					// The stripes use offset 0, so they stand still and cover only the filled
					// part.
					DrawStripes(g, fillRect, 22, 0);

					using (var endCap = new Pen(Color.FromArgb(200, _accent), 2))
						g.DrawLine(endCap, fillRect.Right - 1, fillRect.Top + 1, fillRect.Right - 1, fillRect.Bottom - 1);
				}
			}
		}

		private void DrawWaitAnimation(Graphics g, Rectangle bar)
		{
			DrawStripes(g, bar, 18, -_animOffset);
			// The highlight is at least 60 px wide, or three bar heights if that is wider.
			int segW = Math.Max(60, bar.Height * 3);
			// The segment's right edge follows _animOffset, and x is measured from the control's
			// left edge, not the bar's.
			int x = _animOffset - segW;
			var seg = new Rectangle(x, bar.Top, segW, bar.Height);
			using (var segBrush = new LinearGradientBrush(
				seg, Color.FromArgb(0, _accent), Color.FromArgb(180, _accent), 0f))
			{
				// Five stops fade the segment from transparent at both ends to alpha 220 in the
				// middle. They replace the two-colour gradient passed to the constructor.
				var blend = new ColorBlend
				{
					Colors = new[]
					{
						Color.FromArgb(0, _accent),
						Color.FromArgb(100, _accent),
						Color.FromArgb(220, _accent),
						Color.FromArgb(100, _accent),
						Color.FromArgb(0, _accent)
					},
					Positions = new float[] { 0f, 0.25f, 0.5f, 0.75f, 1f }
				};
				segBrush.InterpolationColors = blend;

				// Saves the current clip so the highlight, which can extend past the bar, is
				// limited to the bar, then restores it for the text drawn afterwards.
				var clipRegion = g.Clip;
				using (var region = new Region(bar))
				{
					g.Clip = region;
				}
				g.FillRectangle(segBrush, seg);
				g.Clip = clipRegion;
			}
		}

		private void DrawOverlayText(Graphics g, Rectangle bar)
		{
			string text;
			if (_inWaitState)
			{
				// Whitespace-only wait text is shown as nothing.
				text = string.IsNullOrWhiteSpace(_waitStateText) ? string.Empty : _waitStateText;
			}
			else
			{
				float range = Math.Max(1, _maximum - _minimum);
				// The percentage is relative to the range: Minimum 50, Maximum 150 and Value 75
				// give 25, which the default "{0}%" formats as "25%".
				int pct = (int)Math.Round((_value - _minimum) / range * 100f);
				text = string.Format(_textFormat, pct);
			}

			using Font font = GetTextFont(_textSizePx, _textStyle);
			using var brush = new SolidBrush(_textColor);
			using var sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisWord };
			// The text is centred in the bar rectangle and cut at a word with an ellipsis when it
			// does not fit. Whatever GetTextFont returned is disposed when this method ends.
			g.DrawString(text, font, brush, bar, sf);
		}

		// Diagonal stripes under content (tiled)
		private void DrawStripes(Graphics g, Rectangle rect, int opacity, int offset)
		{
			// A fresh 32x32 tile is built on every call.
			using (var tile = new Bitmap(32, 32))
			using (var tg = Graphics.FromImage(tile))
			{
				tg.Clear(Color.Transparent);
				using (var pen = new Pen(Color.FromArgb(opacity, _accent), 6))
				{
					// Lines at 45° are spaced 16 px apart and start at -32 so the tile's corners
					// are covered. Because 16 divides 32, the pattern joins without seams across
					// tiles.
					for (int x = -32; x < 64; x += 16)
						tg.DrawLine(pen, x, 0, x + 32, 32);
				}

				using (var tb = new TextureBrush(tile, WrapMode.Tile))
				{
					// The texture is aligned to the control origin, so shifting it by offset % 32
					// moves the pattern. C# % keeps the sign, so an offset of -70 translates by
					// -6.
					tb.TranslateTransform(offset % 32, 0);
					g.FillRectangle(tb, rect);
				}
			}
		}

		private static GraphicsPath Chamfer(Rectangle r, int chamfer)
		{
			// The cut is limited to half the shorter side so opposite corners never cross. A
			// 296x22 inner rectangle allows at most 11, so InnerCornerRadius 10 is kept.
			chamfer = Math.Max(0, Math.Min(Math.Min(r.Width, r.Height) / 2, chamfer));
			var path = new GraphicsPath();
			// Eight points walk clockwise from the top-left cut, giving a rectangle with 45°
			// bevelled corners; chamfer 0 yields a plain rectangle with repeated corner points.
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

		private Font GetTextFont(float sizePx, FontStyle style)
		{
			try
			{
				// Loader exceptions and null results both fall through to Segoe UI sized in
				// pixels, matching TextSizePx.
				var f = CustomFontLoader.GetCustomFont(sizePx, style);
				if (f != null) return f;
			}
			catch { }

			return new Font("Segoe UI", sizePx, style, GraphicsUnit.Pixel);
		}
	}
}
