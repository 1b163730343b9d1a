/*
 * A modal Windows Forms dialog that collects a bug description, contact details and attachment
 * choices, and hands them back as a BugReportData. The constructor builds the controls, hooks up
 * their handlers and preselects a severity. Create Bundle runs validation, asks for confirmation,
 * reads device details from the application repository and fills Result before closing with OK.
 * Cancel closes with Cancel. Result stays null unless the dialog closes with OK.
 */
namespace MelneTor.Support
{
    using EVLAZA.Core;
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Text.RegularExpressions;
    using EVLAZA.UI;
    using System.ComponentModel;

    public sealed class BugReportForm : Form
    {
        /// <summary>
        /// Null until a confirmed send; it is assigned just before DialogResult becomes OK, so
        /// callers can rely on it only after an OK result.
        /// </summary>
        public BugReportData? Result { get; private set; }

        private IContainer components;
        private UXNeonGroupBox grpBugDetails;
        private UXNeonGroupBox grpContact;
        private UXNeonGroupBox grpAttachments;
        private UXNeonTextBox txtSummary;
        private UXNeonTextBox txtSteps;
        private UXNeonTextBox txtExpected;
        private UXNeonTextBox txtActual;
        private Label lblSummary;
        private Label lblSeverity;
        private Label lblSteps;
        private Label lblExpected;
        private Label lblActual;
        private ComboBox cmbSeverity;
        private UXNeonTextBox txtName;
        private UXNeonTextBox txtEmail;
        private UXNeonTextBox txtPhone;
        private Label lblName;
        private Label lblEmail;
        private Label lblPhone;
        private UXNeonCheckBox chkIncludeProject;
        private UXNeonCheckBox chkIncludeScreenshot;
        private UXNeonCheckBox chkIncludeLogs;
        private UXNeonCheckBox chkConsentAttachFile;
        private EVLAZA.UI.UXNeonButton btnSend;
        private EVLAZA.UI.UXNeonButton btnCancel;

        public BugReportForm()
        {
            // Turns off automatic scaling so the fixed pixel positions and sizes set in
            // InitializeComponent are used as given.
            this.AutoScaleMode = AutoScaleMode.None;

            InitializeComponent();

            // Must run after InitializeComponent, because the buttons and checkboxes it subscribes
            // to are null until then.
            WireEvents();

            // Default severity
            if (cmbSeverity.Items.Count > 1)
                cmbSeverity.SelectedIndex = 1; // Medium
        }

        private void WireEvents()
        {
            btnSend.Click += (_, __) => CreateBundleAndClose();
            btnCancel.Click += (_, __) => { DialogResult = DialogResult.Cancel; Close(); };

            // The consent box is enabled only while the project file is included. Unticking the
            // project re-ticks consent, so the consent rule in ValidateInputs cannot block a
            // report that has no project file. Both boxes start ticked and the handler is attached
            // after that, so the initial state already matches.
            chkIncludeProject.CheckedChanged += (_, __) =>
            {
                chkConsentAttachFile.Enabled = chkIncludeProject.Checked;
                if (!chkIncludeProject.Checked)
                    chkConsentAttachFile.Checked = true;
            };
        }

