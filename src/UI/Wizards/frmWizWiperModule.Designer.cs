namespace EVLAZA.UI.Wizards
{
    partial class frmWizWiperModule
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
            numPostWashWipeCount = new System.Windows.Forms.NumericUpDown();
            label3 = new System.Windows.Forms.Label();
            label4 = new System.Windows.Forms.Label();
            numPostWashWipeDelay = new System.Windows.Forms.NumericUpDown();
            lblFieldInfo = new System.Windows.Forms.Label();
            label1 = new System.Windows.Forms.Label();
            txtVSSForHigh = new System.Windows.Forms.TextBox();
            numRainVolumeForFast = new System.Windows.Forms.NumericUpDown();
            numSlowModeDriveDuty = new System.Windows.Forms.NumericUpDown();
            label20 = new System.Windows.Forms.Label();
            txtName = new System.Windows.Forms.TextBox();
            label21 = new System.Windows.Forms.Label();
            cmbFastModeControlType = new System.Windows.Forms.ComboBox();
            label18 = new System.Windows.Forms.Label();
            label23 = new System.Windows.Forms.Label();
            label19 = new System.Windows.Forms.Label();
            label22 = new System.Windows.Forms.Label();
            numBrakingStartDelay = new System.Windows.Forms.NumericUpDown();
            chkRunTillPark = new System.Windows.Forms.CheckBox();
            chkBraking = new System.Windows.Forms.CheckBox();
            label14 = new System.Windows.Forms.Label();
            label15 = new System.Windows.Forms.Label();
            numWashWipeTimeWashers = new System.Windows.Forms.NumericUpDown();
            numFastModeDriveDuty = new System.Windows.Forms.NumericUpDown();
            label2 = new System.Windows.Forms.Label();
            label5 = new System.Windows.Forms.Label();
            label7 = new System.Windows.Forms.Label();
            label6 = new System.Windows.Forms.Label();
            label16 = new System.Windows.Forms.Label();
            numIntermittentDelayTime = new System.Windows.Forms.NumericUpDown();
            label17 = new System.Windows.Forms.Label();
            numWashWipeTimeWipers = new System.Windows.Forms.NumericUpDown();
            btnHelp = new System.Windows.Forms.Button();
            groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)numPostWashWipeCount).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numPostWashWipeDelay).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numRainVolumeForFast).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numSlowModeDriveDuty).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numBrakingStartDelay).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numWashWipeTimeWashers).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numFastModeDriveDuty).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numIntermittentDelayTime).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numWashWipeTimeWipers).BeginInit();
            SuspendLayout();
            // 
            // btnCancel
            // 
            btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnCancel.Location = new System.Drawing.Point(552, 376);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 33);
            btnCancel.TabIndex = 14;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // btnFinish
            // 
            btnFinish.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnFinish.Location = new System.Drawing.Point(471, 376);
            btnFinish.Name = "btnFinish";
            btnFinish.Size = new System.Drawing.Size(75, 33);
            btnFinish.TabIndex = 13;
            btnFinish.Text = "Finish";
            btnFinish.UseVisualStyleBackColor = true;
            btnFinish.Click += btnFinish_Click;
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(numPostWashWipeCount);
            groupBox1.Controls.Add(label3);
            groupBox1.Controls.Add(label4);
            groupBox1.Controls.Add(numPostWashWipeDelay);
            groupBox1.Controls.Add(lblFieldInfo);
            groupBox1.Controls.Add(label1);
            groupBox1.Controls.Add(txtVSSForHigh);
            groupBox1.Controls.Add(numRainVolumeForFast);
            groupBox1.Controls.Add(numSlowModeDriveDuty);
            groupBox1.Controls.Add(label20);
            groupBox1.Controls.Add(txtName);
            groupBox1.Controls.Add(label21);
            groupBox1.Controls.Add(cmbFastModeControlType);
            groupBox1.Controls.Add(label18);
            groupBox1.Controls.Add(label23);
            groupBox1.Controls.Add(label19);
            groupBox1.Controls.Add(label22);
            groupBox1.Controls.Add(numBrakingStartDelay);
            groupBox1.Controls.Add(chkRunTillPark);
            groupBox1.Controls.Add(chkBraking);
            groupBox1.Controls.Add(label14);
            groupBox1.Controls.Add(label15);
            groupBox1.Controls.Add(numWashWipeTimeWashers);
            groupBox1.Controls.Add(numFastModeDriveDuty);
            groupBox1.Controls.Add(label2);
            groupBox1.Controls.Add(label5);
            groupBox1.Controls.Add(label7);
            groupBox1.Controls.Add(label6);
            groupBox1.Controls.Add(label16);
            groupBox1.Controls.Add(numIntermittentDelayTime);
            groupBox1.Controls.Add(label17);
            groupBox1.Controls.Add(numWashWipeTimeWipers);
            groupBox1.ForeColor = System.Drawing.Color.Black;
            groupBox1.Location = new System.Drawing.Point(12, 12);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(615, 358);
            groupBox1.TabIndex = 12;
            groupBox1.TabStop = false;
            groupBox1.Text = "Settings";
            // 
            // numPostWashWipeCount
            // 
            numPostWashWipeCount.Location = new System.Drawing.Point(170, 258);
            numPostWashWipeCount.Maximum = new decimal(new int[] { 25, 0, 0, 0 });
            numPostWashWipeCount.Name = "numPostWashWipeCount";
            numPostWashWipeCount.Size = new System.Drawing.Size(48, 23);
            numPostWashWipeCount.TabIndex = 38;
            numPostWashWipeCount.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(8, 259);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(156, 15);
            label3.TabIndex = 37;
            label3.Text = "Post Wash Drip Wipe Count:";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(36, 228);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(127, 15);
            label4.TabIndex = 40;
            label4.Text = "Post Wash Wipe Delay:";
            label4.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // numPostWashWipeDelay
            // 
            numPostWashWipeDelay.DecimalPlaces = 1;
            numPostWashWipeDelay.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            numPostWashWipeDelay.Location = new System.Drawing.Point(170, 227);
            numPostWashWipeDelay.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            numPostWashWipeDelay.Name = "numPostWashWipeDelay";
            numPostWashWipeDelay.Size = new System.Drawing.Size(48, 23);
            numPostWashWipeDelay.TabIndex = 39;
            numPostWashWipeDelay.Value = new decimal(new int[] { 3, 0, 0, 0 });
            // 
            // lblFieldInfo
            // 
            lblFieldInfo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            lblFieldInfo.Location = new System.Drawing.Point(282, 22);
            lblFieldInfo.Name = "lblFieldInfo";
            lblFieldInfo.Size = new System.Drawing.Size(327, 90);
            lblFieldInfo.TabIndex = 36;
            lblFieldInfo.Text = "Roll over an option to see information about it here.";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 19);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(42, 15);
            label1.TabIndex = 1;
            label1.Text = "Name:";
            // 
            // txtVSSForHigh
            // 
            txtVSSForHigh.Location = new System.Drawing.Point(390, 231);
            txtVSSForHigh.Name = "txtVSSForHigh";
            txtVSSForHigh.Size = new System.Drawing.Size(100, 23);
            txtVSSForHigh.TabIndex = 34;
            txtVSSForHigh.Text = "0";
            txtVSSForHigh.TextChanged += txtVSSFastModeSpeed_TextChanged;
            txtVSSForHigh.MouseMove += txtVSSFastModeSpeed_MouseMove;
            txtVSSForHigh.Validating += txtVSSFastModeSpeed_Validating;
            // 
            // numRainVolumeForFast
            // 
            numRainVolumeForFast.DecimalPlaces = 1;
            numRainVolumeForFast.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            numRainVolumeForFast.Location = new System.Drawing.Point(390, 260);
            numRainVolumeForFast.Maximum = new decimal(new int[] { 25, 0, 0, 0 });
            numRainVolumeForFast.Name = "numRainVolumeForFast";
            numRainVolumeForFast.Size = new System.Drawing.Size(48, 23);
            numRainVolumeForFast.TabIndex = 24;
            numRainVolumeForFast.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // numSlowModeDriveDuty
            // 
            numSlowModeDriveDuty.Location = new System.Drawing.Point(161, 118);
            numSlowModeDriveDuty.Name = "numSlowModeDriveDuty";
            numSlowModeDriveDuty.Size = new System.Drawing.Size(48, 23);
            numSlowModeDriveDuty.TabIndex = 35;
            numSlowModeDriveDuty.Value = new decimal(new int[] { 50, 0, 0, 0 });
            // 
            // label20
            // 
            label20.AutoSize = true;
            label20.Location = new System.Drawing.Point(246, 262);
            label20.Name = "label20";
            label20.Size = new System.Drawing.Size(142, 15);
            label20.TabIndex = 23;
            label20.Text = "Rain Sensor Trigger Value:";
            // 
            // txtName
            // 
            txtName.Location = new System.Drawing.Point(83, 19);
            txtName.MaxLength = 17;
            txtName.Name = "txtName";
            txtName.Size = new System.Drawing.Size(172, 23);
            txtName.TabIndex = 0;
            txtName.Text = "Washer1";
            // 
            // label21
            // 
            label21.AutoSize = true;
            label21.Location = new System.Drawing.Point(264, 235);
            label21.Name = "label21";
            label21.Size = new System.Drawing.Size(124, 15);
            label21.TabIndex = 21;
            label21.Text = "VSS Fast Trigger Value:";
            // 
            // cmbFastModeControlType
            // 
            cmbFastModeControlType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbFastModeControlType.FormattingEnabled = true;
            cmbFastModeControlType.Items.AddRange(new object[] { "No Pullup", "Pullup (5V 1K)", "Pulldown (GND 1K)" });
            cmbFastModeControlType.Location = new System.Drawing.Point(83, 54);
            cmbFastModeControlType.Name = "cmbFastModeControlType";
            cmbFastModeControlType.Size = new System.Drawing.Size(127, 23);
            cmbFastModeControlType.TabIndex = 2;
            // 
            // label18
            // 
            label18.AutoSize = true;
            label18.Location = new System.Drawing.Point(52, 198);
            label18.Name = "label18";
            label18.Size = new System.Drawing.Size(111, 15);
            label18.TabIndex = 31;
            label18.Text = "Washer Spray Time:";
            label18.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label23
            // 
            label23.AutoSize = true;
            label23.Location = new System.Drawing.Point(12, 57);
            label23.Name = "label23";
            label23.Size = new System.Drawing.Size(65, 15);
            label23.TabIndex = 21;
            label23.Text = "Fast Mode:";
            // 
            // label19
            // 
            label19.AutoSize = true;
            label19.Location = new System.Drawing.Point(66, 91);
            label19.Name = "label19";
            label19.Size = new System.Drawing.Size(93, 15);
            label19.TabIndex = 21;
            label19.Text = "Fast Mode Duty:";
            // 
            // label22
            // 
            label22.AutoSize = true;
            label22.Location = new System.Drawing.Point(62, 120);
            label22.Name = "label22";
            label22.Size = new System.Drawing.Size(97, 15);
            label22.TabIndex = 32;
            label22.Text = "Slow Mode Duty:";
            // 
            // numBrakingStartDelay
            // 
            numBrakingStartDelay.Increment = new decimal(new int[] { 100, 0, 0, 0 });
            numBrakingStartDelay.Location = new System.Drawing.Point(355, 320);
            numBrakingStartDelay.Maximum = new decimal(new int[] { 8000, 0, 0, 0 });
            numBrakingStartDelay.Name = "numBrakingStartDelay";
            numBrakingStartDelay.Size = new System.Drawing.Size(68, 23);
            numBrakingStartDelay.TabIndex = 26;
            numBrakingStartDelay.Value = new decimal(new int[] { 1000, 0, 0, 0 });
            // 
            // chkRunTillPark
            // 
            chkRunTillPark.AutoSize = true;
            chkRunTillPark.Location = new System.Drawing.Point(49, 320);
            chkRunTillPark.Name = "chkRunTillPark";
            chkRunTillPark.Size = new System.Drawing.Size(141, 19);
            chkRunTillPark.TabIndex = 21;
            chkRunTillPark.Text = "Run Until Park Trigger";
            chkRunTillPark.UseVisualStyleBackColor = true;
            // 
            // chkBraking
            // 
            chkBraking.AutoSize = true;
            chkBraking.Location = new System.Drawing.Point(310, 298);
            chkBraking.Name = "chkBraking";
            chkBraking.Size = new System.Drawing.Size(104, 19);
            chkBraking.TabIndex = 23;
            chkBraking.Text = "Enable Braking";
            chkBraking.UseVisualStyleBackColor = true;
            // 
            // label14
            // 
            label14.AutoSize = true;
            label14.Location = new System.Drawing.Point(429, 322);
            label14.Name = "label14";
            label14.Size = new System.Drawing.Size(52, 15);
            label14.TabIndex = 24;
            label14.Text = "millisecs";
            label14.Click += label14_Click;
            // 
            // label15
            // 
            label15.AutoSize = true;
            label15.Location = new System.Drawing.Point(252, 322);
            label15.Name = "label15";
            label15.Size = new System.Drawing.Size(98, 15);
            label15.TabIndex = 25;
            label15.Text = "Brake Start Delay:";
            label15.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // numWashWipeTimeWashers
            // 
            numWashWipeTimeWashers.DecimalPlaces = 1;
            numWashWipeTimeWashers.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            numWashWipeTimeWashers.Location = new System.Drawing.Point(170, 197);
            numWashWipeTimeWashers.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            numWashWipeTimeWashers.Name = "numWashWipeTimeWashers";
            numWashWipeTimeWashers.Size = new System.Drawing.Size(48, 23);
            numWashWipeTimeWashers.TabIndex = 30;
            numWashWipeTimeWashers.Value = new decimal(new int[] { 10, 0, 0, 0 });
            // 
            // numFastModeDriveDuty
            // 
            numFastModeDriveDuty.Location = new System.Drawing.Point(161, 89);
            numFastModeDriveDuty.Name = "numFastModeDriveDuty";
            numFastModeDriveDuty.Size = new System.Drawing.Size(48, 23);
            numFastModeDriveDuty.TabIndex = 22;
            numFastModeDriveDuty.Value = new decimal(new int[] { 100, 0, 0, 0 });
            numFastModeDriveDuty.ValueChanged += numFastModeDriveDuty_ValueChanged;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            label2.Location = new System.Drawing.Point(83, 302);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(52, 15);
            label2.TabIndex = 27;
            label2.Text = "Parking:";
            label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            label5.Location = new System.Drawing.Point(318, 213);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(202, 15);
            label5.TabIndex = 27;
            label5.Text = "Speed Sensor/Rain Sensor Settings";
            label5.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            label7.Location = new System.Drawing.Point(333, 151);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(130, 15);
            label7.TabIndex = 27;
            label7.Text = "Intermittent Settings:";
            label7.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new System.Drawing.Point(310, 171);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(122, 15);
            label6.TabIndex = 29;
            label6.Text = "Delay Between Wipes:";
            label6.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label16
            // 
            label16.AutoSize = true;
            label16.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            label16.Location = new System.Drawing.Point(67, 151);
            label16.Name = "label16";
            label16.Size = new System.Drawing.Size(105, 15);
            label16.TabIndex = 27;
            label16.Text = "Wash/Wipe Time:";
            label16.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // numIntermittentDelayTime
            // 
            numIntermittentDelayTime.DecimalPlaces = 1;
            numIntermittentDelayTime.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            numIntermittentDelayTime.Location = new System.Drawing.Point(436, 169);
            numIntermittentDelayTime.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            numIntermittentDelayTime.Minimum = new decimal(new int[] { 5, 0, 0, 65536 });
            numIntermittentDelayTime.Name = "numIntermittentDelayTime";
            numIntermittentDelayTime.Size = new System.Drawing.Size(48, 23);
            numIntermittentDelayTime.TabIndex = 28;
            numIntermittentDelayTime.Value = new decimal(new int[] { 5, 0, 0, 0 });
            // 
            // label17
            // 
            label17.AutoSize = true;
            label17.Location = new System.Drawing.Point(6, 171);
            label17.Name = "label17";
            label17.Size = new System.Drawing.Size(158, 15);
            label17.TabIndex = 29;
            label17.Text = "Wiper (fast) Activation Time:";
            label17.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // numWashWipeTimeWipers
            // 
            numWashWipeTimeWipers.DecimalPlaces = 1;
            numWashWipeTimeWipers.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            numWashWipeTimeWipers.Location = new System.Drawing.Point(170, 169);
            numWashWipeTimeWipers.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            numWashWipeTimeWipers.Name = "numWashWipeTimeWipers";
            numWashWipeTimeWipers.Size = new System.Drawing.Size(48, 23);
            numWashWipeTimeWipers.TabIndex = 28;
            numWashWipeTimeWipers.Value = new decimal(new int[] { 10, 0, 0, 0 });
            numWashWipeTimeWipers.ValueChanged += numWashWipeTimeWipers_ValueChanged;
            // 
            // btnHelp
            // 
            btnHelp.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnHelp.Location = new System.Drawing.Point(390, 376);
            btnHelp.Name = "btnHelp";
            btnHelp.Size = new System.Drawing.Size(75, 33);
            btnHelp.TabIndex = 13;
            btnHelp.Text = "Help";
            btnHelp.UseVisualStyleBackColor = true;
            btnHelp.Click += btnHelp_Click;
            // 
            // frmWizWiperModule
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(637, 421);
            Controls.Add(btnCancel);
            Controls.Add(btnHelp);
            Controls.Add(btnFinish);
            Controls.Add(groupBox1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            MinimumSize = new System.Drawing.Size(637, 421);
            Name = "frmWizWiperModule";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Wiper Wizard";
            FormClosing += frmWizWiperModule_FormClosing;
            Load += frmWizWiperModule_Load;
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)numPostWashWipeCount).EndInit();
            ((System.ComponentModel.ISupportInitialize)numPostWashWipeDelay).EndInit();
            ((System.ComponentModel.ISupportInitialize)numRainVolumeForFast).EndInit();
            ((System.ComponentModel.ISupportInitialize)numSlowModeDriveDuty).EndInit();
            ((System.ComponentModel.ISupportInitialize)numBrakingStartDelay).EndInit();
            ((System.ComponentModel.ISupportInitialize)numWashWipeTimeWashers).EndInit();
            ((System.ComponentModel.ISupportInitialize)numFastModeDriveDuty).EndInit();
            ((System.ComponentModel.ISupportInitialize)numIntermittentDelayTime).EndInit();
            ((System.ComponentModel.ISupportInitialize)numWashWipeTimeWipers).EndInit();
            ResumeLayout(false);
        }

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnFinish;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox cmbFastModeControlType;
        private System.Windows.Forms.Label label1;
        public System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.CheckBox chkBraking;
        private System.Windows.Forms.CheckBox chkRunTillPark;
        private System.Windows.Forms.NumericUpDown numBrakingStartDelay;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.NumericUpDown numWashWipeTimeWashers;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.NumericUpDown numWashWipeTimeWipers;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.NumericUpDown numFastModeDriveDuty;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.NumericUpDown numRainVolumeForFast;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.TextBox txtVSSForHigh;
        private System.Windows.Forms.NumericUpDown numSlowModeDriveDuty;
        private System.Windows.Forms.Label lblFieldInfo;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown numPostWashWipeCount;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown numPostWashWipeDelay;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.NumericUpDown numIntermittentDelayTime;
        private System.Windows.Forms.Button btnHelp;
    }
}
