/*
 * Reset disables its button, shows a progress text and raises Start. The outcome comes back
 * through UpdateUIFinalizeStatus, which reports it and re-enables the button. The
 * FactoryResetController is built with this form, and nothing in this form subscribes to Start
 * itself.
 */
using EVLAZA.UI.Controllers.Tools;
using System;
using System.Windows.Forms;

namespace EVLAZA.UI.Forms.Tools
{
    /// <summary>
    /// Asks the PDM to reset to factory settings and shows whether it did.
    /// </summary>
    public class FactoryResetForm : Form
    {
        public event EventHandler Start;

        private FactoryResetController FactoryResetController { get; set; }

        public FactoryResetForm()
        {
            InitializeComponent();

            // Created last because it is handed this form.
            FactoryResetController = new FactoryResetController(this);
        }

        private void resetButton_Click(object sender, EventArgs e)
        {
            // Stays disabled until UpdateUIFinalizeStatus runs, so a second reset cannot start
            // while one is pending.
            resetButton.Enabled = false;
            StatusLabel.Text = "Resetting...";
            Start?.Invoke(this, EventArgs.Empty);
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Called with the device's answer, from any thread.
        /// </summary>
        public void UpdateUIFinalizeStatus(bool success)
        {
            if (InvokeRequired)
            {
                // Re-queues the call on the UI thread without waiting; the re-call then takes the
                // direct branch.
                BeginInvoke(new Action(() => UpdateUIFinalizeStatus(success)));
                return;
            }

            StatusLabel.Text = success ? "Factory reset completed." : "Factory reset failed.";
            resetButton.Enabled = true;
        }

        private Label WarningLabel;
        private Label StatusLabel;
        private Button resetButton;
        private Button closeButton;

        private void InitializeComponent()
        {
            this.WarningLabel = new System.Windows.Forms.Label();
            this.StatusLabel = new System.Windows.Forms.Label();
            this.resetButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // WarningLabel
            // 
            this.WarningLabel.Location = new System.Drawing.Point(12, 12);
            this.WarningLabel.Name = "WarningLabel";
            this.WarningLabel.Size = new System.Drawing.Size(336, 45);
            this.WarningLabel.Text = "A factory reset erases all objects and settings stored on the PDM.";
            // 
            // StatusLabel
            // 
            this.StatusLabel.Location = new System.Drawing.Point(12, 62);
            this.StatusLabel.Name = "StatusLabel";
            this.StatusLabel.Size = new System.Drawing.Size(336, 20);
            this.StatusLabel.Text = "";
            // 
            // resetButton
            // 
            this.resetButton.Location = new System.Drawing.Point(166, 92);
            this.resetButton.Name = "resetButton";
            this.resetButton.Size = new System.Drawing.Size(88, 27);
            this.resetButton.Text = "Reset";
            this.resetButton.Click += new System.EventHandler(this.resetButton_Click);
            // 
            // closeButton
            // 
            this.closeButton.Location = new System.Drawing.Point(260, 92);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(88, 27);
            this.closeButton.Text = "Close";
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // FactoryResetForm
            // 
            this.ClientSize = new System.Drawing.Size(360, 131);
            this.Controls.Add(this.WarningLabel);
            this.Controls.Add(this.StatusLabel);
            this.Controls.Add(this.resetButton);
            this.Controls.Add(this.closeButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FactoryResetForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Factory Reset";
            this.ResumeLayout(false);
        }
    }
}