        /// <summary>
        /// Steps run in a fixed order: validate, confirm, read device info, then build Result. A
        /// validation failure or a "No" answer returns early with the form still open and Result
        /// untouched.
        /// </summary>
        private void CreateBundleAndClose()
        {
            if (!ValidateInputs())
                return;

            // Confirmation dialog
            var confirmResult = MessageBox.Show(
                "Please confirm the following details:\n\n" +
                $"Summary: {txtSummary.Text.Trim()}\n" +
                $"Severity: {cmbSeverity.SelectedItem}\n" +
                $"Contact: {(string.IsNullOrWhiteSpace(txtName.Text) ? "(not provided)" : txtName.Text.Trim())}\n" +
                $"Email: {(string.IsNullOrWhiteSpace(txtEmail.Text) ? "(not provided)" : txtEmail.Text.Trim())}\n\n" +
                "Are you ready to create this bug report bundle?",
                "Confirm Bug Report",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);

            if (confirmResult != DialogResult.Yes)
                return;

            // A null DeviceInfo is treated as no connected device. The offline text then goes into
            // FWVersionInfo in place of the labelled device lines.
            var rawData = PDMApplicationCoordinator.Instance.Repository.DeviceInfo;

            string formattedDeviceInfo;

            if (rawData != null)
            {
                // Use Environment.NewLine for line breaks. 
                // We use labels and values to make it look clean.
                formattedDeviceInfo =
                    $"Model Name: {rawData.ModelName}{Environment.NewLine}" +
                    $"Product Name: {rawData.ProductName}{Environment.NewLine}" +
                    $"Firmware Version: {rawData.FWVersion}{Environment.NewLine}" +
                    $"UUID: {rawData.UUID}{Environment.NewLine}" +
                    $"DEF Version: {rawData.Version}";
            }
            else
            {
                formattedDeviceInfo = "No device connected - OFFLINE.";
            }

            // All text is trimmed. Because the combo is a drop-down list, SelectedItem is one of
            // the four severities or null, and null falls back to "Medium".
            Result = new BugReportData
            {
                Summary = txtSummary.Text.Trim(),
                StepsToReproduce = txtSteps.Text.Trim(),
                Expected = txtExpected.Text.Trim(),
                Actual = txtActual.Text.Trim(),

                Severity = cmbSeverity.SelectedItem?.ToString() ?? "Medium",

                ContactName = txtName.Text.Trim(),
                ContactEmail = txtEmail.Text.Trim(),
                ContactPhone = txtPhone.Text.Trim(),

                IncludeProjectFile = chkIncludeProject.Checked,
                IncludeScreenshot = chkIncludeScreenshot.Checked,
                IncludeLogs = chkIncludeLogs.Checked,

                ConsentAttachFile = chkConsentAttachFile.Checked,
                FWVersionInfo = formattedDeviceInfo
            };

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Checks run in order: summary, consent, email. The first one that fails shows a warning,
        /// moves focus to the offending control and returns false. Name and phone are never
        /// checked.
        /// </summary>
        private bool ValidateInputs()
        {
            // Summary required
            if (string.IsNullOrWhiteSpace(txtSummary.Text))
            {
                MessageBox.Show("Please enter a short summary.", "Missing summary",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtSummary.Focus();
                return false;
            }

            if (chkIncludeProject.Checked && !chkConsentAttachFile.Checked)
            {
                MessageBox.Show(
                    "Please tick the consent box if you are attaching the project file.",
                    "Consent required",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                chkConsentAttachFile.Focus();
                return false;
            }

            // Email format (optional but validated if provided)
            if (!string.IsNullOrWhiteSpace(txtEmail.Text) && !LooksLikeEmail(txtEmail.Text.Trim()))
            {
                MessageBox.Show("That email address doesn't look valid.", "Invalid email",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtEmail.Focus();
                return false;
            }

            return true;
        }

        private static bool LooksLikeEmail(string email)
        {
            // Very lightweight validation — good enough for UI
            return Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        #region Designer-ish UI

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended on the form and groups while children are added and positioned, then
        /// resumed. Button text offsets come from the form's resource file, and the buttons' tab
        /// indexes of 10 and 11 place them after the three groups.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BugReportForm));
            grpBugDetails = new UXNeonGroupBox();
            lblSummary = new Label();
            txtSummary = new UXNeonTextBox();
            lblSeverity = new Label();
            cmbSeverity = new ComboBox();
            lblSteps = new Label();
            txtSteps = new UXNeonTextBox();
            lblExpected = new Label();
            txtExpected = new UXNeonTextBox();
            lblActual = new Label();
            txtActual = new UXNeonTextBox();

            // Contact group
            grpContact = new UXNeonGroupBox();
            lblName = new Label();
            txtName = new UXNeonTextBox();
            lblEmail = new Label();
            txtEmail = new UXNeonTextBox();
            lblPhone = new Label();
            txtPhone = new UXNeonTextBox();

            // Attachments group
            grpAttachments = new UXNeonGroupBox();
            chkIncludeProject = new UXNeonCheckBox();
            chkIncludeScreenshot = new UXNeonCheckBox();
            chkIncludeLogs = new UXNeonCheckBox();
            chkConsentAttachFile = new UXNeonCheckBox();

            btnSend = new UXNeonButton();
            btnCancel = new UXNeonButton();

            grpBugDetails.SuspendLayout();
            grpContact.SuspendLayout();
            grpAttachments.SuspendLayout();
            this.SuspendLayout();

            // ===== Bug Details Neon Group =====
            grpBugDetails.AccentColor = Color.FromArgb(0, 146, 255);
            grpBugDetails.BackColor = Color.Transparent;
            grpBugDetails.Controls.Add(lblSummary);
            grpBugDetails.Controls.Add(txtSummary);
            grpBugDetails.Controls.Add(lblSeverity);
            grpBugDetails.Controls.Add(cmbSeverity);
            grpBugDetails.Controls.Add(lblSteps);
            grpBugDetails.Controls.Add(txtSteps);
            grpBugDetails.Controls.Add(lblExpected);
            grpBugDetails.Controls.Add(txtExpected);
            grpBugDetails.Controls.Add(lblActual);
            grpBugDetails.Controls.Add(txtActual);
            grpBugDetails.CornerRadius = 18;
            grpBugDetails.ForeColor = Color.White;
            grpBugDetails.HeaderFontSizePx = 14F;
            grpBugDetails.InnerCornerRadius = 14;
            grpBugDetails.Location = new Point(12, 12);
            grpBugDetails.Name = "grpBugDetails";
            grpBugDetails.Padding = new Padding(16, 63, 16, 16);
            grpBugDetails.Size = new Size(542, 562);
            grpBugDetails.TabIndex = 0;
            grpBugDetails.Text = "Bug Details";

            // ===== Contact Neon Group =====
            grpContact.AccentColor = Color.FromArgb(0, 146, 255);
            grpContact.BackColor = Color.Transparent;
            grpContact.Controls.Add(lblName);
            grpContact.Controls.Add(txtName);
            grpContact.Controls.Add(lblEmail);
            grpContact.Controls.Add(txtEmail);
            grpContact.Controls.Add(lblPhone);
            grpContact.Controls.Add(txtPhone);
            grpContact.CornerRadius = 18;
            grpContact.ForeColor = Color.White;
            grpContact.HeaderFontSizePx = 14F;
            grpContact.InnerCornerRadius = 14;
            grpContact.Location = new Point(566, 12);
            grpContact.Name = "grpContact";
            grpContact.Padding = new Padding(16, 63, 16, 16);
            grpContact.Size = new Size(430, 254);
            grpContact.TabIndex = 1;
            grpContact.Text = "Contact";

            // ===== Attachments Neon Group =====
            grpAttachments.AccentColor = Color.FromArgb(0, 146, 255);
            grpAttachments.BackColor = Color.Transparent;
            grpAttachments.Controls.Add(chkIncludeProject);
            grpAttachments.Controls.Add(chkIncludeScreenshot);
            grpAttachments.Controls.Add(chkIncludeLogs);
            grpAttachments.Controls.Add(chkConsentAttachFile);
            grpAttachments.CornerRadius = 18;
            grpAttachments.ForeColor = Color.White;
            grpAttachments.HeaderFontSizePx = 14F;
            grpAttachments.InnerCornerRadius = 14;
            grpAttachments.Location = new Point(566, 272);
            grpAttachments.Name = "grpAttachments";
            grpAttachments.Padding = new Padding(16, 63, 16, 16);
            grpAttachments.Size = new Size(430, 206);
            grpAttachments.TabIndex = 2;
            grpAttachments.Text = "Attachments";

            // ===== Labels =====
            lblSummary.AutoSize = true;
            lblSummary.ForeColor = Color.Silver;
            lblSummary.Location = new Point(19, 33);
            lblSummary.Name = "lblSummary";
            lblSummary.Size = new Size(66, 15);
            lblSummary.TabIndex = 0;
            lblSummary.Text = "Summary *";

            lblSeverity.AutoSize = true;
            lblSeverity.ForeColor = Color.Silver;
            lblSeverity.Location = new Point(19, 100);
            lblSeverity.Name = "lblSeverity";
            lblSeverity.Size = new Size(48, 15);
            lblSeverity.TabIndex = 1;
            lblSeverity.Text = "Severity";

            lblSteps.AutoSize = true;
            lblSteps.ForeColor = Color.Silver;
            lblSteps.Location = new Point(19, 150);
            lblSteps.Name = "lblSteps";
            lblSteps.Size = new Size(106, 15);
            lblSteps.TabIndex = 2;
            lblSteps.Text = "Steps to reproduce";

            lblExpected.AutoSize = true;
            lblExpected.ForeColor = Color.Silver;
            lblExpected.Location = new Point(19, 342);
            lblExpected.Name = "lblExpected";
            lblExpected.Size = new Size(86, 15);
            lblExpected.TabIndex = 3;
            lblExpected.Text = "Expected result";

            lblActual.AutoSize = true;
            lblActual.ForeColor = Color.Silver;
            lblActual.Location = new Point(19, 452);
            lblActual.Name = "lblActual";
            lblActual.Size = new Size(73, 15);
            lblActual.TabIndex = 4;
            lblActual.Text = "Actual result";

            lblName.AutoSize = true;
            lblName.ForeColor = Color.Silver;
            lblName.Location = new Point(19, 33);
            lblName.Name = "lblName";
            lblName.Size = new Size(64, 15);
            lblName.TabIndex = 0;
            lblName.Text = "Your name";

            lblEmail.AutoSize = true;
            lblEmail.ForeColor = Color.Silver;
            lblEmail.Location = new Point(19, 107);
            lblEmail.Name = "lblEmail";
            lblEmail.Size = new Size(36, 15);
            lblEmail.TabIndex = 1;
            lblEmail.Text = "Email";

            lblPhone.AutoSize = true;
            lblPhone.ForeColor = Color.Silver;
            lblPhone.Location = new Point(19, 176);
            lblPhone.Name = "lblPhone";
            lblPhone.Size = new Size(41, 15);
            lblPhone.TabIndex = 2;
            lblPhone.Text = "Phone";

            // ===== Text boxes =====
            txtSummary.AccentColor = Color.FromArgb(0, 146, 255);
            txtSummary.BackColor = Color.Transparent;
            txtSummary.ContentPadding = new Padding(10, 7, 10, 7);
            txtSummary.CornerRadius = 6;
            txtSummary.FontSizePx = 14F;
            txtSummary.ForeColor = Color.White;
            txtSummary.Location = new Point(19, 51);
            txtSummary.MinimumSize = new Size(180, 36);
            txtSummary.Name = "txtSummary";
            txtSummary.PlaceholderColor = Color.FromArgb(140, 140, 140);
            txtSummary.Size = new Size(504, 36);
            txtSummary.TabIndex = 0;

            txtSteps.AccentColor = Color.FromArgb(0, 146, 255);
            txtSteps.BackColor = Color.Transparent;
            txtSteps.ContentPadding = new Padding(10, 8, 10, 8);
            txtSteps.CornerRadius = 6;
            txtSteps.FontSizePx = 13.5F;
            txtSteps.ForeColor = Color.White;
            txtSteps.Location = new Point(19, 168);
            txtSteps.MinimumSize = new Size(180, 36);
            txtSteps.Multiline = true;
            txtSteps.Name = "txtSteps";
            txtSteps.PlaceholderColor = Color.FromArgb(140, 140, 140);
            txtSteps.PlaceholderText = "1) …\r\n2) …\r\n3) …";
            txtSteps.ScrollBars = ScrollBars.Vertical;
            txtSteps.Size = new Size(504, 171);
            txtSteps.TabIndex = 2;

            txtExpected.AccentColor = Color.FromArgb(0, 146, 255);
            txtExpected.BackColor = Color.Transparent;
            txtExpected.ContentPadding = new Padding(10, 8, 10, 8);
            txtExpected.CornerRadius = 6;
            txtExpected.FontSizePx = 13.5F;
            txtExpected.ForeColor = Color.White;
            txtExpected.Location = new Point(19, 360);
            txtExpected.MinimumSize = new Size(180, 36);
            txtExpected.Multiline = true;
            txtExpected.Name = "txtExpected";
            txtExpected.PlaceholderColor = Color.FromArgb(140, 140, 140);
            txtExpected.ScrollBars = ScrollBars.Vertical;
            txtExpected.Size = new Size(504, 89);
            txtExpected.TabIndex = 3;

            txtActual.AccentColor = Color.FromArgb(0, 146, 255);
            txtActual.BackColor = Color.Transparent;
            txtActual.ContentPadding = new Padding(10, 8, 10, 8);
            txtActual.CornerRadius = 6;
            txtActual.FontSizePx = 13.5F;
            txtActual.ForeColor = Color.White;
            txtActual.Location = new Point(19, 470);
            txtActual.MinimumSize = new Size(180, 36);
            txtActual.Multiline = true;
            txtActual.Name = "txtActual";
            txtActual.PlaceholderColor = Color.FromArgb(140, 140, 140);
            txtActual.ScrollBars = ScrollBars.Vertical;
            txtActual.Size = new Size(504, 83);
            txtActual.TabIndex = 4;

            txtName.AccentColor = Color.FromArgb(0, 146, 255);
            txtName.BackColor = Color.Transparent;
            txtName.ContentPadding = new Padding(10, 7, 10, 7);
            txtName.CornerRadius = 6;
            txtName.FontSizePx = 14F;
            txtName.ForeColor = Color.White;
            txtName.Location = new Point(19, 51);
            txtName.MinimumSize = new Size(180, 36);
            txtName.Name = "txtName";
            txtName.PlaceholderColor = Color.FromArgb(140, 140, 140);
            txtName.Size = new Size(373, 36);
            txtName.TabIndex = 0;

            txtEmail.AccentColor = Color.FromArgb(0, 146, 255);
            txtEmail.BackColor = Color.Transparent;
            txtEmail.ContentPadding = new Padding(10, 7, 10, 7);
            txtEmail.CornerRadius = 6;
            txtEmail.FontSizePx = 14F;
            txtEmail.ForeColor = Color.White;
            txtEmail.Location = new Point(19, 125);
            txtEmail.MinimumSize = new Size(180, 36);
            txtEmail.Name = "txtEmail";
            txtEmail.PlaceholderColor = Color.FromArgb(140, 140, 140);
            txtEmail.Size = new Size(373, 36);
            txtEmail.TabIndex = 1;

            txtPhone.AccentColor = Color.FromArgb(0, 146, 255);
            txtPhone.BackColor = Color.Transparent;
            txtPhone.ContentPadding = new Padding(10, 7, 10, 7);
            txtPhone.CornerRadius = 6;
            txtPhone.FontSizePx = 14F;
            txtPhone.ForeColor = Color.White;
            txtPhone.Location = new Point(19, 194);
            txtPhone.MinimumSize = new Size(180, 36);
            txtPhone.Name = "txtPhone";
            txtPhone.PlaceholderColor = Color.FromArgb(140, 140, 140);
            txtPhone.Size = new Size(373, 36);
            txtPhone.TabIndex = 2;

            // ===== Combos =====

            cmbSeverity.BackColor = Color.FromArgb(28, 28, 28);
            cmbSeverity.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbSeverity.FlatStyle = FlatStyle.Flat;
            cmbSeverity.ForeColor = Color.White;
            cmbSeverity.Items.AddRange(new object[] { "Low", "Medium", "High", "Critical" });
            cmbSeverity.Location = new Point(19, 118);
            cmbSeverity.Name = "cmbSeverity";
            cmbSeverity.Size = new Size(223, 23);
            cmbSeverity.TabIndex = 1;

            // ===== Checkboxes =====
            chkIncludeProject.AccentColor = Color.FromArgb(0, 146, 255);
            chkIncludeProject.BackColor = Color.Transparent;
            chkIncludeProject.Checked = true;
            chkIncludeProject.FontSizePx = 12F;
            chkIncludeProject.ForeColor = Color.White;
            chkIncludeProject.Location = new Point(19, 31);
            chkIncludeProject.Name = "chkIncludeProject";
            chkIncludeProject.Size = new Size(373, 30);
            chkIncludeProject.TabIndex = 0;
            chkIncludeProject.Text = "Current project file";

            chkIncludeScreenshot.AccentColor = Color.FromArgb(0, 146, 255);
            chkIncludeScreenshot.BackColor = Color.Transparent;
            chkIncludeScreenshot.Checked = true;
            chkIncludeScreenshot.FontSizePx = 12F;
            chkIncludeScreenshot.ForeColor = Color.White;
            chkIncludeScreenshot.Location = new Point(19, 67);
            chkIncludeScreenshot.Name = "chkIncludeScreenshot";
            chkIncludeScreenshot.Size = new Size(373, 30);
            chkIncludeScreenshot.TabIndex = 1;
            chkIncludeScreenshot.Text = "Screenshot";

            chkIncludeLogs.AccentColor = Color.FromArgb(0, 146, 255);
            chkIncludeLogs.BackColor = Color.Transparent;
            chkIncludeLogs.Checked = true;
            chkIncludeLogs.FontSizePx = 12F;
            chkIncludeLogs.ForeColor = Color.White;
            chkIncludeLogs.Location = new Point(19, 103);
            chkIncludeLogs.Name = "chkIncludeLogs";
            chkIncludeLogs.Size = new Size(373, 30);
            chkIncludeLogs.TabIndex = 2;
            chkIncludeLogs.Text = "Logs";

            chkConsentAttachFile.AccentColor = Color.FromArgb(0, 146, 255);
            chkConsentAttachFile.BackColor = Color.Transparent;
            chkConsentAttachFile.Checked = true;
            chkConsentAttachFile.FontSizePx = 12F;
            chkConsentAttachFile.ForeColor = Color.White;
            chkConsentAttachFile.Location = new Point(19, 148);
            chkConsentAttachFile.Name = "chkConsentAttachFile";
            chkConsentAttachFile.Size = new Size(373, 30);
            chkConsentAttachFile.TabIndex = 3;
            chkConsentAttachFile.Text = "I understand this may include my project file and data.";

            // ===== Buttons =====
            btnSend.AccentColor = Color.FromArgb(0, 146, 255);
            btnSend.BackColor = Color.Transparent;
            btnSend.CausesValidation = false;
            btnSend.CornerRadius = 18;
            btnSend.InnerCornerRadius = 14;
            btnSend.Location = new Point(776, 482);
            btnSend.MinimumSize = new Size(220, 60);
            btnSend.Name = "btnSend";
            btnSend.Size = new Size(220, 90);
            btnSend.Subtitle = "";
            btnSend.TabIndex = 11;
            btnSend.TextOffset = ((PointF)resources.GetObject("btnSend.TextOffset"));
            btnSend.Title = "Create Bundle";
            btnSend.TitleFontSizePx = 16F;

            btnCancel.AccentColor = Color.FromArgb(0, 146, 255);
            btnCancel.BackColor = Color.Transparent;
            btnCancel.CornerRadius = 18;
            btnCancel.InnerCornerRadius = 14;
            btnCancel.Location = new Point(560, 482);
            btnCancel.MinimumSize = new Size(220, 90);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(220, 90);
            btnCancel.Subtitle = "";
            btnCancel.TabIndex = 10;
            btnCancel.TextOffset = ((PointF)resources.GetObject("btnCancel.TextOffset"));
            btnCancel.Title = "Cancel";
            btnCancel.TitleFontSizePx = 14F;

            // ===== Form =====
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.FromArgb(16, 16, 16);
            ClientSize = new Size(1006, 580);
            Controls.Add(grpBugDetails);
            Controls.Add(grpContact);
            Controls.Add(grpAttachments);
            Controls.Add(btnCancel);
            Controls.Add(btnSend);
            ForeColor = Color.White;
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "BugReportForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Bug Report";

            grpBugDetails.ResumeLayout(false);
            grpBugDetails.PerformLayout();
            grpContact.ResumeLayout(false);
            grpContact.PerformLayout();
            grpAttachments.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion
    }
}
