/*
 * Lets the user pick a DBC file, either from the entries DbcLibrary lists or through a file
 * browser, and hands its path back to the caller. PickFile shows the form modally. The constructor
 * builds a table layout and fills the combo box from the library. Every change of selection runs
 * UpdateSelection, the one place that sets SelectedFilePath, the path preview and whether Import
 * is enabled. A browsed file is inserted at the top of the combo box as a new entry, so its path
 * goes through UpdateSelection too.
 */
using System.Windows.Forms;
using System;
using EVLAZA.HelperClasses;
using System.IO;
using System.Diagnostics;

namespace EVLAZA.UI.DBCHandling
{
    /// <summary>
    /// Small dialog for picking which DBC file to import from the DBC library.
    /// The selected file is exposed through SelectedFilePath after a
    /// successful DialogResult.OK.
    /// </summary>
    public sealed class frmDbcLibraryPicker : Form
    {
        /// <summary>
        /// Holds DbcLibraryEntry items, or a single placeholder string when the library is empty;
        /// the item's type decides whether Import is enabled.
        /// </summary>
        private readonly ComboBox _cmbLibrary;
        /// <summary>
        /// Shows the selected entry's full path, and is cleared when the placeholder is selected.
        /// </summary>
        private readonly Label _lblPath;
        /// <summary>
        /// Import button, kept as a field so UpdateSelection can enable or disable it.
        /// </summary>
        private readonly Button _btnOk;

        /// <summary>Full path of the selected DBC file; null when nothing valid is selected.</summary>
        public string SelectedFilePath { get; private set; }

        /// <summary>
        /// Shows the modal picker centred on its owner and returns the chosen DBC
        /// path. Returns null when the user cancels or does not choose a valid file.
        /// </summary>
        public static string PickFile(IWin32Window owner, string title = "Import DBC File")
        {
            // The using block disposes the form once ShowDialog returns, after SelectedFilePath
            // has been read.
            using (var dialog = new frmDbcLibraryPicker { Text = title })
            {
                // Import carries DialogResult.OK, so OK means the Import button closed the form;
                // any other result, including closing the window, gives null.
                return dialog.ShowDialog(owner) == DialogResult.OK ? dialog.SelectedFilePath : null;
            }
        }

