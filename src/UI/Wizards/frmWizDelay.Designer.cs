namespace EVLAZA.UI.Wizards
{
    partial class frmWizDelay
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
            groupBox1 = new System.Windows.Forms.GroupBox();
            labelName = new System.Windows.Forms.Label();
            txtName = new System.Windows.Forms.TextBox();
            labelTime = new System.Windows.Forms.Label();
            numDelayTime = new System.Windows.Forms.NumericUpDown();
            btnFinish = new System.Windows.Forms.Button();
            btnCancel = new System.Windows.Forms.Button();
            btnHelp = new System.Windows.Forms.Button();
            groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)numDelayTime).BeginInit();
            SuspendLayout();
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(labelName);
            groupBox1.Controls.Add(txtName);
            groupBox1.Controls.Add(labelTime);
            groupBox1.Controls.Add(numDelayTime);
            groupBox1.Location = new System.Drawing.Point(12, 12);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(360, 100);
            groupBox1.TabIndex = 0;
            groupBox1.TabStop = false;
            groupBox1.Text = "Delay Settings";
            // 
            // labelName
            // 
            labelName.AutoSize = true;
            labelName.Location = new System.Drawing.Point(16, 27);
            labelName.Name = "labelName";
            labelName.Size = new System.Drawing.Size(42, 15);
            labelName.TabIndex = 0;
            labelName.Text = "Name:";
            // 
            // txtName
            // 
            txtName.Location = new System.Drawing.Point(100, 24);
            txtName.MaxLength = 17;
            txtName.Name = "txtName";
            txtName.Size = new System.Drawing.Size(240, 23);
            txtName.TabIndex = 2;
            // 
            // labelTime
            // 
            labelTime.AutoSize = true;
            labelTime.Location = new System.Drawing.Point(16, 63);
            labelTime.Name = "labelTime";
            labelTime.Size = new System.Drawing.Size(66, 15);
            labelTime.TabIndex = 3;
            labelTime.Text = "Delay (ms):";
            // 
            // numDelayTime
            // 
            numDelayTime.Increment = new decimal(new int[] { 10, 0, 0, 0 });
            numDelayTime.Location = new System.Drawing.Point(100, 60);
            numDelayTime.Maximum = new decimal(new int[] { 600000, 0, 0, 0 });
            numDelayTime.Name = "numDelayTime";
            numDelayTime.Size = new System.Drawing.Size(100, 23);
            numDelayTime.TabIndex = 4;
            numDelayTime.Value = new decimal(new int[] { 1000, 0, 0, 0 });
            // 
            // btnFinish
            // 
            btnFinish.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnFinish.Location = new System.Drawing.Point(216, 122);
            btnFinish.Name = "btnFinish";
            btnFinish.Size = new System.Drawing.Size(75, 30);
            btnFinish.TabIndex = 4;
            btnFinish.Text = "Create";
            btnFinish.UseVisualStyleBackColor = true;
            btnFinish.Click += btnFinish_Click;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnCancel.Location = new System.Drawing.Point(297, 122);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 30);
            btnCancel.TabIndex = 5;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // btnHelp
            // 
            btnHelp.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnHelp.Location = new System.Drawing.Point(141, 122);
            btnHelp.Name = "btnHelp";
            btnHelp.Size = new System.Drawing.Size(69, 30);
            btnHelp.TabIndex = 6;
            btnHelp.Text = "Help";
            btnHelp.UseVisualStyleBackColor = true;
            btnHelp.Click += btnHelp_Click;
            // 
            // frmWizDelay
            // 
            AcceptButton = btnFinish;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(384, 164);
            Controls.Add(btnHelp);
            Controls.Add(groupBox1);
            Controls.Add(btnFinish);
            Controls.Add(btnCancel);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            MinimumSize = new System.Drawing.Size(384, 164);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmWizDelay";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Delay Wizard";
            Load += frmWizDelay_Load;
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)numDelayTime).EndInit();
            ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.Label labelTime;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.NumericUpDown numDelayTime;
        private System.Windows.Forms.Button btnFinish;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnHelp;
    }
}
