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
    using EVLAZA.UI.Helpers;
    using EVLAZA.UI.WizardsGeneral;
    using EVLAZA.Wizards;

    public partial class frmCBAnalogSwitch : Form
    {
        private VisualisorTransferFunctionGraph graph;

        /// <summary>
        /// Null until Finish succeeds.
        /// </summary>
        public List<PDMobjBaseClass> CreatedObjects { get; private set; }
        private PointF spawnPoint = new PointF(0, 0);

        /// <summary>
        /// Built once per wizard and filled in as the user moves through the steps. The same
        /// instances are added to the system on Finish.
        /// </summary>
        private objPowerOutput PO1 = new objPowerOutput(PDMApplicationCoordinator.Instance.GetNewObjectVersion());
        private objPowerOutput PO2 = new objPowerOutput(PDMApplicationCoordinator.Instance.GetNewObjectVersion());
        private objAnalogInput AnalogInput = new objAnalogInput(PDMApplicationCoordinator.Instance.GetNewObjectVersion());


        // Wizard State
        private int currentStepIndex = 0;
        /// <summary>
        /// Must match the three tab pages: btnNext_Click bounds the index with this value, while
        /// UpdateStep uses TabCount.
        /// </summary>
        private const int totalSteps = 3;

        public frmCBAnalogSwitch(PointF spawnLocation)
        {
            InitializeComponent();
            this.spawnPoint = spawnLocation;

            // Both combos share cmbONTrigger_SelectedIndexChanged. OFF is set first, while ON
            // still has no selection, so that call returns early. Setting ON to 0 then runs the
            // handler, which disables the OFF controls and clears the OFF selection.
            cmbOFFTrigger.SelectedIndex = 0;
            cmbONTrigger.SelectedIndex = 0;
        }

        #region WIZARD_HELPERS
        private void UpdateStep()
        {
            tabControlWizard.SelectedIndex = currentStepIndex;

            btnBack.Enabled = currentStepIndex > 0;

            if (currentStepIndex == tabControlWizard.TabCount - 1)
            {
                btnNext.Text = "Finish";
            }
            else
            {
                btnNext.Text = "Next";
            }
        }

        #endregion WIZARD_HELPERS

        private void frmCBAnalogSwitch_Load(object sender, EventArgs e)
        {
            WizardLayoutHelper.PlaceRightRow(this, this.CurrentAutoScaleDimensions, this.AutoScaleDimensions, 16, 7, 6,
            btnCancel, btnBack, btnNext);

            // INPUT Validator
            txtONTriggerVal.KeyPress += TextBoxInputValidator.FloatOnly_KeyPress;

            txtOFFTriggerVal.KeyPress += TextBoxInputValidator.FloatOnly_KeyPress;

            // 3. Handle Leave Event (Focus loss)
            // This checks the relationship between the two values when user is done typing

            txtONTriggerVal.Leave += (s, args) =>
            {
                // Pass TRUE to indicate ON value was the one that just changed
                ValidateAndFixHysteresis(true);
            };

            txtOFFTriggerVal.Leave += (s, args) =>
            {
                // Pass FALSE to indicate OFF value was the one that just changed
                ValidateAndFixHysteresis(false);
            };

            tabControlWizard.Appearance = TabAppearance.FlatButtons;
            // A 1-pixel fixed item size hides the tab headers, so pages change only through Back
            // and Next.
            tabControlWizard.ItemSize = new System.Drawing.Size(0, 1); // Hide tabs
            tabControlWizard.SizeMode = TabSizeMode.Fixed;

            lblWiredTriggerPin.BackColor = Color.DarkRed;
            lblWiredTriggerPin.ForeColor = Color.White;

            graph = new VisualisorTransferFunctionGraph(picTransferThumb, AnalogInput.TransferFunction);
        }

        #region Pin Selection

        private void ChoosePinForInput(objAnalogInput targetInput, Label displayLabel)
        {
            // Passes the pins this wizard has already taken to the selector.
            using (frmPinSelector frmPins = new frmPinSelector(PDMPinsType.AnalogInput, null, WizardUsedPinList()))
            {
                if (frmPins.ShowDialog() == DialogResult.OK)
                {
                    objRWPin pin = frmPins.SelectedPin;

                    if (pin != null)
                    {
                        // Update the object
                        string pinCode = $"{pin.ConnectorName}{pin.PinNumber}";
                        // The pin code is the connector name followed by the pin number, so
                        // connector "A" pin 3 gives "A3".
                        targetInput.SourcePin = pinCode;

                        // Update UI
                        displayLabel.Text = pinCode;
                        displayLabel.BackColor = Color.DarkSeaGreen;
                        displayLabel.ForeColor = Color.White;
                    }
                }
                else
                {
                    // Any non-OK result resets the pin to "0". That is the unset value which
                    // CompleteWizard rejects and WizardUsedPinList skips. An OK with no pin leaves
                    // the earlier choice untouched.
                    MessageBox.Show("No pin selected.");

                    // if NO pin is selected, set to pin 0
                    targetInput.SourcePin = "0";

                    // Update UI
                    displayLabel.Text = "PIN NOT SET";
                    displayLabel.BackColor = Color.DarkRed;
                    displayLabel.ForeColor = Color.White;
                }
            }
        }

        private void ChoosePinForOutput(objPowerOutput targetOutput, Label displayLabel)
        {
            using (frmPinSelector frmPins = new frmPinSelector(PDMPinsType.PowerOutput, null, WizardUsedPinList()))
            {
                if (frmPins.ShowDialog() == DialogResult.OK)
                {
                    objRWPin pin = frmPins.SelectedPin;
                    if (pin != null)
                    {
                        // Update the object
                        string pinCode = $"{pin.ConnectorName}{pin.PinNumber}";
                        targetOutput.OutputPin = pinCode;

                        // Update UI
                        displayLabel.Text = pinCode;
                        displayLabel.BackColor = Color.DarkSeaGreen;
                        displayLabel.ForeColor = Color.White;
                    }
                }
                else
                {
                    MessageBox.Show("No pin selected.");

                    // pin must always be set to valid pin. if none selecter, set to pin 0
                    targetOutput.OutputPin = "0";

                    // Update UI
                    displayLabel.Text = "PIN NOT SET";
                    displayLabel.BackColor = Color.DarkRed;
                    displayLabel.ForeColor = Color.White;
                }
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // User cancelled - DialogResult.Cancel handles the return value automatically
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            if (currentStepIndex > 0)
            {
                currentStepIndex--;
                UpdateStep();
            }
        }

        /// <summary>
        /// The button text still reflects the previous UpdateStep. Finish therefore fires only on a
        /// click made while the last page is already shown, and the click that reaches the last
        /// page only relabels the button. If CompleteWizard stops on a validation message, the
        /// wizard stays on the last page.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            // 1. Move Cursor
            if (currentStepIndex < (totalSteps - 1))
            {
                currentStepIndex++;
            }

            // 2. Check for Completion
            // We check the button text because we changed it in UpdateStep logic
            if (btnNext.Text == "Finish")
            {
                CompleteWizard();
            }

            // 3. Update UI (in case we didn't finish yet)
            UpdateStep();
        }

        /// <summary>
        /// Blank and "0" entries are unset and left out. The final Distinct ignores case, so "a3"
        /// and "A3" count once.
        /// </summary>
        private List<string> WizardUsedPinList()
        {
            List<string> usedPinList = new List<string>();

            // get pins from Power Outputs
            List<string> wizardPowerOutputPins = new List<string>
            {
                PO1.OutputPin,
                PO2.OutputPin
            }.Where(pin => !string.IsNullOrWhiteSpace(pin) && pin != "0").Distinct().ToList();

            // get pins from Analog Input
            List<string> wizardAnalogInputPins = new List<string>
            {
                AnalogInput.SourcePin,
            }.Where(pin => !string.IsNullOrWhiteSpace(pin) && pin != "0").Distinct().ToList();

            usedPinList.AddRange(wizardPowerOutputPins);
            usedPinList.AddRange(wizardAnalogInputPins);

            // remove duplicates
            usedPinList = usedPinList.Distinct(StringComparer.OrdinalIgnoreCase).ToList();

            return usedPinList;
        }

        #endregion Pin Selection

        private void btnChooseWiredTrigger_Click(object sender, EventArgs e)
        {
            ChoosePinForInput(AnalogInput, lblWiredTriggerPin);
        }

        /// <summary>
        /// This handler is also wired to cmbOFFTrigger. Setting cmbOFFTrigger.SelectedIndex below
        /// re-enters it with the same ON index. The second assignment changes nothing and raises no
        /// further event, so the recursion stops after one level.
        /// </summary>
        private void cmbONTrigger_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbONTrigger.SelectedItem == null)
                return;

            // ---------------------------------------------------------
            // CASE 1: VALUE IS DISABLED / MOMENTARY
            // ---------------------------------------------------------
            if (cmbONTrigger.SelectedIndex == 0)
            {
                // 1. Disable BOTH Off controls because we don't turn off automatically
                cmbOFFTrigger.Enabled = false;
                // While OFF is disabled, ValidateAndFixHysteresis does nothing and CompleteWizard
                // does not require an OFF value.
                txtOFFTriggerVal.Enabled = false;
                lblOffNote.Enabled = false;

                // 2. Clear the Off text to imply "None"
                cmbOFFTrigger.SelectedIndex = -1;

            }
            // ---------------------------------------------------------
            // CASE 2: ACTIVE SWITCH (Greater/Less/Equal)
            // ---------------------------------------------------------
            else
            {
                // 1. Enable the Off Value controls
                txtOFFTriggerVal.Enabled = true;
                lblOffNote.Enabled = true;

                // 2. Logic for Comboboxes
                // Always Disable the Off dropdown (User cannot change direction/type)
                cmbOFFTrigger.Enabled = false;

                // Auto-select the opposite logic
                if (cmbONTrigger.SelectedIndex == 1) // On is GT -> Off is LT
                {
                    // Indices follow the designer item order: 0 "is Equal to", 1 "is Greater
                    // than", 2 "is Less than". Reordering the items changes the meaning here, in
                    // ValidateAndFixHysteresis and in CompleteWizard.
                    cmbOFFTrigger.SelectedIndex = 2;
                }
                else if (cmbONTrigger.SelectedIndex == 2) // On is LT -> Off is GT
                {
                    cmbOFFTrigger.SelectedIndex = 1;
                }
                
                // 3. VALIDATION FIX
                // Immediately force the numbers to make sense with the selected logic
                // passing TRUE indicates that we are modifying the OFF value to fit the ON value
                ValidateAndFixHysteresis(activeIsOn: true);
            }
        }

        /// <summary>
        /// Keeps a 0.5 dead band on the side the ON rule needs, moving only the field the user did
        /// not just edit. It does nothing when OFF is disabled (Equal to) or when either text fails
        /// to parse.
        /// </summary>
        private void ValidateAndFixHysteresis(bool activeIsOn)
        {
            // Don't fix if the controls are disabled
            if (!txtOFFTriggerVal.Enabled) return;

            if (float.TryParse(txtONTriggerVal.Text, out float onVal) && float.TryParse(txtOFFTriggerVal.Text, out float offVal))
            {
                // Results are written with "0.##", so at most two decimals are kept: ON 1.234
                // gives OFF "0.73". Setting Text does not raise Leave, so a fix never re-triggers
                // itself.
                float gap = 0.5f; // Default separation

                // Logic: "Greater Than" (On > Off)
                // Requirement: OFF must be BELOW ON
                if (cmbONTrigger.SelectedIndex == 1)
                {
                    // Equal values also count as out of order. Greater than with ON 2.5 and OFF 3:
                    // editing ON sets OFF to 2, and editing OFF sets ON to 3.5.
                    if (onVal <= offVal)
                    {
                        // If user edited the ON value (increased it), we push the OFF value down
                        if (activeIsOn)
                            txtOFFTriggerVal.Text = (onVal - gap).ToString("0.##");
                    
                        // If user edited the OFF value (increased it past ON), we push ON value up
                        else
                            txtONTriggerVal.Text = (offVal + gap).ToString("0.##");
                    }
                }

                // Logic "Less Than" (On < Off)
                // Requirement: OFF must be ABOVE ON
                else if (cmbONTrigger.SelectedIndex == 2)
                {
                    // Less than with ON 2.5 and OFF 2: editing ON sets OFF to 3, and editing OFF
                    // sets ON to 1.5.
                    if (onVal >= offVal)
                    {
                        // If user edited the ON value (decreased it), we push the OFF value up
                        if (activeIsOn)
                            txtOFFTriggerVal.Text = (onVal + gap).ToString("0.##");
                        
                        // If user edited the OFF value (decreased it past ON), we push ON value down
                        else
                            txtONTriggerVal.Text = (offVal - gap).ToString("0.##");
                    }
                }
            }
        }

        private void btnConfigureCurve_Click(object sender, EventArgs e)
        {
            // 1. Launch the Advanced Editor
            using (frmWizTransferFunctionEditor editor = new frmWizTransferFunctionEditor(AnalogInput.TransferFunction))
            {
                if (editor.ShowDialog() == DialogResult.OK)
                {
                    // 2. Save the result
                    AnalogInput.TransferFunction = editor.FinalResult;
                }
            }

            // Repaints the thumbnail whether or not the editor was accepted.
            picTransferThumb.Refresh();
        }

        private void btnOP1_Click(object sender, EventArgs e)
        {
            ChoosePinForOutput(PO1, lblOP1Pin);
        }

        private void btnOP2_Click(object sender, EventArgs e)
        {
            ChoosePinForOutput(PO2, lblOP2Pin);
        }

        private void numTotalCurrent_ValueChanged(object sender, EventArgs e)
        {
            // Above 25 A (the range is 3 to 40) a second output is required. Dropping to 25 A or
            // below clears PO2's pin but not the hidden lblOP2Pin text. Finish checks
            // PO2.OutputPin, so the second pin must be chosen again if the current is raised
            // later.
            if (numTotalCurrent.Value > 25)
            {
                lblOP2Pin.Visible = true;
                btnOP2.Visible = true;

                picDualSupplyPins.Visible = true;
                lblPumpCurrentInfo.Visible = true;
            }
            else
            {
                lblOP2Pin.Visible = false;
                btnOP2.Visible = false;

                picDualSupplyPins.Visible = false;
                PO2.OutputPin = "0";
                lblPumpCurrentInfo.Visible = false;
            }
        }

        /// <summary>
        /// Only blank text is checked here, and OFF only when it is enabled. Pins still at "0"
        /// block Finish, and the second output pin is required only above 25 A.
        /// </summary>
        private void CompleteWizard()
        {
            // 1. Validation
            if (string.IsNullOrWhiteSpace(txtONTriggerVal.Text) ||
                (txtOFFTriggerVal.Enabled && string.IsNullOrWhiteSpace(txtOFFTriggerVal.Text)))
            {
                MessageBox.Show("Please enter valid trigger values.");
                return;
            }

            if (AnalogInput.SourcePin == "0" || PO1.OutputPin == "0" ||
               (numTotalCurrent.Value > 25 && PO2.OutputPin == "0"))
            {
                MessageBox.Show("Please select valid pins for all required connections.");
                return;
            }

            // 2. Prepare Data
            float.TryParse(txtONTriggerVal.Text, out float onRisingVal);
            // Text that fails to parse leaves the value at 0.
            float.TryParse(txtOFFTriggerVal.Text, out float offFallingVal);

            // Random.Next(100, 999) yields 100 to 998. The same prefix names and groups every
            // object created below.
            string baseName = "CB_Switch_" + new Random().Next(100, 999);
            string groupName = baseName;

            // ---------------------------------------------------------
            // 3. INSTANTIATE OBJECTS
            // ---------------------------------------------------------

            // A. Input (Source)
            AnalogInput.Name = baseName + " Analog Input";
            // The input sits at the spawn point and the hysteresis 450 to the right. PO1 goes 900
            // to the right, and PO2 goes 900 to the right and 200 below.
            AnalogInput.X = spawnPoint.X;
            AnalogInput.Y = spawnPoint.Y;
            AnalogInput.GroupName = groupName;
            // Replaces SourcePin with the label text, which ChoosePinForInput sets to the same pin
            // code once a pin is chosen.
            AnalogInput.SourcePin = lblWiredTriggerPin.Text; // From Step 1

            // A resistive sensor wired to ground needs the pull-up to form a divider with it. A
            // voltage-output sensor drives the pin itself.
            if (radWiredToGround.Checked)
            {
                AnalogInput.Pullup = PullupMode.PullUp;
            }
            else
            {
                AnalogInput.Pullup = PullupMode.NoPullup;
            }


            PDMApplicationCoordinator.Instance.AddObjectToSystem(AnalogInput);

            // B. Logic (Hysteresis)
            // Parameters: Rising (On), Falling (Off), InvertOutput
            objHysteresis hysteresis = new objHysteresis(PDMApplicationCoordinator.Instance.GetNewObjectVersion())
            {
                Name = baseName + " Hysteresis",

                // --- VISUAL POSITIONING ---
                // Input is at (x,y). Hysteresis is +450px to the right.
                X = AnalogInput.X + 450,
                Y = AnalogInput.Y,

                GroupName = groupName
            };

            // --- LOGIC CONFIGURATION ---
            if (cmbONTrigger.SelectedIndex == 1) // Greater Than
            {
                // ValidateAndFixHysteresis keeps OFF below ON here, so Rising stays above Falling;
                // for example ON 2.5 and OFF 2.
                hysteresis.RisingThreshold = onRisingVal;
                hysteresis.FallingThreshold = offFallingVal;
                hysteresis.InvertOutput = false; // Active High
            }
            else if (cmbONTrigger.SelectedIndex == 2) // Less Than
            {
                // INVERSION LOGIC:
                // "On" happens on falling edge (crossing low threshold).
                // "Off" happens on rising edge (crossing high threshold).
                hysteresis.RisingThreshold = offFallingVal;
                // The thresholds are swapped so that Rising stays above Falling, and the output is
                // inverted instead. ON below 1.0 and OFF above 1.5 give Rising 1.5 and Falling
                // 1.0, with the output on while the input is low.
                hysteresis.FallingThreshold = onRisingVal;
                hysteresis.InvertOutput = true; // Active Low
            }
            else // Momentary (Equal To)
            {
                // Equal to has no OFF value, so a ±0.1 band is built around ON: 2.5 gives Rising
                // 2.6 and Falling 2.4.
                hysteresis.RisingThreshold = onRisingVal + 0.1f;
                hysteresis.FallingThreshold = onRisingVal - 0.1f;
                hysteresis.InvertOutput = false;
            }

            // Defaults
            hysteresis.RisingDelayMs = 0;
            hysteresis.FallingDelayMs = 0;
            hysteresis.InitialState = false;

            // Link: Input -> Hysteresis
            hysteresis.Input = new TriggerSource
            {
                SourceObjectID = AnalogInput.ObjectID,
                OutputLinkID = 1 // Index 1 = Magnitude (Volts/Amps)
            };

            PDMApplicationCoordinator.Instance.AddObjectToSystem(hysteresis);

            // C. Output (Load)
            PO1.Name = baseName + " Power Output 1";

            // --- VISUAL POSITIONING ---
            // Input -> Hyst (+450) -> Output (+450)
            PO1.X = hysteresis.X + 450;
            PO1.Y = hysteresis.Y;

            PO1.GroupName = groupName;
            PO1.OutputPin = lblOP1Pin.Text; // From Step 3

            // Link: Output -> Hysteresis
            // Index 0 is "Final Output" (0 = Off, 1 = On)
            PO1.Trigger = new TriggerSource
            {
                SourceObjectID = hysteresis.ObjectID,
                OutputLinkID = 0
            };

            // A single output carries the full current. The block below replaces this with half
            // when a second output is added.
            PO1.FuseCurrent = (float)numTotalCurrent.Value;
            PO1.MinCurrent = 0.5f; // Safe default
            PO1.InrushLimit = 50f;
            PO1.InrushTimerMs = 500;

            PDMApplicationCoordinator.Instance.AddObjectToSystem(PO1);

            if (numTotalCurrent.Value > 25 && lblOP2Pin.Text != "PIN NOT SET")
            {
                // create 2nd power output
                PO2.Name = baseName + " Power Output 2";

                // --- VISUAL POSITIONING ---
                // Placed directly below the first output
                PO2.X = PO1.X;
                PO2.Y = PO1.Y + 200;

                PO2.GroupName = groupName;
                PO2.OutputPin = lblOP2Pin.Text; // From Step 3

                // Link: Output -> Hysteresis
                // Index 0 is "Final Output" (0 = Off, 1 = On)
                PO2.Trigger = new TriggerSource
                {
                    SourceObjectID = hysteresis.ObjectID,
                    OutputLinkID = 0
                };

                // The total is split evenly: 40 A gives 20 A on each output.
                PO1.FuseCurrent = (float)numTotalCurrent.Value / 2;
                PO2.FuseCurrent = PO1.FuseCurrent; // in dual mode, typical current is split between 2 circuits
                PO2.MinCurrent = 0.5f; // Safe default
                PO2.InrushLimit = 50f;
                PO2.InrushTimerMs = 500;

                PDMApplicationCoordinator.Instance.AddObjectToSystem(PO2);
            }
            else
            {
                // CreatedObjects below lists PO2 in every case. When PO2 was not added to the
                // system, its pin is "0".
                PO2.OutputPin = "0";
            }

            // 4. Return Results
            CreatedObjects = new List<PDMobjBaseClass> { AnalogInput, hysteresis, PO1, PO2 };

            // Close with OK
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
