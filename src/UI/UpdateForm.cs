using EVLAZA.Models.App;
using EVLAZA.Support;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace EVLAZA.UI
{
    public partial class UpdateForm : Form
    {
        private readonly UpdateCoordinator.UpdateCheckResult _checkResult;
        private readonly List<UpdateRelease> _allReleases;

        /// <summary>
        /// The release chosen by the user (or null if they cancelled).
        /// </summary>
        public UpdateRelease SelectedRelease { get; private set; }

        /// <summary>
        /// checkResult is required. A null AvailableReleases becomes an empty list, which leaves
        /// the grid empty.
        /// </summary>
        public UpdateForm(UpdateCoordinator.UpdateCheckResult checkResult)
        {
            _checkResult = checkResult ?? throw new ArgumentNullException(nameof(checkResult));
            _allReleases = checkResult.AvailableReleases ?? new List<UpdateRelease>();

            InitializeComponent();
            // Must run after InitializeComponent, because it writes to the designer-created
            // controls.
            PopulateUI();
        }

        /// <summary>
        /// Fills in labels, wires up grid bindings, and pre‑selects the first row.
        /// </summary>
        private void PopulateUI()
        {
            // 1) Show current version
            lblCurrentVersion.Text = $"Current Version: {_checkResult.CurrentVersion}";

            // 2) Show most‑recent release (could be beta)
            var rel = _checkResult.LatestRelease;
            lblLatestVersion.Text = rel != null
                ? $"Latest Version: {rel.Version}"
                : $"Latest Version: (none)";

            // 3) Initialize grid & checkbox binding
            RefreshGrid();

            // 4) Select first row by default
            if (dgvReleases.Rows.Count > 0)
                dgvReleases.Rows[0].Selected = true;
        }

        /// <summary>
        /// Repopulates the release grid based on whether beta versions should be shown.
        /// </summary>
        private void RefreshGrid()
        {
            // 1) Filter list
            List<UpdateRelease> toShow = chkShowBeta.Checked
                ? _allReleases
                : _allReleases.Where(r => !r.IsBeta).ToList();

            // 2) Clear existing rows
            dgvReleases.Rows.Clear();

            // 3) Add one row per visible release
            foreach (var rel in toShow)
            {
                // Flatten the notes into one big string
                string notes = rel.ReleaseNotes != null && rel.ReleaseNotes.Count > 0
                    ? string.Join(Environment.NewLine, rel.ReleaseNotes)
                    : "";

                var betaMarker = rel.IsBeta ? "Yes" : "";
                // Argument order must match the designer columns Version, Date, Beta, Notes.
                // btnDownload_Click reads the version back from Cells[0].
                dgvReleases.Rows.Add(
                    rel.Version,
                    rel.Date.ToString("yyyy-MM-dd"),
                    betaMarker,
                    notes
                );

                // NOTE: we do NOT add “rel” itself as the tag here, because we want
                //       to look‑up the exact UpdateRelease again when the user hits Download.
                //       We'll look‑up by the Version string.
            }
        }

        #region Event Handlers

        /// <summary>
        /// User toggled the “Show beta versions” checkbox.
        /// </summary>
        private void chkShowBeta_CheckedChanged(object sender, EventArgs e)
        {
            // Rows are rebuilt from the full _allReleases list each time, so toggling the checkbox
            // never filters an already-filtered list.
            RefreshGrid();
        }

        /// <summary>
        /// “Download & Install” was clicked.
        /// Grab the Version from the currently selected cell, look it up in _allReleases,
        /// run the (Down/Up)grade check, then set DialogResult=OK and close.
        /// </summary>
        private void btnDownload_Click(object sender, EventArgs e)
        {
            if (dgvReleases.CurrentRow == null)
            {
                MessageBox.Show(this, "Please select a version.", "Update",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // 1) Get version string from column 0 of the selected row
            string selectedVersion = dgvReleases.CurrentRow.Cells[0].Value?.ToString();
            // Lookup is by exact version string. If two releases share a version, the first one in
            // _allReleases wins.
            var release = _allReleases.FirstOrDefault(r => r.Version == selectedVersion);
            if (release == null)
                return;

            // 2) DOWNGRADE WARNING
            if (System.Version.TryParse(release.Version, out var selectedVer) &&
                System.Version.TryParse(_checkResult.CurrentVersion, out var currentVer) &&
                selectedVer < currentVer)
            {
                // Comparison uses System.Version, not strings, so "1.10" is newer than "1.9". If
                // either string fails to parse (for example "2.0-beta"), neither warning appears.
                // "1.2" counts as older than "1.2.0", because an absent component compares lower.
                var confirmDowngrade = MessageBox.Show(
                    this,
                    $"Version {release.Version} is older than your current version ({_checkResult.CurrentVersion}).\n\n" +
                    "Are you sure you want to downgrade?",
                    "Confirm Downgrade",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning);

                if (confirmDowngrade != DialogResult.Yes)
                    return;
            }

            // 3) ALREADY RUNNING WARNING
            if (System.Version.TryParse(release.Version, out var releaseVer) &&
                System.Version.TryParse(_checkResult.CurrentVersion, out var runningVer) &&
                releaseVer == runningVer)
            {
                // A version cannot be both older and equal, so at most one of the two prompts is
                // shown.
                var confirmReinstall = MessageBox.Show(
                    this,
                    $"You are already running version {release.Version}.\n\n" +
                    "Do you want to re-install it?",
                    "Already Current",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question);

                if (confirmReinstall != DialogResult.Yes)
                    return;
            }

            // ok—actually set and close
            SelectedRelease = release;
            // SelectedRelease is set only on this path. After Cancel it stays null, so callers
            // should read it only when the result is OK.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// “Close” clicked: just cancel the dialog (no download).
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        #endregion
    }
}
