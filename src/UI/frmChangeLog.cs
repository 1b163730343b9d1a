/*
 * Builds a two-tab window with one read-only grid for software changes and one for device firmware
 * changes, each filled from a JSON file in the Resources folder beside the application. The
 * constructor creates both grids and registers each in the row map, and OnLoad then reads the
 * files, so columns and rows exist only after the form loads. Each entry becomes one row, newest
 * date first, and its change items are stored against that row so the custom painter can draw
 * every item as its own bulleted line, bold when highlighted. Row heights are measured in advance
 * with the same fonts and bullet prefix that the painter uses, so the two must change together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows.Forms;
using EVLAZA.HelperClasses;

namespace EVLAZA.UI
{
    public partial class frmChangeLog : Form
    {
        private DataGridView dgvSoftware;
        private DataGridView dgvFirmware;
        /// <summary>
        /// Per-grid map from row to the change items in that row. The painter reads it to
        /// draw each item in its own font, because the cell value only holds the joined plain text.
        /// </summary>
        private Dictionary<DataGridView, Dictionary<DataGridViewRow, List<ChangeItem>>> _rowChangeItems =
            new Dictionary<DataGridView, Dictionary<DataGridViewRow, List<ChangeItem>>>();

        /// <summary>
        /// SetupUI runs after InitializeComponent, so its title and size replace the designer's
        /// "frmChangeLog" title and 800x450 client size.
        /// </summary>
        public frmChangeLog()
        {
            InitializeComponent();
            SetupUI();
        }

        /// <summary>
        /// Each LoadChangeLog call adds its own three columns, so loading the same grid twice would
        /// duplicate them.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            LoadChangeLog(dgvSoftware, "changelog.json");
            LoadChangeLog(dgvFirmware, "firmware_changelog.json");
        }

        private void SetupUI()
        {
            this.Text = "Change Log";
            this.Size = new Size(700, 450);
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;

            TabControl tabControl = new TabControl
            {
                Dock = DockStyle.Fill
            };

            TabPage softwarePage = new TabPage("Software");
            dgvSoftware = CreateGrid();
            softwarePage.Controls.Add(dgvSoftware);
            tabControl.TabPages.Add(softwarePage);

            TabPage firmwarePage = new TabPage("Device Firmware");
            dgvFirmware = CreateGrid();
            firmwarePage.Controls.Add(dgvFirmware);
            tabControl.TabPages.Add(firmwarePage);

            this.Controls.Add(tabControl);
        }

        /// <summary>
        /// Automatic row sizing is turned off because LoadChangeLog sets every row height itself
        /// from the measured change lines.
        /// </summary>
        private DataGridView CreateGrid()
        {
            DataGridView dgv = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                ReadOnly = true,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                BackgroundColor = Color.White,
                BorderStyle = BorderStyle.None,
                AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None,
                DefaultCellStyle = new DataGridViewCellStyle
                {
                    SelectionBackColor = Color.LightBlue,
                    SelectionForeColor = Color.Black
                }
            };

            // Mono leaves a cell style without font and colour unfilled (.NET fills it from the grid).
            dgv.DefaultCellStyle.Font = dgv.Font;
            dgv.DefaultCellStyle.ForeColor = dgv.ForeColor;
            dgv.CellPainting += Dgv_CellPainting;
            // Registering an empty map here means the lookup by indexer in LoadChangeLog cannot
            // miss for a grid built by this method.
            _rowChangeItems[dgv] = new Dictionary<DataGridViewRow, List<ChangeItem>>();
            return dgv;
        }

        /// <summary>
        /// A missing file only warns and leaves that grid with no columns, and any exception while
        /// reading or filling is shown in a message box, which can leave rows that were already
        /// added.
        /// </summary>
        private void LoadChangeLog(DataGridView dgv, string fileName)
        {
            string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", fileName);
            if (!File.Exists(filePath))
            {
                MessageBox.Show($"Changelog file not found: {fileName}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                string json = File.ReadAllText(filePath);
                List<ChangeLogEntry> entries = JsonSerializer.Deserialize<List<ChangeLogEntry>>(json);
                // A file holding the JSON literal null deserializes to null, which leaves the grid
                // empty without an error.
                if (entries == null) return;

                // OrderByDescending is a stable sort, so entries with the same date keep their
                // file order.
                List<ChangeLogEntry> sortedEntries = entries.OrderByDescending(e => e.Date).ToList();

                // Setup columns
                dgv.Columns.Add(new DataGridViewTextBoxColumn
                {
                    Name = "Date",
                    HeaderText = "Date",
                    Width = 100
                });

                dgv.Columns.Add(new DataGridViewTextBoxColumn
                {
                    Name = "Version",
                    HeaderText = "Version",
                    Width = 80
                });

                // This Fill column's width is the wrap width for measuring, and its index 2 is
                // what the painter checks.
                dgv.Columns.Add(new DataGridViewTextBoxColumn
                {
                    Name = "Changes",
                    HeaderText = "Changes",
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill
                });

                var rowMap = _rowChangeItems[dgv];

                // Fonts used to measure the row heights
                using (Font normalFont = new Font(dgv.DefaultCellStyle.Font ?? dgv.Font, FontStyle.Regular))
                using (Font boldFont = new Font(normalFont, FontStyle.Bold))
                {
                    foreach (var entry in sortedEntries)
                    {
                        // An entry without Changes gets an empty cell and the template height, and
                        // the painter skips it, so default painting shows the empty text.
                        List<ChangeItem> changeItems = entry.Changes ?? new List<ChangeItem>();
                        // The cell value keeps the plain joined text, for example items "A" and
                        // "B" give "• A\n• B", while the painter draws from the row map instead.
                        string changesText = changeItems.Count > 0 
                            ? "• " + string.Join("\n• ", changeItems.Select(c => c.Text)) 
                            : "";

                        int rowIndex = dgv.Rows.Add(entry.Date.ToString("yyyy-MM-dd"), entry.Version, changesText);
                        // The key is the row itself, so the items stay with it when a column sort
                        // reorders the rows.
                        rowMap[dgv.Rows[rowIndex]] = changeItems;

                        // Row height is the sum of the measured change lines
                        float totalHeight = 4; 
                        using (Graphics g = dgv.CreateGraphics())
                        {
                            // If the column reports no positive width, 400 pixels is used as the
                            // wrap width.
                            int cellWidth = dgv.Columns["Changes"].Width > 0 ? dgv.Columns["Changes"].Width : 400;
                            foreach (var item in changeItems)
                            {
                                string lineText = "• " + item.Text;
                                Font itemFont = item.Highlight ? boldFont : normalFont;
                                // Measuring with a width wraps long items, so one item can add the
                                // height of several lines.
                                SizeF lineSize = g.MeasureString(lineText, itemFont, cellWidth);
                                totalHeight += lineSize.Height;
                            }
                            // The 4 pixels added before the loop and these 4 pad top and bottom;
                            // two lines measuring 15.2 each give 4 + 30.4 + 4 = 38.4, which
                            // Ceiling turns into 39.
                            totalHeight += 4; 
                            // Max keeps a row with few or no items from being shorter than the
                            // grid's template row.
                            dgv.Rows[rowIndex].Height = (int)Math.Max(Math.Ceiling(totalHeight), dgv.RowTemplate.Height);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Failed to load changelog: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void Dgv_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            DataGridView dgv = (DataGridView)sender;
            // Only body cells of the third column are drawn here; header cells, whose row index is
            // -1, and all other columns keep default painting.
            if (e.ColumnIndex != 2 || e.RowIndex < 0) return; // Column index 2 is "Changes"

            if (!_rowChangeItems.TryGetValue(dgv, out var rowMap)) return;
            // Rows with no stored items fall through to default painting.
            if (!rowMap.TryGetValue(dgv.Rows[e.RowIndex], out List<ChangeItem> items) || items.Count == 0) return;

            // The background is painted first, with the selection colour when the row is selected,
            // so the lines drawn below sit on top of it.
            e.PaintBackground(e.ClipBounds, e.State.HasFlag(DataGridViewElementStates.Selected));

            // Fonts are rebuilt from the same source as in LoadChangeLog so drawn lines match the
            // measured row height; the brush uses the selection or normal fore colour and falls
            // back to black when that colour is Color.Empty.
            using (Font normalFont = new Font(dgv.DefaultCellStyle.Font ?? dgv.Font, FontStyle.Regular))
            using (Font boldFont = new Font(normalFont, FontStyle.Bold))
            using (SolidBrush textBrush = new SolidBrush(
                e.State.HasFlag(DataGridViewElementStates.Selected) ? 
                (e.CellStyle.SelectionForeColor != Color.Empty ? e.CellStyle.SelectionForeColor : Color.Black) : 
                (e.CellStyle.ForeColor != Color.Empty ? e.CellStyle.ForeColor : Color.Black)
            ))
            {
                // Drawing starts 2 pixels inside the cell and wraps at 4 pixels less than the cell
                // width.
                float y = e.CellBounds.Y + 2;
                int width = e.CellBounds.Width - 4;

                foreach (var item in items)
                {
                    string lineText = "• " + item.Text;
                    Font itemFont = item.Highlight ? boldFont : normalFont;
                    // Each line is measured again so y moves down by its wrapped height before the
                    // next item.
                    SizeF lineSize = e.Graphics.MeasureString(lineText, itemFont, width);
                    
                    e.Graphics.DrawString(lineText, itemFont, textBrush, new RectangleF(e.CellBounds.X + 2, y, width, lineSize.Height));
                    y += lineSize.Height;
                }

                // Setting Handled stops the grid from painting the joined cell text over the lines
                // drawn here.
                e.Handled = true;
            }
        }

        private void frmChangeLog_Load(object sender, EventArgs e)
        {

        }
    }
}
