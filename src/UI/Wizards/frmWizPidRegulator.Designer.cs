namespace EVLAZA.UI.Wizards
{
    partial class frmWizPidRegulator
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
            btnCancel = new System.Windows.Forms.Button();
            btnFinish = new System.Windows.Forms.Button();
            groupBox1 = new System.Windows.Forms.GroupBox();
            lblFieldInfo = new System.Windows.Forms.Label();
            txtCustomTerm = new System.Windows.Forms.TextBox();
            labelCustomTerm = new System.Windows.Forms.Label();
            cmbDirection = new System.Windows.Forms.ComboBox();
            labelDirection = new System.Windows.Forms.Label();
            txtTimeStep = new System.Windows.Forms.TextBox();
            labelTimeStep = new System.Windows.Forms.Label();
            txtOutMax = new System.Windows.Forms.TextBox();
            labelOutMax = new System.Windows.Forms.Label();
            txtOutMin = new System.Windows.Forms.TextBox();
            labelOutMin = new System.Windows.Forms.Label();
            txtIntMax = new System.Windows.Forms.TextBox();
            labelIntMax = new System.Windows.Forms.Label();
            txtIntMin = new System.Windows.Forms.TextBox();
            labelIntMin = new System.Windows.Forms.Label();
            txtKd = new System.Windows.Forms.TextBox();
            labelKd = new System.Windows.Forms.Label();
            txtKi = new System.Windows.Forms.TextBox();
            labelKi = new System.Windows.Forms.Label();
            txtKp = new System.Windows.Forms.TextBox();
            labelKp = new System.Windows.Forms.Label();
            labelName = new System.Windows.Forms.Label();
            txtName = new System.Windows.Forms.TextBox();
            btnHelp = new System.Windows.Forms.Button();
            groupBox1.SuspendLayout();
            SuspendLayout();
            // 
            // btnCancel
            // 
            btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnCancel.Location = new System.Drawing.Point(443, 333);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 33);
            btnCancel.TabIndex = 20;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // btnFinish
            // 
            btnFinish.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnFinish.Location = new System.Drawing.Point(362, 333);
            btnFinish.Name = "btnFinish";
            btnFinish.Size = new System.Drawing.Size(75, 33);
            btnFinish.TabIndex = 19;
            btnFinish.Text = "Finish";
            btnFinish.UseVisualStyleBackColor = true;
            btnFinish.Click += btnFinish_Click;
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(lblFieldInfo);
            groupBox1.Controls.Add(txtCustomTerm);
            groupBox1.Controls.Add(labelCustomTerm);
            groupBox1.Controls.Add(cmbDirection);
            groupBox1.Controls.Add(labelDirection);
            groupBox1.Controls.Add(txtTimeStep);
            groupBox1.Controls.Add(labelTimeStep);
            groupBox1.Controls.Add(txtOutMax);
            groupBox1.Controls.Add(labelOutMax);
            groupBox1.Controls.Add(txtOutMin);
            groupBox1.Controls.Add(labelOutMin);
            groupBox1.Controls.Add(txtIntMax);
            groupBox1.Controls.Add(labelIntMax);
            groupBox1.Controls.Add(txtIntMin);
            groupBox1.Controls.Add(labelIntMin);
            groupBox1.Controls.Add(txtKd);
            groupBox1.Controls.Add(labelKd);
            groupBox1.Controls.Add(txtKi);
            groupBox1.Controls.Add(labelKi);
            groupBox1.Controls.Add(txtKp);
            groupBox1.Controls.Add(labelKp);
            groupBox1.Controls.Add(labelName);
            groupBox1.Controls.Add(txtName);
            groupBox1.ForeColor = System.Drawing.Color.Black;
            groupBox1.Location = new System.Drawing.Point(12, 12);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(506, 315);
            groupBox1.TabIndex = 18;
            groupBox1.TabStop = false;
            groupBox1.Text = "PID Controller Settings";
            // 
            // lblFieldInfo
            // 
            lblFieldInfo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            lblFieldInfo.Location = new System.Drawing.Point(192, 25);
            lblFieldInfo.Name = "lblFieldInfo";
            lblFieldInfo.Size = new System.Drawing.Size(308, 140);
            lblFieldInfo.TabIndex = 11;
            // 
            // txtCustomTerm
            // 
            txtCustomTerm.Location = new System.Drawing.Point(95, 313);
            txtCustomTerm.Name = "txtCustomTerm";
            txtCustomTerm.Size = new System.Drawing.Size(90, 23);
            txtCustomTerm.TabIndex = 18;
            txtCustomTerm.Visible = false;
            // 
            // labelCustomTerm
            // 
            labelCustomTerm.AutoSize = true;
            labelCustomTerm.Location = new System.Drawing.Point(11, 316);
            labelCustomTerm.Name = "labelCustomTerm";
            labelCustomTerm.Size = new System.Drawing.Size(80, 15);
            labelCustomTerm.TabIndex = 25;
            labelCustomTerm.Text = "Custom term:";
            labelCustomTerm.Visible = false;
            // 
            // cmbDirection
            // 
            cmbDirection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbDirection.FormattingEnabled = true;
            cmbDirection.Location = new System.Drawing.Point(80, 284);
            cmbDirection.Name = "cmbDirection";
            cmbDirection.Size = new System.Drawing.Size(105, 23);
            cmbDirection.TabIndex = 17;
            // 
            // labelDirection
            // 
            labelDirection.AutoSize = true;
            labelDirection.Location = new System.Drawing.Point(17, 287);
            labelDirection.Name = "labelDirection";
            labelDirection.Size = new System.Drawing.Size(58, 15);
            labelDirection.TabIndex = 23;
            labelDirection.Text = "Direction:";
            // 
            // txtTimeStep
            // 
            txtTimeStep.Location = new System.Drawing.Point(102, 255);
            txtTimeStep.Name = "txtTimeStep";
            txtTimeStep.Size = new System.Drawing.Size(83, 23);
            txtTimeStep.TabIndex = 16;
            // 
            // labelTimeStep
            // 
            labelTimeStep.AutoSize = true;
            labelTimeStep.Location = new System.Drawing.Point(11, 258);
            labelTimeStep.Name = "labelTimeStep";
            labelTimeStep.Size = new System.Drawing.Size(89, 15);
            labelTimeStep.TabIndex = 21;
            labelTimeStep.Text = "Time step (ms):";
            // 
            // txtOutMax
            // 
            txtOutMax.Location = new System.Drawing.Point(80, 226);
            txtOutMax.Name = "txtOutMax";
            txtOutMax.Size = new System.Drawing.Size(105, 23);
            txtOutMax.TabIndex = 15;
            // 
            // labelOutMax
            // 
            labelOutMax.AutoSize = true;
            labelOutMax.Location = new System.Drawing.Point(16, 229);
            labelOutMax.Name = "labelOutMax";
            labelOutMax.Size = new System.Drawing.Size(55, 15);
            labelOutMax.TabIndex = 19;
            labelOutMax.Text = "Out max:";
            // 
            // txtOutMin
            // 
            txtOutMin.Location = new System.Drawing.Point(80, 197);
            txtOutMin.Name = "txtOutMin";
            txtOutMin.Size = new System.Drawing.Size(105, 23);
            txtOutMin.TabIndex = 14;
            // 
            // labelOutMin
            // 
            labelOutMin.AutoSize = true;
            labelOutMin.Location = new System.Drawing.Point(16, 200);
            labelOutMin.Name = "labelOutMin";
            labelOutMin.Size = new System.Drawing.Size(54, 15);
            labelOutMin.TabIndex = 17;
            labelOutMin.Text = "Out min:";
            // 
            // txtIntMax
            // 
            txtIntMax.Location = new System.Drawing.Point(80, 168);
            txtIntMax.Name = "txtIntMax";
            txtIntMax.Size = new System.Drawing.Size(105, 23);
            txtIntMax.TabIndex = 13;
            // 
            // labelIntMax
            // 
            labelIntMax.AutoSize = true;
            labelIntMax.Location = new System.Drawing.Point(17, 171);
            labelIntMax.Name = "labelIntMax";
            labelIntMax.Size = new System.Drawing.Size(49, 15);
            labelIntMax.TabIndex = 15;
            labelIntMax.Text = "Int max:";
            // 
            // txtIntMin
            // 
            txtIntMin.Location = new System.Drawing.Point(80, 139);
            txtIntMin.Name = "txtIntMin";
            txtIntMin.Size = new System.Drawing.Size(105, 23);
            txtIntMin.TabIndex = 12;
            // 
            // labelIntMin
            // 
            labelIntMin.AutoSize = true;
            labelIntMin.Location = new System.Drawing.Point(17, 142);
            labelIntMin.Name = "labelIntMin";
            labelIntMin.Size = new System.Drawing.Size(48, 15);
            labelIntMin.TabIndex = 13;
            labelIntMin.Text = "Int min:";
            // 
            // txtKd
            // 
            txtKd.Location = new System.Drawing.Point(80, 110);
            txtKd.Name = "txtKd";
            txtKd.Size = new System.Drawing.Size(105, 23);
            txtKd.TabIndex = 11;
            // 
            // labelKd
            // 
            labelKd.AutoSize = true;
            labelKd.Location = new System.Drawing.Point(17, 113);
            labelKd.Name = "labelKd";
            labelKd.Size = new System.Drawing.Size(44, 15);
            labelKd.TabIndex = 11;
            labelKd.Text = "D gain:";
            // 
            // txtKi
            // 
            txtKi.Location = new System.Drawing.Point(80, 81);
            txtKi.Name = "txtKi";
            txtKi.Size = new System.Drawing.Size(105, 23);
            txtKi.TabIndex = 10;
            // 
            // labelKi
            // 
            labelKi.AutoSize = true;
            labelKi.Location = new System.Drawing.Point(17, 84);
            labelKi.Name = "labelKi";
            labelKi.Size = new System.Drawing.Size(39, 15);
            labelKi.TabIndex = 9;
            labelKi.Text = "I gain:";
            // 
            // txtKp
            // 
            txtKp.Location = new System.Drawing.Point(80, 52);
            txtKp.Name = "txtKp";
            txtKp.Size = new System.Drawing.Size(105, 23);
            txtKp.TabIndex = 9;
            // 
            // labelKp
            // 
            labelKp.AutoSize = true;
            labelKp.Location = new System.Drawing.Point(17, 55);
            labelKp.Name = "labelKp";
            labelKp.Size = new System.Drawing.Size(43, 15);
            labelKp.TabIndex = 7;
            labelKp.Text = "P gain:";
            // 
            // labelName
            // 
            labelName.AutoSize = true;
            labelName.Location = new System.Drawing.Point(11, 25);
            labelName.Name = "labelName";
            labelName.Size = new System.Drawing.Size(42, 15);
            labelName.TabIndex = 0;
            labelName.Text = "Name:";
            // 
            // txtName
            // 
            txtName.Location = new System.Drawing.Point(59, 22);
            txtName.MaxLength = 17;
            txtName.Name = "txtName";
            txtName.Size = new System.Drawing.Size(126, 23);
            txtName.TabIndex = 1;
            // 
            // btnHelp
            // 
            btnHelp.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnHelp.Location = new System.Drawing.Point(281, 333);
            btnHelp.Name = "btnHelp";
            btnHelp.Size = new System.Drawing.Size(75, 33);
            btnHelp.TabIndex = 19;
            btnHelp.Text = "Help";
            btnHelp.UseVisualStyleBackColor = true;
            btnHelp.Click += btnHelp_Click;
            // 
            // frmWizPidRegulator
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(529, 373);
            Controls.Add(btnCancel);
            Controls.Add(btnHelp);
            Controls.Add(btnFinish);
            Controls.Add(groupBox1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            MinimumSize = new System.Drawing.Size(529, 373);
            Name = "frmWizPidRegulator";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "PID Controller Wizard";
            Load += frmWizPidRegulator_Load;
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ResumeLayout(false);
        }

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnFinish;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label lblFieldInfo;
        private System.Windows.Forms.TextBox txtCustomTerm;
        private System.Windows.Forms.Label labelCustomTerm;
        private System.Windows.Forms.ComboBox cmbDirection;
        private System.Windows.Forms.Label labelDirection;
        private System.Windows.Forms.TextBox txtTimeStep;
        private System.Windows.Forms.Label labelTimeStep;
        private System.Windows.Forms.TextBox txtOutMax;
        private System.Windows.Forms.Label labelOutMax;
        private System.Windows.Forms.TextBox txtOutMin;
        private System.Windows.Forms.Label labelOutMin;
        private System.Windows.Forms.TextBox txtIntMax;
        private System.Windows.Forms.Label labelIntMax;
        private System.Windows.Forms.TextBox txtIntMin;
        private System.Windows.Forms.Label labelIntMin;
        private System.Windows.Forms.TextBox txtKd;
        private System.Windows.Forms.Label labelKd;
        private System.Windows.Forms.TextBox txtKi;
        private System.Windows.Forms.Label labelKi;
        private System.Windows.Forms.TextBox txtKp;
        private System.Windows.Forms.Label labelKp;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.Button btnHelp;
    }
}
