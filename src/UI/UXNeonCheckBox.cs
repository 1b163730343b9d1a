/*
 * Implements a two-state check box that paints itself: a square box, a filled tick when checked,
 * and its Text to the right. Click and the space key both flip Checked. The Checked setter is the
 * one place that changes the state, requests a repaint and raises CheckedChanged. Hover, focus,
 * enabled and text changes only invalidate, so OnPaint draws from the current state each time.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace EVLAZA.UI
{
	/// <summary>
	/// Owner-drawn check box: a neon square that fills with a tick when checked, and its Text beside
	/// it. A click or the space key toggles Checked.
	/// </summary>
	[ToolboxItem(true)]
	[DefaultProperty(nameof(Checked))]
	[DefaultEvent(nameof(CheckedChanged))]
	[DesignerCategory("Code")]
	public class UXNeonCheckBox : Control
	{
		private Color _accent = Color.FromArgb(0, 146, 255);
		private float _fontSizePx = 12f;
		private bool _checked;
		private bool _hot;

		public event EventHandler CheckedChanged;

		[Category("Appearance")]
		public Color AccentColor { get => _accent; set { _accent = value; Invalidate(); } }

		[Category("Appearance"), DefaultValue(12f)]
		public float FontSizePx { get => _fontSizePx; set { _fontSizePx = Math.Max(6f, value); Invalidate(); } }

		[Category("Behavior"), DefaultValue(false)]
		public bool Checked
		{
			get => _checked;
			set
			{
				// Assigning the current value does nothing, so CheckedChanged fires only on a real
				// change.
				if (_checked == value) return;
				_checked = value;
				Invalidate();
				// _checked is already updated when the event fires, so handlers read the new
				// value.
				CheckedChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public UXNeonCheckBox()
		{
			SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint |
					 ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.Selectable, true);
			BackColor = Color.Transparent;
			ForeColor = Color.White;
			TabStop = true;
			Cursor = Cursors.Hand;
			Size = new Size(200, 30);
		}

		protected override void OnClick(EventArgs e)
		{
			// Clicking also gives the box focus, so the space key works on it afterwards.
			Focus();
			Checked = !Checked;
			// base.OnClick runs after the toggle, so Click handlers see the new Checked value.
			base.OnClick(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			// Only Space toggles here; Enter is not handled.
			if (e.KeyCode == Keys.Space) Checked = !Checked;
		}

		protected override void OnMouseEnter(EventArgs e) { base.OnMouseEnter(e); _hot = true; Invalidate(); }
		protected override void OnMouseLeave(EventArgs e) { base.OnMouseLeave(e); _hot = false; Invalidate(); }
		protected override void OnEnabledChanged(EventArgs e) { base.OnEnabledChanged(e); Invalidate(); }
		protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); Invalidate(); }
		protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); Invalidate(); }
		protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); Invalidate(); }

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;

			// A disabled box keeps its state but is drawn in grey.
			Color accent = Enabled ? _accent : Color.FromArgb(90, 90, 90);
			Color textColor = Enabled ? ForeColor : Color.Gray;

			// The box is 18 px square but shrinks on short controls: a 16-tall control gets a 12
			// px box at y = (16-12)/2 = 2.
			int size = Math.Min(18, Height - 4);
			var box = new Rectangle(2, (Height - size) / 2, size, size);

			using (var back = new SolidBrush(Color.FromArgb(28, 28, 28)))
				g.FillRectangle(back, box);
			// Hover or focus lightens the border colour.
			using (var border = new Pen(_hot || Focused ? ControlPaint.Light(accent) : accent, 2))
				g.DrawRectangle(border, box);

			if (_checked)
			{
				// The fill is inset 3 px on each side, so an 18 px box gets a 12 px fill.
				var fill = Rectangle.Inflate(box, -3, -3);
				using (var brush = new SolidBrush(Color.FromArgb(180, accent)))
					g.FillRectangle(brush, fill);
				// The tick is a polyline from the middle of the left edge, down to about a third
				// of the way across near the bottom, then up to the top-right.
				using (var tick = new Pen(Color.White, 2))
					g.DrawLines(tick, new[]
					{
						new Point(fill.Left + 1, fill.Top + fill.Height / 2),
						new Point(fill.Left + fill.Width / 3 + 1, fill.Bottom - 2),
						new Point(fill.Right - 1, fill.Top + 1),
					});
			}

			// Text starts 8 px after the box and gets an ellipsis at the end if it does not fit.
			var textRect = new Rectangle(box.Right + 8, 0, Width - box.Right - 8, Height);
			using Font font = GetTextFont();
			TextRenderer.DrawText(g, Text, font, textRect, textColor,
				TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
		}

		private Font GetTextFont()
		{
			try
			{
				// A null or an exception from the custom loader falls through to the Segoe UI
				// pixel font.
				var f = CustomFontLoader.GetCustomFont(_fontSizePx, FontStyle.Regular);
				if (f != null) return f;
			}
			catch { }

			return new Font("Segoe UI", _fontSizePx, FontStyle.Regular, GraphicsUnit.Pixel);
		}
	}
}
