/*
 * Builds a wiper circuit in three columns: switch inputs at the spawn point, a wiper module 450 to
 * the right, and power outputs 450 further right. Each optional switch and output is created only
 * when its pin row is set. The stalk switches share the chosen ground or +12V wiring, while the
 * park switch is always wired to ground. Whether a SLOW output pin is set decides both the
 * module's fast-mode type and whether the FAST output runs as PWM. The created objects go into
 * CreatedObjects and the form closes with OK, while a failed check shows a message and keeps the
 * form open.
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
    using EVLAZA.UI.WizardsGeneral;

    /// <summary>
    /// Wipers circuit: the stalk switches (slow, and optionally fast, intermittent and wash) and
    /// the motor's park switch feed a wiper module, which drives the FAST output (always), a SLOW
    /// output when the motor has one, and the washer pump.
    /// </summary>
    public partial class frmCBWipers : Form
    {
        /// <summary>
        /// Null until Create succeeds.
        /// </summary>
        public List<PDMobjBaseClass> CreatedObjects { get; private set; }
        private PointF spawnPoint = new PointF(0, 0);

        private CBPinRow pinSlowSwitch;
        private CBPinRow pinFastSwitch;
        private CBPinRow pinIntermittentSwitch;
        private CBPinRow pinWashSwitch;
        private CBPinRow pinParkSwitch;
        private CBPinRow pinFastOut;
        private CBPinRow pinSlowOut;
        private CBPinRow pinWasherOut;

        public frmCBWipers(PointF spawnLocation)
        {
            InitializeComponent();
            this.spawnPoint = spawnLocation;

            // Random.Next excludes its upper bound, so the suffix runs from 100 to 998.
            txtName.Text = "CB_Wipers_" + new Random().Next(100, 999);
        }

        private void frmCBWipers_Load(object sender, EventArgs e)
        {
            WizardLayoutHelper.PlaceRightRow(this, this.CurrentAutoScaleDimensions, this.AutoScaleDimensions, 16, 7, 6,
            btnCancel, btnCreate);
        }

        /// <summary>
        /// The designer passes this to every pin row, so picks are gathered across both group
        /// boxes.
        /// </summary>
        private List<string> WizardUsedPinList() =>
            CBPinRow.UsedPins(pinSlowSwitch, pinFastSwitch, pinIntermittentSwitch, pinWashSwitch, pinParkSwitch,
                              pinFastOut, pinSlowOut, pinWasherOut);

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
        /// The slow switch and the FAST output are required; the rest are added only when set.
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

            if (!pinSlowSwitch.IsSet || !pinFastOut.IsSet)
            {
                MessageBox.Show("Please select valid pins for all required connections.");
                return;
            }

            string groupName = baseName;
            // Read once and applied to all four stalk switches.
            bool toGround = radWiredToGround.Checked;
            var created = new List<PDMobjBaseClass>();
            // This advances only when a switch is actually created, so skipped optional switches
            // leave no gaps. With only slow and park set, they sit at Y and Y + 150.
            float inputY = spawnPoint.Y;

            // A. Switches (Sources), stacked 150 apart in the first column
            objDigitalInput AddSwitch(CBPinRow row, string label, bool wiredToGround)
            {
                // A null return makes the later null checks leave that module input unset.
                if (!row.IsSet) return null;
                var input = CBCircuitParts.AddSwitchInput(baseName + " " + label, row.Pin, wiredToGround,
                    objDigitalInput.DigitalType.PushMomentary, spawnPoint.X, inputY, groupName);
                inputY += 150;
                created.Add(input);
                return input;
            }

            // The call order fixes the top-to-bottom stacking of the created switches.
            var slowSwitch = AddSwitch(pinSlowSwitch, "Slow Switch", toGround);
            var fastSwitch = AddSwitch(pinFastSwitch, "Fast Switch", toGround);
            var intermittentSwitch = AddSwitch(pinIntermittentSwitch, "Int Switch", toGround);
            var washSwitch = AddSwitch(pinWashSwitch, "Wash Switch", toGround);
            // The motor's park contact closes to ground when the blades are parked.
            var parkSwitch = AddSwitch(pinParkSwitch, "Park Switch", true);

            // B. Logic (Wiper module), +450 to the right
            bool dedicatedSlow = pinSlowOut.IsSet;
            // Only the slow trigger is set here because the slow switch is required, so slowSwitch
            // is never null at this point.
            var wiper = new objModuleWiper(PDMApplicationCoordinator.Instance.GetNewObjectVersion())
            {
                Name = baseName + " Wiper",
                X = spawnPoint.X + 450,
                Y = spawnPoint.Y,
                GroupName = groupName,
                SlowModeTriggerSource = CBCircuitParts.Link(slowSwitch, 0),
                // Without a SLOW output, the FAST output is PWM-driven for both speeds.
                FastModeControlType = dedicatedSlow ? WiperHighSpeedType.HighByOutput : WiperHighSpeedType.HighbyPWM,
                RunTillPark = parkSwitch != null
            };
            // The optional trigger sources are assigned only for the switches that were created.
            if (fastSwitch != null)
                wiper.FastModeTriggerSource = CBCircuitParts.Link(fastSwitch, 0);
            if (intermittentSwitch != null)
                wiper.IntermittentModeTriggerSource = CBCircuitParts.Link(intermittentSwitch, 0);
            if (washSwitch != null)
                wiper.WashWipeTriggerSource = CBCircuitParts.Link(washSwitch, 0);
            if (parkSwitch != null)
                wiper.ParkPositionSensorTriggerSource = CBCircuitParts.Link(parkSwitch, 0);

            // The module is added after all trigger sources are assigned.
            PDMApplicationCoordinator.Instance.AddObjectToSystem(wiper);
            created.Add(wiper);

            // C. Outputs (Motor and washer pump), +450 again
            float motorCurrent = (float)numMotorCurrent.Value;
            // The outputs share this column and are placed at module Y, +200 and +400.
            float outputX = wiper.X + 450;

            // The FAST output is always created. Without a SLOW pin, its PWMType is set to PWM to
            // match the HighbyPWM module setting.
            created.Add(CBCircuitParts.AddPowerOutput(baseName + " Wiper Fast", pinFastOut.Pin,
                CBCircuitParts.Link(wiper, (int)objModuleWiper.OutputIndex.FastWiperOut), motorCurrent,
                outputX, wiper.Y, groupName,
                po => { if (!dedicatedSlow) po.PWMType = PowerOutputType.PWM; }));

            if (dedicatedSlow)
            {
                // The SLOW output uses the same motor current as FAST.
                created.Add(CBCircuitParts.AddPowerOutput(baseName + " Wiper Slow", pinSlowOut.Pin,
                    CBCircuitParts.Link(wiper, (int)objModuleWiper.OutputIndex.SlowWiperOut), motorCurrent,
                    outputX, wiper.Y + 200, groupName));
            }

            if (pinWasherOut.IsSet)
            {
                // The washer pump takes its own current value rather than the motor current.
                created.Add(CBCircuitParts.AddPowerOutput(baseName + " Washer Pump", pinWasherOut.Pin,
                    CBCircuitParts.Link(wiper, (int)objModuleWiper.OutputIndex.WasherPumpOut), (float)numWasherCurrent.Value,
                    outputX, wiper.Y + 400, groupName));
            }

            // 4. Return Results
            CreatedObjects = created;

            // Closing with OK signals the caller that CreatedObjects is now filled.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
