/*
 * Runs a dialog that creates or edits a digital input. All control changes go into a working copy,
 * editableDigitalInput, so the original object stays untouched until Finish. The constructor fills
 * the combo boxes from enums and loads the copy into the controls. Load then builds the header
 * bitmap and its Graphics, which UpdatePinImage draws on, so UpdatePinImage must not run before
 * Load. Finish checks that a pin is set, reads every control back into the copy, and hands the
 * caller either the updated original or the new object through FinalResult.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using static EVLAZA.PDMObjects.objDigitalInput;

using EVLAZA.PDMObjects;
using EVLAZA.PDMObjects.Pins;

using EVLAZA.Core;

using EVLAZA.UI.VisualElements;
using EVLAZA.UI.WizardsGeneral;
using EVLAZA.HelperClasses;

namespace EVLAZA.Wizards
{
    public partial class frmWizDigitalInput : Form
    {
        /// <summary>
        /// Header bitmap and its Graphics, created in Load at the picture box's size at that moment
        /// and reused by every UpdatePinImage call.
        /// </summary>
        private Bitmap bmp;
        private Graphics g;
        private RectangleF HeaderDisplayArea;

        /// <summary>
        /// Null when creating; otherwise the caller's object, which is changed only by ApplyChanges
        /// when Finish is pressed.
        /// </summary>
        private readonly objDigitalInput originalDigitalInput;
        private objDigitalInput editableDigitalInput;

        /// <summary>
        /// Set only by btnFinish_Click; it stays null when the dialog is cancelled or closed
        /// another way.
        /// </summary>
        public objDigitalInput FinalResult { get; private set; }

        public frmWizDigitalInput(objDigitalInput existingDigitalInput = null)
        {
            InitializeComponent();
            // Binding the enum values replaces the designer's placeholder items, so SelectedItem
            // holds enum values that the casts in btnFinish_Click rely on. Setting DataSource can
            // fire SelectedIndexChanged before editableDigitalInput is assigned, which is why
            // cmbTrigDir's handler checks for null.
            cmbPullupMode.DataSource = Enum.GetValues(typeof(PullupMode));
            cmbTrigDir.DataSource = Enum.GetValues(typeof(objDigitalInput.DigitalInputTriggerDir));
            cmbDigitalType.DataSource = Enum.GetValues(typeof(objDigitalInput.DigitalType));

            if (existingDigitalInput != null)
            {
                originalDigitalInput = existingDigitalInput;
                // Editing works on a clone, so pressing Cancel leaves the caller's object
                // unchanged.
                editableDigitalInput = DeepClone(existingDigitalInput);
                btnFinish.Text = "Save";
            }
            else
            {
                originalDigitalInput = null;
                // The default name counts existing inputs: with 2 already in the repository, the
                // new one is named "DigIn3".
                editableDigitalInput = new objDigitalInput(PDMApplicationCoordinator.Instance.GetNewObjectVersion())
                {
                    Name = "DigIn" + (PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objDigitalInput>().Count + 1).ToString()
                };
                btnFinish.Text = "Create";
            }

            // --- Populate controls ---
            txtName.Text = editableDigitalInput.Name;
            UpdateSelectedPinInfoLabel();
            cmbPullupMode.SelectedItem = editableDigitalInput.Pullup;
            // Setting these values fires the ValueChanged handlers, which write the same values
            // back and refresh the graph. NumericUpDown throws if a stored value falls outside its
            // range (trip and hysteresis 0 to 5, filter 0 to 10, reset 0 to 999).
            numFilterLevel.Value = (decimal)editableDigitalInput.FilterLevel;
            numTripVoltage.Value = (decimal)editableDigitalInput.TripLevel;
            numHystVoltage.Value = (decimal)editableDigitalInput.Hysteresis;
            cmbTrigDir.SelectedItem = editableDigitalInput.TriggerDir;
            cmbDigitalType.SelectedItem = editableDigitalInput.Type;
            numincResetAt.Value = editableDigitalInput.incResetVal;

            // The graph is handed the editable object itself, so the handlers below only change
            // its fields and call picTfrFunction.Refresh().
            new VisualisorDigitalInputGraph(picTfrFunction, editableDigitalInput);
        }

        private objDigitalInput DeepClone(objDigitalInput source)
        {
            // The clone keeps the source's ObjectID but gets a new object version from the
            // coordinator.
            return new objDigitalInput(PDMApplicationCoordinator.Instance.GetNewObjectVersion())
            {
                ObjectID = source.ObjectID,
                Name = source.Name,
                SourcePin = source.SourcePin,
                Pullup = source.Pullup,
                FilterLevel = source.FilterLevel,
                TripLevel = source.TripLevel,
                Hysteresis = source.Hysteresis,
                TriggerDir = source.TriggerDir,
                Type = source.Type,
                incResetVal = source.incResetVal
            };
        }

        private void btnSelectPin_Click(object sender, EventArgs e)
        {
            string initialPin = editableDigitalInput.SourcePin;

            // The selector opens with the current pin preselected. The dialog closes with OK
            // either with a chosen pin or with no pin; the second case is handled below as a
            // cleared pin.
            using (var selector = new frmPinSelector(
                PDMPinsType.AnalogInput,
                initialPin,
                null,
                true))
            {
                if (selector.ShowDialog() == DialogResult.OK && selector.SelectedPin != null)
                {
                    var selectedPin = selector.SelectedPin;
                    UpdateSelectedPinInfoLabel(selectedPin);
                    // The pin is stored as connector name followed by pin number, e.g. connector
                    // "A" and pin 3 become "A3". UpdateSelectedPinInfoLabel uses the same joined
                    // form to look it up again.
                    editableDigitalInput.SourcePin = $"{selectedPin.ConnectorName}{selectedPin.PinNumber}";
                    UpdatePinImage();
                }
                else if (selector.DialogResult == DialogResult.OK)
                {
                    // "0" is the no-pin marker that btnFinish_Click and UpdatePinImage check. Clear
                    // Pin (OK with no SelectedPin) resets the pin to it; Cancel leaves it.
                    editableDigitalInput.SourcePin = "0";
                    // SelectedPin is null here, so the label falls back to reading SourcePin,
                    // finds "0", and shows "PIN NOT SET".
                    UpdateSelectedPinInfoLabel(selector.SelectedPin);
                    UpdatePinImage();
                }
            }
        }

        private void UpdateSelectedPinInfoLabel(objRWPin explicitPin = null)
        {
            objRWPin pin = explicitPin;
            if (pin == null)
            {
                string sourcePin = editableDigitalInput.SourcePin?.Trim();

                if (string.IsNullOrWhiteSpace(sourcePin) || sourcePin == "0")
                {
                    lblSelectedPinInfo.Text = "PIN NOT SET";
                    return;
                }

                // Matches the stored string against each known pin's trimmed connector name plus
                // pin number, ignoring case.
                pin = PinsController.Instance.pins.FirstOrDefault(p =>
                    string.Equals(
                        (p.ConnectorName ?? string.Empty).Trim() + p.PinNumber.ToString().Trim(),
                        sourcePin,
                        StringComparison.OrdinalIgnoreCase));
            }

            if (pin != null)
            {
                lblSelectedPinInfo.Text = $"{pin.ConnectorName}{pin.PinNumber} | {pin.MENaming}";
            }
            else
            {
                // If no known pin matches, the raw stored string is shown as it is.
                lblSelectedPinInfo.Text = editableDigitalInput.SourcePin ?? "PIN NOT SET";
            }
        }

        private void frmWizDigitalInput_Load(object sender, EventArgs e)
        {
            // Places the Help, Finish and Cancel buttons in a right-aligned row, adjusted for the
            // current scaling.
            WizardLayoutHelper.PlaceRightRow(this, CurrentAutoScaleDimensions, AutoScaleDimensions,
              9, 4, 6,
              btnHelp, btnFinish, btnCancel);

            bmp = new Bitmap(picHeaderView.Width, picHeaderView.Height);
            g = Graphics.FromImage(bmp);
            HeaderDisplayArea = new RectangleF(0, 0, picHeaderView.Width, picHeaderView.Height);

            // DropDownList stops users typing free text, so SelectedItem is always one of the
            // bound enum values.
            cmbDigitalType.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbPullupMode.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbTrigDir.DropDownStyle = ComboBoxStyle.DropDownList;

            UpdatePinImage();
        }

        private void btnFinish_Click(object sender, EventArgs e)
        {
            // Only the "0" marker blocks finishing; every other pin string is accepted.
            if (editableDigitalInput.SourcePin == "0")
            {
                MessageBox.Show("Please select a valid pin before finishing.", "Pin Not Selected",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Every control is read back here. The filter and pullup controls have no change
            // handlers, so this is the only place their values reach the object.
            editableDigitalInput.Name = txtName.Text;
            editableDigitalInput.Pullup = (PullupMode)cmbPullupMode.SelectedItem;
            editableDigitalInput.FilterLevel = (float)numFilterLevel.Value;
            editableDigitalInput.TripLevel = (float)numTripVoltage.Value;
            editableDigitalInput.Hysteresis = (float)numHystVoltage.Value;
            editableDigitalInput.TriggerDir = (DigitalInputTriggerDir)cmbTrigDir.SelectedItem;
            editableDigitalInput.Type = (DigitalType)cmbDigitalType.SelectedItem;
            editableDigitalInput.incResetVal = (int)numincResetAt.Value;

            if (originalDigitalInput != null)
            {
                // Copying into the original lets callers that hold that reference see the edits.
                // The original keeps its own ObjectID and version.
                ApplyChanges(editableDigitalInput, originalDigitalInput);
                FinalResult = originalDigitalInput;
            }
            else
            {
                FinalResult = editableDigitalInput;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Copies every editable field except ObjectID and version, so the target keeps its
        /// identity.
        /// </summary>
        private void ApplyChanges(objDigitalInput source, objDigitalInput target)
        {
            target.Name = source.Name;
            target.SourcePin = source.SourcePin;
            target.Pullup = source.Pullup;
            target.FilterLevel = source.FilterLevel;
            target.TripLevel = source.TripLevel;
            target.Hysteresis = source.Hysteresis;
            target.TriggerDir = source.TriggerDir;
            target.Type = source.Type;
            target.incResetVal = source.incResetVal;
        }

        private void UpdatePinImage()
        {
            // The bitmap is cleared each time, so an earlier highlight never remains once the pin
            // changes or is cleared.
            g.Clear(Color.Transparent);

            if (editableDigitalInput != null)
            {
                // The scale is the current width over the designer width of 666, e.g. a
                // 999-pixel-wide header draws at 1.5. With the "0" marker, the connector is drawn
                // with nothing highlighted.
                if (editableDigitalInput.SourcePin != "0")
                    VisualisorPDMConnectorDisplay.Instance.DisplayAndHighlightPinsByType(
                    g, HeaderDisplayArea, picHeaderView.Width / 666f, null, Color.Blue,
                    editableDigitalInput.SourcePin, null);
                else
                    VisualisorPDMConnectorDisplay.Instance.DisplayAndHighlightPinsByType(
                   g, HeaderDisplayArea, picHeaderView.Width / 666f, null, Color.Blue,
                   null, null);

            }

            AppLogger.LogInformation("UpdatePinImage");
            // The same bitmap is assigned again, so Invalidate is what makes the new drawing
            // appear.
            picHeaderView.Image = bmp;
            picHeaderView.Invalidate();
        }

        private void txtName_TextChanged(object sender, EventArgs e) => editableDigitalInput.Name = txtName.Text;
        private void btnCancel_Click(object sender, EventArgs e) { DialogResult = DialogResult.Cancel; Close(); }

        private void cmbTrigDir_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Guards against the SelectedIndexChanged that fires when DataSource is set, before
            // the working copy exists.
            if (editableDigitalInput == null) return;
            editableDigitalInput.TriggerDir = (DigitalInputTriggerDir)cmbTrigDir.SelectedItem;
            picTfrFunction.Refresh();
        }

        private void numTripVoltage_ValueChanged(object sender, EventArgs e)
        {
            editableDigitalInput.TripLevel = (float)numTripVoltage.Value;
            picTfrFunction.Refresh();
        }

        private void numHystVoltage_ValueChanged(object sender, EventArgs e)
        {
            editableDigitalInput.Hysteresis = (float)numHystVoltage.Value;
            picTfrFunction.Refresh();
        }

        private void numincResetAt_ValueChanged(object sender, EventArgs e)
        {
            editableDigitalInput.incResetVal = (int)numincResetAt.Value;
        }

        private void cmbDigitalType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The enum member name is compared as text. The reset field is enabled only for
            // Incrementer, but its value is saved on Finish for every type.
            if (cmbDigitalType.SelectedItem.ToString() == "Incrementer")
            {
                lblincReset.Enabled = true;
                numincResetAt.Enabled = true;
            }
            else
            {
                lblincReset.Enabled = false;
                numincResetAt.Enabled = false;
            }
        }
        private void btnHelp_Click(object sender, EventArgs e)
        {
            // Opens the help file at a fixed topic ID, with this form as the owner.
            CHMLauncher.OpenHelpByID(this, 26);
        }

    }
}
