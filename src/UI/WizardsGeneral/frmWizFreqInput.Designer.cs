namespace EVLAZA.UI.WizardsGeneral
{
    partial class frmWizFreqInput
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.numTripVoltage = new System.Windows.Forms.NumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            this.cmbTrigDir = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.numFilterLevel = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.cmbPullupMode = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.lblEditHint = new System.Windows.Forms.Label();
            this.picTfrFunction = new System.Windows.Forms.PictureBox();
            this.lblSelectedPinInfo = new System.Windows.Forms.Label();
            this.btnSelectPin = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.btnFinish = new System.Windows.Forms.Button();
            this.picHeaderView = new System.Windows.Forms.PictureBox();
            this.btnHelp = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numTripVoltage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numFilterLevel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picTfrFunction)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picHeaderView)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(603, 417);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 33);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.numTripVoltage);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.cmbTrigDir);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.numFilterLevel);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.cmbPullupMode);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.lblEditHint);
            this.groupBox1.Controls.Add(this.picTfrFunction);
            this.groupBox1.Controls.Add(this.lblSelectedPinInfo);
            this.groupBox1.Controls.Add(this.btnSelectPin);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.txtName);
            this.groupBox1.ForeColor = System.Drawing.Color.Black;
            this.groupBox1.Location = new System.Drawing.Point(12, 199);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(666, 212);
            this.groupBox1.TabIndex = 8;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Fequency Settings";
            this.numTripVoltage.DecimalPlaces = 1;
            this.numTripVoltage.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.numTripVoltage.Location = new System.Drawing.Point(144, 180);
            this.numTripVoltage.Maximum = new decimal(new int[] { 5, 0, 0, 0 });
            this.numTripVoltage.Name = "numTripVoltage";
            this.numTripVoltage.Size = new System.Drawing.Size(40, 23);
            this.numTripVoltage.TabIndex = 18;
            this.numTripVoltage.ValueChanged += new System.EventHandler(this.numTripVoltage_ValueChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(61, 181);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(72, 15);
            this.label5.TabIndex = 17;
            this.label5.Text = "Trig Voltage:";
            // 
            // cmbTrigDir
            // 
            this.cmbTrigDir.FormattingEnabled = true;
            this.cmbTrigDir.Items.AddRange(new object[] {
            "No Pullup",
            "Pullup (5V 1K)",
            "Pulldown (GND 1K)"});
            this.cmbTrigDir.Location = new System.Drawing.Point(87, 150);
            this.cmbTrigDir.Name = "cmbTrigDir";
            this.cmbTrigDir.Size = new System.Drawing.Size(98, 23);
            this.cmbTrigDir.TabIndex = 16;
            this.cmbTrigDir.Text = "Going High";
            this.cmbTrigDir.SelectedIndexChanged += new System.EventHandler(this.cmbTrigDir_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(7, 152);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(64, 15);
            this.label2.TabIndex = 15;
            this.label2.Text = "Trig When:";
            // 
            // numFilterLevel
            // 
            this.numFilterLevel.Location = new System.Drawing.Point(62, 108);
            this.numFilterLevel.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            this.numFilterLevel.Name = "numFilterLevel";
            this.numFilterLevel.Size = new System.Drawing.Size(40, 23);
            this.numFilterLevel.TabIndex = 14;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(20, 110);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(36, 15);
            this.label4.TabIndex = 11;
            this.label4.Text = "Filter:";
            // 
            // cmbPullupMode
            // 
            this.cmbPullupMode.FormattingEnabled = true;
            this.cmbPullupMode.Items.AddRange(new object[] {
            "No Pullup",
            "Pullup (5V 1K)",
            "Pulldown (GND 1K)"});
            this.cmbPullupMode.Location = new System.Drawing.Point(61, 76);
            this.cmbPullupMode.Name = "cmbPullupMode";
            this.cmbPullupMode.Size = new System.Drawing.Size(106, 23);
            this.cmbPullupMode.TabIndex = 13;
            this.cmbPullupMode.Text = "No Pullup";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(13, 80);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(44, 15);
            this.label3.TabIndex = 12;
            this.label3.Text = "Pullup:";
            // 
            // lblEditHint
            // 
            this.lblEditHint.AutoSize = true;
            this.lblEditHint.BackColor = System.Drawing.Color.Black;
            this.lblEditHint.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic);
            this.lblEditHint.ForeColor = System.Drawing.Color.White;
            this.lblEditHint.Location = new System.Drawing.Point(547, 19);
            this.lblEditHint.Name = "lblEditHint";
            this.lblEditHint.Size = new System.Drawing.Size(119, 15);
            this.lblEditHint.TabIndex = 7;
            this.lblEditHint.Text = "Double Click to Edit";
            this.lblEditHint.Visible = false;
            // 
            // picTfrFunction
            // 
            this.picTfrFunction.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picTfrFunction.Location = new System.Drawing.Point(245, 17);
            this.picTfrFunction.Name = "picTfrFunction";
            this.picTfrFunction.Size = new System.Drawing.Size(421, 151);
            this.picTfrFunction.TabIndex = 6;
            this.picTfrFunction.TabStop = false;
            // 
            // lblSelectedPinInfo
            // 
            this.lblSelectedPinInfo.AutoSize = true;
            this.lblSelectedPinInfo.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.lblSelectedPinInfo.Location = new System.Drawing.Point(87, 21);
            this.lblSelectedPinInfo.Name = "lblSelectedPinInfo";
            this.lblSelectedPinInfo.Size = new System.Drawing.Size(78, 15);
            this.lblSelectedPinInfo.TabIndex = 2;
            this.lblSelectedPinInfo.Text = "PIN NOT SET";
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
            this.label1.Location = new System.Drawing.Point(13, 49);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(42, 15);
            this.label1.TabIndex = 1;
            this.label1.Text = "Name:";
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(61, 46);
            this.txtName.MaxLength = 17;
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(172, 23);
            this.txtName.TabIndex = 0;
            this.txtName.Text = "FreqIn#";
            this.txtName.TextChanged += new System.EventHandler(this.txtName_TextChanged);
            // 
            // btnFinish
            // 
            this.btnFinish.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFinish.Location = new System.Drawing.Point(522, 417);
            this.btnFinish.Name = "btnFinish";
            this.btnFinish.Size = new System.Drawing.Size(75, 33);
            this.btnFinish.TabIndex = 7;
            this.btnFinish.Text = "Finish";
            this.btnFinish.UseVisualStyleBackColor = true;
            this.btnFinish.Click += new System.EventHandler(this.btnFinish_Click);
            // 
            // picHeaderView
            // 
            this.picHeaderView.Location = new System.Drawing.Point(12, 12);
            this.picHeaderView.Name = "picHeaderView";
            this.picHeaderView.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.picHeaderView.Size = new System.Drawing.Size(666, 181);
            this.picHeaderView.TabIndex = 6;
            this.picHeaderView.TabStop = false;
            // 
            // btnHelp
            // 
            this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnHelp.Location = new System.Drawing.Point(441, 417);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(75, 33);
            this.btnHelp.TabIndex = 7;
            this.btnHelp.Text = "Help";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // frmWizFreqInput
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(687, 457);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnFinish);
            this.Controls.Add(this.picHeaderView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MinimumSize = new System.Drawing.Size(687, 457);
            this.Name = "frmWizFreqInput";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Frequency Input Wizard";
            this.Load += new System.EventHandler(this.frmWizFreqInput_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numTripVoltage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numFilterLevel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picTfrFunction)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picHeaderView)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label lblEditHint;
        private System.Windows.Forms.PictureBox picTfrFunction;
        private System.Windows.Forms.Label lblSelectedPinInfo;
        private System.Windows.Forms.Button btnSelectPin;
        private System.Windows.Forms.Label label1;
        public System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.Button btnFinish;
        private System.Windows.Forms.PictureBox picHeaderView;
        private System.Windows.Forms.NumericUpDown numTripVoltage;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox cmbTrigDir;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown numFilterLevel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox cmbPullupMode;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnHelp;
    }
}
