namespace MelneTor.Support
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using EVLAZA.UI;

    /// <summary>
    /// Small modeless window showing the stage and progress of building and uploading a bug
    /// report. The user cannot close it until the caller calls AllowClose(true).
    /// </summary>
    public sealed class BugReportProgressForm : Form
    {
        private Label lblStatus;
        private UXNeonProgressBar progressBar;
        private bool allowClose;

        public BugReportProgressForm()
        {
            InitializeComponent();
        }

        public void SetStatus(string status)
        {
            lblStatus.Text = status;
        }

        /// <summary>
        /// Indeterminate shows the moving wait stripes instead of a value.
        /// </summary>
        public void SetIndeterminate(bool indeterminate)
        {
            progressBar.InWaitState = indeterminate;
        }

        /// <summary>
        /// Percent of the whole job, 0..100; the bar clamps anything outside.
        /// </summary>
        public void SetProgress(int percent)
        {
            progressBar.Value = percent;
        }

        public void AllowClose(bool allow)
        {
            allowClose = allow;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // WinForms reports a Close() call as UserClosing too, so the caller allows closing first;
            // the owner closing or Windows shutting down is never held back.
            if (!allowClose && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                return;
            }
            base.OnFormClosing(e);
        }

        private void InitializeComponent()
        {
            lblStatus = new Label();
            progressBar = new UXNeonProgressBar();
            SuspendLayout();

            lblStatus.AutoSize = false;
            lblStatus.ForeColor = Color.Silver;
            lblStatus.Location = new Point(16, 14);
            lblStatus.Name = "lblStatus";
            lblStatus.Size = new Size(388, 20);
            lblStatus.Text = string.Empty;

            progressBar.Location = new Point(16, 42);
            progressBar.Name = "progressBar";
            progressBar.Size = new Size(388, 36);
            progressBar.TextColor = Color.White;

            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.FromArgb(16, 16, 16);
            // The border style goes first, so the client size is kept for the tool window frame.
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ClientSize = new Size(420, 94);
            Controls.Add(lblStatus);
            Controls.Add(progressBar);
            ControlBox = false;
            ForeColor = Color.White;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "BugReportProgressForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Bug Report";

            ResumeLayout(false);
        }
    }
}
