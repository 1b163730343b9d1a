namespace EVLAZA.Wizards
{
    partial class frmWizPowerOutput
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
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnFinish = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkAllowInAccMode = new System.Windows.Forms.CheckBox();
            this.chkAllowOnIgnOff = new System.Windows.Forms.CheckBox();
            this.lblPWMHint = new System.Windows.Forms.Label();
            this.numPWMFreq = new System.Windows.Forms.NumericUpDown();
            this.lblPWMFreq = new System.Windows.Forms.Label();
            this.lblPWMFreqH = new System.Windows.Forms.Label();
            this.numPWMMaxScale = new System.Windows.Forms.NumericUpDown();
            this.numFixedPWMDuty = new System.Windows.Forms.NumericUpDown();
            this.lblPWMMaxScale = new System.Windows.Forms.Label();
            this.lblPWMFixedDuty = new System.Windows.Forms.Label();
            this.numSoftStartTime = new System.Windows.Forms.NumericUpDown();
            this.label12 = new System.Windows.Forms.Label();
            this.numInrushTime = new System.Windows.Forms.NumericUpDown();
            this.numRetryInterval = new System.Windows.Forms.NumericUpDown();
            this.picPOGraph = new System.Windows.Forms.PictureBox();
            this.numRetryAttempts = new System.Windows.Forms.NumericUpDown();
            this.label11 = new System.Windows.Forms.Label();
            this.numInrushCurrent = new System.Windows.Forms.NumericUpDown();
            this.label10 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.numMinCurrent = new System.Windows.Forms.NumericUpDown();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.cmbPOMode = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.numFuseCurrent = new System.Windows.Forms.NumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            this.cmbPOType = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.lblSelectedPinInfo = new System.Windows.Forms.Label();
            this.btnSelectPin = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.picHeaderView = new System.Windows.Forms.PictureBox();
            this.btnHelp = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numPWMFreq)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPWMMaxScale)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numFixedPWMDuty)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSoftStartTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numInrushTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numRetryInterval)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picPOGraph)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numRetryAttempts)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numInrushCurrent)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMinCurrent)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numFuseCurrent)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picHeaderView)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(601, 556);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 33);
            this.btnCancel.TabIndex = 11;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnFinish
            // 
            this.btnFinish.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFinish.Location = new System.Drawing.Point(520, 556);
            this.btnFinish.Name = "btnFinish";
            this.btnFinish.Size = new System.Drawing.Size(75, 33);
            this.btnFinish.TabIndex = 10;
            this.btnFinish.Text = "Finish";
            this.btnFinish.UseVisualStyleBackColor = true;
            this.btnFinish.Click += new System.EventHandler(this.btnFinish_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chkAllowInAccMode);
            this.groupBox1.Controls.Add(this.chkAllowOnIgnOff);
            this.groupBox1.Controls.Add(this.lblPWMHint);
            this.groupBox1.Controls.Add(this.numPWMFreq);
            this.groupBox1.Controls.Add(this.lblPWMFreq);
            this.groupBox1.Controls.Add(this.lblPWMFreqH);
            this.groupBox1.Controls.Add(this.numPWMMaxScale);
            this.groupBox1.Controls.Add(this.numFixedPWMDuty);
            this.groupBox1.Controls.Add(this.lblPWMMaxScale);
            this.groupBox1.Controls.Add(this.lblPWMFixedDuty);
            this.groupBox1.Controls.Add(this.numSoftStartTime);
            this.groupBox1.Controls.Add(this.label12);
            this.groupBox1.Controls.Add(this.numInrushTime);
            this.groupBox1.Controls.Add(this.numRetryInterval);
            this.groupBox1.Controls.Add(this.picPOGraph);
            this.groupBox1.Controls.Add(this.numRetryAttempts);
            this.groupBox1.Controls.Add(this.label11);
            this.groupBox1.Controls.Add(this.numInrushCurrent);
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Controls.Add(this.label13);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.numMinCurrent);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.cmbPOMode);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.numFuseCurrent);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.cmbPOType);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.lblSelectedPinInfo);
            this.groupBox1.Controls.Add(this.btnSelectPin);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.txtName);
            this.groupBox1.ForeColor = System.Drawing.Color.Black;
            this.groupBox1.Location = new System.Drawing.Point(12, 209);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(666, 341);
            this.groupBox1.TabIndex = 9;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Settings";
            // 
            // chkAllowInAccMode
            // 
            this.chkAllowInAccMode.AutoSize = true;
            this.chkAllowInAccMode.Checked = true;
            this.chkAllowInAccMode.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAllowInAccMode.Location = new System.Drawing.Point(22, 307);
            this.chkAllowInAccMode.Name = "chkAllowInAccMode";
            this.chkAllowInAccMode.Size = new System.Drawing.Size(159, 19);
            this.chkAllowInAccMode.TabIndex = 12;
            this.chkAllowInAccMode.Text = "Allow In Accessory Mode";
            this.chkAllowInAccMode.UseVisualStyleBackColor = true;
            // 
            // chkAllowOnIgnOff
            // 
            this.chkAllowOnIgnOff.AutoSize = true;
            this.chkAllowOnIgnOff.Location = new System.Drawing.Point(22, 282);
            this.chkAllowOnIgnOff.Name = "chkAllowOnIgnOff";
            this.chkAllowOnIgnOff.Size = new System.Drawing.Size(256, 19);
            this.chkAllowOnIgnOff.TabIndex = 12;
            this.chkAllowOnIgnOff.Text = "Allow Power Output even with Ignition Off?";
            this.chkAllowOnIgnOff.UseVisualStyleBackColor = true;
            this.chkAllowOnIgnOff.CheckedChanged += new System.EventHandler(this.chkAllowOnIgnOff_CheckedChanged);
            // 
            // lblPWMHint
            // 
            this.lblPWMHint.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPWMHint.Location = new System.Drawing.Point(261, 249);
            this.lblPWMHint.Name = "lblPWMHint";
            this.lblPWMHint.Size = new System.Drawing.Size(399, 30);
            this.lblPWMHint.TabIndex = 26;
            // 
            // numPWMFreq
            // 
            this.numPWMFreq.Increment = new decimal(new int[] { 100, 0, 0, 0 });
            this.numPWMFreq.Location = new System.Drawing.Point(528, 220);
            this.numPWMFreq.Maximum = new decimal(new int[] { 500, 0, 0, 0 });
            this.numPWMFreq.Minimum = new decimal(new int[] { 10, 0, 0, 0 });
            this.numPWMFreq.Name = "numPWMFreq";
            this.numPWMFreq.Size = new System.Drawing.Size(71, 23);
            this.numPWMFreq.TabIndex = 25;
            this.numPWMFreq.Value = new decimal(new int[] { 100, 0, 0, 0 });
            // 
            // lblPWMFreq
            // 
            this.lblPWMFreq.AutoSize = true;
            this.lblPWMFreq.Location = new System.Drawing.Point(457, 222);
            this.lblPWMFreq.Name = "lblPWMFreq";
            this.lblPWMFreq.Size = new System.Drawing.Size(65, 15);
            this.lblPWMFreq.TabIndex = 24;
            this.lblPWMFreq.Text = "PWM Freq:";
            this.lblPWMFreq.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblPWMFreqH
            // 
            this.lblPWMFreqH.AutoSize = true;
            this.lblPWMFreqH.Location = new System.Drawing.Point(605, 222);
            this.lblPWMFreqH.Name = "lblPWMFreqH";
            this.lblPWMFreqH.Size = new System.Drawing.Size(33, 15);
            this.lblPWMFreqH.TabIndex = 23;
            this.lblPWMFreqH.Text = "hertz";
            this.lblPWMFreqH.Visible = false;
            // 
            // numPWMMaxScale
            // 
            this.numPWMMaxScale.DecimalPlaces = 1;
            this.numPWMMaxScale.Location = new System.Drawing.Point(528, 189);
            this.numPWMMaxScale.Maximum = new decimal(new int[] { 99999, 0, 0, 0 });
            this.numPWMMaxScale.Name = "numPWMMaxScale";
            this.numPWMMaxScale.Size = new System.Drawing.Size(71, 23);
            this.numPWMMaxScale.TabIndex = 22;
            this.numPWMMaxScale.Value = new decimal(new int[] { 100, 0, 0, 0 });
            this.numPWMMaxScale.Visible = false;
            // 
            // numFixedPWMDuty
            // 
            this.numFixedPWMDuty.DecimalPlaces = 1;
            this.numFixedPWMDuty.Location = new System.Drawing.Point(528, 189);
            this.numFixedPWMDuty.Name = "numFixedPWMDuty";
            this.numFixedPWMDuty.Size = new System.Drawing.Size(71, 23);
            this.numFixedPWMDuty.TabIndex = 22;
            this.numFixedPWMDuty.Visible = false;
            // 
            // lblPWMMaxScale
            // 
            this.lblPWMMaxScale.AutoSize = true;
            this.lblPWMMaxScale.Location = new System.Drawing.Point(428, 193);
            this.lblPWMMaxScale.Name = "lblPWMMaxScale";
            this.lblPWMMaxScale.Size = new System.Drawing.Size(94, 15);
            this.lblPWMMaxScale.TabIndex = 21;
            this.lblPWMMaxScale.Text = "PWM Max Scale:";
            this.lblPWMMaxScale.Visible = false;
            // 
            // lblPWMFixedDuty
            // 
            this.lblPWMFixedDuty.AutoSize = true;
            this.lblPWMFixedDuty.Location = new System.Drawing.Point(404, 193);
            this.lblPWMFixedDuty.Name = "lblPWMFixedDuty";
            this.lblPWMFixedDuty.Size = new System.Drawing.Size(118, 15);
            this.lblPWMFixedDuty.TabIndex = 21;
            this.lblPWMFixedDuty.Text = "PWM Fixed Duty (%):";
            this.lblPWMFixedDuty.Visible = false;
            // 
            // numSoftStartTime
            // 
            this.numSoftStartTime.Increment = new decimal(new int[] { 100, 0, 0, 0 });
            this.numSoftStartTime.Location = new System.Drawing.Point(113, 247);
            this.numSoftStartTime.Maximum = new decimal(new int[] { 8000, 0, 0, 0 });
            this.numSoftStartTime.Name = "numSoftStartTime";
            this.numSoftStartTime.Size = new System.Drawing.Size(71, 23);
            this.numSoftStartTime.TabIndex = 20;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(22, 249);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(85, 15);
            this.label12.TabIndex = 19;
            this.label12.Text = "SoftStart Time:";
            this.label12.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // numInrushTime
            // 
            this.numInrushTime.Increment = new decimal(new int[] { 100, 0, 0, 0 });
            this.numInrushTime.Location = new System.Drawing.Point(263, 187);
            this.numInrushTime.Maximum = new decimal(new int[] { 8000, 0, 0, 0 });
            this.numInrushTime.Name = "numInrushTime";
            this.numInrushTime.Size = new System.Drawing.Size(68, 23);
            this.numInrushTime.TabIndex = 18;
            this.numInrushTime.Value = new decimal(new int[] { 1000, 0, 0, 0 });
            this.numInrushTime.ValueChanged += new System.EventHandler(this.numInrushTime_ValueChanged);
            // 
            // numRetryInterval
            // 
            this.numRetryInterval.Increment = new decimal(new int[] { 100, 0, 0, 0 });
            this.numRetryInterval.Location = new System.Drawing.Point(263, 216);
            this.numRetryInterval.Maximum = new decimal(new int[] { 8000, 0, 0, 0 });
            this.numRetryInterval.Name = "numRetryInterval";
            this.numRetryInterval.Size = new System.Drawing.Size(68, 23);
            this.numRetryInterval.TabIndex = 18;
            this.numRetryInterval.Value = new decimal(new int[] { 1000, 0, 0, 0 });
            this.numRetryInterval.ValueChanged += new System.EventHandler(this.numRetryInterval_ValueChanged);
            // 
            // picPOGraph
            // 
            this.picPOGraph.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picPOGraph.Location = new System.Drawing.Point(261, 17);
            this.picPOGraph.Name = "picPOGraph";
            this.picPOGraph.Size = new System.Drawing.Size(399, 156);
            this.picPOGraph.TabIndex = 6;
            this.picPOGraph.TabStop = false;
            // 
            // numRetryAttempts
            // 
            this.numRetryAttempts.Location = new System.Drawing.Point(115, 216);
            this.numRetryAttempts.Maximum = new decimal(new int[] { 3, 0, 0, 0 });
            this.numRetryAttempts.Name = "numRetryAttempts";
            this.numRetryAttempts.Size = new System.Drawing.Size(48, 23);
            this.numRetryAttempts.TabIndex = 18;
            this.numRetryAttempts.Value = new decimal(new int[] { 3, 0, 0, 0 });
            this.numRetryAttempts.ValueChanged += new System.EventHandler(this.numRetryAttempts_ValueChanged);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(337, 191);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(52, 15);
            this.label11.TabIndex = 17;
            this.label11.Text = "millisecs";
            // 
            // numInrushCurrent
            // 
            this.numInrushCurrent.DecimalPlaces = 1;
            this.numInrushCurrent.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.numInrushCurrent.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            this.numInrushCurrent.Location = new System.Drawing.Point(115, 187);
            this.numInrushCurrent.Name = "numInrushCurrent";
            this.numInrushCurrent.Size = new System.Drawing.Size(48, 23);
            this.numInrushCurrent.TabIndex = 18;
            this.numInrushCurrent.Value = new decimal(new int[] { 100, 0, 0, 0 });
            this.numInrushCurrent.ValueChanged += new System.EventHandler(this.numInrushCurrent_ValueChanged);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(178, 191);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(77, 15);
            this.label10.TabIndex = 17;
            this.label10.Text = "Inrush Timer:";
            this.label10.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(190, 249);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(52, 15);
            this.label13.TabIndex = 17;
            this.label13.Text = "millisecs";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(337, 220);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(52, 15);
            this.label9.TabIndex = 17;
            this.label9.Text = "millisecs";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(178, 218);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(79, 15);
            this.label8.TabIndex = 17;
            this.label8.Text = "Retry Interval:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(24, 218);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(85, 15);
            this.label2.TabIndex = 17;
            this.label2.Text = "Retry Attemps:";
            // 
            // numMinCurrent
            // 
            this.numMinCurrent.DecimalPlaces = 1;
            this.numMinCurrent.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.numMinCurrent.Location = new System.Drawing.Point(115, 161);
            this.numMinCurrent.Maximum = new decimal(new int[] { 14, 0, 0, 0 });
            this.numMinCurrent.Name = "numMinCurrent";
            this.numMinCurrent.Size = new System.Drawing.Size(48, 23);
            this.numMinCurrent.TabIndex = 18;
            this.numMinCurrent.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.numMinCurrent.ValueChanged += new System.EventHandler(this.numMinCurrent_ValueChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(4, 189);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(105, 15);
            this.label7.TabIndex = 17;
            this.label7.Text = "Inrush Current (A):";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(13, 163);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(96, 15);
            this.label6.TabIndex = 17;
            this.label6.Text = "Min. Current (A):";
            // 
            // cmbPOMode
            // 
            this.cmbPOMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPOMode.FormattingEnabled = true;
            this.cmbPOMode.Items.AddRange(new object[] {
            "No Pullup",
            "Pullup (5V 1K)",
            "Pulldown (GND 1K)"});
            this.cmbPOMode.Location = new System.Drawing.Point(83, 101);
            this.cmbPOMode.Name = "cmbPOMode";
            this.cmbPOMode.Size = new System.Drawing.Size(101, 23);
            this.cmbPOMode.TabIndex = 16;
            this.cmbPOMode.SelectedIndexChanged += new System.EventHandler(this.cmbPOMode_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(13, 105);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(41, 15);
            this.label4.TabIndex = 15;
            this.label4.Text = "Mode:";
            // 
            // numFuseCurrent
            // 
            this.numFuseCurrent.DecimalPlaces = 1;
            this.numFuseCurrent.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.numFuseCurrent.Location = new System.Drawing.Point(115, 134);
            this.numFuseCurrent.Maximum = new decimal(new int[] { 25, 0, 0, 0 });
            this.numFuseCurrent.Name = "numFuseCurrent";
            this.numFuseCurrent.Size = new System.Drawing.Size(48, 23);
            this.numFuseCurrent.TabIndex = 10;
            this.numFuseCurrent.Value = new decimal(new int[] { 15, 0, 0, 0 });
            this.numFuseCurrent.ValueChanged += new System.EventHandler(this.numFuseCurrent_ValueChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(13, 136);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(96, 15);
            this.label5.TabIndex = 9;
            this.label5.Text = "Fuse Current (A):";
            // 
            // cmbPOType
            // 
            this.cmbPOType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPOType.FormattingEnabled = true;
            this.cmbPOType.Items.AddRange(new object[] {
            "No Pullup",
            "Pullup (5V 1K)",
            "Pulldown (GND 1K)"});
            this.cmbPOType.Location = new System.Drawing.Point(83, 72);
            this.cmbPOType.Name = "cmbPOType";
            this.cmbPOType.Size = new System.Drawing.Size(101, 23);
            this.cmbPOType.TabIndex = 2;
            this.cmbPOType.SelectedIndexChanged += new System.EventHandler(this.cmbPOType_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(13, 76);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(35, 15);
            this.label3.TabIndex = 1;
            this.label3.Text = "Type:";
            // 
            // lblSelectedPinInfo
            // 
            this.lblSelectedPinInfo.AutoSize = true;
            this.lblSelectedPinInfo.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.lblSelectedPinInfo.Location = new System.Drawing.Point(87, 22);
            this.lblSelectedPinInfo.Name = "lblSelectedPinInfo";
            this.lblSelectedPinInfo.Size = new System.Drawing.Size(70, 15);
            this.lblSelectedPinInfo.TabIndex = 2;
            this.lblSelectedPinInfo.Text = "Pin Not Set";
            // 
            // btnSelectPin
            // 
            this.btnSelectPin.ForeColor = System.Drawing.Color.Black;
            this.btnSelectPin.Location = new System.Drawing.Point(6, 17);
            this.btnSelectPin.Name = "btnSelectPin";
            this.btnSelectPin.Size = new System.Drawing.Size(75, 23);
            this.btnSelectPin.TabIndex = 1;
            this.btnSelectPin.Text = "Select Pin";
            this.btnSelectPin.UseVisualStyleBackColor = true;
            this.btnSelectPin.Click += new System.EventHandler(this.btnSelectPin_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 50);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(42, 15);
            this.label1.TabIndex = 1;
            this.label1.Text = "Name:";
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(83, 43);
            this.txtName.MaxLength = 17;
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(172, 23);
            this.txtName.TabIndex = 0;
            this.txtName.Text = "POut#";
            // 
            // picHeaderView
            // 
            this.picHeaderView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.picHeaderView.Location = new System.Drawing.Point(12, 11);
            this.picHeaderView.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.picHeaderView.Name = "picHeaderView";
            this.picHeaderView.Size = new System.Drawing.Size(666, 193);
            this.picHeaderView.TabIndex = 8;
            this.picHeaderView.TabStop = false;
            // 
            // btnHelp
            // 
            this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnHelp.Location = new System.Drawing.Point(440, 556);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(75, 33);
            this.btnHelp.TabIndex = 10;
            this.btnHelp.Text = "Help";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // frmWizPowerOutput
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(688, 601);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnFinish);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.picHeaderView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MinimumSize = new System.Drawing.Size(688, 601);
            this.Name = "frmWizPowerOutput";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Power Output Wizard";
            this.Load += new System.EventHandler(this.frmWizPowerOutput_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numPWMFreq)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPWMMaxScale)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numFixedPWMDuty)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSoftStartTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numInrushTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numRetryInterval)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picPOGraph)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numRetryAttempts)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numInrushCurrent)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMinCurrent)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numFuseCurrent)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picHeaderView)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnFinish;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.NumericUpDown numFuseCurrent;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.PictureBox picPOGraph;
        private System.Windows.Forms.ComboBox cmbPOType;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lblSelectedPinInfo;
        private System.Windows.Forms.Button btnSelectPin;
        private System.Windows.Forms.Label label1;
        public System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.PictureBox picHeaderView;
        private System.Windows.Forms.ComboBox cmbPOMode;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown numRetryAttempts;
        private System.Windows.Forms.NumericUpDown numInrushCurrent;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown numMinCurrent;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.NumericUpDown numSoftStartTime;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.NumericUpDown numInrushTime;
        private System.Windows.Forms.NumericUpDown numRetryInterval;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.NumericUpDown numFixedPWMDuty;
        private System.Windows.Forms.Label lblPWMFixedDuty;
        private System.Windows.Forms.NumericUpDown numPWMMaxScale;
        private System.Windows.Forms.Label lblPWMMaxScale;
        private System.Windows.Forms.NumericUpDown numPWMFreq;
        private System.Windows.Forms.Label lblPWMFreq;
        private System.Windows.Forms.Label lblPWMFreqH;
        private System.Windows.Forms.Label lblPWMHint;
        private System.Windows.Forms.CheckBox chkAllowOnIgnOff;
        private System.Windows.Forms.CheckBox chkAllowInAccMode;
        private System.Windows.Forms.Button btnHelp;
    }
}
