namespace EVLAZA.UI.CircuitBuilder
{
    partial class frmDynamicWizard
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
            tabControlWizard = new System.Windows.Forms.TabControl();
            panelButtons = new System.Windows.Forms.Panel();
            btnNext = new System.Windows.Forms.Button();
            btnBack = new System.Windows.Forms.Button();
            btnCancel = new System.Windows.Forms.Button();
            panelButtons.SuspendLayout();
            SuspendLayout();
            // 
            // tabControlWizard
            // 
            tabControlWizard.Dock = System.Windows.Forms.DockStyle.Top;
            tabControlWizard.Location = new System.Drawing.Point(0, 0);
            tabControlWizard.Name = "tabControlWizard";
            tabControlWizard.SelectedIndex = 0;
            tabControlWizard.Size = new System.Drawing.Size(784, 300);
            tabControlWizard.TabIndex = 0;
            // 
            // panelButtons
            // 
            panelButtons.Controls.Add(btnNext);
            panelButtons.Controls.Add(btnBack);
            panelButtons.Controls.Add(btnCancel);
            panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            panelButtons.Location = new System.Drawing.Point(0, 300);
            panelButtons.Name = "panelButtons";
            panelButtons.Size = new System.Drawing.Size(784, 61);
            panelButtons.TabIndex = 0;
            // 
            // btnNext
            // 
            btnNext.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnNext.Location = new System.Drawing.Point(650, 15);
            btnNext.Name = "btnNext";
            btnNext.Size = new System.Drawing.Size(100, 30);
            btnNext.TabIndex = 0;
            btnNext.Text = "Next";
            btnNext.Click += new System.EventHandler(btnNext_Click);
            // 
            // btnBack
            // 
            btnBack.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnBack.Location = new System.Drawing.Point(540, 15);
            btnBack.Name = "btnBack";
            btnBack.Size = new System.Drawing.Size(100, 30);
            btnBack.TabIndex = 1;
            btnBack.Text = "Back";
            btnBack.Click += new System.EventHandler(btnBack_Click);
            // 
            // btnCancel
            // 
            btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(15, 15);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(100, 30);
            btnCancel.TabIndex = 2;
            btnCancel.Text = "Cancel";
            // 
            // frmDynamicWizard
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(784, 361);
            Controls.Add(panelButtons);
            Controls.Add(tabControlWizard);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            MinimumSize = new System.Drawing.Size(784, 361);
            Name = "frmDynamicWizard";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Load += new System.EventHandler(frmDynamicWizard_Load);
            panelButtons.ResumeLayout(false);
            ResumeLayout(false);
        }

        private System.Windows.Forms.TabControl tabControlWizard;
        private System.Windows.Forms.Panel panelButtons;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.Button btnBack;
        private System.Windows.Forms.Button btnCancel;
    }
}