        public frmDbcLibraryPicker()
        {
            // Scaling is measured against a 96 DPI baseline, so the fixed ClientSize and
            // MinimumSize values below grow on higher DPI displays.
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
            // Falls back to the inherited font if the system message box font is null.
            Font = System.Drawing.SystemFonts.MessageBoxFont ?? Font;

            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(540, 160);

            // --- Layout: a two-column table keeps DPI scaling simple.
            // Row 3 carries the bottom action row.
            var layout = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 2,
                RowCount = 4,
                Padding = new Padding(12),
            };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f)); // DBC list / preview
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));      // Browse button
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));            // Label
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));            // List row
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));            // Preview label
            // The last row takes the leftover height, so the action row sits at the bottom of the
            // client area.
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));       // Action row stretches the bottom

            var lblHint = new Label
            {
                Text = "Choose a DBC file from the library, or browse for your own file.",
                AutoSize = true,
                Margin = new Padding(0, 0, 0, 8),
            };
            layout.Controls.Add(lblHint, 0, 0);
            layout.SetColumnSpan(lblHint, 2);

            // DropDownList stops typed text, so the selection is always an item added by
            // PopulateLibrary or Browse.
            _cmbLibrary = new ComboBox
            {
                DropDownStyle = ComboBoxStyle.DropDownList, // Prevents free text in list box
                Dock = DockStyle.Fill,
                Margin = new Padding(0, 0, 8, 0),
            };
            // Subscribed before PopulateLibrary runs, so the first selection it makes already
            // updates the path and the Import state.
            _cmbLibrary.SelectedIndexChanged += (_, __) => UpdateSelection();
            layout.Controls.Add(_cmbLibrary, 0, 1);

            Button btnBrowse = new Button
            {
                Text = "Browse...",
                AutoSize = true,
                Margin = new Padding(0),
            };
            btnBrowse.Click += (_, __) => Browse();
            layout.Controls.Add(btnBrowse, 1, 1);

            // A fixed height with AutoEllipsis cuts a long path short with an ellipsis instead of
            // growing the form.
            _lblPath = new Label
            {
                AutoSize = false,
                Dock = DockStyle.Fill,
                Height = 20,
                AutoEllipsis = true,
                ForeColor = System.Drawing.SystemColors.GrayText,
                Margin = new Padding(0, 4, 0, 8),
            };
            layout.Controls.Add(_lblPath, 0, 2);
            layout.SetColumnSpan(_lblPath, 2);

            // Three columns: the folder link takes the stretching first column, which pushes
            // Import and Cancel to the right edge.
            var actionRow = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 3,
                RowCount = 1,
                Margin = new Padding(0),
            };
            actionRow.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            actionRow.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            actionRow.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));

            var lnkOpenFolder = new LinkLabel
            {
                Text = "Open user DBC folder",
                AutoSize = true,
                Anchor = AnchorStyles.Bottom | AnchorStyles.Left,
                Margin = new Padding(0),
            };
            lnkOpenFolder.LinkClicked += (_, __) => OpenUserFolder();
            actionRow.Controls.Add(lnkOpenFolder, 0, 0);

            _btnOk = new Button
            {
                Text = "Import",
                AutoSize = true,
                DialogResult = DialogResult.OK,
                Anchor = AnchorStyles.Bottom | AnchorStyles.Right,
                Margin = new Padding(0, 0, 8, 0),
                MinimumSize = new System.Drawing.Size(80, 0),
            };
            actionRow.Controls.Add(_btnOk, 1, 0);

            Button btnCancel = new Button
            {
                Text = "Cancel",
                AutoSize = true,
                DialogResult = DialogResult.Cancel,
                Anchor = AnchorStyles.Bottom | AnchorStyles.Right,
                Margin = new Padding(0),
                MinimumSize = new System.Drawing.Size(80, 0),
            };
            actionRow.Controls.Add(btnCancel, 2, 0);

            layout.Controls.Add(actionRow, 0, 3);
            layout.SetColumnSpan(actionRow, 2);

            Controls.Add(layout);

            // Enter presses Import and Escape presses Cancel.
            AcceptButton = _btnOk;
            CancelButton = btnCancel;

            PopulateLibrary();
        }

        /// <summary>
        /// Rebuilds the combo box from a freshly refreshed library and selects the first item. With
        /// no entries a placeholder string is added, so the list is never empty and index 0 is
        /// always valid.
        /// </summary>
        private void PopulateLibrary()
        {
            DbcLibrary.Refresh();
            _cmbLibrary.Items.Clear();
            foreach (DbcLibraryEntry entry in DbcLibrary.Entries)
            {
                _cmbLibrary.Items.Add(entry);
            }
            if (_cmbLibrary.Items.Count == 0)
            {
                _cmbLibrary.Items.Add("(no DBC files in the library - use Browse...)");
            }
            _cmbLibrary.SelectedIndex = 0;
            UpdateSelection();
        }

        private void UpdateSelection()
        {
            // Only a real library entry yields a path; the placeholder string falls to the else
            // branch, which leaves SelectedFilePath null and Import disabled.
            if (_cmbLibrary.SelectedItem is DbcLibraryEntry entry)
            {
                SelectedFilePath = entry.FilePath;
                _lblPath.Text = entry.FilePath;
                _btnOk.Enabled = true;
            }
            else
            {
                SelectedFilePath = null;
                _lblPath.Text = string.Empty;
                _btnOk.Enabled = false;
            }
        }

        /// <summary>
        /// Lets the user pick any file; cancelling leaves the current selection as it was.
        /// </summary>
        private void Browse()
        {
            using (OpenFileDialog dlg = new OpenFileDialog
            {
                Filter = "DBC Files (*.dbc)|*.dbc|All files (*.*)|*.*",
                Title = "Select a DBC file to import",
                RestoreDirectory = true,
            })
            {
                // Starts in the user DBC folder only when that folder exists; otherwise the dialog
                // picks its own start directory.
                if (Directory.Exists(DbcLibrary.UserFolder))
                {
                    dlg.InitialDirectory = DbcLibrary.UserFolder;
                }
                if (dlg.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                // Wraps the browsed file as an entry so UpdateSelection handles it like a library
                // file. The display name is the file name without its extension plus a "(browsed)"
                // suffix, e.g. C:\x\car.dbc shows as "car  (browsed)".
                var entry = new DbcLibraryEntry(
                    Path.GetFileNameWithoutExtension(dlg.FileName) + "  (browsed)",
                    dlg.FileName, isBundled: true);
                // Each browse inserts a new entry at the top, even if the same file was browsed
                // before, and selecting index 0 makes it the current choice.
                _cmbLibrary.Items.Insert(0, entry);
                _cmbLibrary.SelectedIndex = 0;
                UpdateSelection();
            }
        }

        /// <summary>
        /// Creates the user DBC folder if needed and opens it through the shell; any failure is
        /// reported in a warning box and the picker stays open.
        /// </summary>
        private void OpenUserFolder()
        {
            try
            {
                DbcLibrary.EnsureUserFolder();
                // UseShellExecute lets the shell open the folder path in its file browser rather
                // than trying to run it as a program.
                Process.Start(new ProcessStartInfo
                {
                    FileName = DbcLibrary.UserFolder,
                    UseShellExecute = true,
                });
            }
            catch (Exception ex)
            {
                MessageBox.Show(this,
                    "Could not open folder:\n" + DbcLibrary.UserFolder + "\n\n" + ex.Message,
                    "DBC Library",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
        }
    }
}
