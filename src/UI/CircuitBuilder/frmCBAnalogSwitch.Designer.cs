namespace EVLAZA.UI.CircuitBuilder
{
    partial class frmCBAnalogSwitch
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCBAnalogSwitch));
            this.tabControlWizard = new System.Windows.Forms.TabControl();
            this.tabPageStep1 = new System.Windows.Forms.TabPage();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblStep1Help = new System.Windows.Forms.Label();
            this.grpWiredTriggers = new System.Windows.Forms.GroupBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.radWiredToVoltageInput = new System.Windows.Forms.RadioButton();
            this.radWiredToGround = new System.Windows.Forms.RadioButton();
            this.lblWiredTriggerPin = new System.Windows.Forms.Label();
            this.btnChooseWiredTrigger = new System.Windows.Forms.Button();
            this.tabPageStep2 = new System.Windows.Forms.TabPage();
            this.picTransferThumb = new System.Windows.Forms.PictureBox();
            this.btnConfigureCurve = new System.Windows.Forms.Button();
            this.grpCANMessage = new System.Windows.Forms.GroupBox();
            this.lblOffNote = new System.Windows.Forms.Label();
            this.txtOFFTriggerVal = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtONTriggerVal = new System.Windows.Forms.TextBox();
            this.cmbOFFTrigger = new System.Windows.Forms.ComboBox();
            this.cmbONTrigger = new System.Windows.Forms.ComboBox();
            this.tabPageStep3 = new System.Windows.Forms.TabPage();
            this.panel3 = new System.Windows.Forms.Panel();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.picDualSupplyPins = new System.Windows.Forms.PictureBox();
            this.label3 = new System.Windows.Forms.Label();
            this.lblPumpCurrentInfo = new System.Windows.Forms.Label();
            this.lblOP2Pin = new System.Windows.Forms.Label();
            this.lblOP1Pin = new System.Windows.Forms.Label();
            this.btnOP2 = new System.Windows.Forms.Button();
            this.btnOP1 = new System.Windows.Forms.Button();
            this.numTotalCurrent = new System.Windows.Forms.NumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnBack = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.tabControlWizard.SuspendLayout();
            this.tabPageStep1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.grpWiredTriggers.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.tabPageStep2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picTransferThumb)).BeginInit();
            this.grpCANMessage.SuspendLayout();
            this.tabPageStep3.SuspendLayout();
            this.panel3.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picDualSupplyPins)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numTotalCurrent)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControlWizard
            // 
            this.tabControlWizard.Controls.Add(this.tabPageStep1);
            this.tabControlWizard.Controls.Add(this.tabPageStep2);
            this.tabControlWizard.Controls.Add(this.tabPageStep3);
            this.tabControlWizard.Location = new System.Drawing.Point(0, 2);
            this.tabControlWizard.Name = "tabControlWizard";
            this.tabControlWizard.SelectedIndex = 0;
            this.tabControlWizard.Size = new System.Drawing.Size(788, 293);
            this.tabControlWizard.TabIndex = 16;
            // 
            // tabPageStep1
            // 
            this.tabPageStep1.Controls.Add(this.panel1);
            this.tabPageStep1.Location = new System.Drawing.Point(4, 24);
            this.tabPageStep1.Name = "tabPageStep1";
            this.tabPageStep1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageStep1.Size = new System.Drawing.Size(780, 265);
            this.tabPageStep1.TabIndex = 0;
            this.tabPageStep1.Text = "Step 1";
            this.tabPageStep1.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lblStep1Help);
            this.panel1.Controls.Add(this.grpWiredTriggers);
            this.panel1.Location = new System.Drawing.Point(3, 6);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(775, 254);
            this.panel1.TabIndex = 3;
            // 
            // lblStep1Help
            // 
            this.lblStep1Help.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblStep1Help.Location = new System.Drawing.Point(374, 3);
            this.lblStep1Help.Name = "lblStep1Help";
            this.lblStep1Help.Size = new System.Drawing.Size(391, 235);
            this.lblStep1Help.TabIndex = 7;
            this.lblStep1Help.Text = resources.GetString("lblStep1Help.Text");
            // 
            // grpWiredTriggers
            // 
            this.grpWiredTriggers.Controls.Add(this.groupBox5);
            this.grpWiredTriggers.Controls.Add(this.lblWiredTriggerPin);
            this.grpWiredTriggers.Controls.Add(this.btnChooseWiredTrigger);
            this.grpWiredTriggers.Location = new System.Drawing.Point(9, 3);
            this.grpWiredTriggers.Name = "grpWiredTriggers";
            this.grpWiredTriggers.Size = new System.Drawing.Size(331, 235);
            this.grpWiredTriggers.TabIndex = 5;
            this.grpWiredTriggers.TabStop = false;
            this.grpWiredTriggers.Text = "Analog Source Settings";
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.radWiredToVoltageInput);
            this.groupBox5.Controls.Add(this.radWiredToGround);
            this.groupBox5.Location = new System.Drawing.Point(96, 40);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(229, 180);
            this.groupBox5.TabIndex = 6;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Sensor Wiring";
            // 
            // radWiredToVoltageInput
            // 
            this.radWiredToVoltageInput.AutoSize = true;
            this.radWiredToVoltageInput.Location = new System.Drawing.Point(6, 62);
            this.radWiredToVoltageInput.Name = "radWiredToVoltageInput";
            this.radWiredToVoltageInput.Size = new System.Drawing.Size(155, 34);
            this.radWiredToVoltageInput.TabIndex = 1;
            this.radWiredToVoltageInput.Text = "Voltage Based Sensor\r\n(Sensor Outputs i.e 0-5v)";
            this.radWiredToVoltageInput.UseVisualStyleBackColor = true;
            // 
            // radWiredToGround
            // 
            this.radWiredToGround.AutoSize = true;
            this.radWiredToGround.Checked = true;
            this.radWiredToGround.Location = new System.Drawing.Point(6, 22);
            this.radWiredToGround.Name = "radWiredToGround";
            this.radWiredToGround.Size = new System.Drawing.Size(164, 34);
            this.radWiredToGround.TabIndex = 0;
            this.radWiredToGround.TabStop = true;
            this.radWiredToGround.Text = "PDM -> Sensor -> Ground\r\n(Resistive based Sensor)";
            this.radWiredToGround.UseVisualStyleBackColor = true;
            // 
            // lblWiredTriggerPin
            // 
            this.lblWiredTriggerPin.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.lblWiredTriggerPin.Location = new System.Drawing.Point(3, 89);
            this.lblWiredTriggerPin.Name = "lblWiredTriggerPin";
            this.lblWiredTriggerPin.Size = new System.Drawing.Size(87, 18);
            this.lblWiredTriggerPin.TabIndex = 3;
            this.lblWiredTriggerPin.Text = "PIN NOT SET";
            this.lblWiredTriggerPin.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnChooseWiredTrigger
            // 
            this.btnChooseWiredTrigger.Location = new System.Drawing.Point(6, 122);
            this.btnChooseWiredTrigger.Name = "btnChooseWiredTrigger";
            this.btnChooseWiredTrigger.Size = new System.Drawing.Size(75, 62);
            this.btnChooseWiredTrigger.TabIndex = 0;
            this.btnChooseWiredTrigger.Text = "Choose Input Pin";
            this.btnChooseWiredTrigger.UseVisualStyleBackColor = true;
            this.btnChooseWiredTrigger.Click += new System.EventHandler(this.btnChooseWiredTrigger_Click);
            // 
            // tabPageStep2
            // 
            this.tabPageStep2.Controls.Add(this.picTransferThumb);
            this.tabPageStep2.Controls.Add(this.btnConfigureCurve);
            this.tabPageStep2.Controls.Add(this.grpCANMessage);
            this.tabPageStep2.Location = new System.Drawing.Point(4, 24);
            this.tabPageStep2.Name = "tabPageStep2";
            this.tabPageStep2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageStep2.Size = new System.Drawing.Size(780, 265);
            this.tabPageStep2.TabIndex = 1;
            this.tabPageStep2.Text = "Step 2";
            this.tabPageStep2.UseVisualStyleBackColor = true;
            // 
            // picTransferThumb
            // 
            this.picTransferThumb.Location = new System.Drawing.Point(13, 6);
            this.picTransferThumb.Name = "picTransferThumb";
            this.picTransferThumb.Size = new System.Drawing.Size(482, 215);
            this.picTransferThumb.TabIndex = 10;
            this.picTransferThumb.TabStop = false;
            // 
            // btnConfigureCurve
            // 
            this.btnConfigureCurve.Location = new System.Drawing.Point(157, 227);
            this.btnConfigureCurve.Name = "btnConfigureCurve";
            this.btnConfigureCurve.Size = new System.Drawing.Size(192, 32);
            this.btnConfigureCurve.TabIndex = 9;
            this.btnConfigureCurve.Text = "Configure Sensor Curve";
            this.btnConfigureCurve.UseVisualStyleBackColor = true;
            this.btnConfigureCurve.Click += new System.EventHandler(this.btnConfigureCurve_Click);
            // 
            // grpCANMessage
            // 
            this.grpCANMessage.Controls.Add(this.lblOffNote);
            this.grpCANMessage.Controls.Add(this.txtOFFTriggerVal);
            this.grpCANMessage.Controls.Add(this.label2);
            this.grpCANMessage.Controls.Add(this.txtONTriggerVal);
            this.grpCANMessage.Controls.Add(this.cmbOFFTrigger);
            this.grpCANMessage.Controls.Add(this.cmbONTrigger);
            this.grpCANMessage.Location = new System.Drawing.Point(501, 6);
            this.grpCANMessage.Name = "grpCANMessage";
            this.grpCANMessage.Size = new System.Drawing.Size(273, 215);
            this.grpCANMessage.TabIndex = 8;
            this.grpCANMessage.TabStop = false;
            this.grpCANMessage.Text = "Trigger Levels";
            // 
            // lblOffNote
            // 
            this.lblOffNote.AutoSize = true;
            this.lblOffNote.Location = new System.Drawing.Point(19, 82);
            this.lblOffNote.Name = "lblOffNote";
            this.lblOffNote.Size = new System.Drawing.Size(186, 15);
            this.lblOffNote.TabIndex = 11;
            this.lblOffNote.Text = "Output(s) OFF when Output Value";
            // 
            // txtOFFTriggerVal
            // 
            this.txtOFFTriggerVal.Location = new System.Drawing.Point(146, 100);
            this.txtOFFTriggerVal.Name = "txtOFFTriggerVal";
            this.txtOFFTriggerVal.Size = new System.Drawing.Size(90, 23);
            this.txtOFFTriggerVal.TabIndex = 10;
            this.txtOFFTriggerVal.Text = "2";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(19, 28);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(183, 15);
            this.label2.TabIndex = 8;
            this.label2.Text = "Output(s) ON when Output Value";
            // 
            // txtONTriggerVal
            // 
            this.txtONTriggerVal.Location = new System.Drawing.Point(146, 46);
            this.txtONTriggerVal.Name = "txtONTriggerVal";
            this.txtONTriggerVal.Size = new System.Drawing.Size(90, 23);
            this.txtONTriggerVal.TabIndex = 7;
            this.txtONTriggerVal.Text = "2.5";
            // 
            // cmbOFFTrigger
            // 
            this.cmbOFFTrigger.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbOFFTrigger.Enabled = false;
            this.cmbOFFTrigger.FormattingEnabled = true;
            this.cmbOFFTrigger.Items.AddRange(new object[] {
            "is Equal to",
            "is Greater than",
            "is Less than"});
            this.cmbOFFTrigger.Location = new System.Drawing.Point(19, 100);
            this.cmbOFFTrigger.Name = "cmbOFFTrigger";
            this.cmbOFFTrigger.Size = new System.Drawing.Size(121, 23);
            this.cmbOFFTrigger.TabIndex = 6;
            this.cmbOFFTrigger.SelectedIndexChanged += new System.EventHandler(this.cmbONTrigger_SelectedIndexChanged);
            // 
            // cmbONTrigger
            // 
            this.cmbONTrigger.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbONTrigger.FormattingEnabled = true;
            this.cmbONTrigger.Items.AddRange(new object[] {
            "is Equal to",
            "is Greater than",
            "is Less than"});
            this.cmbONTrigger.Location = new System.Drawing.Point(19, 46);
            this.cmbONTrigger.Name = "cmbONTrigger";
            this.cmbONTrigger.Size = new System.Drawing.Size(121, 23);
            this.cmbONTrigger.TabIndex = 6;
            this.cmbONTrigger.SelectedIndexChanged += new System.EventHandler(this.cmbONTrigger_SelectedIndexChanged);
            // 
            // tabPageStep3
            // 
            this.tabPageStep3.Controls.Add(this.panel3);
            this.tabPageStep3.Location = new System.Drawing.Point(4, 24);
            this.tabPageStep3.Name = "tabPageStep3";
            this.tabPageStep3.Size = new System.Drawing.Size(780, 265);
            this.tabPageStep3.TabIndex = 2;
            this.tabPageStep3.Text = "Step 3";
            this.tabPageStep3.UseVisualStyleBackColor = true;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.groupBox3);
            this.panel3.Location = new System.Drawing.Point(8, 3);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(775, 254);
            this.panel3.TabIndex = 4;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.picDualSupplyPins);
            this.groupBox3.Controls.Add(this.label3);
            this.groupBox3.Controls.Add(this.lblPumpCurrentInfo);
            this.groupBox3.Controls.Add(this.lblOP2Pin);
            this.groupBox3.Controls.Add(this.lblOP1Pin);
            this.groupBox3.Controls.Add(this.btnOP2);
            this.groupBox3.Controls.Add(this.btnOP1);
            this.groupBox3.Controls.Add(this.numTotalCurrent);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Location = new System.Drawing.Point(3, 3);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(307, 226);
            this.groupBox3.TabIndex = 5;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Output Channel(s)";
            // 
            // picDualSupplyPins
            // 
            this.picDualSupplyPins.Image = ((System.Drawing.Image)(resources.GetObject("picDualSupplyPins.Image")));
            this.picDualSupplyPins.Location = new System.Drawing.Point(87, 106);
            this.picDualSupplyPins.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.picDualSupplyPins.Name = "picDualSupplyPins";
            this.picDualSupplyPins.Size = new System.Drawing.Size(133, 46);
            this.picDualSupplyPins.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picDualSupplyPins.TabIndex = 19;
            this.picDualSupplyPins.TabStop = false;
            this.picDualSupplyPins.Visible = false;
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic);
            this.label3.Location = new System.Drawing.Point(6, 52);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(295, 53);
            this.label3.TabIndex = 13;
            this.label3.Text = "Choose the typical current your device will need to operate. Above 25A current, you will use 2x Outputs in parallel.";
            // 
            // lblPumpCurrentInfo
            // 
            this.lblPumpCurrentInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblPumpCurrentInfo.Location = new System.Drawing.Point(87, 158);
            this.lblPumpCurrentInfo.Name = "lblPumpCurrentInfo";
            this.lblPumpCurrentInfo.Size = new System.Drawing.Size(133, 62);
            this.lblPumpCurrentInfo.TabIndex = 18;
            this.lblPumpCurrentInfo.Text = "If your device wil draw over 25A, the second output must be wired to it as well. --->";
            this.lblPumpCurrentInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblPumpCurrentInfo.Visible = false;
            // 
            // lblOP2Pin
            // 
            this.lblOP2Pin.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.lblOP2Pin.Location = new System.Drawing.Point(226, 120);
            this.lblOP2Pin.Name = "lblOP2Pin";
            this.lblOP2Pin.Size = new System.Drawing.Size(75, 35);
            this.lblOP2Pin.TabIndex = 17;
            this.lblOP2Pin.Text = "PIN NOT SET";
            this.lblOP2Pin.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblOP2Pin.Visible = false;
            // 
            // lblOP1Pin
            // 
            this.lblOP1Pin.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.lblOP1Pin.Location = new System.Drawing.Point(6, 120);
            this.lblOP1Pin.Name = "lblOP1Pin";
            this.lblOP1Pin.Size = new System.Drawing.Size(75, 35);
            this.lblOP1Pin.TabIndex = 14;
            this.lblOP1Pin.Text = "PIN NOT SET";
            this.lblOP1Pin.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnOP2
            // 
            this.btnOP2.Location = new System.Drawing.Point(226, 158);
            this.btnOP2.Name = "btnOP2";
            this.btnOP2.Size = new System.Drawing.Size(75, 62);
            this.btnOP2.TabIndex = 16;
            this.btnOP2.Text = "Choose Output Pin";
            this.btnOP2.UseVisualStyleBackColor = true;
            this.btnOP2.Visible = false;
            this.btnOP2.Click += new System.EventHandler(this.btnOP2_Click);
            // 
            // btnOP1
            // 
            this.btnOP1.Location = new System.Drawing.Point(6, 158);
            this.btnOP1.Name = "btnOP1";
            this.btnOP1.Size = new System.Drawing.Size(75, 62);
            this.btnOP1.TabIndex = 13;
            this.btnOP1.Text = "Choose Output Pin";
            this.btnOP1.UseVisualStyleBackColor = true;
            this.btnOP1.Click += new System.EventHandler(this.btnOP1_Click);
            // 
            // numTotalCurrent
            // 
            this.numTotalCurrent.Location = new System.Drawing.Point(102, 24);
            this.numTotalCurrent.Maximum = new decimal(new int[] {
            40,
            0,
            0,
            0});
            this.numTotalCurrent.Minimum = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.numTotalCurrent.Name = "numTotalCurrent";
            this.numTotalCurrent.Size = new System.Drawing.Size(79, 23);
            this.numTotalCurrent.TabIndex = 3;
            this.numTotalCurrent.Value = new decimal(new int[] {
            14,
            0,
            0,
            0});
            this.numTotalCurrent.ValueChanged += new System.EventHandler(this.numTotalCurrent_ValueChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(182, 26);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(38, 15);
            this.label6.TabIndex = 2;
            this.label6.Text = "Amps";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 26);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(90, 15);
            this.label5.TabIndex = 2;
            this.label5.Text = "Typical Current:";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(430, 301);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(114, 34);
            this.btnCancel.TabIndex = 13;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnBack
            // 
            this.btnBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBack.Enabled = false;
            this.btnBack.Location = new System.Drawing.Point(550, 301);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(114, 34);
            this.btnBack.TabIndex = 14;
            this.btnBack.Text = "Previous";
            this.btnBack.UseVisualStyleBackColor = true;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnNext
            // 
            this.btnNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnNext.Location = new System.Drawing.Point(670, 301);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(114, 34);
            this.btnNext.TabIndex = 15;
            this.btnNext.Text = "Next";
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // frmCBAnalogSwitch
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(800, 342);
            this.Controls.Add(this.tabControlWizard);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.btnNext);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MinimumSize = new System.Drawing.Size(800, 342);
            this.Name = "frmCBAnalogSwitch";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Circuit Builder: Analog Switch";
            this.Load += new System.EventHandler(this.frmCBAnalogSwitch_Load);
            this.tabControlWizard.ResumeLayout(false);
            this.tabPageStep1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.grpWiredTriggers.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.tabPageStep2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picTransferThumb)).EndInit();
            this.grpCANMessage.ResumeLayout(false);
            this.grpCANMessage.PerformLayout();
            this.tabPageStep3.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picDualSupplyPins)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numTotalCurrent)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tabControlWizard;
        private System.Windows.Forms.TabPage tabPageStep1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblStep1Help;
        private System.Windows.Forms.GroupBox grpWiredTriggers;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.RadioButton radWiredToVoltageInput;
        private System.Windows.Forms.RadioButton radWiredToGround;
        private System.Windows.Forms.Label lblWiredTriggerPin;
        private System.Windows.Forms.Button btnChooseWiredTrigger;
        private System.Windows.Forms.TabPage tabPageStep2;
        private System.Windows.Forms.GroupBox grpCANMessage;
        private System.Windows.Forms.TabPage tabPageStep3;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.PictureBox picDualSupplyPins;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lblPumpCurrentInfo;
        private System.Windows.Forms.Label lblOP2Pin;
        private System.Windows.Forms.Label lblOP1Pin;
        private System.Windows.Forms.Button btnOP2;
        private System.Windows.Forms.Button btnOP1;
        private System.Windows.Forms.NumericUpDown numTotalCurrent;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnBack;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.Button btnConfigureCurve;
        private System.Windows.Forms.Label lblOffNote;
        private System.Windows.Forms.TextBox txtOFFTriggerVal;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtONTriggerVal;
        private System.Windows.Forms.ComboBox cmbONTrigger;
        private System.Windows.Forms.PictureBox picTransferThumb;
        private System.Windows.Forms.ComboBox cmbOFFTrigger;
    }
}
