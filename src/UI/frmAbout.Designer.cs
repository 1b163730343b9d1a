namespace EVLAZA.UI
{
    partial class frmAbout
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
            lblProduct = new System.Windows.Forms.Label();
            lblVersion = new System.Windows.Forms.Label();
            lblExpertPassword = new System.Windows.Forms.Label();
            txtExpertPassword = new System.Windows.Forms.TextBox();
            btnEnableExpert = new System.Windows.Forms.Button();
            lblExpertState = new System.Windows.Forms.Label();
            btnOK = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // lblProduct
            // 
            lblProduct.AutoSize = true;
            lblProduct.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold);
            lblProduct.Location = new System.Drawing.Point(12, 12);
            lblProduct.Name = "lblProduct";
            lblProduct.Text = "Apex PDM";
            // 
            // lblVersion
            // 
            lblVersion.AutoSize = true;
            lblVersion.Location = new System.Drawing.Point(14, 48);
            lblVersion.Name = "lblVersion";
            lblVersion.Text = "Software version:";
            // 
            // lblExpertPassword
            // 
            lblExpertPassword.AutoSize = true;
            lblExpertPassword.Location = new System.Drawing.Point(14, 86);
            lblExpertPassword.Name = "lblExpertPassword";
            lblExpertPassword.Text = "Expert mode password:";
            // 
            // txtExpertPassword
            // 
            txtExpertPassword.Location = new System.Drawing.Point(14, 106);
            txtExpertPassword.Name = "txtExpertPassword";
            txtExpertPassword.Size = new System.Drawing.Size(200, 23);
            txtExpertPassword.TabIndex = 0;
            txtExpertPassword.UseSystemPasswordChar = true;
            // 
            // btnEnableExpert
            // 
            btnEnableExpert.Location = new System.Drawing.Point(220, 105);
            btnEnableExpert.Name = "btnEnableExpert";
            btnEnableExpert.Size = new System.Drawing.Size(75, 25);
            btnEnableExpert.TabIndex = 1;
            btnEnableExpert.Text = "Enable";
            btnEnableExpert.UseVisualStyleBackColor = true;
            btnEnableExpert.Click += btnEnableExpert_Click;
            // 
            // lblExpertState
            // 
            lblExpertState.AutoSize = true;
            lblExpertState.Location = new System.Drawing.Point(14, 136);
            lblExpertState.Name = "lblExpertState";
            // 
            // btnOK
            // 
            btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            btnOK.Location = new System.Drawing.Point(220, 166);
            btnOK.Name = "btnOK";
            btnOK.Size = new System.Drawing.Size(75, 25);
            btnOK.TabIndex = 2;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            // 
            // frmAbout
            // 
            AcceptButton = btnOK;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = btnOK;
            ClientSize = new System.Drawing.Size(310, 203);
            Controls.Add(lblProduct);
            Controls.Add(lblVersion);
            Controls.Add(lblExpertPassword);
            Controls.Add(txtExpertPassword);
            Controls.Add(btnEnableExpert);
            Controls.Add(lblExpertState);
            Controls.Add(btnOK);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmAbout";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "About Apex PDM";
            Load += frmAbout_Load;
            ResumeLayout(false);
            PerformLayout();
        }

        private System.Windows.Forms.Label lblProduct;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.Label lblExpertPassword;
        private System.Windows.Forms.TextBox txtExpertPassword;
        private System.Windows.Forms.Button btnEnableExpert;
        private System.Windows.Forms.Label lblExpertState;
        private System.Windows.Forms.Button btnOK;
    }
}
