/*
 * Builds a fuel pump circuit from one dialog. The pump is run by either a wired input pin or a CAN
 * signal, and the two radio buttons switch which controls are enabled through
 * UpdateTriggerControls. A CAN pick is kept in canLink and is only added to the system when Create
 * runs. CompleteWizard checks the inputs and adds the run signal first. It then adds one or two
 * power outputs linked to the run signal's output 0, stores them all in CreatedObjects and closes
 * with OK.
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
    /// Fuel pump circuit: a wired run signal or a CAN signal (e.g. the ECU's fuel pump request)
    /// drives the pump output, soft-started, with a second output sharing the load above 25 A.
    /// </summary>
    public partial class frmCBFuelPump : Form
    {
        /// <summary>
        /// Null until Create succeeds.
        /// </summary>
        public List<PDMobjBaseClass> CreatedObjects { get; private set; }
        /// <summary>
        /// Canvas position of the run signal; the outputs are placed relative to it.
        /// </summary>
        private PointF spawnPoint = new PointF(0, 0);

        /// <summary>
        /// Built in InitializeComponent, so they exist before the constructor body runs.
        /// </summary>
        private CBPinRow pinTrigger;
        private CBPinRow pinOP1;
        private CBPinRow pinOP2;

        /// <summary>
        /// The variable linked to the chosen CAN signal, not yet in the system.
        /// </summary>
        private objVariable canLink;

        public frmCBFuelPump(PointF spawnLocation)
        {
            InitializeComponent();
            this.spawnPoint = spawnLocation;

            txtName.Text = "CB_FuelPump_" + new Random().Next(100, 999);
            // These calls come after InitializeComponent because they read the designer defaults.
            // With wired mode checked and 15 A set, the CAN controls and pinOP2 start disabled.
            UpdateTriggerControls();
            numTotalCurrent_ValueChanged(this, EventArgs.Empty);
        }

        private void frmCBFuelPump_Load(object sender, EventArgs e)
        {
            WizardLayoutHelper.PlaceRightRow(this, this.CurrentAutoScaleDimensions, this.AutoScaleDimensions, 16, 7, 6,
            btnCancel, btnCreate);
        }

        /// <summary>
        /// Handed to each CBPinRow in InitializeComponent as the list of pins this wizard already
        /// uses.
        /// </summary>
        private List<string> WizardUsedPinList() => CBPinRow.UsedPins(pinTrigger, pinOP1, pinOP2);

        private void radTrigger_CheckedChanged(object sender, EventArgs e)
        {
            UpdateTriggerControls();
        }

        private void UpdateTriggerControls()
        {
            // Both radios raise CheckedChanged on a switch, so this runs twice; that is harmless
            // because it only reads the current state.
            bool wired = radWired.Checked;
            pinTrigger.Enabled = wired;
            radWiredToGround.Enabled = wired;
            radWiredTo12V.Enabled = wired;
            btnChooseCAN.Enabled = !wired;
            lblCANSignal.Enabled = !wired;
        }

        private void btnChooseCAN_Click(object sender, EventArgs e)
        {
            objVariable link = CBHelpers.PromptAndCreateCANLink(spawnPoint, name => lblCANSignal.Text = name);

            // A cancelled pick keeps the earlier choice.
            if (link != null)
            {
                canLink = link;
                lblCANSignal.BackColor = Color.DarkSeaGreen;
            }
        }

        /// <summary>
        /// The test is strict, so 25 A keeps one output and 26 A enables the second.
        /// </summary>
        private void numTotalCurrent_ValueChanged(object sender, EventArgs e)
        {
            // Above 25 A a second output shares the pump current.
            pinOP2.Enabled = numTotalCurrent.Value > 25;
        }

        private void chkSoftStart_CheckedChanged(object sender, EventArgs e)
        {
            numSoftStartMs.Enabled = chkSoftStart.Checked;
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

            // Only the active mode is checked, so a stored canLink is ignored in wired mode.
            if ((radWired.Checked && !pinTrigger.IsSet) || (!radWired.Checked && canLink == null))
            {
                MessageBox.Show("Please choose the signal that runs the pump.");
                return;
            }

            // pinOP2 is required under the same > 25 rule that enables it.
            if (!pinOP1.IsSet || (numTotalCurrent.Value > 25 && !pinOP2.IsSet))
            {
                MessageBox.Show("Please select valid pins for all required connections.");
                return;
            }

            string groupName = baseName;
            var created = new List<PDMobjBaseClass>();

            // A. Run signal (Source)
            PDMobjBaseClass trigger;
            if (radWired.Checked)
            {
                trigger = CBCircuitParts.AddSwitchInput(baseName + " Run Signal", pinTrigger.Pin, radWiredToGround.Checked,
                    objDigitalInput.DigitalType.PushMomentary, spawnPoint.X, spawnPoint.Y, groupName);
            }
            else
            {
                // The CAN variable is named, placed and added only here. Cancelling the wizard
                // after picking a signal therefore adds nothing to the system.
                canLink.Name = baseName + " CAN";
                canLink.X = spawnPoint.X;
                canLink.Y = spawnPoint.Y;
                canLink.GroupName = groupName;
                PDMApplicationCoordinator.Instance.AddObjectToSystem(canLink);
                trigger = canLink;
            }
            created.Add(trigger);

            // B. Pump output(s), +450 to the right; the total is split evenly over two outputs
            bool dual = numTotalCurrent.Value > 25;
            // The division is in float. For example, 30 A gives two outputs of 15 A each, and 20 A
            // gives one output of 20 A.
            float current = (float)numTotalCurrent.Value / (dual ? 2 : 1);

            // A pump motor draws a high starting current; soft start ramps it in.
            Action<objPowerOutput> softStart = po =>
            {
                po.SoftStart = chkSoftStart.Checked;
                po.SoftStartDurationMs = (int)numSoftStartMs.Value;
            };

            // Both outputs link the trigger's output 0, so they switch together. They receive the
            // same soft start action, with the second output placed 200 below the first.
            created.Add(CBCircuitParts.AddPowerOutput(baseName + " Pump Output 1", pinOP1.Pin,
                CBCircuitParts.Link(trigger, 0), current, trigger.X + 450, trigger.Y, groupName, softStart));
            if (dual)
            {
                created.Add(CBCircuitParts.AddPowerOutput(baseName + " Pump Output 2", pinOP2.Pin,
                    CBCircuitParts.Link(trigger, 0), current, trigger.X + 450, trigger.Y + 200, groupName, softStart));
            }

            // 4. Return Results
            CreatedObjects = created;

            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
