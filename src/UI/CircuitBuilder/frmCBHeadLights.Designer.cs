namespace EVLAZA.UI.CircuitBuilder
{
    partial class frmCBHeadLights
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;


        /// <summary>
        /// Clean up any resources being used.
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.tabControlWizard = new System.Windows.Forms.TabControl();
            this.tabPageStep1 = new System.Windows.Forms.TabPage();
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.radTLStG = new System.Windows.Forms.RadioButton();
            this.radTL12V = new System.Windows.Forms.RadioButton();
            this.label9 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.lblHazardTrigger = new System.Windows.Forms.Label();
            this.lblRightTrigger = new System.Windows.Forms.Label();
            this.chkSeperateHazardTrigger = new System.Windows.Forms.CheckBox();
            this.lblLeftTrigger = new System.Windows.Forms.Label();
            this.btnChooseHazardTrigger = new System.Windows.Forms.Button();
            this.btnChooseDippedTrigger = new System.Windows.Forms.Button();
            this.btnChooseSLTrigger = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radTTKeypad = new System.Windows.Forms.RadioButton();
            this.radTTWired = new System.Windows.Forms.RadioButton();
            this.tabPageStep2 = new System.Windows.Forms.TabPage();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.cmbFlashRate = new System.Windows.Forms.ComboBox();
            this.tabPageStep3 = new System.Windows.Forms.TabPage();
            this.panel3 = new System.Windows.Forms.Panel();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.lblRightOP = new System.Windows.Forms.Label();
            this.lblLeftOP = new System.Windows.Forms.Label();
            this.btnChooseRightOP = new System.Windows.Forms.Button();
            this.btnChooseLeftOP = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.chkSepTellTales = new System.Windows.Forms.CheckBox();
            this.numBulbsPerSide = new System.Windows.Forms.NumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            this.radBTLamp = new System.Windows.Forms.RadioButton();
            this.radBTLED = new System.Windows.Forms.RadioButton();
            this.tabControlWizard.SuspendLayout();
            this.tabPageStep1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabPageStep2.SuspendLayout();
            this.panel2.SuspendLayout();
            this.tabPageStep3.SuspendLayout();
            this.panel3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numBulbsPerSide)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControlWizard
            // 
            this.tabControlWizard.Controls.Add(this.tabPageStep1);
            this.tabControlWizard.Controls.Add(this.tabPageStep2);
            this.tabControlWizard.Controls.Add(this.tabPageStep3);
            this.tabControlWizard.Location = new System.Drawing.Point(2, 2);
            this.tabControlWizard.Name = "tabControlWizard";
            this.tabControlWizard.SelectedIndex = 0;
            this.tabControlWizard.Size = new System.Drawing.Size(788, 293);
            this.tabControlWizard.TabIndex = 9;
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
            this.panel1.Controls.Add(this.groupBox5);
            this.panel1.Controls.Add(this.label9);
            this.panel1.Controls.Add(this.groupBox2);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Location = new System.Drawing.Point(3, 6);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(775, 254);
            this.panel1.TabIndex = 3;
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.radTLStG);
            this.groupBox5.Controls.Add(this.radTL12V);
            this.groupBox5.Location = new System.Drawing.Point(195, 12);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(180, 77);
            this.groupBox5.TabIndex = 6;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Triggering Levels";
            // 
            // radTLStG
            // 
            this.radTLStG.AutoSize = true;
            this.radTLStG.Location = new System.Drawing.Point(6, 48);
            this.radTLStG.Name = "radTLStG";
            this.radTLStG.Size = new System.Drawing.Size(176, 19);
            this.radTLStG.TabIndex = 1;
            this.radTLStG.Text = "Switch-To-Ground Triggered";
            this.radTLStG.UseVisualStyleBackColor = true;
            // 
            // radTL12V
            // 
            this.radTL12V.AutoSize = true;
            this.radTL12V.Checked = true;
            this.radTL12V.Location = new System.Drawing.Point(6, 22);
            this.radTL12V.Name = "radTL12V";
            this.radTL12V.Size = new System.Drawing.Size(97, 19);
            this.radTL12V.TabIndex = 0;
            this.radTL12V.TabStop = true;
            this.radTL12V.Text = "12V Triggered";
            this.radTL12V.UseVisualStyleBackColor = true;
            // 
            // label9
            // 
            this.label9.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label9.Location = new System.Drawing.Point(381, 12);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(384, 226);
            this.label9.TabIndex = 7;
            this.label9.Text = "Here you can choose weather you wll be wiring the triggers for the blinkers eithe" +
    "r directly to the PDM Inputs, or, trigger them via a chosen CAN keypad\'s button" +
    ".";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.lblHazardTrigger);
            this.groupBox2.Controls.Add(this.lblRightTrigger);
            this.groupBox2.Controls.Add(this.chkSeperateHazardTrigger);
            this.groupBox2.Controls.Add(this.lblLeftTrigger);
            this.groupBox2.Controls.Add(this.btnChooseHazardTrigger);
            this.groupBox2.Controls.Add(this.btnChooseDippedTrigger);
            this.groupBox2.Controls.Add(this.btnChooseSLTrigger);
            this.groupBox2.Location = new System.Drawing.Point(9, 95);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(255, 143);
            this.groupBox2.TabIndex = 5;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Wired Triggers";
            // 
            // lblHazardTrigger
            // 
            this.lblHazardTrigger.Enabled = false;
            this.lblHazardTrigger.Location = new System.Drawing.Point(167, 49);
            this.lblHazardTrigger.Name = "lblHazardTrigger";
            this.lblHazardTrigger.Size = new System.Drawing.Size(75, 18);
            this.lblHazardTrigger.TabIndex = 8;
            this.lblHazardTrigger.Text = "PIN NOT SET";
            this.lblHazardTrigger.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblRightTrigger
            // 
            this.lblRightTrigger.Location = new System.Drawing.Point(86, 49);
            this.lblRightTrigger.Name = "lblRightTrigger";
            this.lblRightTrigger.Size = new System.Drawing.Size(75, 18);
            this.lblRightTrigger.TabIndex = 7;
            this.lblRightTrigger.Text = "PIN NOT SET";
            this.lblRightTrigger.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // chkSeperateHazardTrigger
            // 
            this.chkSeperateHazardTrigger.AutoSize = true;
            this.chkSeperateHazardTrigger.Location = new System.Drawing.Point(48, 22);
            this.chkSeperateHazardTrigger.Name = "chkSeperateHazardTrigger";
            this.chkSeperateHazardTrigger.Size = new System.Drawing.Size(155, 19);
            this.chkSeperateHazardTrigger.TabIndex = 6;
            this.chkSeperateHazardTrigger.Text = "Seperate Hazard Button?";
            this.chkSeperateHazardTrigger.UseVisualStyleBackColor = true;
            // 
            // lblLeftTrigger
            // 
            this.lblLeftTrigger.Location = new System.Drawing.Point(5, 49);
            this.lblLeftTrigger.Name = "lblLeftTrigger";
            this.lblLeftTrigger.Size = new System.Drawing.Size(75, 18);
            this.lblLeftTrigger.TabIndex = 3;
            this.lblLeftTrigger.Text = "PIN NOT SET";
            this.lblLeftTrigger.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnChooseHazardTrigger
            // 
            this.btnChooseHazardTrigger.Enabled = false;
            this.btnChooseHazardTrigger.Location = new System.Drawing.Point(167, 70);
            this.btnChooseHazardTrigger.Name = "btnChooseHazardTrigger";
            this.btnChooseHazardTrigger.Size = new System.Drawing.Size(75, 62);
            this.btnChooseHazardTrigger.TabIndex = 2;
            this.btnChooseHazardTrigger.Text = "Choose Mains Input Pin";
            this.btnChooseHazardTrigger.UseVisualStyleBackColor = true;
            // 
            // btnChooseDippedTrigger
            // 
            this.btnChooseDippedTrigger.Location = new System.Drawing.Point(86, 70);
            this.btnChooseDippedTrigger.Name = "btnChooseDippedTrigger";
            this.btnChooseDippedTrigger.Size = new System.Drawing.Size(75, 62);
            this.btnChooseDippedTrigger.TabIndex = 1;
            this.btnChooseDippedTrigger.Text = "Choose Dipped Input Pin";
            this.btnChooseDippedTrigger.UseVisualStyleBackColor = true;
            // 
            // btnChooseSLTrigger
            // 
            this.btnChooseSLTrigger.Location = new System.Drawing.Point(5, 70);
            this.btnChooseSLTrigger.Name = "btnChooseSLTrigger";
            this.btnChooseSLTrigger.Size = new System.Drawing.Size(75, 62);
            this.btnChooseSLTrigger.TabIndex = 0;
            this.btnChooseSLTrigger.Text = "Choose SideLight Input Pin";
            this.btnChooseSLTrigger.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radTTKeypad);
            this.groupBox1.Controls.Add(this.radTTWired);
            this.groupBox1.Location = new System.Drawing.Point(9, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(180, 77);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Triggering Type";
            // 
            // radTTKeypad
            // 
            this.radTTKeypad.AutoSize = true;
            this.radTTKeypad.Enabled = false;
            this.radTTKeypad.Location = new System.Drawing.Point(6, 48);
            this.radTTKeypad.Name = "radTTKeypad";
            this.radTTKeypad.Size = new System.Drawing.Size(136, 19);
            this.radTTKeypad.TabIndex = 1;
            this.radTTKeypad.Text = "CAN Keypad Buttons";
            this.radTTKeypad.UseVisualStyleBackColor = true;
            // 
            // radTTWired
            // 
            this.radTTWired.AutoSize = true;
            this.radTTWired.Checked = true;
            this.radTTWired.Location = new System.Drawing.Point(6, 22);
            this.radTTWired.Name = "radTTWired";
            this.radTTWired.Size = new System.Drawing.Size(92, 19);
            this.radTTWired.TabIndex = 0;
            this.radTTWired.TabStop = true;
            this.radTTWired.Text = "Wired Inputs";
            this.radTTWired.UseVisualStyleBackColor = true;
            // 
            // tabPageStep2
            // 
            this.tabPageStep2.Controls.Add(this.panel2);
            this.tabPageStep2.Location = new System.Drawing.Point(4, 24);
            this.tabPageStep2.Name = "tabPageStep2";
            this.tabPageStep2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageStep2.Size = new System.Drawing.Size(780, 265);
            this.tabPageStep2.TabIndex = 1;
            this.tabPageStep2.Text = "Step 2";
            this.tabPageStep2.UseVisualStyleBackColor = true;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.label4);
            this.panel2.Controls.Add(this.cmbFlashRate);
            this.panel2.Location = new System.Drawing.Point(8, 6);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(333, 120);
            this.panel2.TabIndex = 7;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(14, 13);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(102, 15);
            this.label4.TabIndex = 5;
            this.label4.Text = "Blinker Flash Rate:";
            // 
            // cmbFlashRate
            // 
            this.cmbFlashRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFlashRate.FormattingEnabled = true;
            this.cmbFlashRate.Items.AddRange(new object[] {
            "Slow",
            "Medium",
            "Fast",
            "Hyper"});
            this.cmbFlashRate.Location = new System.Drawing.Point(122, 10);
            this.cmbFlashRate.Name = "cmbFlashRate";
            this.cmbFlashRate.Size = new System.Drawing.Size(121, 23);
            this.cmbFlashRate.TabIndex = 6;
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
            this.panel3.Controls.Add(this.groupBox4);
            this.panel3.Controls.Add(this.groupBox3);
            this.panel3.Location = new System.Drawing.Point(8, 3);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(775, 254);
            this.panel3.TabIndex = 4;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.lblRightOP);
            this.groupBox4.Controls.Add(this.lblLeftOP);
            this.groupBox4.Controls.Add(this.btnChooseRightOP);
            this.groupBox4.Controls.Add(this.btnChooseLeftOP);
            this.groupBox4.Location = new System.Drawing.Point(9, 126);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(167, 108);
            this.groupBox4.TabIndex = 4;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Output Connections";
            // 
            // lblRightOP
            // 
            this.lblRightOP.Location = new System.Drawing.Point(86, 19);
            this.lblRightOP.Name = "lblRightOP";
            this.lblRightOP.Size = new System.Drawing.Size(75, 18);
            this.lblRightOP.TabIndex = 7;
            this.lblRightOP.Text = "PIN NOT SET";
            this.lblRightOP.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblLeftOP
            // 
            this.lblLeftOP.Location = new System.Drawing.Point(5, 19);
            this.lblLeftOP.Name = "lblLeftOP";
            this.lblLeftOP.Size = new System.Drawing.Size(75, 18);
            this.lblLeftOP.TabIndex = 3;
            this.lblLeftOP.Text = "PIN NOT SET";
            this.lblLeftOP.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnChooseRightOP
            // 
            this.btnChooseRightOP.Location = new System.Drawing.Point(86, 40);
            this.btnChooseRightOP.Name = "btnChooseRightOP";
            this.btnChooseRightOP.Size = new System.Drawing.Size(75, 62);
            this.btnChooseRightOP.TabIndex = 1;
            this.btnChooseRightOP.Text = "Choose Right Output Pin";
            this.btnChooseRightOP.UseVisualStyleBackColor = true;
            // 
            // btnChooseLeftOP
            // 
            this.btnChooseLeftOP.Location = new System.Drawing.Point(5, 40);
            this.btnChooseLeftOP.Name = "btnChooseLeftOP";
            this.btnChooseLeftOP.Size = new System.Drawing.Size(75, 62);
            this.btnChooseLeftOP.TabIndex = 0;
            this.btnChooseLeftOP.Text = "Choose Left Output Pin";
            this.btnChooseLeftOP.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.chkSepTellTales);
            this.groupBox3.Controls.Add(this.numBulbsPerSide);
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Controls.Add(this.radBTLamp);
            this.groupBox3.Controls.Add(this.radBTLED);
            this.groupBox3.Location = new System.Drawing.Point(9, 12);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(190, 108);
            this.groupBox3.TabIndex = 3;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Bulb Type";
            // 
            // chkSepTellTales
            // 
            this.chkSepTellTales.AutoSize = true;
            this.chkSepTellTales.Enabled = false;
            this.chkSepTellTales.Location = new System.Drawing.Point(10, 84);
            this.chkSepTellTales.Name = "chkSepTellTales";
            this.chkSepTellTales.Size = new System.Drawing.Size(169, 19);
            this.chkSepTellTales.TabIndex = 4;
            this.chkSepTellTales.Text = "Seperate Tell-Tale Outputs?";
            this.chkSepTellTales.UseVisualStyleBackColor = true;
            // 
            // numBulbsPerSide
            // 
            this.numBulbsPerSide.Location = new System.Drawing.Point(96, 52);
            this.numBulbsPerSide.Maximum = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.numBulbsPerSide.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numBulbsPerSide.Name = "numBulbsPerSide";
            this.numBulbsPerSide.Size = new System.Drawing.Size(79, 23);
            this.numBulbsPerSide.TabIndex = 3;
            this.numBulbsPerSide.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 55);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(84, 15);
            this.label5.TabIndex = 2;
            this.label5.Text = "Bulbs Per Side:";
            // 
            // radBTLamp
            // 
            this.radBTLamp.AutoSize = true;
            this.radBTLamp.Checked = true;
            this.radBTLamp.Location = new System.Drawing.Point(10, 22);
            this.radBTLamp.Name = "radBTLamp";
            this.radBTLamp.Size = new System.Drawing.Size(104, 19);
            this.radBTLamp.TabIndex = 1;
            this.radBTLamp.TabStop = true;
            this.radBTLamp.Text = "Filament Lamp";
            this.radBTLamp.UseVisualStyleBackColor = true;
            // 
            // radBTLED
            // 
            this.radBTLED.AutoSize = true;
            this.radBTLED.Location = new System.Drawing.Point(130, 22);
            this.radBTLED.Name = "radBTLED";
            this.radBTLED.Size = new System.Drawing.Size(45, 19);
            this.radBTLED.TabIndex = 0;
            this.radBTLED.Text = "LED";
            this.radBTLED.UseVisualStyleBackColor = true;
            // 
            // frmCBHeadLights
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(1157, 493);
            this.Controls.Add(this.tabControlWizard);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MinimumSize = new System.Drawing.Size(1157, 493);
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "frmCBHeadLights";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Circuit Builder: Headlights";
            this.Load += new System.EventHandler(this.frmCBHeadLights_Load);
            this.tabControlWizard.ResumeLayout(false);
            this.tabPageStep1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabPageStep2.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.tabPageStep3.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numBulbsPerSide)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.ColorDialog colorDialog1;
        private System.Windows.Forms.TabControl tabControlWizard;
        private System.Windows.Forms.TabPage tabPageStep1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.RadioButton radTLStG;
        private System.Windows.Forms.RadioButton radTL12V;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label lblHazardTrigger;
        private System.Windows.Forms.Label lblRightTrigger;
        private System.Windows.Forms.CheckBox chkSeperateHazardTrigger;
        private System.Windows.Forms.Label lblLeftTrigger;
        private System.Windows.Forms.Button btnChooseHazardTrigger;
        private System.Windows.Forms.Button btnChooseDippedTrigger;
        private System.Windows.Forms.Button btnChooseSLTrigger;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radTTKeypad;
        private System.Windows.Forms.RadioButton radTTWired;
        private System.Windows.Forms.TabPage tabPageStep2;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox cmbFlashRate;
        private System.Windows.Forms.TabPage tabPageStep3;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Label lblRightOP;
        private System.Windows.Forms.Label lblLeftOP;
        private System.Windows.Forms.Button btnChooseRightOP;
        private System.Windows.Forms.Button btnChooseLeftOP;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.CheckBox chkSepTellTales;
        private System.Windows.Forms.NumericUpDown numBulbsPerSide;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.RadioButton radBTLamp;
        private System.Windows.Forms.RadioButton radBTLED;
    }
}
