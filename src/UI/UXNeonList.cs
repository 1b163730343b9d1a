/*
 * A themed, owner-drawn multi-column list: columns and items live in two lists, and OnPaint draws
 * a header strip, then the rows from the scroll offset down, clipped to the body area. Mouse and
 * keyboard handlers all go through HitTest and a set of selected row indices, then raise
 * SelectedIndexChanged, ColumnClick or ItemActivate and request a repaint. Scrolling is held in a
 * VScrollBar whose value is copied into _scrollOffset, a row index, not pixels. Any code that
 * reorders or removes items must remap the selected indices, as SortBy and RemoveItemByTag do, or
 * the selection will point at the wrong rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using EVLAZA.UI;

namespace EVLAZA.UI
{
    /// <summary>
    /// Control that draws every pixel itself (UserPaint); the only child control is the vertical
    /// scrollbar created in the constructor.
    /// </summary>
    [ToolboxItem(true), DesignerCategory("Code")]
    public class UXNeonList : UserControl
    {
        // ========= THEME =========
        private Color _accent      = Color.FromArgb(0, 146, 255);
        /// <summary>
        /// Row fill colours: plain, odd-index alternate, and hover, which wins over both in
        /// OnPaint.
        /// </summary>
        private Color _rowBack     = Color.FromArgb(24, 24, 24);
        private Color _rowAltBack  = Color.FromArgb(28, 28, 28);
        private Color _rowHot      = Color.FromArgb(36, 36, 36);
        private Color _grid        = Color.FromArgb(35, 80, 120);

        // Font controls
        private float _rowFontSizePx = 13f; // px
        /// <summary>
        /// Header font size in pixels; both sizes feed InvalidateMetrics, which derives the row and
        /// header heights from them.
        /// </summary>
        private float _headerFontSizePx = 14f;
        private FontStyle _rowFontStyle = FontStyle.Regular;
        private FontStyle _headerFontStyle = FontStyle.Bold;

        // Row metrics
        private int _rowHeight = 26;
        /// <summary>
        /// Starting heights only, replaced by InvalidateMetrics once any font property is set; the
        /// checkbox size is fixed.
        /// </summary>
        private int _headerHeight = 28;
        private int _checkboxSize = 16;

        /// <summary>
        /// Each colour setter stores the value and repaints; none of them changes any row or header
        /// height.
        /// </summary>
        [Category("Appearance")] public Color AccentColor { get => _accent; set { _accent = value; Invalidate(); } }
        [Category("Appearance")] public Color RowBackColor { get => _rowBack; set { _rowBack = value; Invalidate(); } }
        [Category("Appearance")] public Color AlternatingRowBackColor { get => _rowAltBack; set { _rowAltBack = value; Invalidate(); } }
        [Category("Appearance")] public Color HoverRowBackColor { get => _rowHot; set { _rowHot = value; Invalidate(); } }
        [Category("Appearance")] public Color GridColorNeon { get => _grid; set { _grid = value; Invalidate(); } }
        
        /// <summary>
        /// Font size in pixels for row items.
        /// </summary>
        [Category("Appearance"), DefaultValue(13f)]
        public float RowFontSizePx 
        { 
            get => _rowFontSizePx; 
            set 
            { 
                // Sizes below 6 px are raised to 6, so a value of 0 or a negative value still
                // gives a usable font.
                _rowFontSizePx = Math.Max(6f, value);
                // Font changes recompute the row and header heights and not just the colours, so
                // this goes through InvalidateMetrics, which repaints as well.
                InvalidateMetrics(); 
            } 
        }
        
        /// <summary>
        /// Font style for row items (Regular, Bold, Italic, etc.)
        /// </summary>
        [Category("Appearance"), DefaultValue(FontStyle.Regular)]
        public FontStyle RowFontStyle 
        { 
            get => _rowFontStyle; 
            set 
            { 
                _rowFontStyle = value; 
                InvalidateMetrics(); 
            } 
        }
        
        /// <summary>
        /// Font size in pixels for column headers.
        /// </summary>
        [Category("Appearance"), DefaultValue(14f)]
        public float HeaderFontSizePx 
        { 
            get => _headerFontSizePx; 
            set 
            { 
                _headerFontSizePx = Math.Max(6f, value); 
                InvalidateMetrics(); 
            } 
        }
        
        /// <summary>
        /// Font style for column headers
        /// </summary>
        [Category("Appearance"), DefaultValue(FontStyle.Bold)]
        public FontStyle HeaderFontStyle 
        { 
            get => _headerFontStyle; 
            set 
            { 
                _headerFontStyle = value; 
                InvalidateMetrics(); 
            } 
        }

        /// <summary>
        /// Drawing toggles read by OnPaint on each paint; their setters only repaint.
        /// </summary>
        private bool _fullRowSelect = true;
        private bool _alternatingRows = true;
        private bool _drawGrid = true;
        private bool _hoverHighlight = true;

        [Category("Behavior"), DefaultValue(true)]
        public bool FullRowSelect { get => _fullRowSelect; set { _fullRowSelect = value; Invalidate(); } }
        
        [Category("Behavior"), DefaultValue(true)]
        public bool AlternatingRows { get => _alternatingRows; set { _alternatingRows = value; Invalidate(); } }
        
        [Category("Behavior"), DefaultValue(true)]
        public bool DrawGridLinesNeon { get => _drawGrid; set { _drawGrid = value; Invalidate(); } }
        
        [Category("Behavior"), DefaultValue(true)]
        public bool HoverHighlight { get => _hoverHighlight; set { _hoverHighlight = value; Invalidate(); } }

        /// <summary>
        /// With checkboxes on, column 0 gets a box and its text moves right; mouse clicks on the
        /// box and the Space key toggle Checked.
        /// </summary>
        private bool _checkBoxes = false;
        [Category("Behavior"), DefaultValue(false)]
        public bool CheckBoxes { get => _checkBoxes; set { _checkBoxes = value; Invalidate(); } }

        private bool _multiSelect = false;
        /// <summary>
        /// Turning MultiSelect off while more than one row is selected keeps only the first index
        /// the set enumerates, then raises SelectedIndexChanged.
        /// </summary>
        [Category("Behavior"), DefaultValue(false)]
        public bool MultiSelect { get => _multiSelect; set { _multiSelect = value; if (!value && _selected.Count > 1) { var k = _selected.First(); _selected.Clear(); _selected.Add(k); OnSelectedIndexChanged(); } Invalidate(); } }

        // Computed padding to match WinForms ListView feel (with DPI awareness)
        private int _leftPadding => (int)(8 * DeviceDpi / 96.0f);

        /// <summary>
        /// The first index the set enumerates, which need not be the lowest selected row; -1 when
        /// nothing is selected.
        /// </summary>
        [Browsable(false)] public int SelectedIndex => _selected.Count > 0 ? _selected.First() : -1;
        [Browsable(false)] public UXItem SelectedItem => (SelectedIndex >= 0 && SelectedIndex < _items.Count) ? _items[SelectedIndex] : null;
        [Browsable(false)] public int SelectedCount => _selected.Count;
        /// <summary>
        /// Sorted by row index and evaluated lazily, so it reads _items at enumeration time.
        /// </summary>
        [Browsable(false)] public IEnumerable<UXItem> SelectedItems => _selected.OrderBy(i => i).Select(i => _items[i]);

        // Data
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public IList<UXColumn> Columns => _columns;
        /// <summary>
        /// Columns and Items return the live lists; adding through them skips the repaint, and
        /// adding to Columns skips the DPI scaling that AddColumn applies.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public IList<UXItem> Items => _items;

        // Internals
        private readonly List<UXColumn> _columns = new();
        /// <summary>
        /// Row data in display order; sorting reorders this list in place.
        /// </summary>
        private readonly List<UXItem> _items = new();
        /// <summary>
        /// Indices into _items, not item references, so every removal or reorder must rebuild this
        /// set.
        /// </summary>
        private readonly HashSet<int> _selected = new();
        /// <summary>
        /// Row under the mouse for hover shading; -1 means none.
        /// </summary>
        private int _hotRow = -1;
        /// <summary>
        /// Index of the first visible row, copied from _vbar.Value by its ValueChanged handler.
        /// </summary>
        private int _scrollOffset = 0;
        /// <summary>
        /// Column whose header was pressed; OnMouseUp turns it into a sort and ColumnClick, and -1
        /// means no pending press.
        /// </summary>
        private int _pressedHeaderCol = -1;
        /// <summary>
        /// Set when the press landed on a column divider; the next mouse up then only clears it
        /// instead of sorting.
        /// </summary>
        private int _resizeCol = -1;
        private int _resizeGrabX = 0;
        /// <summary>
        /// Current sort column and direction; the header arrow is drawn only while the order is not
        /// None.
        /// </summary>
        private int _sortColumn = -1;
        private SortOrder _sortOrder = SortOrder.None;
        private VScrollBar _vbar;
        /// <summary>
        /// While false, every paint hides _vbar; the wheel and keyboard still scroll by setting
        /// _vbar.Value.
        /// </summary>
        private bool _hasScrollBars = false;

        // ========= PUBLIC API =========

        public event ColumnClickEventHandler ColumnClick;
        /// <summary>
        /// Raised after mouse selection, keyboard navigation, Ctrl+A or Space; ItemActivate fires
        /// on a double-click on a row or Enter with a selection.
        /// </summary>
        public event EventHandler SelectedIndexChanged;
        public event EventHandler ItemActivate;

        /// <summary>
        /// Column header text and pixel width; the constructor raises widths below 40 to 40, but
        /// the Width setter takes any value.
        /// </summary>
        public class UXColumn
        {
            public string Text { get; set; }
            public int Width { get; set; }
            public UXColumn(string text, int width) { Text = text; Width = Math.Max(40, width); }
            public override string ToString() => Text;
        }

        /// <summary>
        /// One row: its cell strings by column index, a checkbox state, and an arbitrary Tag used
        /// by RemoveItemByTag.
        /// </summary>
        public class UXItem
        {
            public bool Checked { get; set; }
            public object Tag { get; set; } // Store any object, e.g. configfile info
            private readonly List<string> _subs = new();
            public UXItem(IEnumerable<string> subitems, bool isChecked = false)
            {
                // List.AddRange throws on a null sequence, so subitems must not be null.
                _subs.AddRange(subitems);
                Checked = isChecked;
            }
            public UXItem(object tag, IEnumerable<string> subitems, bool isChecked = false) : this(subitems, isChecked)
            {
                Tag = tag;
            }
            /// <summary>
            /// An index outside the cells gives an empty string, so rows with fewer cells than
            /// columns draw blanks.
            /// </summary>
            public string GetSubItem(int index) => (index >= 0 && index < _subs.Count) ? _subs[index] : "";
            /// <summary>
            /// Pads with empty strings up to the index and stores null as an empty string;
            /// SetSubItem(3, "x") on ["a"] gives ["a", "", "", "x"].
            /// </summary>
            public void SetSubItem(int index, string value) { while (_subs.Count <= index) _subs.Add(""); _subs[index] = value ?? ""; }
        }

        /// <summary>
        /// Sets the paint styles and colours, then creates the scrollbar whose value drives
        /// _scrollOffset.
        /// </summary>
        public UXNeonList()
        {
            // Performance optimizations
            SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            // OnPaint fills the background and draws all text from these two colours.
            BackColor = Color.Black;
            ForeColor = Color.White;
            TabStop = true;

            // SmallChange and LargeChange count rows; OnPaint resets LargeChange to the page
            // height on each paint.
            _vbar = new VScrollBar { Dock = DockStyle.Right, SmallChange=1, LargeChange=5 };
            // Every change of scroll value, by the wheel, EnsureVisible or the bar, becomes the
            // row offset and a full repaint.
            _vbar.ValueChanged += (_, __) => { _scrollOffset = _vbar.Value; Invalidate(); };
            Controls.Add(_vbar);

            // Default size; with the default metrics the body holds (160 - 28) / 26 = 5 full rows.
            Size = new Size(360, 160);
        }

        // Font management methods
        private Font GetRowFont()
        {
            // Uses the font from CustomFontLoader when it returns one; a null result or any
            // exception falls through to Segoe UI in pixel units. Callers dispose the returned
            // font.
            try
            {
                var customFont = CustomFontLoader.GetCustomFont(_rowFontSizePx, _rowFontStyle);
                if (customFont != null) return customFont;
            }
            catch { }
            
            // Fallback to Segoe UI with specified size
            return new Font("Segoe UI", _rowFontSizePx, _rowFontStyle, GraphicsUnit.Pixel);
        }
        
        /// <summary>
        /// Same lookup as GetRowFont, with the header size and style.
        /// </summary>
        private Font GetHeaderFont()
        {
            try
            {
                var customFont = CustomFontLoader.GetCustomFont(_headerFontSizePx, _headerFontStyle);
                if (customFont != null) return customFont;
            }
            catch { }
            
            // Fallback to Segoe UI with specified size
            return new Font("Segoe UI", _headerFontSizePx, _headerFontStyle, GraphicsUnit.Pixel);
        }

        // Call when fonts or DPI change
        private void InvalidateMetrics()
        {
            // Builds a Graphics for this control so font heights are measured for its actual
            // device.
            using (var g = CreateGraphics())
            {
                using (var rowFont = GetRowFont())
                using (var headerFont = GetHeaderFont())
                {
                    // Row height is the font line height plus 8 px, never below 22; a line height
                    // of 17.3 px gives ceil(25.3) = 26.
                    _rowHeight = Math.Max(22, (int)Math.Ceiling(rowFont.GetHeight(g) + 8));
                    // Header height is the line height plus 6 px, never below 24.
                    _headerHeight = Math.Max(24, (int)Math.Ceiling(headerFont.GetHeight(g) + 6));
                    Invalidate();
                }
            }
        }

        // Remove items by tag (config file info)
        public bool RemoveItemByTag(object tag)
        {
            // Matches the first item whose Tag is the same reference or Equals the argument; a
            // null tag matches only an item whose Tag is null.
            int idx = _items.FindIndex(i => i.Tag == tag || (i.Tag?.Equals(tag) ?? false));
            if (idx >= 0)
            {
                // After removing the row, selected indices above it move down by one: removing
                // index 4 from {1, 4, 6} leaves {1, 5}.
                _items.RemoveAt(idx);
                _selected.Remove(idx);
                // Copied into a list first because the set itself is cleared and refilled on the
                // next lines.
                var shifted = _selected.Select(s => s > idx ? s - 1 : s).ToList();
                _selected.Clear();
                foreach (var s in shifted) _selected.Add(s);
                Invalidate();
                return true;
            }
            return false;
        }

        // ========= PAINT =========

        protected override void OnPaint(PaintEventArgs e)
        {
            // Painting order is background, header, row bodies under a clip, then the scrollbar
            // settings.
            base.OnPaint(e);
            var g = e.Graphics;
            g.SmoothingMode = SmoothingMode.HighQuality;

            // ClientRectangle includes the scrollbar's area; the rectangles below subtract
            // _vbar.Width whether or not the bar is visible.
            var rect = ClientRectangle;

            // Background
            using (var bg = new SolidBrush(BackColor))
                g.FillRectangle(bg, rect);

            // Header
            var headerRect = new Rectangle(0, 0, rect.Width - _vbar.Width, _headerHeight);
            // The body begins under the header and runs to the bottom of the control.
            var bodyRect   = new Rectangle(0, headerRect.Bottom, rect.Width - _vbar.Width, rect.Height - headerRect.Height);

            // Vertical gradient, dark at the top and lighter at the bottom, drawn behind the
            // header text.
            using (var headerGrad = new LinearGradientBrush(headerRect, Color.FromArgb(26, 26, 26), Color.FromArgb(40, 40, 40), 90f))
                g.FillRectangle(headerGrad, headerRect);

            // Bottom border glow
            using (var glow = new Pen(_accent, 2)) g.DrawLine(glow, headerRect.Left, headerRect.Bottom - 1, headerRect.Right, headerRect.Bottom - 1);

            // Header columns
            using var headerFont = GetHeaderFont();
            // Columns start after a DPI-scaled left gap: 8 px at 96 DPI, 12 px at 144 DPI.
            int x = _leftPadding;
            for (int c = 0; c < _columns.Count; c++)
            {
                // Header cells are laid out by adding column widths; HitTest walks the same
                // layout, so the two must stay in step.
                var colRect = new Rectangle(x, headerRect.Top, _columns[c].Width, headerRect.Height);

                // Divider
                using (var p = new Pen(Color.FromArgb(70, _grid))) g.DrawLine(p, colRect.Right, colRect.Top + 6, colRect.Right, colRect.Bottom - 6);

                // Centered header text - match the header height
                var textRect = new Rectangle(colRect.Left + 6, colRect.Top, colRect.Width - 12, colRect.Height);
                string label = _columns[c].Text;
                // The sort arrow is added to the label text, so with EndEllipsis a narrow column
                // may cut the arrow off.
                if (c == _sortColumn && _sortOrder != SortOrder.None) label += _sortOrder == SortOrder.Ascending ? " ▲" : " ▼";

                // Use proper text rendering flags to ensure vertical centering and prevent clipping
                var textFlags = TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis;
                // Drawn inset by 6 px on each side of the cell, vertically centred, with an
                // ellipsis when it does not fit.
                TextRenderer.DrawText(g, label, headerFont, textRect, ForeColor, textFlags);

                // No spacing is added between columns; the divider sits on each column's right
                // edge.
                x += _columns[c].Width;
            }

            // Rows and header use separately sized fonts, both disposed when OnPaint returns.
            using var rowFont = GetRowFont();

            // Clip body for rows
            var oldClip = g.Clip;
            // The clip keeps partial rows at the bottom from spilling over the header or the
            // scrollbar strip.
            using (var bodyClip = new Region(bodyRect)) g.Clip = bodyClip;

            // Painting begins at the row index the scrollbar holds.
            int first = Math.Max(0, _scrollOffset);
            // Whole rows that fit plus one; a 132 px body with 26 px rows gives 132 / 26 + 1 = 6.
            int visibleRows = Math.Max(0, bodyRect.Height / _rowHeight + 1);
            // For a non-negative offset, first equals _scrollOffset, so the two terms cancel and
            // the first painted row starts at the top of the body.
            int yBase = bodyRect.Top + (first * _rowHeight) * -1 + _scrollOffset * _rowHeight;

            // Two extra rows are drawn past visibleRows, and the clip hides whatever falls below
            // the body.
            for (int i = first; i < Math.Min(_items.Count, first + visibleRows + 2); i++)
            {
                var item = _items[i];
                // Rows are full-width strips; hover colour wins over alternating colour, which
                // goes to odd indices only.
                var rowRect = new Rectangle(bodyRect.Left, yBase, bodyRect.Width, _rowHeight);

                // Row BG
                using (var rowBrush = new SolidBrush(HoverHighlight && i == _hotRow ? _rowHot
                                                   : AlternatingRows && (i % 2 == 1) ? _rowAltBack : _rowBack))
                    g.FillRectangle(rowBrush, rowRect);

                // Selection
                if (_selected.Contains(i)) DrawSelection(g, Rectangle.Inflate(rowRect, -1, -1));

                // Cells (with vertical text centering)
                var textRect = rowRect;
                // Cells reuse the header's x layout so each cell sits under its column header.
                int xx = _leftPadding;
                for (int c = 0; c < _columns.Count; c++)
                {
                    var col = _columns[c];
                    // Each cell is as high as the row, so the vertical centring below uses the
                    // full row height.
                    var cell = new Rectangle(xx, rowRect.Top, col.Width, rowRect.Height);

                    // Checkbox (optional, in first column)
                    if (CheckBoxes && c == 0)
                    {
                        // The box is centred vertically in the cell: a 26 px row and a 16 px box
                        // put the top 5 px down.
                        var box = new Rectangle(cell.Left + 6, cell.Top + (cell.Height - _checkboxSize)/2, _checkboxSize, _checkboxSize);
                        DrawCheckBox(g, box, item.Checked);
                        // Text in column 0 starts 6 px past the box and keeps a 6 px right margin.
                        textRect = new Rectangle(box.Right + 6, cell.Top, cell.Width - (box.Width + 12), cell.Height);
                    }
                    else
                    {
                        // Cells without a box get the same 6 px side insets as the header text.
                        textRect = new Rectangle(cell.Left + 6, cell.Top, cell.Width - 12, cell.Height);
                    }

                    // Missing cells give an empty string, so extra columns draw nothing.
                    var text = item.GetSubItem(c);

                    // Use proper text rendering flags to ensure vertical centering and prevent clipping
                    var textFlags = TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis;
                    // Row text uses the same alignment flags as the header.
                    TextRenderer.DrawText(g, text, rowFont, textRect, ForeColor, textFlags);

                    // Horizontal grid line
                    if (DrawGridLinesNeon)
                    {
                        // The grid line runs along each cell's bottom edge, so it covers the
                        // columns but not the left padding area.
                        using var p = new Pen(_grid);
                        g.DrawLine(p, cell.Left, cell.Bottom - 1, cell.Right, cell.Bottom - 1);
                    }

                    // Advances to the next column by its width.
                    xx += col.Width;
                }

                // Each row starts directly below the previous one.
                yBase += _rowHeight;
            }

            // Restores the clip saved before the rows were drawn.
            g.Clip = oldClip;

            // Scrollbar
            int total = _items.Count;
            // Rows that fully fit in the body, at least 1.
            int page  = Math.Max(1, bodyRect.Height / _rowHeight);
            // With LargeChange set to the page size, the highest reachable value is Maximum -
            // LargeChange + 1; 20 items and a page of 5 give rows 15 to 19 as the last page.
            _vbar.Maximum = Math.Max(0, total - 1);
            _vbar.LargeChange = Math.Max(1, page);
            _vbar.SmallChange = 1;
            // The bar is enabled only when the items overflow one page.
            _vbar.Enabled = total > page;
            // Visibility is reset on every paint while _hasScrollBars is false.
            if (!_hasScrollBars) _vbar.Visible = false;
        }


        /// <summary>
        /// Translucent accent gradient fading from alpha 40 to 10 downward, outlined by a 2 px
        /// accent border inset one more pixel.
        /// </summary>
        private void DrawSelection(Graphics g, Rectangle r)
        {
            using (var sel = new LinearGradientBrush(r, Color.FromArgb(40, _accent), Color.FromArgb(10, _accent), 90f))
                g.FillRectangle(sel, r);
            using (var pen = new Pen(_accent, 2)) g.DrawRectangle(pen, Rectangle.Inflate(r, -1, -1));
        }

        /// <summary>
        /// The 5 px glow is stroked first and the fill then covers its inner half, leaving a halo
        /// outside the chamfered box before the thin edge goes on top.
        /// </summary>
        private void DrawCheckBox(Graphics g, Rectangle box, bool isChecked)
        {
            using (var path = Chamfer(box, 4))
            using (var glow = new Pen(Color.FromArgb(90, _accent), 5))
            using (var edge = new Pen(_accent, 1.6f))
            using (var fill = new LinearGradientBrush(box, Color.FromArgb(30,30,30), Color.FromArgb(40,40,40), 90f))
            {
                g.DrawPath(glow, path);
                g.FillPath(fill, path);
                g.DrawPath(edge, path);

                if (isChecked)
                {
                    using var check = new Pen(Color.White, 2){ StartCap = LineCap.Round, EndCap = LineCap.Round, LineJoin = LineJoin.Round };
                    // Tick points scale with the box: for a 16 px box they sit at (3, 8.8), (7,
                    // 12) and (13, 4) from the box's top-left corner.
                    var p1 = new PointF(box.Left + 3, box.Top + box.Height * 0.55f);
                    var p2 = new PointF(box.Left + 7, box.Top + box.Height * 0.75f);
                    var p3 = new PointF(box.Left + box.Width - 3, box.Top + box.Height * 0.25f);
                    g.DrawLines(check, new[]{p1,p2,p3});
                }
            }
        }

        /// <summary>
        /// Octagon with each corner cut by the chamfer, clamped to half the shorter side; a 16x16
        /// box with chamfer 4 loses 4 px per corner. The caller disposes the path.
        /// </summary>
        private static GraphicsPath Chamfer(Rectangle r, int chamfer)
        {
            chamfer = Math.Max(0, Math.Min(Math.Min(r.Width, r.Height)/2, chamfer));
            var gp = new GraphicsPath();
            // Top-left chamfer start
            gp.AddPolygon(new Point[]
            {
                new Point(r.Left + chamfer, r.Top),
                new Point(r.Right - chamfer, r.Top),
                new Point(r.Right, r.Top + chamfer),
                new Point(r.Right, r.Bottom - chamfer),
                new Point(r.Right - chamfer, r.Bottom),
                new Point(r.Left + chamfer, r.Bottom),
                new Point(r.Left, r.Bottom - chamfer),
                new Point(r.Left, r.Top + chamfer)
            });
            return gp;
        }

        // ========= INPUT =========
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Tracks the hover row and the divider cursor; a point outside any row sets the hot
            // row to -1.
            base.OnMouseMove(e);
            var hit = HitTest(e.Location);
            int oldHot = _hotRow;
            _hotRow = hit.row;
            // The split cursor only shows over the divider zone that HitTest reports inside the
            // header.
            Cursor = hit.onDivider ? Cursors.VSplit : Cursors.Default;
            // The strip around the hot row is repainted, with 2 px of margin above and below.
            Invalidate(new Rectangle(0, _headerHeight + (hit.row - _scrollOffset) * _rowHeight - 2, Width, _rowHeight + 4));
            // The previous hot row is repainted too, so its hover shading is cleared.
            if (oldHot >= 0 && oldHot != hit.row)
                Invalidate(new Rectangle(0, _headerHeight + (oldHot - _scrollOffset) * _rowHeight - 2, Width, _rowHeight + 4));
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Leaving the control clears the hover row and repaints everything.
            _hotRow = -1; Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Focus is taken so the keyboard handlers receive keys after a click.
            Focus();
            var hit = HitTest(e.Location);

            // Headers
            if (hit.inHeader)
            {
                // A press on a divider zone marks it as a resize press, so mouse up does not sort
                // that column.
                if (hit.onDivider) { _resizeCol = hit.col; _resizeGrabX = e.X; }
                else _pressedHeaderCol = hit.col;
                // Header presses never change the selection.
                return;
            }

            // Rows
            if (hit.row >= 0 && hit.col >= 0)
            {
                // Checkbox toggle (first column only)
                if (CheckBoxes && hit.col == 0 && hit.checkboxRect.Contains(e.Location))
                {
                    // A checkbox click toggles only that item and returns before selection, so
                    // SelectedIndexChanged is not raised.
                    _items[hit.row].Checked = !_items[hit.row].Checked;
                    Invalidate();
                    return;
                }

                // Single-select mode always replaces the selection with the clicked row.
                if (!MultiSelect)
                {
                    _selected.Clear();
                    _selected.Add(hit.row);
                }
                else
                {
                    // Ctrl-click toggles one row without touching the rest.
                    if (ModifierKeys.HasFlag(Keys.Control))
                    {
                        if (_selected.Contains(hit.row)) _selected.Remove(hit.row);
                        else _selected.Add(hit.row);
                    }
                    else if (ModifierKeys.HasFlag(Keys.Shift) && _selected.Count > 0)
                    {
                        // Shift-click takes the last index the set enumerates as the anchor and
                        // selects the range between it and the clicked row: anchor 3 and a click
                        // on 7 give {3, 4, 5, 6, 7}.
                        int anchor = _selected.Last();
                        _selected.Clear();
                        int lo = Math.Min(anchor, hit.row), hi = Math.Max(anchor, hit.row);
                        for (int i = lo; i <= hi; i++) _selected.Add(i);
                    }
                    else
                    {
                        _selected.Clear();
                        _selected.Add(hit.row);
                    }
                }

                // Raised on any row click outside the checkbox, even when the selection ends up
                // the same.
                OnSelectedIndexChanged();
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // A divider press ends here without sorting.
            if (_resizeCol >= 0)
            {
                _resizeCol = -1;
                return;
            }
            if (_pressedHeaderCol >= 0)
            {
                var col = _columns[_pressedHeaderCol];
                // Clicking the same header cycles Ascending, Descending, None; a different column
                // always starts at Ascending.
                if (_sortColumn == _pressedHeaderCol) _sortOrder = _sortOrder == SortOrder.Ascending ? SortOrder.Descending : _sortOrder == SortOrder.Descending ? SortOrder.None : SortOrder.Ascending;
                else { _sortColumn = _pressedHeaderCol; _sortOrder = SortOrder.Ascending; }

                // With None, SortBy returns at once, so the rows keep their last sorted order and
                // only the arrow disappears.
                SortBy(_sortColumn, _sortOrder);
                // The column index is read before the field is cleared on the next line.
                ColumnClick?.Invoke(this, new ColumnClickEventArgs(_pressedHeaderCol));
                _pressedHeaderCol = -1;
                Invalidate();
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // Each wheel event scrolls 3 rows in the wheel's direction, whatever the size of the
            // delta.
            int delta = (-Math.Sign(e.Delta)) * 3;
            // Clamped to the last full page; setting Value fires ValueChanged, which updates
            // _scrollOffset and repaints.
            _vbar.Value = Math.Max(_vbar.Minimum, Math.Min(_vbar.Maximum - _vbar.LargeChange + 1, _vbar.Value + delta));
        }

        protected override void OnMouseCaptureChanged(EventArgs e)
        {
            base.OnMouseCaptureChanged(e);
            // Losing the mouse capture cancels any pending header press or divider press, so a
            // later mouse up does nothing.
            _resizeCol = -1; _pressedHeaderCol = -1;
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            var hit = HitTest(e.Location);
            // Double-clicking blank space or the header does not raise ItemActivate.
            if (hit.row >= 0)
                ItemActivate?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // An empty list ignores all keys, so the targets below always fall inside 0 to Count -
            // 1.
            if (_items.Count == 0) return;
            // The current row is the last index the set enumerates, or -1 when nothing is
            // selected.
            int cur = _selected.Count == 0 ? -1 : _selected.Last();

            switch (e.KeyCode)
            {
                case Keys.Down:
                {
                    // With nothing selected, Down goes to row 0; on the last row it stays there.
                    int target = Math.Min(_items.Count - 1, Math.Max(0, cur + 1));
                    _selected.Clear(); _selected.Add(target);
                    EnsureVisible(target); 
                    e.Handled = true; 
                    break;
                }
                case Keys.Up:
                {
                    // With nothing selected, Max(0, -2) also lands on row 0.
                    int target = Math.Max(0, cur - 1);
                    _selected.Clear(); _selected.Add(target);
                    EnsureVisible(target); 
                    e.Handled = true; 
                    break;
                }
                case Keys.Home:
                {
                    _selected.Clear(); _selected.Add(0);
                    EnsureVisible(0); 
                    e.Handled = true; 
                    break;
                }
                case Keys.End:
                {
                    int target = _items.Count - 1;
                    _selected.Clear(); _selected.Add(target);
                    EnsureVisible(target); 
                    e.Handled = true; 
                    break;
                }
                case Keys.A:
                {
                    // Ctrl+A selects every row only in multi-select mode; otherwise A is left
                    // unhandled.
                    if (e.Control && MultiSelect)
                    {
                        _selected.Clear();
                        for (int i = 0; i < _items.Count; i++) _selected.Add(i);
                        e.Handled = true;
                    }
                    break;
                }
                case Keys.Enter:
                {
                    // Enter does not set Handled, so it raises ItemActivate without
                    // SelectedIndexChanged.
                    if (_selected.Count > 0) 
                        ItemActivate?.Invoke(this, EventArgs.Empty);
                    break;
                }
                case Keys.Space:
                {
                    if (CheckBoxes && _selected.Count > 0)
                    {
                        // Toggles every selected row; Handled is set, so SelectedIndexChanged is
                        // raised below as well.
                        foreach (var idx in _selected)
                            _items[idx].Checked = !_items[idx].Checked;
                        Invalidate();
                        e.Handled = true;
                    }
                    break;
                }
            }

            // One notification covers every handled key, whether or not the selection actually
            // changed.
            if (e.Handled) OnSelectedIndexChanged();
        }

        /// <summary>
        /// Scrolls the least amount needed: with a 5-row page at value 0, index 7 sets the value to
        /// 3, showing rows 3 to 7.
        /// </summary>
        public void EnsureVisible(int index)
        {
            // Uses the control's full size rather than its client area to find the page height.
            var body = new Rectangle(0, _headerHeight, Width - _vbar.Width, Height - _headerHeight);
            int page = Math.Max(1, body.Height / _rowHeight);
            if (index < _vbar.Value) _vbar.Value = index;
            else if (index >= _vbar.Value + page) _vbar.Value = Math.Max(0, index - page + 1);
        }

        // ========= SORT & HIT TEST =========
        private void SortBy(int column, SortOrder order)
        {
            // None leaves the order untouched.
            if (order == SortOrder.None) return;
            // The selected items are kept as references so their new positions can be found after
            // the sort.
            var selItems = _selected.Select(i => _items[i]).ToList();
            // List.Sort is not stable, so rows with equal keys may change relative order.
            _items.Sort((a,b) =>
            {
                var sa = a.GetSubItem(column);
                var sb = b.GetSubItem(column);
                int res;
                // Try numeric first
                if (double.TryParse(sa, out var da) && double.TryParse(sb, out var db)) res = da.CompareTo(db);
                else res = string.Compare(sa, sb, StringComparison.CurrentCultureIgnoreCase);
                return order == SortOrder.Ascending ? res : -res;
            });
            _selected.Clear();
            // UXItem does not override Equals, so IndexOf finds each item by reference.
            foreach (var item in selItems) _selected.Add(_items.IndexOf(item));
        }

        /// <summary>
        /// Returns whether the point is in the header, the column under it, whether it is on a
        /// divider, the row index, and the row's checkbox rectangle.
        /// </summary>
        private (bool inHeader, int col, bool onDivider, int row, Rectangle checkboxRect) HitTest(Point p)
        {
            var headerRect = new Rectangle(0, 0, Width - _vbar.Width, _headerHeight);
            if (headerRect.Contains(p))
            {
                int x = _leftPadding;
                for (int c = 0; c < _columns.Count; c++)
                {
                    var colRect = new Rectangle(x, 0, _columns[c].Width, _headerHeight);

                    // Divider hit area
                    bool onDivider = Math.Abs(p.X - colRect.Right) <= 4;
                    if (p.X >= colRect.Left && p.X < colRect.Right) return (true, c, onDivider, -1, Rectangle.Empty);
                    x += _columns[c].Width;
                }
                // Header area to the right of the last column reports column -1.
                return (true, -1, false, -1, Rectangle.Empty);
            }

            // Rows
            if (p.Y >= _headerHeight)
            {
                // Converts to content coordinates: header 28, rows 26, offset 3 and y = 60 give 32
                // + 78 = 110, which is row 4.
                int yo = p.Y - _headerHeight + _scrollOffset * _rowHeight;
                int idx = yo / _rowHeight;

                if (idx >= 0 && idx < _items.Count)
                {
                    Rectangle checkboxRect = Rectangle.Empty;
                    if (CheckBoxes && _columns.Count > 0)
                    {
                        // Column 0 checkbox location
                        int x = _leftPadding;
                        var col0 = _columns[0];
                        // Same cell position OnPaint uses, so the checkbox hit area matches the
                        // drawn box.
                        var cell = new Rectangle(x, _headerHeight + idx * _rowHeight - _scrollOffset * _rowHeight, col0.Width, _rowHeight);
                        checkboxRect = new Rectangle(cell.Left + 6, cell.Top + (cell.Height - _checkboxSize)/2, _checkboxSize, _checkboxSize);
                    }

                    // Compute current column under x
                    int xx = _leftPadding, ci = -1;
                    // Column index under x, or -1 in the left padding or past the last column;
                    // OnMouseDown ignores rows with -1.
                    for (int c=0;c<_columns.Count;c++) { if (p.X >= xx && p.X < xx + _columns[c].Width) { ci = c; break; } xx += _columns[c].Width; }
                    return (false, ci, false, idx, checkboxRect);
                }
            }
            // Points below the last item, or left of the header when the header is not hit, report
            // nothing.
            return (false, -1, false, -1, Rectangle.Empty);
        }

        // ========= EVENTS =========
        protected virtual void OnSelectedIndexChanged() { SelectedIndexChanged?.Invoke(this, EventArgs.Empty); }

        // ========= API SHIMS =========
        public UXItem AddItem(params string[] subitems)
        {
            // Adds one row from the given cell strings and repaints.
            var item = new UXItem(subitems);
            _items.Add(item);
            Invalidate();
            return item;
        }
        /// <summary>
        /// Clears the rows and the selection without raising SelectedIndexChanged.
        /// </summary>
        public void ClearItems() { _items.Clear(); _selected.Clear(); Invalidate(); }

        /// <summary>
        /// Scales the width from 96 DPI to the device DPI: 120 at 144 DPI becomes 180, and UXColumn
        /// then raises anything under 40 to 40.
        /// </summary>
        public void AddColumn(string text, int width)
        {
            // Convert 96 DPI width to current DPI, same as WinForms ListView
            int scaledWidth = (int)(width * DeviceDpi / 96.0f);
            _columns.Add(new UXColumn(text, scaledWidth));
            Invalidate();
        }
        /// <summary>
        /// Removes the columns but keeps the items; rows then draw no cells until new columns are
        /// added.
        /// </summary>
        public void ClearColumns() { _columns.Clear(); Invalidate(); }

        // Add item with tag (config file info)
        public UXItem AddItem(object tag, params string[] subitems)
        {
            // Same as the other AddItem, with a Tag that RemoveItemByTag can later match.
            var item = new UXItem(tag, subitems);
            _items.Add(item);
            Invalidate();
            return item;
        }
    }
}
