/*
 * Lists the datalogs held by the shared DataLoggingService and lets the user save selected logs as
 * CSV files, erase them, or format all log memory. Refresh, erase and format call the service
 * synchronously on the UI thread. Download only starts the transfer; the service then reports back
 * through its progress, complete and timeout events, which are marshalled to the UI thread before
 * they touch controls. Each list row carries its LogModel in Tag, and the download and erase
 * actions read the selection back from those tags. The event handlers attached in the constructor
 * are detached again in OnFormClosing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using EVLAZA.Core;
using EVLAZA.Models.Datalogging;
namespace EVLAZA.UI.WizardsGeneral
{
    public partial class frmDatalogManager : Form
    {
        private readonly DataLoggingService _service;
        /// <summary>
        /// Null until the first refresh, and set to null again when GetLogsSummary fails.
        /// </summary>
        private List<LogModel> _logs;

        public frmDatalogManager()
        {
            InitializeComponent();
            _service = PDMApplicationCoordinator.Instance.DataLoggingService;
            _service.DownloadProgress += OnDownloadProgress;
            _service.DownloadComplete += OnDownloadComplete;
            _service.DownloadTimeout += OnDownloadTimeout;
            // The list is still empty here, so Download and Erase start disabled. Logs appear only
            // after the user presses Refresh.
            UpdateUIState();
        }

        /// <summary>
        /// Re-places the buttons for the current DPI scale. The bottom margin of 69 matches the
        /// designer layout: client height 421 minus button top 322 minus height 30.
        /// </summary>
        private void frmDatalogManager_Load(object? sender, EventArgs e)
        {
            // row 1 (left): Refresh, Download, Erase, Format
            WizardLayoutHelper.PlaceLeftRow(this, CurrentAutoScaleDimensions,
                                               AutoScaleDimensions,
                                               designLeftMargin: 12, designBottomMargin: 69, designSpacing: 6,
                                               btnRefresh, btnDownload, btnErase, btnFormat);

            // cancel on the right
            WizardLayoutHelper.PlaceRightRow(this, CurrentAutoScaleDimensions,
                                                AutoScaleDimensions,
                                                designRightMargin: 12, designBottomMargin: 69, designSpacing: 6,
                                                btnCancel);
        }

        /// <summary>
        /// Handlers are removed before the base close so the service no longer calls into this
        /// form.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            _service.DownloadProgress -= OnDownloadProgress;
            _service.DownloadComplete -= OnDownloadComplete;
            _service.DownloadTimeout -= OnDownloadTimeout;
            base.OnFormClosing(e);
        }

        private void btnRefresh_Click(object? sender, EventArgs e)
        {
            RefreshLogList();
        }

        private void RefreshLogList()
        {
            lblStatus.Text = "Fetching log list...";
            listViewLogs.Items.Clear();
            // Lets the status text and the cleared list repaint before GetLogsSummary blocks the
            // UI thread.
            Application.DoEvents();

            _logs = _service.GetLogsSummary();
            if (_logs == null)
            {
                lblStatus.Text = "Failed to retrieve log list.";
                return;
            }

            foreach (var log in _logs)
            {
                var item = new ListViewItem(log.Id.ToString());
                // Group 0 is shown as a dash instead of "Group 0".
                item.SubItems.Add(log.GroupId == 0 ? "—" : $"Group {log.GroupId}");
                item.SubItems.Add(log.Timestamp.ToString("yyyy/MM/dd HH:mm"));
                // One decimal place, so 12.345 seconds shows as "12.3s".
                item.SubItems.Add($"{log.DurationSec:F1}s");
                item.SubItems.Add(log.NumChannels.ToString());
                item.SubItems.Add(log.NumEntries.ToString());
                // Selection is read back from this tag, so it does not depend on row positions
                // matching _logs.
                item.Tag = log;
                listViewLogs.Items.Add(item);
            }

            lblStatus.Text = $"{_logs.Count} log(s) found.";
            UpdateUIState();
        }

        private void btnDownload_Click(object? sender, EventArgs e)
        {
            var selected = GetSelectedLogs();
            if (selected.Count == 0)
            {
                MessageBox.Show(this, "Please select one or more logs to download.",
                    "No Selection", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Determine output paths
            var logPaths = new List<(LogModel log, string path)>();

            // A single log gets a save dialog with a suggested name. Several logs get a folder,
            // and their names are built from id, group and timestamp, as in
            // "Log_5_G2_yyyyMMdd_HHmm.csv".
            if (selected.Count == 1)
            {
                using var sfd = new SaveFileDialog
                {
                    Filter = "CSV Files (*.csv)|*.csv",
                    FileName = $"Log_{selected[0].Id}_G{selected[0].GroupId}_{selected[0].Timestamp:yyyyMMdd_HHmm}.csv"
                };
                if (sfd.ShowDialog(this) != DialogResult.OK)
                    return;
                logPaths.Add((selected[0], sfd.FileName));
            }
            else
            {
                using var fbd = new FolderBrowserDialog
                {
                    Description = "Select folder to save log files"
                };
                if (fbd.ShowDialog(this) != DialogResult.OK)
                    return;

                foreach (var log in selected)
                {
                    string fileName = $"Log_{log.Id}_G{log.GroupId}_{log.Timestamp:yyyyMMdd_HHmm}.csv";
                    logPaths.Add((log, Path.Combine(fbd.SelectedPath, fileName)));
                }
            }

            progressBar.Value = 0;
            progressBar.Maximum = 100;
            lblStatus.Text = "Downloading...";
            // Buttons stay locked until OnDownloadComplete, OnDownloadTimeout or btnCancel_Click
            // calls SetDownloadingUI(false).
            SetDownloadingUI(true);

            _service.DownloadLogs(logPaths);
        }

        private void btnErase_Click(object? sender, EventArgs e)
        {
            var selected = GetSelectedLogs();
            if (selected.Count == 0)
            {
                MessageBox.Show(this, "Please select one or more logs to erase.",
                    "No Selection", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            var result = MessageBox.Show(this,
                $"Are you sure you want to erase {selected.Count} log(s)? This cannot be undone.",
                "Confirm Erase", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

            if (result != DialogResult.Yes)
                return;

            int success = 0;
            // Erases one log at a time. A failed erase does not stop the loop; only calls that
            // return true are counted.
            foreach (var log in selected)
            {
                if (_service.EraseLog(log.Id))
                    success++;
            }

            lblStatus.Text = $"Erased {success}/{selected.Count} log(s).";
            RefreshLogList();
        }

        private void btnFormat_Click(object? sender, EventArgs e)
        {
            var result = MessageBox.Show(this,
                "Are you sure you want to format all log memory? ALL logs will be permanently deleted.",
                "Confirm Format", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

            if (result != DialogResult.Yes)
                return;

            lblStatus.Text = "Formatting memory...";
            // Paints the status before FormatMemory blocks the UI thread.
            Application.DoEvents();

            if (_service.FormatMemory())
            {
                lblStatus.Text = "Memory formatted successfully.";
                // Reloads the list after a successful format so the table matches the emptied
                // memory.
                RefreshLogList();
                MessageBox.Show(this, "Memory formatted successfully.",
                    "Format Complete", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                lblStatus.Text = "Format failed or timed out.";
                MessageBox.Show(this, "Format failed or timed out.",
                    "Format Failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void btnCancel_Click(object? sender, EventArgs e)
        {
            // The UI is unlocked right away, without waiting for any further event from the
            // service.
            _service.CancelDownload();
            lblStatus.Text = "Download cancelled.";
            SetDownloadingUI(false);
        }

        private void OnDownloadProgress(object? sender, (long completed, long total) e)
        {
            if (InvokeRequired)
            {
                // The event can be raised off the UI thread. BeginInvoke queues the same call on
                // the UI thread and returns without waiting.
                BeginInvoke(new Action(() => OnDownloadProgress(sender, e)));
                return;
            }

            if (e.total > 0)
            {
                // Multiplying before dividing keeps integer precision: 250 of 1000 gives 25000 /
                // 1000 = 25. Min caps the value at 100 in case completed exceeds total.
                int pct = (int)((e.completed * 100) / e.total);
                progressBar.Value = Math.Min(pct, 100);
            }
            // This text is still updated when total is 0, which skips the bar update above.
            lblStatus.Text = $"Downloading... {e.completed}/{e.total} entries";
        }

        private void OnDownloadComplete(object? sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => OnDownloadComplete(sender, e)));
                return;
            }

            // Fills the bar to 100 whatever the last progress value was.
            progressBar.Value = 100;
            lblStatus.Text = "Download complete.";
            SetDownloadingUI(false);
        }

        private void OnDownloadTimeout(object? sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => OnDownloadTimeout(sender, e)));
                return;
            }

            lblStatus.Text = "Download timed out.";
            SetDownloadingUI(false);
        }

        private List<LogModel> GetSelectedLogs()
        {
            var logs = new List<LogModel>();
            foreach (ListViewItem item in listViewLogs.SelectedItems)
            {
                // Rows whose Tag is not a LogModel are skipped. The order follows the list's
                // SelectedItems collection.
                if (item.Tag is LogModel log)
                    logs.Add(log);
            }
            return logs;
        }

        private void SetDownloadingUI(bool downloading)
        {
            btnDownload.Enabled = !downloading;
            btnErase.Enabled = !downloading;
            btnFormat.Enabled = !downloading;
            btnRefresh.Enabled = !downloading;
            // Cancel is visible only while a download is in progress.
            btnCancel.Visible = downloading;
        }

        private void UpdateUIState()
        {
            // Only Download and Erase depend on whether the list has rows. Refresh and Format are
            // left as they are.
            bool hasLogs = listViewLogs.Items.Count > 0;
            btnDownload.Enabled = hasLogs;
            btnErase.Enabled = hasLogs;
        }
    }
}
