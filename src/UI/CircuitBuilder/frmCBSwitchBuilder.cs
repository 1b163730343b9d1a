/*
 * Builds a simple switched circuit from the form's inputs: a trigger (a wired switch input, or a
 * CAN signal or keypad button variable picked through a prompt) and one or two power outputs
 * driven by it. The trigger radio buttons and the current value switch controls on and off through
 * UpdateTriggerControls and numTotalCurrent_ValueChanged. CompleteWizard checks the inputs,
 * creates the trigger at the spawn point and the outputs to its right, stores them in
 * CreatedObjects and closes with OK. A failed check shows a message and keeps the form open, and
 * Cancel leaves CreatedObjects null.
 */
namespace EVLAZA.UI.CircuitBuilder
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using EVLAZA.Core;
    using EVLAZA.PDMObjects;
    using EVLAZA.PDMObjects.Pins;
    using EVLAZA.UI.WizardsCircuitBuilder;
    using EVLAZA.UI.WizardsGeneral;

    /// <summary>
    /// Simple switched circuit: a switch (wired, CAN signal or CAN keypad button) drives one power
    /// output, or two sharing the load above 25 A.
    /// </summary>
    public partial class frmCBSwitchBuilder : Form
    {
        /// <summary>
        /// Null until Create succeeds.
        /// </summary>
        public List<PDMobjBaseClass> CreatedObjects { get; private set; }
        /// <summary>
        /// Anchor for the layout: the trigger sits here and the outputs sit 450 to its right.
        /// </summary>
        private PointF spawnPoint = new PointF(0, 0);

        private CBPinRow pinSwitch;
        private CBPinRow pinOP1;
        private CBPinRow pinOP2;

        /// <summary>
        /// The variable linked to the chosen CAN signal or keypad button, not yet in the system.
        /// </summary>
        private objVariable canLink;

        public frmCBSwitchBuilder(PointF spawnLocation)
        {
            InitializeComponent();
            this.spawnPoint = spawnLocation;

            // Random.Next excludes its upper bound, so the suffix runs from 100 to 998.
            txtName.Text = "CB_Switch_" + new Random().Next(100, 999);
            cmbSwitchType.DataSource = Enum.GetValues(typeof(objDigitalInput.DigitalType));
            cmbSwitchType.SelectedItem = objDigitalInput.DigitalType.PushMomentary;

            // Runs both handlers once so the enabled states match the default choices before the
            // user changes anything.
            UpdateTriggerControls();
            numTotalCurrent_ValueChanged(this, EventArgs.Empty);
        }

        private void frmCBSwitchBuilder_Load(object sender, EventArgs e)
        {
            WizardLayoutHelper.PlaceRightRow(this, this.CurrentAutoScaleDimensions, this.AutoScaleDimensions, 16, 7, 6,
            btnCancel, btnCreate);
        }

        /// <summary>
        /// Gathers the pins already picked in this form's three rows.
        /// </summary>
        private List<string> WizardUsedPinList() => CBPinRow.UsedPins(pinSwitch, pinOP1, pinOP2);

        private void radTrigger_CheckedChanged(object sender, EventArgs e)
        {
            UpdateTriggerControls();
        }

        private void UpdateTriggerControls()
        {
            bool wired = radWired.Checked;
            pinSwitch.Enabled = wired;
            radWiredToGround.Enabled = wired;
            radWiredTo12V.Enabled = wired;
            cmbSwitchType.Enabled = wired;
            btnChooseCAN.Enabled = !wired;
            lblCANSignal.Enabled = !wired;
            btnChooseCAN.Text = radKeypad.Checked ? "Choose Button..." : "Choose Signal...";
        }

        private void btnChooseCAN_Click(object sender, EventArgs e)
        {
            // The callback shows the picked name in the label. The returned variable is only added
            // to the system in CompleteWizard.
            objVariable link = radKeypad.Checked
                ? CBHelpers.PromptAndCreateKeyPadButtonLink(spawnPoint, name => lblCANSignal.Text = name)
                : CBHelpers.PromptAndCreateCANLink(spawnPoint, name => lblCANSignal.Text = name);

            // A cancelled pick keeps the earlier choice.
            if (link != null)
            {
                canLink = link;
                lblCANSignal.BackColor = Color.DarkSeaGreen;
            }
        }

        /// <summary>
        /// At exactly 25 A a single output carries the load, and at 25.1 A or more the second row
        /// is enabled.
        /// </summary>
        private void numTotalCurrent_ValueChanged(object sender, EventArgs e)
        {
            // Above 25 A a second output shares the load.
            pinOP2.Enabled = numTotalCurrent.Value > 25;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void btnCreate_Click(object sender, EventArgs e)
        {
            CompleteWizard();
        }

        private void CompleteWizard()
        {
            // 1. Validation
            string baseName = txtName.Text.Trim();
            if (string.IsNullOrWhiteSpace(baseName))
            {
                MessageBox.Show("Please enter a name for the circuit.");
                return;
            }

            // Wired mode needs a switch pin, while CAN and keypad modes need a picked link
            // instead.
            if ((radWired.Checked && !pinSwitch.IsSet) || (!radWired.Checked && canLink == null))
            {
                MessageBox.Show("Please choose the switch that triggers the circuit.");
                return;
            }

            // Uses the same 25 A threshold as numTotalCurrent_ValueChanged, so OP2 is required
            // exactly when its row is enabled.
            if (!pinOP1.IsSet || (numTotalCurrent.Value > 25 && !pinOP2.IsSet))
            {
                MessageBox.Show("Please select valid pins for all required connections.");
                return;
            }

            string groupName = baseName;
            var created = new List<PDMobjBaseClass>();

            // A. Trigger (Source)
            PDMobjBaseClass trigger;
            if (radWired.Checked)
            {
                trigger = CBCircuitParts.AddSwitchInput(baseName + " Switch", pinSwitch.Pin, radWiredToGround.Checked,
                    (objDigitalInput.DigitalType)cmbSwitchType.SelectedItem, spawnPoint.X, spawnPoint.Y, groupName);
            }
            else
            {
                // The picked variable is renamed, placed and grouped before it is added, so a name
                // of "Lamp" gives "Lamp Button" or "Lamp CAN".
                canLink.Name = baseName + " " + (radKeypad.Checked ? "Button" : "CAN");
                canLink.X = spawnPoint.X;
                canLink.Y = spawnPoint.Y;
                canLink.GroupName = groupName;
                PDMApplicationCoordinator.Instance.AddObjectToSystem(canLink);
                trigger = canLink;
            }
            created.Add(trigger);

            // B. Output (Load). Output 0 of a digital input (State) and of a variable (Value) is the
            // switch state.
            bool dual = numTotalCurrent.Value > 25;
            // For 40 A there are two outputs of 20 A each, and for 20 A there is one output of 20
            // A.
            float current = (float)numTotalCurrent.Value / (dual ? 2 : 1);

            // Output 1 sits level with the trigger, 450 to its right.
            created.Add(CBCircuitParts.AddPowerOutput(baseName + " Power Output 1", pinOP1.Pin,
                CBCircuitParts.Link(trigger, 0), current, trigger.X + 450, trigger.Y, groupName));

            if (dual)
            {
                // Output 2 gets the same link and the same halved current, placed 200 below output
                // 1.
                created.Add(CBCircuitParts.AddPowerOutput(baseName + " Power Output 2", pinOP2.Pin,
                    CBCircuitParts.Link(trigger, 0), current, trigger.X + 450, trigger.Y + 200, groupName));
            }

            // 4. Return Results
            CreatedObjects = created;

            // Closing with OK signals the caller that CreatedObjects is now filled.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
