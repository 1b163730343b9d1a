namespace EVLAZA.UI.CircuitBuilder
{
    using EVLAZA.PDMObjects.Pins;

    partial class frmCBBlinkers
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
            this.lblName = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.grpSwitches = new System.Windows.Forms.GroupBox();
            this.pnlWiring = new System.Windows.Forms.Panel();
            this.radWiredToGround = new System.Windows.Forms.RadioButton();
            this.radWiredTo12V = new System.Windows.Forms.RadioButton();
            this.pnlHazardType = new System.Windows.Forms.Panel();
            this.radHazardToggle = new System.Windows.Forms.RadioButton();
            this.radHazardLatching = new System.Windows.Forms.RadioButton();
            this.grpTiming = new System.Windows.Forms.GroupBox();
            this.lblBlinkOn = new System.Windows.Forms.Label();
            this.numBlinkOn = new System.Windows.Forms.NumericUpDown();
            this.lblBlinkOff = new System.Windows.Forms.Label();
            this.numBlinkOff = new System.Windows.Forms.NumericUpDown();
            this.chkFastOnFault = new System.Windows.Forms.CheckBox();
            this.lblBulbFailCurrent = new System.Windows.Forms.Label();
            this.numBulbFailCurrent = new System.Windows.Forms.NumericUpDown();
            this.grpOutputs = new System.Windows.Forms.GroupBox();
            this.lblLampCurrent = new System.Windows.Forms.Label();
            this.numLampCurrent = new System.Windows.Forms.NumericUpDown();
            this.btnCreate = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.grpSwitches.SuspendLayout();
            this.grpTiming.SuspendLayout();
            this.grpOutputs.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numBlinkOn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numBlinkOff)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numBulbFailCurrent)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numLampCurrent)).BeginInit();
            this.SuspendLayout();
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Location = new System.Drawing.Point(12, 15);
            this.lblName.Name = "lblName";
            this.lblName.Text = "Circuit Name:";
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(110, 12);
            this.txtName.MaxLength = 17;
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(200, 23);
            // 
            // grpSwitches
            // 
            this.grpSwitches.Controls.Add(this.pnlWiring);
            this.grpSwitches.Controls.Add(this.pnlHazardType);
            this.grpSwitches.Location = new System.Drawing.Point(12, 45);
            this.grpSwitches.Name = "grpSwitches";
            this.grpSwitches.Size = new System.Drawing.Size(460, 190);
            this.grpSwitches.Text = "Step 1: Indicator and hazard switches";
            this.pinLeftSwitch = new CBPinRow(this.grpSwitches, "Left switch pin:", PDMPinsType.AnalogInput, 12, 22, WizardUsedPinList);
            this.pinRightSwitch = new CBPinRow(this.grpSwitches, "Right switch pin:", PDMPinsType.AnalogInput, 12, 56, WizardUsedPinList);
            this.pinHazardSwitch = new CBPinRow(this.grpSwitches, "Hazard switch (optional):", PDMPinsType.AnalogInput, 12, 90, WizardUsedPinList);
            // 
            // pnlWiring
            // 
            this.pnlWiring.Controls.Add(this.radWiredToGround);
            this.pnlWiring.Controls.Add(this.radWiredTo12V);
            this.pnlWiring.Location = new System.Drawing.Point(6, 122);
            this.pnlWiring.Name = "pnlWiring";
            this.pnlWiring.Size = new System.Drawing.Size(440, 30);
            // 
            // radWiredToGround
            // 
            this.radWiredToGround.AutoSize = true;
            this.radWiredToGround.Checked = true;
            this.radWiredToGround.Location = new System.Drawing.Point(6, 6);
            this.radWiredToGround.Name = "radWiredToGround";
            this.radWiredToGround.Text = "Switches wired to ground";
            // 
            // radWiredTo12V
            // 
            this.radWiredTo12V.AutoSize = true;
            this.radWiredTo12V.Location = new System.Drawing.Point(194, 6);
            this.radWiredTo12V.Name = "radWiredTo12V";
            this.radWiredTo12V.Text = "Switches wired to +12V";
            // 
            // pnlHazardType
            // 
            this.pnlHazardType.Controls.Add(this.radHazardToggle);
            this.pnlHazardType.Controls.Add(this.radHazardLatching);
            this.pnlHazardType.Location = new System.Drawing.Point(6, 152);
            this.pnlHazardType.Name = "pnlHazardType";
            this.pnlHazardType.Size = new System.Drawing.Size(440, 30);
            // 
            // radHazardToggle
            // 
            this.radHazardToggle.AutoSize = true;
            this.radHazardToggle.Checked = true;
            this.radHazardToggle.Location = new System.Drawing.Point(6, 6);
            this.radHazardToggle.Name = "radHazardToggle";
            this.radHazardToggle.Text = "Hazard push button";
            // 
            // radHazardLatching
            // 
            this.radHazardLatching.AutoSize = true;
            this.radHazardLatching.Location = new System.Drawing.Point(194, 6);
            this.radHazardLatching.Name = "radHazardLatching";
            this.radHazardLatching.Text = "Hazard latching switch";
            // 
            // grpTiming
            // 
            this.grpTiming.Controls.Add(this.lblBlinkOn);
            this.grpTiming.Controls.Add(this.numBlinkOn);
            this.grpTiming.Controls.Add(this.lblBlinkOff);
            this.grpTiming.Controls.Add(this.numBlinkOff);
            this.grpTiming.Controls.Add(this.chkFastOnFault);
            this.grpTiming.Controls.Add(this.lblBulbFailCurrent);
            this.grpTiming.Controls.Add(this.numBulbFailCurrent);
            this.grpTiming.Location = new System.Drawing.Point(12, 245);
            this.grpTiming.Name = "grpTiming";
            this.grpTiming.Size = new System.Drawing.Size(460, 95);
            this.grpTiming.Text = "Step 2: Flashing";
            // 
            // lblBlinkOn
            // 
            this.lblBlinkOn.AutoSize = true;
            this.lblBlinkOn.Location = new System.Drawing.Point(12, 27);
            this.lblBlinkOn.Name = "lblBlinkOn";
            this.lblBlinkOn.Text = "On time (s):";
            // 
            // numBlinkOn
            // 
            this.numBlinkOn.DecimalPlaces = 2;
            this.numBlinkOn.Increment = new decimal(new int[] { 5, 0, 0, 131072 });
            this.numBlinkOn.Location = new System.Drawing.Point(110, 24);
            this.numBlinkOn.Maximum = new decimal(new int[] { 5, 0, 0, 0 });
            this.numBlinkOn.Minimum = new decimal(new int[] { 5, 0, 0, 131072 });
            this.numBlinkOn.Name = "numBlinkOn";
            this.numBlinkOn.Size = new System.Drawing.Size(70, 23);
            this.numBlinkOn.Value = new decimal(new int[] { 5, 0, 0, 65536 });
            // 
            // lblBlinkOff
            // 
            this.lblBlinkOff.AutoSize = true;
            this.lblBlinkOff.Location = new System.Drawing.Point(240, 27);
            this.lblBlinkOff.Name = "lblBlinkOff";
            this.lblBlinkOff.Text = "Off time (s):";
            // 
            // numBlinkOff
            // 
            this.numBlinkOff.DecimalPlaces = 2;
            this.numBlinkOff.Increment = new decimal(new int[] { 5, 0, 0, 131072 });
            this.numBlinkOff.Location = new System.Drawing.Point(330, 24);
            this.numBlinkOff.Maximum = new decimal(new int[] { 5, 0, 0, 0 });
            this.numBlinkOff.Minimum = new decimal(new int[] { 5, 0, 0, 131072 });
            this.numBlinkOff.Name = "numBlinkOff";
            this.numBlinkOff.Size = new System.Drawing.Size(70, 23);
            this.numBlinkOff.Value = new decimal(new int[] { 5, 0, 0, 65536 });
            // 
            // chkFastOnFault
            // 
            this.chkFastOnFault.AutoSize = true;
            this.chkFastOnFault.Checked = true;
            this.chkFastOnFault.Location = new System.Drawing.Point(12, 60);
            this.chkFastOnFault.Name = "chkFastOnFault";
            this.chkFastOnFault.Text = "Flash fast on bulb failure below";
            // 
            // lblBulbFailCurrent
            // 
            this.lblBulbFailCurrent.AutoSize = true;
            this.lblBulbFailCurrent.Location = new System.Drawing.Point(330, 62);
            this.lblBulbFailCurrent.Name = "lblBulbFailCurrent";
            this.lblBulbFailCurrent.Text = "A";
            // 
            // numBulbFailCurrent
            // 
            this.numBulbFailCurrent.DecimalPlaces = 1;
            this.numBulbFailCurrent.Location = new System.Drawing.Point(250, 58);
            this.numBulbFailCurrent.Maximum = new decimal(new int[] { 25, 0, 0, 0 });
            this.numBulbFailCurrent.Name = "numBulbFailCurrent";
            this.numBulbFailCurrent.Size = new System.Drawing.Size(70, 23);
            this.numBulbFailCurrent.Value = new decimal(new int[] { 3, 0, 0, 0 });
            // 
            // grpOutputs
            // 
            this.grpOutputs.Controls.Add(this.lblLampCurrent);
            this.grpOutputs.Controls.Add(this.numLampCurrent);
            this.grpOutputs.Location = new System.Drawing.Point(12, 350);
            this.grpOutputs.Name = "grpOutputs";
            this.grpOutputs.Size = new System.Drawing.Size(460, 130);
            this.grpOutputs.Text = "Step 3: Lamp outputs";
            this.pinLeftOut = new CBPinRow(this.grpOutputs, "Left lamps output pin:", PDMPinsType.PowerOutput, 12, 22, WizardUsedPinList);
            this.pinRightOut = new CBPinRow(this.grpOutputs, "Right lamps output pin:", PDMPinsType.PowerOutput, 12, 56, WizardUsedPinList);
            // 
            // lblLampCurrent
            // 
            this.lblLampCurrent.AutoSize = true;
            this.lblLampCurrent.Location = new System.Drawing.Point(12, 97);
            this.lblLampCurrent.Name = "lblLampCurrent";
            this.lblLampCurrent.Text = "Lamp current per side (A):";
            // 
            // numLampCurrent
            // 
            this.numLampCurrent.Location = new System.Drawing.Point(162, 94);
            this.numLampCurrent.Maximum = new decimal(new int[] { 25, 0, 0, 0 });
            this.numLampCurrent.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numLampCurrent.Name = "numLampCurrent";
            this.numLampCurrent.Size = new System.Drawing.Size(80, 23);
            this.numLampCurrent.Value = new decimal(new int[] { 5, 0, 0, 0 });
            // 
            // btnCreate
            // 
            this.btnCreate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCreate.Location = new System.Drawing.Point(316, 490);
            this.btnCreate.Name = "btnCreate";
            this.btnCreate.Size = new System.Drawing.Size(75, 30);
            this.btnCreate.Text = "Create";
            this.btnCreate.UseVisualStyleBackColor = true;
            this.btnCreate.Click += new System.EventHandler(this.btnCreate_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(397, 490);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 30);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // frmCBBlinkers
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(484, 530);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.grpSwitches);
            this.Controls.Add(this.grpTiming);
            this.Controls.Add(this.grpOutputs);
            this.Controls.Add(this.btnCreate);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmCBBlinkers";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Blinker Circuit Builder";
            this.Load += new System.EventHandler(this.frmCBBlinkers_Load);
            this.grpSwitches.ResumeLayout(false);
            this.grpSwitches.PerformLayout();
            this.grpTiming.ResumeLayout(false);
            this.grpTiming.PerformLayout();
            this.grpOutputs.ResumeLayout(false);
            this.grpOutputs.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numBlinkOn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numBlinkOff)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numBulbFailCurrent)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numLampCurrent)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.GroupBox grpSwitches;
        private System.Windows.Forms.Panel pnlWiring;
        private System.Windows.Forms.RadioButton radWiredToGround;
        private System.Windows.Forms.RadioButton radWiredTo12V;
        private System.Windows.Forms.Panel pnlHazardType;
        private System.Windows.Forms.RadioButton radHazardToggle;
        private System.Windows.Forms.RadioButton radHazardLatching;
        private System.Windows.Forms.GroupBox grpTiming;
        private System.Windows.Forms.Label lblBlinkOn;
        private System.Windows.Forms.NumericUpDown numBlinkOn;
        private System.Windows.Forms.Label lblBlinkOff;
        private System.Windows.Forms.NumericUpDown numBlinkOff;
        private System.Windows.Forms.CheckBox chkFastOnFault;
        private System.Windows.Forms.Label lblBulbFailCurrent;
        private System.Windows.Forms.NumericUpDown numBulbFailCurrent;
        private System.Windows.Forms.GroupBox grpOutputs;
        private System.Windows.Forms.Label lblLampCurrent;
        private System.Windows.Forms.NumericUpDown numLampCurrent;
        private System.Windows.Forms.Button btnCreate;
        private System.Windows.Forms.Button btnCancel;
    }
}
