namespace EVLAZA.UI.Wizards
{
    partial class frmWizConstant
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
            labelValue = new System.Windows.Forms.Label();
            numValue = new System.Windows.Forms.NumericUpDown();
            btnFinish = new System.Windows.Forms.Button();
            btnCancel = new System.Windows.Forms.Button();
            groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)numValue).BeginInit();
            SuspendLayout();
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(labelName);
            groupBox1.Controls.Add(txtName);
            groupBox1.Controls.Add(labelValue);
            groupBox1.Controls.Add(numValue);
            groupBox1.Location = new System.Drawing.Point(12, 12);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(360, 100);
            groupBox1.TabIndex = 0;
            groupBox1.TabStop = false;
            groupBox1.Text = "Constant Settings";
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
            txtName.TabIndex = 1;
            // 
            // labelValue
            // 
            labelValue.AutoSize = true;
            labelValue.Location = new System.Drawing.Point(16, 63);
            labelValue.Name = "labelValue";
            labelValue.Size = new System.Drawing.Size(38, 15);
            labelValue.TabIndex = 2;
            labelValue.Text = "Value:";
            // 
            // numValue
            // 
            numValue.DecimalPlaces = 3;
            numValue.Location = new System.Drawing.Point(100, 60);
            numValue.Maximum = new decimal(new int[] { 1000000000, 0, 0, 0 });
            numValue.Minimum = new decimal(new int[] { 1000000000, 0, 0, int.MinValue });
            numValue.Name = "numValue";
            numValue.Size = new System.Drawing.Size(120, 23);
            numValue.TabIndex = 3;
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
            // frmWizConstant
            // 
            AcceptButton = btnFinish;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(384, 164);
            Controls.Add(groupBox1);
            Controls.Add(btnFinish);
            Controls.Add(btnCancel);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            MinimumSize = new System.Drawing.Size(384, 164);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmWizConstant";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Constant Wizard";
            Load += frmWizConstant_Load;
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)numValue).EndInit();
            ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.Label labelValue;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.NumericUpDown numValue;
        private System.Windows.Forms.Button btnFinish;
        private System.Windows.Forms.Button btnCancel;
    }
}
