/*
 * Creates or edits one power output through a dialog. The constructor either clones the existing
 * object or builds a new one, fills the controls from that working copy, limits the current inputs
 * to the pin's rating and attaches the graph visualizer. The value-changed handlers and pin
 * selection write into the working copy while the dialog is open. Finish copies every control back
 * into it and, when editing, copies the result onto the original, so Cancel leaves the original
 * untouched. Load has to run before the header image is drawn, because it creates the bitmap and
 * Graphics that the drawing code uses.
 */
namespace EVLAZA.Wizards
{
    using EVLAZA.Core; // For PDMApplicationCoordinator
    using EVLAZA.HelperClasses;
    using EVLAZA.PDMObjects;
    using EVLAZA.PDMObjects.Pins;
    using EVLAZA.UI; // For frmPinSelector
    using EVLAZA.UI.VisualElements;
    using EVLAZA.UI.WizardsGeneral;
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    public partial class frmWizPowerOutput : Form
    {
        // To hold the power output being edited/created locally
        private readonly objPowerOutput originalPowerOutput = null;
        /// <summary>
        /// Working copy that every handler writes to. The caller's object is changed only by
        /// ApplyChanges when Finish succeeds.
        /// </summary>
        private objPowerOutput editablePowerOutput;

        /// <summary>
        /// Stays null until Finish succeeds. In edit mode it is the caller's original instance,
        /// updated in place; in create mode it is the new working copy.
        /// </summary>
        public objPowerOutput FinalResult { get; private set; }

        /// <summary>
        /// Created in the Load handler and drawn into by UpdatePinImage, so nothing may call
        /// UpdatePinImage before Load has run.
        /// </summary>
        private Bitmap bmp;
        private Graphics g;
        private RectangleF HeaderDisplayArea;
        private VisualisorPowerOutput powerOutputGraph; // Reference to the graph visualizer

        private float HWCurrentLimit = 25f; // Default HW current limit

        // Deep clone method using objPowerOutput's constructor
        private objPowerOutput DeepClone(objPowerOutput source)
        {
            // The clone gets a fresh object version from the coordinator instead of the source's
            // version. Only the properties listed here are carried over.
            return new objPowerOutput(PDMApplicationCoordinator.Instance.GetNewObjectVersion())
            {
                Name = source.Name,
                OutputPin = source.OutputPin,
                TriggerMode = source.TriggerMode,
                PWMType = source.PWMType,
                FuseCurrent = source.FuseCurrent,
                InrushLimit = source.InrushLimit,
                InrushTimerMs = source.InrushTimerMs,
                MinCurrent = source.MinCurrent,
                RetryAttempts = source.RetryAttempts,
                RetryIntervalMs = source.RetryIntervalMs,
                SoftStart = source.SoftStart,
                SoftStartDurationMs = source.SoftStartDurationMs,
                PWMMaxScale = source.PWMMaxScale,
                PWMDutyFixed = source.PWMDutyFixed,
                PWMFreq = source.PWMFreq,
                AllowInAccMode = source.AllowInAccMode,
                AllowWithIgnOff = source.AllowWithIgnOff
            };
        }

        // --- Constructor ---
        // Takes an optional existing objPowerOutput for editing. Defaults to null for creation.
        public frmWizPowerOutput(objPowerOutput existingPowerOutput = null)
        {
            // Must come first, because the designer code creates the controls and wires the
            // ValueChanged and SelectedIndexChanged handlers that the assignments below trigger.
            InitializeComponent();

            // Populate ComboBoxes
            cmbPOType.DataSource = Enum.GetValues(typeof(PowerOutputType));
            // The combo boxes hold boxed enum values, so SelectedItem is set and cast as
            // PowerOutputType or TriggerMode rather than as strings. Setting DataSource can raise
            // SelectedIndexChanged, which runs setPWMControls.
            cmbPOMode.DataSource = Enum.GetValues(typeof(TriggerMode));

            if (existingPowerOutput != null)
            {
                // --- Editing existing output ---
                originalPowerOutput = existingPowerOutput;
                editablePowerOutput = DeepClone(existingPowerOutput);
                // Edit mode works on a clone so that Cancel discards every change.
                btnFinish.Text = "Save"; // Set button text for edit mode
            }
            else
            {
                // --- Creating new output ---
                originalPowerOutput = null; // Explicitly null
                // New outputs start with the "0" pin sentinel. btnFinish_Click, UpdatePinImage and
                // UpdateSelectedPinInfoLabel all treat "0" as no pin.
                editablePowerOutput = new objPowerOutput(PDMApplicationCoordinator.Instance.GetNewObjectVersion());

                // Set a default name for new outputs
                editablePowerOutput.Name = "POutPINNOTSET";
                editablePowerOutput.OutputPin = "0";
                lblSelectedPinInfo.Text = "PIN NOT SET";
                btnFinish.Text = "Create"; // Set button text for create mode
            }

            // --- Populate UI with data from editablePowerOutput ---
            txtName.Text = editablePowerOutput.Name;
            // Passes no explicit pin and false, so the label is resolved from the stored OutputPin
            // string and the name is never replaced here.
            UpdateSelectedPinInfoLabel(null, false);

            // Setting SelectedItem raises SelectedIndexChanged, so setPWMControls shows or hides
            // the PWM controls for the stored type and mode.
            cmbPOMode.SelectedItem = editablePowerOutput.TriggerMode;
            cmbPOType.SelectedItem = editablePowerOutput.PWMType;

            // Populate Numeric Inputs
            SetValueClamped(numFuseCurrent, (decimal)editablePowerOutput.FuseCurrent);
            // editablePowerOutput already exists at this point, which matters because each
            // NumericUpDown whose Value changes raises ValueChanged, and the handler writes the
            // clamped value back into the object. For example, a stored fuse current of 30 A
            // becomes 25, the designer maximum, in the control, and then in the object too.
            SetValueClamped(numInrushCurrent, (decimal)editablePowerOutput.InrushLimit);
            SetValueClamped(numInrushTime, editablePowerOutput.InrushTimerMs);
            SetValueClamped(numMinCurrent, (decimal)editablePowerOutput.MinCurrent);
            SetValueClamped(numRetryAttempts, editablePowerOutput.RetryAttempts);
            SetValueClamped(numRetryInterval, editablePowerOutput.RetryIntervalMs);
            SetValueClamped(numSoftStartTime, editablePowerOutput.SoftStartDurationMs);
            SetValueClamped(numFixedPWMDuty, (decimal)editablePowerOutput.PWMDutyFixed);
            SetValueClamped(numPWMMaxScale, (decimal)editablePowerOutput.PWMMaxScale);
            SetValueClamped(numPWMFreq, (decimal)editablePowerOutput.PWMFreq);
            chkAllowOnIgnOff.Checked = editablePowerOutput.AllowWithIgnOff;
            chkAllowInAccMode.Checked = editablePowerOutput.AllowInAccMode;

            // --- Enable/Disable PWM specific controls ---
            if ((PowerOutputType)cmbPOType.SelectedItem == PowerOutputType.PWM)
            {
                // TriggerDriven shows the max-scale input; any other mode shows the fixed-duty
                // input. This block leaves the frequency controls alone.
                if ((TriggerMode)cmbPOMode.SelectedItem == TriggerMode.TriggerDriven)
                {
                    numPWMMaxScale.Visible = true;
                    lblPWMMaxScale.Visible = true;
                }
                else
                {
                    numFixedPWMDuty.Visible = true;
                    lblPWMFixedDuty.Visible = true;
                }
            }

            // Runs after the numeric values are loaded, so lowering Maximum to the pin rating also
            // clamps values that were loaded above it. It also overwrites the label text set just
            // above.
            ApplyPinConstraintsFromSelectedPin();
            // --- Initialize Graph Visualizer ---
            powerOutputGraph = new VisualisorPowerOutput(picPOGraph, editablePowerOutput);
        }

        /// <summary>
        /// An explicit pin takes precedence. Otherwise OutputPin is matched, ignoring case, against
        /// ConnectorName followed by PinNumber, so connector "A" pin 12 matches "a12". An empty
        /// value or "0" means no pin. When overwriteName is true, the name follows the pin's
        /// MENaming or resets to the placeholder.
        /// </summary>
        private void UpdateSelectedPinInfoLabel(objRWPin explicitPin = null, bool overwriteName = false)
        {
            // Prefer the explicit pin chosen from the selector
            objRWPin pinToShow = explicitPin;

            // Without an explicit pin, the stored string is looked up in PinsController's pin
            // list.
            if (pinToShow == null)
            {
                // A null OutputPin stays null after ?.Trim(), and IsNullOrWhiteSpace then treats
                // it as no pin.
                string sourcePin = editablePowerOutput.OutputPin?.Trim();
                // If not explicit, try to resolve from the stored pin string like "P1"
                if (string.IsNullOrWhiteSpace(sourcePin) || sourcePin == "0")
                {
                    lblSelectedPinInfo.Text = "PIN NOT SET";
                    if (overwriteName)
                    {
                        editablePowerOutput.Name = "POutPINNOTSET";
                        txtName.Text = editablePowerOutput.Name;
                    }

                    return;
                }

                // Normalize and compare to "{ConnectorName}{PinNumber}"
                pinToShow = PinsController.Instance.pins
                    .FirstOrDefault(p =>
                        string.Equals(
                            $"{(p.ConnectorName ?? string.Empty).Trim()}{p.PinNumber.ToString().Trim()}",
                            sourcePin,
                            StringComparison.OrdinalIgnoreCase));
            }

            // A resolved pin is shown as connector and number followed by its MENaming, for
            // example "A12 | <MENaming>".
            if (pinToShow != null)
            {
                lblSelectedPinInfo.Text = $"{pinToShow.ConnectorName}{pinToShow.PinNumber} | {pinToShow.MENaming}";
                if (overwriteName)
                {
                    editablePowerOutput.Name = pinToShow.MENaming;
                    txtName.Text = editablePowerOutput.Name;
                }
            }
            else
            {
                // A stored string that matches no pin is shown as it is, so the user still sees
                // what was saved.
                lblSelectedPinInfo.Text = editablePowerOutput.OutputPin ?? "PIN NOT SET";
                if (overwriteName)
                {
                    editablePowerOutput.Name = "POutPINNOTSET";
                    txtName.Text = editablePowerOutput.Name;
                }
            }
        }

        /// <summary>
        /// Limits the fuse and minimum current inputs to the selected pin's rating and clamps the
        /// object's values to match. The inrush and other inputs are not limited here.
        /// </summary>
        private void ApplyPinConstraintsFromSelectedPin()
        {
            // Target app HW current limit (25 A)
            decimal appLimit = 25m;

            // Find the pin by connection/pin name
            string pinName = editablePowerOutput?.OutputPin;
            var selectedPinObj = PinsController.Instance.GetPinbyConnectionPinName(pinName);

            // A missing pin, or one numbered 0, falls back to the 25 A application limit for both
            // inputs and leaves the label as "PIN NOT SET".
            if (selectedPinObj == null || selectedPinObj.PinNumber == 0)
            {
                lblSelectedPinInfo.Text = "PIN NOT SET";
                SetMaxAndClamp(numFuseCurrent, appLimit);
                SetMaxAndClamp(numMinCurrent, appLimit);
                return;
            }

            // Pin rating (default to app limit if unknown)
            decimal pinMax = (decimal)(selectedPinObj.MaxCurrent > 0 ? selectedPinObj.MaxCurrent : (double)appLimit);

            // Power outputs are max 25 A by HW
            if (selectedPinObj.pinType != PDMPinsType.PowerOutput)
            {
                // A pin whose type is not PowerOutput is capped at the 25 A application limit,
                // whatever its rating.
                pinMax = appLimit; // should not happen for PO
            }

            // Hard-block values > pin's rating by setting Maximum
            SetMaxAndClamp(numFuseCurrent, pinMax);
            // For example, a pin rated 8 A with a fuse current of 15 ends up with Maximum 8 and
            // Value 8.
            SetMaxAndClamp(numMinCurrent, pinMax);

            // Clamp existing values too
            if ((decimal)editablePowerOutput.FuseCurrent > pinMax)
                editablePowerOutput.FuseCurrent = (float)pinMax;

            // The object is clamped directly as well, so its stored values stay within pinMax even
            // if a control's Value did not change and its handler did not run.
            if ((decimal)editablePowerOutput.MinCurrent > pinMax)
                editablePowerOutput.MinCurrent = (float)pinMax;

            // Uses the same "connector+number | MENaming" format as UpdateSelectedPinInfoLabel.
            lblSelectedPinInfo.Text = $"{selectedPinObj.ConnectorName}{selectedPinObj.PinNumber} | {selectedPinObj.MENaming}";
        }

        // Clamp helper for safe NUD assignment
        private static void SetValueClamped(NumericUpDown nud, decimal value)
        {
            // A null control is ignored.
            if (nud == null) return;
            // Clamps into [Minimum, Maximum]. For example, 30 with range [0, 25] becomes 25, and
            // the warning below is logged.
            var clamped = Math.Min(Math.Max(value, nud.Minimum), nud.Maximum);
            if (clamped != value)
            {
                AppLogger.LogWarning($"{nud.Name}: value {value} outside [{nud.Minimum}, {nud.Maximum}], clamped to {clamped}");
            }
            nud.Value = clamped;
        }

        // Set max and clamp current value safely (no grey states)
        private static void SetMaxAndClamp(NumericUpDown nud, decimal max)
        {
            // A null control is ignored.
            if (nud == null) return;
            // Forces at least one decimal place so fractional limits such as 7.5 A can be shown.
            // The designer's 0.1 increments are kept.
            if (nud.DecimalPlaces == 0) nud.DecimalPlaces = 1;
            if (nud.Increment <= 0) nud.Increment = 0.5m;
            // The maximum is never set below 0.1, so a rating of 0 gives a maximum of 0.1.
            nud.Maximum = Math.Max(max, 0.1m);
            // Brings the current value down to the new maximum. That change raises ValueChanged,
            // which updates the object.
            if (nud.Value > nud.Maximum) nud.Value = nud.Maximum;
        }

        // --- Form Load ---
        private void frmWizPowerOutput_Load(object sender, EventArgs e)
        {
            // Right-align and vertically center the action buttons on the bottom bar
            WizardLayoutHelper.PlaceRightRow(this, CurrentAutoScaleDimensions, AutoScaleDimensions, 12, 12, 6, btnHelp, btnFinish, btnCancel);
            // The bitmap is sized from picHeaderView's size at load time and is not recreated
            // afterwards.
            bmp = new Bitmap(picHeaderView.Width, picHeaderView.Height);
            g = Graphics.FromImage(bmp);
            HeaderDisplayArea = new RectangleF(0, 0, picHeaderView.Width, picHeaderView.Height);

            // Draws the header for the pin stored in the working copy, which in create mode is the
            // "0" sentinel.
            UpdatePinImage(); // Draw initial pin image
        }

        // --- Pin Selection ---
        private void btnSelectPin_Click(object sender, EventArgs e)
        {
            // Determine the pin name currently assigned (if any)
            string currentPinName = editablePowerOutput?.OutputPin;
            // No extra pins are excluded from the selector.
            System.Collections.Generic.List<string> deniedPinNames = null;

            // The availability rule is enforced only when the device model name is exactly
            // "APEX16".
            bool isDuo = PDMApplicationCoordinator.Instance.Repository.DeviceInfo.ModelName == "APEX16";
            using (var pinSelector = new frmPinSelector(
                                            allowedType: PDMPinsType.PowerOutput,
                                            selectedPin: currentPinName, // If item is being edited
                                            extrasAssigned: deniedPinNames,
                                            showCurrentHeatMap: true,
                                            requiredCurrent: null,
                                            /* showDuoResistors: true: frmPinSelector has no such option */
                                            enforceApex16Availability: isDuo))
            {
                // OK with a chosen pin stores it as connector name plus pin number, the same form
                // that UpdateSelectedPinInfoLabel matches against.
                if (pinSelector.ShowDialog() == DialogResult.OK && pinSelector.SelectedPin != null)
                {
                    objRWPin selPin = pinSelector.SelectedPin;
                    // Assign the selected pin
                    editablePowerOutput.OutputPin = $"{selPin.ConnectorName}{selPin.PinNumber}";
                    // Passing true replaces the output name with the pin's MENaming.
                    UpdateSelectedPinInfoLabel(selPin, true); // Append + update name

                    // Enforce pin-specific constraints and warn on violations
                    ApplyPinConstraintsFromSelectedPin();

                    // The warning compares the fuse value with the pin's raw MaxCurrent, after
                    // ApplyPinConstraintsFromSelectedPin has already clamped the control.
                    decimal pinMax = (decimal)selPin.MaxCurrent;
                    if (numFuseCurrent.Value > pinMax)
                    {
                        MessageBox.Show(
                            $"Fuse current exceeds pin rating ({pinMax:0.#} A). It has been reduced to the safe limit.",
                            "Fuse Exceeds Pin Rating",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                    }

                    UpdatePinImage();
                }
                else if (pinSelector.DialogResult == DialogResult.OK)
                {
                    // OK without a pin clears the assignment to "0". With a null pin, the label
                    // falls back to "PIN NOT SET" and the name resets to the placeholder.
                    editablePowerOutput.OutputPin = "0"; // No pin selected
                    UpdateSelectedPinInfoLabel(pinSelector.SelectedPin, true);
                    UpdatePinImage();
                }
            }
        }

        // --- Finish Button Click ---
        private void btnFinish_Click(object sender, EventArgs e)
        {
            // Basic Validation
            if (editablePowerOutput.OutputPin == "0")
            {
                // The dialog stays open so the user can pick a pin.
                MessageBox.Show("Please select a valid output pin before finishing.", "Pin Not Selected", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Transfer data from UI controls back to editablePowerOutput
            editablePowerOutput.Name = txtName.Text;
            editablePowerOutput.TriggerMode = (TriggerMode)cmbPOMode.SelectedItem;
            editablePowerOutput.PWMType = (PowerOutputType)cmbPOType.SelectedItem;
            editablePowerOutput.FuseCurrent = (float)numFuseCurrent.Value;
            editablePowerOutput.InrushLimit = (float)numInrushCurrent.Value;
            editablePowerOutput.InrushTimerMs = (int)numInrushTime.Value;
            editablePowerOutput.MinCurrent = (float)numMinCurrent.Value;
            editablePowerOutput.RetryAttempts = (int)numRetryAttempts.Value;
            editablePowerOutput.RetryIntervalMs = (int)numRetryInterval.Value;
            // The wizard has no soft start checkbox: a soft start time turns soft start on.
            editablePowerOutput.SoftStart = numSoftStartTime.Value > 0;
            editablePowerOutput.SoftStartDurationMs = (int)numSoftStartTime.Value;
            editablePowerOutput.PWMDutyFixed = (float)numFixedPWMDuty.Value;
            editablePowerOutput.PWMMaxScale = (float)numPWMMaxScale.Value;
            editablePowerOutput.PWMFreq = (int)numPWMFreq.Value;
            editablePowerOutput.AllowWithIgnOff = chkAllowOnIgnOff.Checked;
            editablePowerOutput.AllowInAccMode = chkAllowInAccMode.Checked;

            // In edit mode the clone's values are copied onto the caller's instance, so existing
            // references see the changes. ApplyChanges copies no version field, so the clone's new
            // version is not carried over.
            if (originalPowerOutput != null)
            {
                ApplyChanges(editablePowerOutput, originalPowerOutput);
                this.FinalResult = originalPowerOutput;
            }
            else
            {
                this.FinalResult = editablePowerOutput;
            }

            // Set Dialog Result and Close
            this.DialogResult = DialogResult.OK;
            // DialogResult is set before Close, so the caller of ShowDialog gets OK.
            this.Close();
        }

        /// <summary>
        /// Copies the same set of properties as DeepClone. A new property has to be added here, in
        /// DeepClone, in the constructor and in btnFinish_Click.
        /// </summary>
        private void ApplyChanges(objPowerOutput source, objPowerOutput target)
        {
            target.Name = source.Name;
            target.OutputPin = source.OutputPin;
            target.TriggerMode = source.TriggerMode;
            target.PWMType = source.PWMType;
            target.FuseCurrent = source.FuseCurrent;
            target.InrushLimit = source.InrushLimit;
            target.InrushTimerMs = source.InrushTimerMs;
            target.MinCurrent = source.MinCurrent;
            target.RetryAttempts = source.RetryAttempts;
            target.RetryIntervalMs = source.RetryIntervalMs;
            target.SoftStart = source.SoftStart;
            target.SoftStartDurationMs = source.SoftStartDurationMs;
            target.PWMDutyFixed = source.PWMDutyFixed;
            target.PWMMaxScale = source.PWMMaxScale;
            target.PWMFreq = source.PWMFreq;
            target.AllowWithIgnOff = source.AllowWithIgnOff;
            target.AllowInAccMode = source.AllowInAccMode;
        }

        // --- Drawing Methods ---
        private void UpdatePinImage()
        {
            // Clears the shared bitmap before redrawing. g exists only after Load.
            g.Clear(Color.Transparent);
            if (editablePowerOutput != null)
            {
                // A real pin is passed in so it is highlighted; "0" draws the connector with no
                // pin highlighted.
                if (editablePowerOutput.OutputPin != "0")
                {
                    VisualisorPDMConnectorDisplay.Instance.DisplayAndHighlightPinsByType(
                        g, HeaderDisplayArea,
                        picHeaderView.Width / 666f, null, Color.Blue, editablePowerOutput.OutputPin);
                }
                else
                {
                    VisualisorPDMConnectorDisplay.Instance.DisplayAndHighlightPinsByType(
                        g, HeaderDisplayArea,
                        picHeaderView.Width / 666f, null, Color.Blue);
                }
            }
            // The same bitmap object is assigned again and invalidated, because it was drawn in
            // place and the PictureBox must repaint it.
            picHeaderView.Image = bmp;
            picHeaderView.Invalidate();
        }

        // --- Control Value Changed Events (Update editablePowerOutput and refresh the graph) ---

        private void numFuseCurrent_ValueChanged(object sender, EventArgs e)
        {
            // The graph visualizer was given this same object, so writing the value before Refresh
            // lets the repaint use it.
            editablePowerOutput.FuseCurrent = (float)numFuseCurrent.Value;
            picPOGraph.Refresh();
        }

        private void numMinCurrent_ValueChanged(object sender, EventArgs e)
        {
            editablePowerOutput.MinCurrent = (float)numMinCurrent.Value;
            picPOGraph.Refresh();
        }

        private void numInrushCurrent_ValueChanged(object sender, EventArgs e)
        {
            editablePowerOutput.InrushLimit = (float)numInrushCurrent.Value;
            picPOGraph.Refresh();
        }

        private void numRetryAttempts_ValueChanged(object sender, EventArgs e)
        {
            editablePowerOutput.RetryAttempts = (int)numRetryAttempts.Value;
            picPOGraph.Refresh();
        }

        private void numInrushTime_ValueChanged(object sender, EventArgs e)
        {
            editablePowerOutput.InrushTimerMs = (int)numInrushTime.Value;
            picPOGraph.Refresh();
        }

        /// <summary>
        /// These handlers cover only the graph-related inputs. Soft start and PWM values are
        /// written at Finish.
        /// </summary>
        private void numRetryInterval_ValueChanged(object sender, EventArgs e)
        {
            editablePowerOutput.RetryIntervalMs = (int)numRetryInterval.Value;
            picPOGraph.Refresh();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Only the clone held changes, so the original is unchanged and FinalResult stays
            // null.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Hides all PWM controls and clears the hint, then shows only the controls that apply. PWM
        /// with TriggerDriven shows frequency and max scale; PWM with any other mode shows
        /// frequency and fixed duty; any other type leaves them all hidden.
        /// </summary>
        private void setPWMControls()
        {
            numFixedPWMDuty.Visible = false;
            lblPWMFixedDuty.Visible = false;
            numPWMMaxScale.Visible = false;
            lblPWMMaxScale.Visible = false;
            lblPWMFreq.Visible = false;
            lblPWMFreqH.Visible = false;
            numPWMFreq.Visible = false;
            lblPWMHint.Text = "";

            if ((PowerOutputType)cmbPOType.SelectedItem == PowerOutputType.PWM)
            {
                lblPWMFreq.Visible = true;
                numPWMFreq.Visible = true;
                lblPWMFreqH.Visible = true;

                if ((TriggerMode)cmbPOMode.SelectedItem == TriggerMode.TriggerDriven)
                {
                    numPWMMaxScale.Visible = true;
                    lblPWMMaxScale.Visible = true;
                    lblPWMHint.Text = "The output duty cycle will be controlled by the trigger signal,\n" +
                                      "ranging from 0–100% based on the max scale.";
                }
                else
                {
                    lblPWMHint.Text = "The output will use a fixed duty cycle as specified.";
                    numFixedPWMDuty.Visible = true;
                    lblPWMFixedDuty.Visible = true;
                }
            }
        }
        /// <summary>
        /// Also runs while the constructor sets DataSource and SelectedItem, not only on user
        /// changes.
        /// </summary>
        private void cmbPOType_SelectedIndexChanged(object sender, EventArgs e)
        {
            setPWMControls();
        }

        /// <summary>
        /// Shares setPWMControls with the type combo, because the visible PWM inputs depend on both
        /// selections.
        /// </summary>
        private void cmbPOMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            setPWMControls();
        }

        private void chkAllowOnIgnOff_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            // Opens the help topic by its numeric ID, with this form as the owner.
            CHMLauncher.OpenHelpByID(this, 28);
        }
    }
}
