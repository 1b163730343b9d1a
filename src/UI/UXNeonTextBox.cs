/*
 * Wraps a borderless WinForms TextBox and a placeholder Label in a self-painted chamfered frame.
 * Text, Multiline and ScrollBars pass straight to the inner box. LayoutInner places both children
 * inside ContentPadding whenever the size, padding, font or Multiline changes. The inner box's
 * TextChanged toggles the placeholder and re-raises TextChanged on the wrapper, and its focus
 * changes repaint the frame so the border brightens. Only the frame is painted here; the text
 * itself is drawn by the child TextBox.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace EVLAZA.UI
{
	/// <summary>
	/// Text box in a chamfered neon frame. The editing is done by a borderless TextBox inside the
	/// frame, inset by ContentPadding; PlaceholderText shows while the text is empty.
	/// </summary>
	[ToolboxItem(true)]
	[DefaultProperty(nameof(Text))]
	[DesignerCategory("Code")]
	public class UXNeonTextBox : UserControl
	{
		/// <summary>
		/// The inner TextBox does all the editing; the wrapper's Text reads and writes it directly.
		/// </summary>
		private readonly TextBox _inner;
		/// <summary>
		/// Label laid over the inner box while it is empty; it shares the field background, so it
		/// hides the box beneath it.
		/// </summary>
		private readonly Label _placeholder;
		private Color _accent = Color.FromArgb(0, 146, 255);
		/// <summary>
		/// Background shared by the frame, the inner box and the placeholder, so the three read as
		/// one field.
		/// </summary>
		private Color _fieldBack = Color.FromArgb(28, 28, 28);
		private int _corner = 6;
		private float _fontSizePx = 14f;
		/// <summary>
		/// The default inset is 10 px left and right and 7 px top and bottom.
		/// </summary>
		private Padding _contentPadding = new Padding(10, 7, 10, 7);

		[Category("Appearance")]
		public Color AccentColor { get => _accent; set { _accent = value; Invalidate(); } }

		[Category("Appearance"), DefaultValue(6)]
		public int CornerRadius { get => _corner; set { _corner = Math.Max(0, value); Invalidate(); } }

		[Category("Appearance"), DefaultValue(14f)]
		public float FontSizePx
		{
			get => _fontSizePx;
			set
			{
				_fontSizePx = Math.Max(6f, value);
				// Both children get the new font, then LayoutInner reflows, because a single-line
				// box's PreferredHeight depends on its font.
				_inner.Font = _placeholder.Font = GetTextFont();
				LayoutInner();
			}
		}

		[Category("Layout")]
		public Padding ContentPadding { get => _contentPadding; set { _contentPadding = value; LayoutInner(); } }

		[Category("Appearance")]
		public Color PlaceholderColor { get => _placeholder.ForeColor; set => _placeholder.ForeColor = value; }

		[Category("Appearance"), DefaultValue("")]
		public string PlaceholderText { get => _placeholder.Text; set { _placeholder.Text = value ?? string.Empty; UpdatePlaceholder(); } }

		[Category("Behavior"), DefaultValue(false)]
		public bool Multiline { get => _inner.Multiline; set { _inner.Multiline = value; _inner.AcceptsReturn = value; LayoutInner(); } }

		[Category("Behavior"), DefaultValue(ScrollBars.None)]
		public ScrollBars ScrollBars { get => _inner.ScrollBars; set => _inner.ScrollBars = value; }

		[Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override string Text { get => _inner.Text; set => _inner.Text = value; }

		public UXNeonTextBox()
		{
			SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint |
					 ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);

			_inner = new TextBox { BorderStyle = BorderStyle.None, BackColor = _fieldBack, ForeColor = Color.White };
			_placeholder = new Label { AutoSize = false, BackColor = _fieldBack, ForeColor = Color.FromArgb(140, 140, 140), Text = string.Empty };
			_inner.Font = _placeholder.Font = GetTextFont();

			// Each edit updates the placeholder's visibility and raises the wrapper's TextChanged,
			// so handlers attached to this control see edits made in the inner box.
			_inner.TextChanged += (_, __) => { UpdatePlaceholder(); OnTextChanged(EventArgs.Empty); };
			_inner.GotFocus += (_, __) => Invalidate();
			_inner.LostFocus += (_, __) => Invalidate();
			// Clicking the placeholder puts the caret in the box underneath.
			_placeholder.Click += (_, __) => _inner.Focus();

			Controls.Add(_placeholder);
			Controls.Add(_inner);
			// The placeholder is brought to the front so that it covers the inner box while it is
			// visible.
			_placeholder.BringToFront();

			BackColor = Color.Transparent;
			ForeColor = Color.White;
			Size = new Size(200, 36);
			LayoutInner();
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			// Focus given to the wrapper is passed on to the inner box, so typing goes straight
			// into it.
			_inner.Focus();
		}

		protected override void OnForeColorChanged(EventArgs e)
		{
			base.OnForeColorChanged(e);
			// ForeColor is copied onto the inner box; the placeholder keeps PlaceholderColor.
			_inner.ForeColor = ForeColor;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			LayoutInner();
		}

		private void LayoutInner()
		{
			// Returns early if called before the constructor has created the inner box.
			if (_inner == null) return;
			// The content area never drops below 1x1, even when the padding exceeds the control
			// size; the default 200x36 gives a 180x22 area.
			Rectangle r = new Rectangle(_contentPadding.Left, _contentPadding.Top,
				Math.Max(1, Width - _contentPadding.Horizontal), Math.Max(1, Height - _contentPadding.Vertical));
			// A single-line TextBox keeps its own height, so it is centred in the content area.
			if (!_inner.Multiline)
				r = new Rectangle(r.Left, (Height - _inner.PreferredHeight) / 2, r.Width, _inner.PreferredHeight);
			// For a 36-tall control with a PreferredHeight of 20, the single-line box sits at y =
			// (36-20)/2 = 8.
			_inner.Bounds = r;
			// The placeholder covers the same area; in single-line mode its height is capped at
			// the inner box's preferred height.
			_placeholder.Bounds = new Rectangle(r.Left, r.Top, r.Width, Math.Min(r.Height, _inner.Multiline ? r.Height : _inner.PreferredHeight));
			Invalidate();
		}

		private void UpdatePlaceholder()
		{
			// Shown only when the box is empty and a placeholder text has been set.
			_placeholder.Visible = _inner.Text.Length == 0 && _placeholder.Text.Length != 0;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;

			// Width and Height minus one keep the right and bottom strokes inside the client area;
			// a control 3 px or less in either direction paints no frame.
			Rectangle r = new Rectangle(0, 0, Width - 1, Height - 1);
			if (r.Width <= 2 || r.Height <= 2) return;

			// The frame glows brighter while the inner box has the focus.
			using (GraphicsPath path = Chamfer(r, _corner))
			using (var back = new SolidBrush(_fieldBack))
			using (var border = new Pen(_inner.Focused ? _accent : Color.FromArgb(120, _accent), _inner.Focused ? 2 : 1))
			{
				// The fill comes first, so the field area matches the children's background and
				// the corners outside the chamfer stay transparent.
				g.FillPath(back, path);
				g.DrawPath(border, path);
			}
		}

		private static GraphicsPath Chamfer(Rectangle r, int chamfer)
		{
			// The default radius of 6 fits; a 10-tall control clamps it to 9/2 = 4.
			chamfer = Math.Max(0, Math.Min(Math.Min(r.Width, r.Height) / 2, chamfer));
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
