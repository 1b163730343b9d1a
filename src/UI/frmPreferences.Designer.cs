namespace EVLAZA.UI
{
    partial class frmPreferences
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            grpProjectFolder = new System.Windows.Forms.GroupBox();
            txtProjectFolder = new System.Windows.Forms.TextBox();
            btnBrowse = new System.Windows.Forms.Button();
            btnClear = new System.Windows.Forms.Button();
            lblEffectiveFolder = new System.Windows.Forms.Label();
            btnOK = new System.Windows.Forms.Button();
            btnCancel = new System.Windows.Forms.Button();
            grpProjectFolder.SuspendLayout();
            SuspendLayout();
            // 
            // grpProjectFolder
            // 
            grpProjectFolder.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            grpProjectFolder.Controls.Add(txtProjectFolder);
            grpProjectFolder.Controls.Add(btnBrowse);
            grpProjectFolder.Controls.Add(btnClear);
            grpProjectFolder.Controls.Add(lblEffectiveFolder);
            grpProjectFolder.Location = new System.Drawing.Point(12, 12);
            grpProjectFolder.Name = "grpProjectFolder";
            grpProjectFolder.Size = new System.Drawing.Size(460, 90);
            grpProjectFolder.TabIndex = 0;
            grpProjectFolder.TabStop = false;
            grpProjectFolder.Text = "Default Project Folder";
            // 
            // txtProjectFolder
            // 
            txtProjectFolder.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            txtProjectFolder.Location = new System.Drawing.Point(12, 24);
            txtProjectFolder.Name = "txtProjectFolder";
            txtProjectFolder.Size = new System.Drawing.Size(274, 23);
            txtProjectFolder.TabIndex = 0;
            // 
            // btnBrowse
            // 
            btnBrowse.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            btnBrowse.Location = new System.Drawing.Point(292, 23);
            btnBrowse.Name = "btnBrowse";
            btnBrowse.Size = new System.Drawing.Size(75, 25);
            btnBrowse.TabIndex = 1;
            btnBrowse.Text = "Browse...";
            btnBrowse.UseVisualStyleBackColor = true;
            btnBrowse.Click += btnBrowse_Click;
            // 
            // btnClear
            // 
            btnClear.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            btnClear.Location = new System.Drawing.Point(373, 23);
            btnClear.Name = "btnClear";
            btnClear.Size = new System.Drawing.Size(75, 25);
            btnClear.TabIndex = 2;
            btnClear.Text = "Clear";
            btnClear.UseVisualStyleBackColor = true;
            btnClear.Click += btnClear_Click;
            // 
            // lblEffectiveFolder
            // 
            lblEffectiveFolder.AutoEllipsis = true;
            lblEffectiveFolder.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lblEffectiveFolder.Location = new System.Drawing.Point(12, 56);
            lblEffectiveFolder.Name = "lblEffectiveFolder";
            lblEffectiveFolder.Size = new System.Drawing.Size(436, 20);
            lblEffectiveFolder.TabIndex = 3;
            // 
            // btnOK
            // 
            btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnOK.Location = new System.Drawing.Point(316, 112);
            btnOK.Name = "btnOK";
            btnOK.Size = new System.Drawing.Size(75, 30);
            btnOK.TabIndex = 1;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnCancel.Location = new System.Drawing.Point(397, 112);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 30);
            btnCancel.TabIndex = 2;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // frmPreferences
            // 
            AcceptButton = btnOK;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(484, 154);
            Controls.Add(grpProjectFolder);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmPreferences";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Preferences";
            grpProjectFolder.ResumeLayout(false);
            grpProjectFolder.PerformLayout();
            ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox grpProjectFolder;
        private System.Windows.Forms.TextBox txtProjectFolder;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.Button btnClear;
        private System.Windows.Forms.Label lblEffectiveFolder;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
