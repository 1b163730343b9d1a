namespace EVLAZA.Wizards
{
    partial class frmWizDigitalInput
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
            picHeaderView = new System.Windows.Forms.PictureBox();
            groupBox1 = new System.Windows.Forms.GroupBox();
            numincResetAt = new System.Windows.Forms.NumericUpDown();
            lblincReset = new System.Windows.Forms.Label();
            cmbDigitalType = new System.Windows.Forms.ComboBox();
            label7 = new System.Windows.Forms.Label();
            numHystVoltage = new System.Windows.Forms.NumericUpDown();
            label6 = new System.Windows.Forms.Label();
            numTripVoltage = new System.Windows.Forms.NumericUpDown();
            label5 = new System.Windows.Forms.Label();
            cmbTrigDir = new System.Windows.Forms.ComboBox();
            label2 = new System.Windows.Forms.Label();
            picTfrFunction = new System.Windows.Forms.PictureBox();
            numFilterLevel = new System.Windows.Forms.NumericUpDown();
            label4 = new System.Windows.Forms.Label();
            cmbPullupMode = new System.Windows.Forms.ComboBox();
            label3 = new System.Windows.Forms.Label();
            lblSelectedPinInfo = new System.Windows.Forms.Label();
            btnSelectPin = new System.Windows.Forms.Button();
            label1 = new System.Windows.Forms.Label();
            txtName = new System.Windows.Forms.TextBox();
            btnCancel = new System.Windows.Forms.Button();
            btnFinish = new System.Windows.Forms.Button();
            btnHelp = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)picHeaderView).BeginInit();
            groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)numincResetAt).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numHystVoltage).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numTripVoltage).BeginInit();
            ((System.ComponentModel.ISupportInitialize)picTfrFunction).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numFilterLevel).BeginInit();
            SuspendLayout();
            // 
            // picHeaderView
            // 
            picHeaderView.Location = new System.Drawing.Point(10, 9);
            picHeaderView.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            picHeaderView.Name = "picHeaderView";
            picHeaderView.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            picHeaderView.Size = new System.Drawing.Size(666, 193);
            picHeaderView.TabIndex = 0;
            picHeaderView.TabStop = false;
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(numincResetAt);
            groupBox1.Controls.Add(lblincReset);
            groupBox1.Controls.Add(cmbDigitalType);
            groupBox1.Controls.Add(label7);
            groupBox1.Controls.Add(numHystVoltage);
            groupBox1.Controls.Add(label6);
            groupBox1.Controls.Add(numTripVoltage);
            groupBox1.Controls.Add(label5);
            groupBox1.Controls.Add(cmbTrigDir);
            groupBox1.Controls.Add(label2);
            groupBox1.Controls.Add(picTfrFunction);
            groupBox1.Controls.Add(numFilterLevel);
            groupBox1.Controls.Add(label4);
            groupBox1.Controls.Add(cmbPullupMode);
            groupBox1.Controls.Add(label3);
            groupBox1.Controls.Add(lblSelectedPinInfo);
            groupBox1.Controls.Add(btnSelectPin);
            groupBox1.Controls.Add(label1);
            groupBox1.Controls.Add(txtName);
            groupBox1.ForeColor = System.Drawing.Color.Black;
            groupBox1.Location = new System.Drawing.Point(10, 207);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(666, 303);
            groupBox1.TabIndex = 5;
            groupBox1.TabStop = false;
            groupBox1.Text = "Analog Settings";
            // 
            // numincResetAt
            // 
            numincResetAt.Enabled = false;
            numincResetAt.Location = new System.Drawing.Point(139, 271);
            numincResetAt.Maximum = new decimal(new int[] { 999, 0, 0, 0 });
            numincResetAt.Name = "numincResetAt";
            numincResetAt.Size = new System.Drawing.Size(40, 23);
            numincResetAt.TabIndex = 16;
            numincResetAt.ValueChanged += numincResetAt_ValueChanged;
            // 
            // lblincReset
            // 
            lblincReset.AutoSize = true;
            lblincReset.Enabled = false;
            lblincReset.Location = new System.Drawing.Point(13, 273);
            lblincReset.Name = "lblincReset";
            lblincReset.Size = new System.Drawing.Size(120, 15);
            lblincReset.TabIndex = 15;
            lblincReset.Text = "Incrementer Reset At:";
            // 
            // cmbDigitalType
            // 
            cmbDigitalType.FormattingEnabled = true;
            cmbDigitalType.Items.AddRange(new object[] { "No Pullup", "Pullup (5V 1K)", "Pulldown (GND 1K)" });
            cmbDigitalType.Location = new System.Drawing.Point(55, 239);
            cmbDigitalType.Name = "cmbDigitalType";
            cmbDigitalType.Size = new System.Drawing.Size(130, 23);
            cmbDigitalType.TabIndex = 14;
            cmbDigitalType.Text = "Toggle";
            cmbDigitalType.SelectedIndexChanged += cmbDigitalType_SelectedIndexChanged;
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Location = new System.Drawing.Point(14, 242);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(35, 15);
            label7.TabIndex = 13;
            label7.Text = "Type:";
            // 
            // numHystVoltage
            // 
            numHystVoltage.DecimalPlaces = 1;
            numHystVoltage.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            numHystVoltage.Location = new System.Drawing.Point(144, 204);
            numHystVoltage.Maximum = new decimal(new int[] { 5, 0, 0, 0 });
            numHystVoltage.Name = "numHystVoltage";
            numHystVoltage.Size = new System.Drawing.Size(40, 23);
            numHystVoltage.TabIndex = 12;
            numHystVoltage.ValueChanged += numHystVoltage_ValueChanged;
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new System.Drawing.Point(24, 206);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(105, 15);
            label6.TabIndex = 11;
            label6.Text = "Hysterysis Voltage:";
            // 
            // numTripVoltage
            // 
            numTripVoltage.DecimalPlaces = 1;
            numTripVoltage.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            numTripVoltage.Location = new System.Drawing.Point(144, 176);
            numTripVoltage.Maximum = new decimal(new int[] { 5, 0, 0, 0 });
            numTripVoltage.Name = "numTripVoltage";
            numTripVoltage.Size = new System.Drawing.Size(40, 23);
            numTripVoltage.TabIndex = 10;
            numTripVoltage.ValueChanged += numTripVoltage_ValueChanged;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(61, 177);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(72, 15);
            label5.TabIndex = 9;
            label5.Text = "Trig Voltage:";
            // 
            // cmbTrigDir
            // 
            cmbTrigDir.FormattingEnabled = true;
            cmbTrigDir.Items.AddRange(new object[] { "No Pullup", "Pullup (5V 1K)", "Pulldown (GND 1K)" });
            cmbTrigDir.Location = new System.Drawing.Point(87, 146);
            cmbTrigDir.Name = "cmbTrigDir";
            cmbTrigDir.Size = new System.Drawing.Size(98, 23);
            cmbTrigDir.TabIndex = 8;
            cmbTrigDir.Text = "Going High";
            cmbTrigDir.SelectedIndexChanged += cmbTrigDir_SelectedIndexChanged;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(7, 148);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(64, 15);
            label2.TabIndex = 7;
            label2.Text = "Trig When:";
            // 
            // picTfrFunction
            // 
            picTfrFunction.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            picTfrFunction.Location = new System.Drawing.Point(239, 14);
            picTfrFunction.Name = "picTfrFunction";
            picTfrFunction.Size = new System.Drawing.Size(421, 274);
            picTfrFunction.TabIndex = 6;
            picTfrFunction.TabStop = false;
            // 
            // numFilterLevel
            // 
            numFilterLevel.Location = new System.Drawing.Point(62, 104);
            numFilterLevel.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            numFilterLevel.Name = "numFilterLevel";
            numFilterLevel.Size = new System.Drawing.Size(40, 23);
            numFilterLevel.TabIndex = 3;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(20, 106);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(36, 15);
            label4.TabIndex = 1;
            label4.Text = "Filter:";
            // 
            // cmbPullupMode
            // 
            cmbPullupMode.FormattingEnabled = true;
            cmbPullupMode.Items.AddRange(new object[] { "No Pullup", "Pullup (5V 1K)", "Pulldown (GND 1K)" });
            cmbPullupMode.Location = new System.Drawing.Point(61, 72);
            cmbPullupMode.Name = "cmbPullupMode";
            cmbPullupMode.Size = new System.Drawing.Size(106, 23);
            cmbPullupMode.TabIndex = 2;
            cmbPullupMode.Text = "No Pullup";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(13, 76);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(44, 15);
            label3.TabIndex = 1;
            label3.Text = "Pullup:";
            // 
            // lblSelectedPinInfo
            // 
            lblSelectedPinInfo.AutoSize = true;
            lblSelectedPinInfo.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            lblSelectedPinInfo.Location = new System.Drawing.Point(87, 22);
            lblSelectedPinInfo.Name = "lblSelectedPinInfo";
            lblSelectedPinInfo.Size = new System.Drawing.Size(70, 15);
            lblSelectedPinInfo.TabIndex = 2;
            lblSelectedPinInfo.Text = "Pin Not Set";
            // 
            // btnSelectPin
            // 
            btnSelectPin.ForeColor = System.Drawing.Color.Black;
            btnSelectPin.Location = new System.Drawing.Point(6, 17);
            btnSelectPin.Name = "btnSelectPin";
            btnSelectPin.Size = new System.Drawing.Size(75, 23);
            btnSelectPin.TabIndex = 1;
            btnSelectPin.Text = "Select Pin";
            btnSelectPin.UseVisualStyleBackColor = true;
            btnSelectPin.Click += btnSelectPin_Click;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(13, 50);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(42, 15);
            label1.TabIndex = 1;
            label1.Text = "Name:";
            // 
            // txtName
            // 
            txtName.Location = new System.Drawing.Point(61, 46);
            txtName.MaxLength = 17;
            txtName.Name = "txtName";
            txtName.Size = new System.Drawing.Size(172, 23);
            txtName.TabIndex = 0;
            txtName.Text = "DigIn#";
            txtName.TextChanged += txtName_TextChanged;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnCancel.Location = new System.Drawing.Point(600, 516);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 33);
            btnCancel.TabIndex = 7;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // btnFinish
            // 
            btnFinish.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnFinish.Location = new System.Drawing.Point(519, 516);
            btnFinish.Name = "btnFinish";
            btnFinish.Size = new System.Drawing.Size(75, 33);
            btnFinish.TabIndex = 6;
            btnFinish.Text = "Finish";
            btnFinish.UseVisualStyleBackColor = true;
            btnFinish.Click += btnFinish_Click;
            // 
            // btnHelp
            // 
            btnHelp.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnHelp.Location = new System.Drawing.Point(438, 516);
            btnHelp.Name = "btnHelp";
            btnHelp.Size = new System.Drawing.Size(75, 33);
            btnHelp.TabIndex = 6;
            btnHelp.Text = "Help";
            btnHelp.UseVisualStyleBackColor = true;
            btnHelp.Click += btnHelp_Click;
            // 
            // frmWizDigitalInput
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(684, 553);
            Controls.Add(btnCancel);
            Controls.Add(btnHelp);
            Controls.Add(btnFinish);
            Controls.Add(groupBox1);
            Controls.Add(picHeaderView);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            MinimumSize = new System.Drawing.Size(684, 553);
            Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            Name = "frmWizDigitalInput";
            SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Digital Input Wizard";
            Load += frmWizDigitalInput_Load;
            ((System.ComponentModel.ISupportInitialize)picHeaderView).EndInit();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)numincResetAt).EndInit();
            ((System.ComponentModel.ISupportInitialize)numHystVoltage).EndInit();
            ((System.ComponentModel.ISupportInitialize)numTripVoltage).EndInit();
            ((System.ComponentModel.ISupportInitialize)picTfrFunction).EndInit();
            ((System.ComponentModel.ISupportInitialize)numFilterLevel).EndInit();
            ResumeLayout(false);
        }

        private System.Windows.Forms.PictureBox picHeaderView;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.PictureBox picTfrFunction;
        private System.Windows.Forms.NumericUpDown numFilterLevel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox cmbPullupMode;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lblSelectedPinInfo;
        private System.Windows.Forms.Button btnSelectPin;
        private System.Windows.Forms.Label label1;
        public System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnFinish;
        private System.Windows.Forms.ComboBox cmbTrigDir;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown numHystVoltage;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.NumericUpDown numTripVoltage;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox cmbDigitalType;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.NumericUpDown numincResetAt;
        private System.Windows.Forms.Label lblincReset;
        private System.Windows.Forms.Button btnHelp;
    }
}
