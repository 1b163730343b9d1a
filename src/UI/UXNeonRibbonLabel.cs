/*
 * Paints a text label with a ribbon line: an accent stroke runs across the label width along the
 * top, then turns down at a set angle past its right end. OnPaint picks a font through
 * GetEffectiveFont and measures the text. It may resize the control's height to fit and return
 * early; otherwise it draws both line segments and the text from the same measurements. Setters
 * clamp their input and invalidate, and text or font changes also repaint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace EVLAZA.UI
{
    [ToolboxItem(true)]
    [DefaultProperty(nameof(Text))]
    [DesignerCategory("Code")]
    public class UXNeonRibbonLabel : Control
    {
        /// <summary>
        /// Null means the label width comes from measuring Text.
        /// </summary>
        private int? _forcedLabelWidthPx = null;
        private Color _accentColor = Color.FromArgb(0, 146, 255);
        private Color _textColor = Color.White;
        private int _lineThickness = 3;
        private int _leftOverhangPx = 4;
        private float _angleDegrees = 30;
        private bool _autoSizeHeight = true;
        private int _refusedHeight = -1; // a height layout reverted, not asked for again
        /// <summary>
        /// Added to the vertical drop of the slanted line in OnPaint; the setter floors it at -30.
        /// </summary>
        private int _angLineOffset = -10;
        private float _fontSizePx = 20f;
        private FontStyle _fontStyle = FontStyle.Bold;
        private bool _useFont; // set by SetCustomFont: paint with Font, not the loader's font

        public UXNeonRibbonLabel()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint |
                     ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);

            // Match the parent’s background like UXNeonLabel
            BackColor = Color.Transparent;

            Size = new Size(240, 40);
        }

        [Category("Appearance"), DefaultValue(20f)]
        public float FontSizePx
        {
            get => _fontSizePx;
            set { _fontSizePx = Math.Max(6, value); Invalidate(); }
        }

        [Category("Appearance"), DefaultValue(FontStyle.Bold)]
        public FontStyle FontStyle
        {
            get => _fontStyle;
            set { _fontStyle = value; Invalidate(); }
        }

        [Category("Appearance")]
        public Color AccentColor
        {
            get => _accentColor;
            set { _accentColor = value; Invalidate(); }
        }

        [Category("Appearance")]
        public Color TextColor
        {
            get => _textColor;
            set { _textColor = value; Invalidate(); }
        }

        [Category("Layout"), DefaultValue(3)]
        public int LineThickness
        {
            get => _lineThickness;
            set { _lineThickness = Math.Max(1, value); Invalidate(); }
        }

        [Category("Layout"), DefaultValue(4)]
        public int LeftOverhangPx
        {
            get => _leftOverhangPx;
            set { _leftOverhangPx = Math.Max(0, value); Invalidate(); }
        }

        // When set, label width always uses this exact pixel width
        [Category("Layout"), DefaultValue(null)]
        public int? ForcedLabelWidthPx
        {
            get => _forcedLabelWidthPx;
            set
            {
                // Values under 20 px become 20; null clears the forced width.
                _forcedLabelWidthPx = (value.HasValue && value.Value < 20) ? 20 : value;
                Invalidate();
            }
        }

        [Category("Layout"), DefaultValue(30f)]
        public float AngleDegrees
        {
            get => _angleDegrees;
            // Clamped to 0..89. The slant's run is drop / tan(angle), so 89 gives a near-vertical
            // line, and 0 is handled separately in OnPaint.
            set { _angleDegrees = Math.Max(0f, Math.Min(89f, value)); Invalidate(); }
        }

        [Category("Layout"), DefaultValue(true)]
        public bool AutoSizeHeight
        {
            get => _autoSizeHeight;
            set { _autoSizeHeight = value; Invalidate(); }
        }

        [Category("Layout"), DefaultValue(-10)]
        public int AngLineOffset
        {
            get => _angLineOffset;
            set { _angLineOffset = Math.Max(-30, value); Invalidate(); }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            if (DesignMode)
            {
                if (BackColor.A != 0 && BackColor == Color.Transparent && Parent != null)
                {
                    try { BackColor = Parent.BackColor; } catch { /* parent may be disposing */ }
                }
            }
        }

        private Font GetEffectiveFont()
        {
            // A copy, as OnPaint disposes the font it is given.
            if (_useFont) return (Font)Font.Clone();
            // Loader failure or a null result falls back to Segoe UI in pixel units, using
            // FontSizePx and FontStyle.
            try
            {
                var f = CustomFontLoader.GetCustomFont(_fontSizePx, _fontStyle);
                if (f != null) return f;
            }
            catch { }

            return new Font("Segoe UI", _fontSizePx, _fontStyle, GraphicsUnit.Pixel);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // A text change can alter the measured width and the needed height, and both are
            // worked out during paint.
            Invalidate();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Width <= 2 || Height <= 2) return;

            var g = e.Graphics;
            // Match UXNeonLabel: use AntiAlias (text still draws AA on parent)
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // Half of the horizontal and vertical padding is taken from each side.
            Rectangle content = Rectangle.Inflate(
                ClientRectangle,
                -Padding.Horizontal / 2,
                -Padding.Vertical / 2
            );

            string txt = Text;
            // Empty or whitespace text paints nothing, not even the line.
            if (string.IsNullOrWhiteSpace(txt)) return;

            using var font = GetEffectiveFont();
            SizeF measured = g.MeasureString(txt, font);
            // When measurement gives zero or NaN width, a fallback of 60 px wide is used, with
            // height at least 12 px or the Font height.
            if (measured.Width <= 0 || float.IsNaN(measured.Width))
                measured = new SizeF(60f, Math.Max(12, Font.Height));

            // Use forced width when set; otherwise, measure
            int labelWidthPx = _forcedLabelWidthPx.HasValue
                ? Math.Max(20, _forcedLabelWidthPx.Value)
                : (int)Math.Ceiling(measured.Width);

            if (_autoSizeHeight)
            {
                // Example: a measured height of 28.3 with no padding needs ceil(36.3) = 37 px.
                int neededH = (int)Math.Ceiling(measured.Height + Padding.Vertical + 8);
                if (Height != neededH && neededH != _refusedHeight)
                {
                    // Changing Height repaints the control because ResizeRedraw is set. Returning
                    // here avoids drawing at the old size, unless layout kept the old height.
                    Height = neededH;
                    if (Height == neededH) return;
                    // Only the last refused height is remembered, so a different neededH is tried
                    // again.
                    _refusedHeight = neededH;
                }
            }

            int yTop = content.Top + Padding.Top;
            // Text starts _leftOverhangPx + 4 px in, and the line begins _leftOverhangPx to its
            // left, so flatStart is always content.Left + 4.
            int xStart = content.Left + _leftOverhangPx + 4;
            int flatStart = xStart - _leftOverhangPx;

            using (var linePen = new Pen(_accentColor, _lineThickness) { StartCap = LineCap.Flat, EndCap = LineCap.Flat })
            using (var textBrush = new SolidBrush(_textColor))
            using (var sfLeft = new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center })
            {
                // The horizontal stroke spans exactly the label width from flatStart.
                g.DrawLine(linePen, flatStart, yTop, flatStart + labelWidthPx, yTop);

                double angRad = _angleDegrees * (Math.PI / 180.0);
                var anchor = new Point(flatStart + labelWidthPx, yTop);
                // The slant's drop is the text height plus 2, shifted by AngLineOffset; a negative
                // total sends the line upward.
                int lift = (int)Math.Ceiling(yTop + 2 + measured.Height + _angLineOffset);
                int deltaY = (lift - yTop);
                // At 0° tan is zero, so the run equals the drop (a 45° slope) instead of dividing
                // by zero. At 30° a drop of 20 gives 20 / 0.577, rounded to 35.
                int deltaX = (Math.Abs(Math.Tan(angRad)) < 0.0001)
                    ? deltaY
                    : (int)Math.Round(deltaY / Math.Tan(angRad));
                var angEnd = new Point(anchor.X + deltaX, lift);
                g.DrawLine(linePen, anchor, angEnd);

                // The text box starts 2 px above the line and is one text height tall, with text
                // centred vertically, so the text sits just under the horizontal stroke.
                var r = new RectangleF(xStart, yTop - 2, labelWidthPx + 2, measured.Height);
                g.DrawString(txt, font, textBrush, r, sfLeft);
            }
        }

        public void SetCustomFont(Font f)
        {
            // Null is ignored. Once set, painting uses a clone of Font instead of the loader font.
            if (f != null) { Font = f; _useFont = true; }
        }
    }
}
