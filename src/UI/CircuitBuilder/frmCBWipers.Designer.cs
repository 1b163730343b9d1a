namespace EVLAZA.UI.CircuitBuilder
{
    using EVLAZA.PDMObjects.Pins;

    partial class frmCBWipers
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
            this.grpOutputs = new System.Windows.Forms.GroupBox();
            this.lblMotorCurrent = new System.Windows.Forms.Label();
            this.numMotorCurrent = new System.Windows.Forms.NumericUpDown();
            this.lblWasherCurrent = new System.Windows.Forms.Label();
            this.numWasherCurrent = new System.Windows.Forms.NumericUpDown();
            this.btnCreate = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.grpSwitches.SuspendLayout();
            this.grpOutputs.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMotorCurrent)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numWasherCurrent)).BeginInit();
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
            this.grpSwitches.Location = new System.Drawing.Point(12, 45);
            this.grpSwitches.Name = "grpSwitches";
            this.grpSwitches.Size = new System.Drawing.Size(460, 225);
            this.grpSwitches.Text = "Step 1: Wiper switches";
            this.pinSlowSwitch = new CBPinRow(this.grpSwitches, "Slow switch pin:", PDMPinsType.AnalogInput, 12, 22, WizardUsedPinList);
            this.pinFastSwitch = new CBPinRow(this.grpSwitches, "Fast switch (optional):", PDMPinsType.AnalogInput, 12, 56, WizardUsedPinList);
            this.pinIntermittentSwitch = new CBPinRow(this.grpSwitches, "Intermittent (optional):", PDMPinsType.AnalogInput, 12, 90, WizardUsedPinList);
            this.pinWashSwitch = new CBPinRow(this.grpSwitches, "Wash switch (optional):", PDMPinsType.AnalogInput, 12, 124, WizardUsedPinList);
            this.pinParkSwitch = new CBPinRow(this.grpSwitches, "Park switch (optional):", PDMPinsType.AnalogInput, 12, 158, WizardUsedPinList);
            // 
            // pnlWiring
            // 
            this.pnlWiring.Controls.Add(this.radWiredToGround);
            this.pnlWiring.Controls.Add(this.radWiredTo12V);
            this.pnlWiring.Location = new System.Drawing.Point(6, 188);
            this.pnlWiring.Name = "pnlWiring";
            this.pnlWiring.Size = new System.Drawing.Size(440, 30);
            // 
            // radWiredToGround
            // 
            this.radWiredToGround.AutoSize = true;
            this.radWiredToGround.Checked = true;
            this.radWiredToGround.Location = new System.Drawing.Point(6, 6);
            this.radWiredToGround.Name = "radWiredToGround";
            this.radWiredToGround.Text = "Stalk switches to ground";
            // 
            // radWiredTo12V
            // 
            this.radWiredTo12V.AutoSize = true;
            this.radWiredTo12V.Location = new System.Drawing.Point(194, 6);
            this.radWiredTo12V.Name = "radWiredTo12V";
            this.radWiredTo12V.Text = "Stalk switches to +12V";
            // 
            // grpOutputs
            // 
            this.grpOutputs.Controls.Add(this.lblMotorCurrent);
            this.grpOutputs.Controls.Add(this.numMotorCurrent);
            this.grpOutputs.Controls.Add(this.lblWasherCurrent);
            this.grpOutputs.Controls.Add(this.numWasherCurrent);
            this.grpOutputs.Location = new System.Drawing.Point(12, 280);
            this.grpOutputs.Name = "grpOutputs";
            this.grpOutputs.Size = new System.Drawing.Size(460, 170);
            this.grpOutputs.Text = "Step 2: Motor and washer outputs";
            this.pinFastOut = new CBPinRow(this.grpOutputs, "FAST output pin:", PDMPinsType.PowerOutput, 12, 22, WizardUsedPinList);
            this.pinSlowOut = new CBPinRow(this.grpOutputs, "SLOW output (optional):", PDMPinsType.PowerOutput, 12, 56, WizardUsedPinList);
            this.pinWasherOut = new CBPinRow(this.grpOutputs, "Washer pump (optional):", PDMPinsType.PowerOutput, 12, 90, WizardUsedPinList);
            // 
            // lblMotorCurrent
            // 
            this.lblMotorCurrent.AutoSize = true;
            this.lblMotorCurrent.Location = new System.Drawing.Point(12, 133);
            this.lblMotorCurrent.Name = "lblMotorCurrent";
            this.lblMotorCurrent.Text = "Motor current (A):";
            // 
            // numMotorCurrent
            // 
            this.numMotorCurrent.Location = new System.Drawing.Point(130, 130);
            this.numMotorCurrent.Maximum = new decimal(new int[] { 25, 0, 0, 0 });
            this.numMotorCurrent.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numMotorCurrent.Name = "numMotorCurrent";
            this.numMotorCurrent.Size = new System.Drawing.Size(70, 23);
            this.numMotorCurrent.Value = new decimal(new int[] { 10, 0, 0, 0 });
            // 
            // lblWasherCurrent
            // 
            this.lblWasherCurrent.AutoSize = true;
            this.lblWasherCurrent.Location = new System.Drawing.Point(230, 133);
            this.lblWasherCurrent.Name = "lblWasherCurrent";
            this.lblWasherCurrent.Text = "Washer current (A):";
            // 
            // numWasherCurrent
            // 
            this.numWasherCurrent.Location = new System.Drawing.Point(360, 130);
            this.numWasherCurrent.Maximum = new decimal(new int[] { 25, 0, 0, 0 });
            this.numWasherCurrent.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numWasherCurrent.Name = "numWasherCurrent";
            this.numWasherCurrent.Size = new System.Drawing.Size(70, 23);
            this.numWasherCurrent.Value = new decimal(new int[] { 5, 0, 0, 0 });
            // 
            // btnCreate
            // 
            this.btnCreate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCreate.Location = new System.Drawing.Point(316, 460);
            this.btnCreate.Name = "btnCreate";
            this.btnCreate.Size = new System.Drawing.Size(75, 30);
            this.btnCreate.Text = "Create";
            this.btnCreate.UseVisualStyleBackColor = true;
            this.btnCreate.Click += new System.EventHandler(this.btnCreate_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(397, 460);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 30);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // frmCBWipers
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(484, 500);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.grpSwitches);
            this.Controls.Add(this.grpOutputs);
            this.Controls.Add(this.btnCreate);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmCBWipers";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Wipers Circuit Builder";
            this.Load += new System.EventHandler(this.frmCBWipers_Load);
            this.grpSwitches.ResumeLayout(false);
            this.grpSwitches.PerformLayout();
            this.grpOutputs.ResumeLayout(false);
            this.grpOutputs.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMotorCurrent)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numWasherCurrent)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.GroupBox grpSwitches;
        private System.Windows.Forms.Panel pnlWiring;
        private System.Windows.Forms.RadioButton radWiredToGround;
        private System.Windows.Forms.RadioButton radWiredTo12V;
        private System.Windows.Forms.GroupBox grpOutputs;
        private System.Windows.Forms.Label lblMotorCurrent;
        private System.Windows.Forms.NumericUpDown numMotorCurrent;
        private System.Windows.Forms.Label lblWasherCurrent;
        private System.Windows.Forms.NumericUpDown numWasherCurrent;
        private System.Windows.Forms.Button btnCreate;
        private System.Windows.Forms.Button btnCancel;
    }
}
