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
    using EVLAZA.UI.WizardsGeneral;

    /// <summary>
    /// Blinker circuit: left, right and (optional) hazard switches feed a blinker module, which
    /// flashes a left and a right power output and reads their currents back for bulb-fail
    /// fast flashing.
    /// </summary>
    public partial class frmCBBlinkers : Form
    {
        /// <summary>
        /// Null until Create succeeds.
        /// </summary>
        public List<PDMobjBaseClass> CreatedObjects { get; private set; }
        private PointF spawnPoint = new PointF(0, 0);

        private CBPinRow pinLeftSwitch;
        private CBPinRow pinRightSwitch;
        private CBPinRow pinHazardSwitch;
        private CBPinRow pinLeftOut;
        private CBPinRow pinRightOut;

        public frmCBBlinkers(PointF spawnLocation)
        {
            InitializeComponent();
            this.spawnPoint = spawnLocation;

            txtName.Text = "CB_Blinker_" + new Random().Next(100, 999);
        }

        private void frmCBBlinkers_Load(object sender, EventArgs e)
        {
            WizardLayoutHelper.PlaceRightRow(this, this.CurrentAutoScaleDimensions, this.AutoScaleDimensions, 16, 7, 6,
            btnCancel, btnCreate);
        }

        private List<string> WizardUsedPinList() =>
            CBPinRow.UsedPins(pinLeftSwitch, pinRightSwitch, pinHazardSwitch, pinLeftOut, pinRightOut);

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void btnCreate_Click(object sender, EventArgs e)
        {
            CompleteWizard();
        }

        /// <summary>
        /// The hazard switch is optional; every other pin is required.
        /// </summary>
        private void CompleteWizard()
        {
            // 1. Validation
            string baseName = txtName.Text.Trim();
            if (string.IsNullOrWhiteSpace(baseName))
            {
                MessageBox.Show("Please enter a name for the circuit.");
                return;
            }

            if (!pinLeftSwitch.IsSet || !pinRightSwitch.IsSet || !pinLeftOut.IsSet || !pinRightOut.IsSet)
            {
                MessageBox.Show("Please select valid pins for all required connections.");
                return;
            }

            string groupName = baseName;
            bool toGround = radWiredToGround.Checked;
            var created = new List<PDMobjBaseClass>();

            // A. Switches (Sources), stacked 150 apart in the first column
            var leftSwitch = CBCircuitParts.AddSwitchInput(baseName + " Left Switch", pinLeftSwitch.Pin, toGround,
                objDigitalInput.DigitalType.PushMomentary, spawnPoint.X, spawnPoint.Y, groupName);
            var rightSwitch = CBCircuitParts.AddSwitchInput(baseName + " Right Switch", pinRightSwitch.Pin, toGround,
                objDigitalInput.DigitalType.PushMomentary, spawnPoint.X, spawnPoint.Y + 150, groupName);
            created.Add(leftSwitch);
            created.Add(rightSwitch);

            objDigitalInput hazardSwitch = null;
            if (pinHazardSwitch.IsSet)
            {
                // A hazard push button latches the hazards on and off.
                hazardSwitch = CBCircuitParts.AddSwitchInput(baseName + " Hazard Switch", pinHazardSwitch.Pin, toGround,
                    radHazardToggle.Checked ? objDigitalInput.DigitalType.Toggle : objDigitalInput.DigitalType.PushMomentary,
                    spawnPoint.X, spawnPoint.Y + 300, groupName);
                created.Add(hazardSwitch);
            }

            // B. Logic (Blinker module), +450 to the right
            var blinker = new objModuleBlinker(PDMApplicationCoordinator.Instance.GetNewObjectVersion())
            {
                Name = baseName + " Blinker",
                X = spawnPoint.X + 450,
                Y = spawnPoint.Y,
                GroupName = groupName,
                BlinkTimeOn = (float)numBlinkOn.Value,
                BlinkTimeOff = (float)numBlinkOff.Value,
                FastOnFault = chkFastOnFault.Checked,
                TypicalLowTriggerAmps = (float)numBulbFailCurrent.Value,
                LeftTrigger = CBCircuitParts.Link(leftSwitch, 0),
                RightTrigger = CBCircuitParts.Link(rightSwitch, 0)
            };
            if (hazardSwitch != null)
                blinker.HazardTrigger = CBCircuitParts.Link(hazardSwitch, 0);

            PDMApplicationCoordinator.Instance.AddObjectToSystem(blinker);
            created.Add(blinker);

            // C. Outputs (Lamps), +450 again; Left Out is blinker output 1, Right Out output 2
            float lampCurrent = (float)numLampCurrent.Value;
            var leftOut = CBCircuitParts.AddPowerOutput(baseName + " Left Lamps", pinLeftOut.Pin,
                CBCircuitParts.Link(blinker, (int)objModuleBlinker.OutputIndex.LeftOut), lampCurrent,
                blinker.X + 450, blinker.Y, groupName);
            var rightOut = CBCircuitParts.AddPowerOutput(baseName + " Right Lamps", pinRightOut.Pin,
                CBCircuitParts.Link(blinker, (int)objModuleBlinker.OutputIndex.RightOut), lampCurrent,
                blinker.X + 450, blinker.Y + 200, groupName);
            created.Add(leftOut);
            created.Add(rightOut);

            // D. Feedback: the blinker reads each side's current (output 0 of a power output) to
            // spot a failed bulb. The outputs only have IDs once added, so this is set last.
            blinker.LeftCurSource = CBCircuitParts.Link(leftOut, (int)objPowerOutput.OutputIndex.CurrentA);
            blinker.RightCurSource = CBCircuitParts.Link(rightOut, (int)objPowerOutput.OutputIndex.CurrentA);

            // 4. Return Results
            CreatedObjects = created;

            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
