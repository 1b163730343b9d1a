namespace EVLAZA.UI.CircuitBuilder
{
    using EVLAZA.PDMObjects.Pins;

    partial class frmCBFuelPump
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
            this.grpTrigger = new System.Windows.Forms.GroupBox();
            this.radWired = new System.Windows.Forms.RadioButton();
            this.radCAN = new System.Windows.Forms.RadioButton();
            this.pnlWiring = new System.Windows.Forms.Panel();
            this.radWiredToGround = new System.Windows.Forms.RadioButton();
            this.radWiredTo12V = new System.Windows.Forms.RadioButton();
            this.btnChooseCAN = new System.Windows.Forms.Button();
            this.lblCANSignal = new System.Windows.Forms.Label();
            this.grpOutput = new System.Windows.Forms.GroupBox();
            this.lblTotalCurrent = new System.Windows.Forms.Label();
            this.numTotalCurrent = new System.Windows.Forms.NumericUpDown();
            this.chkSoftStart = new System.Windows.Forms.CheckBox();
            this.numSoftStartMs = new System.Windows.Forms.NumericUpDown();
            this.lblSoftStartMs = new System.Windows.Forms.Label();
            this.btnCreate = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.grpTrigger.SuspendLayout();
            this.grpOutput.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numTotalCurrent)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSoftStartMs)).BeginInit();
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
            // grpTrigger
            // 
            this.grpTrigger.Controls.Add(this.radWired);
            this.grpTrigger.Controls.Add(this.radCAN);
            this.grpTrigger.Controls.Add(this.pnlWiring);
            this.grpTrigger.Controls.Add(this.btnChooseCAN);
            this.grpTrigger.Controls.Add(this.lblCANSignal);
            this.grpTrigger.Location = new System.Drawing.Point(12, 45);
            this.grpTrigger.Name = "grpTrigger";
            this.grpTrigger.Size = new System.Drawing.Size(460, 160);
            this.grpTrigger.Text = "Step 1: What runs the pump?";
            // 
            // radWired
            // 
            this.radWired.AutoSize = true;
            this.radWired.Checked = true;
            this.radWired.Location = new System.Drawing.Point(12, 22);
            this.radWired.Name = "radWired";
            this.radWired.Text = "Wired signal (ignition, ECU pump relay)";
            this.radWired.CheckedChanged += new System.EventHandler(this.radTrigger_CheckedChanged);
            // 
            // radCAN
            // 
            this.radCAN.AutoSize = true;
            this.radCAN.Location = new System.Drawing.Point(300, 22);
            this.radCAN.Name = "radCAN";
            this.radCAN.Text = "CAN signal";
            this.radCAN.CheckedChanged += new System.EventHandler(this.radTrigger_CheckedChanged);
            this.pinTrigger = new CBPinRow(this.grpTrigger, "Signal input pin:", PDMPinsType.AnalogInput, 12, 52, WizardUsedPinList);
            // 
            // pnlWiring
            // 
            this.pnlWiring.Controls.Add(this.radWiredToGround);
            this.pnlWiring.Controls.Add(this.radWiredTo12V);
            this.pnlWiring.Location = new System.Drawing.Point(6, 82);
            this.pnlWiring.Name = "pnlWiring";
            this.pnlWiring.Size = new System.Drawing.Size(440, 30);
            // 
            // radWiredToGround
            // 
            this.radWiredToGround.AutoSize = true;
            this.radWiredToGround.Location = new System.Drawing.Point(6, 6);
            this.radWiredToGround.Name = "radWiredToGround";
            this.radWiredToGround.Text = "Signal pulls to ground";
            // 
            // radWiredTo12V
            // 
            this.radWiredTo12V.AutoSize = true;
            this.radWiredTo12V.Checked = true;
            this.radWiredTo12V.Location = new System.Drawing.Point(194, 6);
            this.radWiredTo12V.Name = "radWiredTo12V";
            this.radWiredTo12V.Text = "Signal is +12V when on";
            // 
            // btnChooseCAN
            // 
            this.btnChooseCAN.Location = new System.Drawing.Point(12, 120);
            this.btnChooseCAN.Name = "btnChooseCAN";
            this.btnChooseCAN.Size = new System.Drawing.Size(130, 27);
            this.btnChooseCAN.Text = "Choose Signal...";
            this.btnChooseCAN.Click += new System.EventHandler(this.btnChooseCAN_Click);
            // 
            // lblCANSignal
            // 
            this.lblCANSignal.BackColor = System.Drawing.Color.DarkRed;
            this.lblCANSignal.ForeColor = System.Drawing.Color.White;
            this.lblCANSignal.Location = new System.Drawing.Point(162, 122);
            this.lblCANSignal.Name = "lblCANSignal";
            this.lblCANSignal.Size = new System.Drawing.Size(280, 23);
            this.lblCANSignal.Text = "NOT SET";
            this.lblCANSignal.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // grpOutput
            // 
            this.grpOutput.Controls.Add(this.lblTotalCurrent);
            this.grpOutput.Controls.Add(this.numTotalCurrent);
            this.grpOutput.Controls.Add(this.chkSoftStart);
            this.grpOutput.Controls.Add(this.numSoftStartMs);
            this.grpOutput.Controls.Add(this.lblSoftStartMs);
            this.grpOutput.Location = new System.Drawing.Point(12, 215);
            this.grpOutput.Name = "grpOutput";
            this.grpOutput.Size = new System.Drawing.Size(460, 160);
            this.grpOutput.Text = "Step 2: Pump output";
            // 
            // lblTotalCurrent
            // 
            this.lblTotalCurrent.AutoSize = true;
            this.lblTotalCurrent.Location = new System.Drawing.Point(12, 27);
            this.lblTotalCurrent.Name = "lblTotalCurrent";
            this.lblTotalCurrent.Text = "Pump current (A):";
            // 
            // numTotalCurrent
            // 
            this.numTotalCurrent.Location = new System.Drawing.Point(162, 24);
            this.numTotalCurrent.Maximum = new decimal(new int[] { 40, 0, 0, 0 });
            this.numTotalCurrent.Minimum = new decimal(new int[] { 3, 0, 0, 0 });
            this.numTotalCurrent.Name = "numTotalCurrent";
            this.numTotalCurrent.Size = new System.Drawing.Size(80, 23);
            this.numTotalCurrent.Value = new decimal(new int[] { 15, 0, 0, 0 });
            this.numTotalCurrent.ValueChanged += new System.EventHandler(this.numTotalCurrent_ValueChanged);
            this.pinOP1 = new CBPinRow(this.grpOutput, "Pump output pin:", PDMPinsType.PowerOutput, 12, 56, WizardUsedPinList);
            this.pinOP2 = new CBPinRow(this.grpOutput, "2nd output (> 25 A):", PDMPinsType.PowerOutput, 12, 90, WizardUsedPinList);
            // 
            // chkSoftStart
            // 
            this.chkSoftStart.AutoSize = true;
            this.chkSoftStart.Checked = true;
            this.chkSoftStart.Location = new System.Drawing.Point(12, 126);
            this.chkSoftStart.Name = "chkSoftStart";
            this.chkSoftStart.Text = "Soft start over";
            this.chkSoftStart.CheckedChanged += new System.EventHandler(this.chkSoftStart_CheckedChanged);
            // 
            // numSoftStartMs
            // 
            this.numSoftStartMs.Increment = new decimal(new int[] { 50, 0, 0, 0 });
            this.numSoftStartMs.Location = new System.Drawing.Point(162, 124);
            this.numSoftStartMs.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
            this.numSoftStartMs.Name = "numSoftStartMs";
            this.numSoftStartMs.Size = new System.Drawing.Size(80, 23);
            this.numSoftStartMs.Value = new decimal(new int[] { 500, 0, 0, 0 });
            // 
            // lblSoftStartMs
            // 
            this.lblSoftStartMs.AutoSize = true;
            this.lblSoftStartMs.Location = new System.Drawing.Point(248, 127);
            this.lblSoftStartMs.Name = "lblSoftStartMs";
            this.lblSoftStartMs.Text = "ms";
            // 
            // btnCreate
            // 
            this.btnCreate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCreate.Location = new System.Drawing.Point(316, 385);
            this.btnCreate.Name = "btnCreate";
            this.btnCreate.Size = new System.Drawing.Size(75, 30);
            this.btnCreate.Text = "Create";
            this.btnCreate.UseVisualStyleBackColor = true;
            this.btnCreate.Click += new System.EventHandler(this.btnCreate_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(397, 385);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 30);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // frmCBFuelPump
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(484, 425);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.grpTrigger);
            this.Controls.Add(this.grpOutput);
            this.Controls.Add(this.btnCreate);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmCBFuelPump";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Fuel Pump Circuit Builder";
            this.Load += new System.EventHandler(this.frmCBFuelPump_Load);
            this.grpTrigger.ResumeLayout(false);
            this.grpTrigger.PerformLayout();
            this.grpOutput.ResumeLayout(false);
            this.grpOutput.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numTotalCurrent)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSoftStartMs)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.GroupBox grpTrigger;
        private System.Windows.Forms.RadioButton radWired;
        private System.Windows.Forms.RadioButton radCAN;
        private System.Windows.Forms.Panel pnlWiring;
        private System.Windows.Forms.RadioButton radWiredToGround;
        private System.Windows.Forms.RadioButton radWiredTo12V;
        private System.Windows.Forms.Button btnChooseCAN;
        private System.Windows.Forms.Label lblCANSignal;
        private System.Windows.Forms.GroupBox grpOutput;
        private System.Windows.Forms.Label lblTotalCurrent;
        private System.Windows.Forms.NumericUpDown numTotalCurrent;
        private System.Windows.Forms.CheckBox chkSoftStart;
        private System.Windows.Forms.NumericUpDown numSoftStartMs;
        private System.Windows.Forms.Label lblSoftStartMs;
        private System.Windows.Forms.Button btnCreate;
        private System.Windows.Forms.Button btnCancel;
    }
}
