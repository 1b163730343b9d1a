/*
 * Edits one frequency-input object in a dialog. The constructor either clones an existing object
 * or creates a new one named from the current count, then loads its values into the controls. Load
 * places the bottom buttons, creates the header bitmap and draws the pin display. Pin selection
 * and some control handlers write straight into the working copy, editableFreqInput, and redraw.
 * Finish checks that a pin is set and copies every control value into the working copy. In edit
 * mode it then copies the working copy onto the original, and FinalResult exposes the object the
 * caller should use.
 */
using EVLAZA.Core;
using EVLAZA.HelperClasses;
using EVLAZA.PDMObjects;
using EVLAZA.PDMObjects.Pins;
using EVLAZA.UI.VisualElements;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace EVLAZA.UI.WizardsGeneral
{
    public partial class frmWizFreqInput : Form
    {
        /// <summary>
        /// Off-screen buffer for the header picture. Both are created in Load and reused by every
        /// UpdatePinImage call, so UpdatePinImage can only run after Load.
        /// </summary>
        Bitmap bmp;
        Graphics g;
        private RectangleF HeaderDisplayArea;
        /// <summary>
        /// Set only in edit mode; null means the dialog is creating a new object. It is left
        /// untouched until Finish.
        /// </summary>
        private readonly objFreqInput originalFreqInput;
        private objFreqInput editableFreqInput;
        private VisualisorFreqInputGraph visualisorGraph;


        /// <summary>
        /// Set only by Finish: the updated original when editing, otherwise the new object. It
        /// stays null when the dialog is cancelled.
        /// </summary>
        public objFreqInput FinalResult { get; private set; }

        public frmWizFreqInput(objFreqInput existingFreqInput = null)
        {
            InitializeComponent();

            // Binding to the enum values makes SelectedItem hold enum values, which Finish and the
            // handlers cast back. cmbTrigDir_SelectedIndexChanged returns early while
            // editableFreqInput is still null.
            cmbPullupMode.DataSource = System.Enum.GetValues(typeof(PullupMode));
            cmbTrigDir.DataSource = System.Enum.GetValues(typeof(objFreqInput.EdgeMode));

            if (existingFreqInput != null)
            {
                originalFreqInput = existingFreqInput;

                // Edits go to a clone, so Cancel leaves the caller's object unchanged.
                editableFreqInput = DeepClone(existingFreqInput);
                btnFinish.Text = "Save";
            }
            else
            {
                editableFreqInput = null;
                editableFreqInput = new objFreqInput(PDMApplicationCoordinator.Instance.GetNewObjectVersion());

                var existingFreqInputs = PDMApplicationCoordinator.Instance.Repository
                            .GetObjectsOfType<objFreqInput>();

                int existingFreqInputsCount = existingFreqInputs.Count;

                // With 2 existing frequency inputs, the name becomes "FreqIn3".
                editableFreqInput.Name = "FreqIn" + (existingFreqInputsCount + 1).ToString();

                btnFinish.Text = "Create";
            }

            txtName.Text = editableFreqInput.Name;
            UpdateSelectedPinInfoLabel();

            // visualisorGraph is still null here, so the change handlers skip Refresh and the
            // graph is drawn once below. NumericUpDown throws if a value falls outside its
            // designer range: 0–100 for the filter and 0–5 for the voltage.
            cmbPullupMode.SelectedItem = editableFreqInput.Pullup;
            numFilterLevel.Value = (decimal)editableFreqInput.FilterLevel;
            numTripVoltage.Value = (decimal)editableFreqInput.TriggerLevelVoltage;
            cmbTrigDir.SelectedItem = editableFreqInput.TriggerEdge;

            visualisorGraph = new VisualisorFreqInputGraph(picTfrFunction, editableFreqInput);
            visualisorGraph.Refresh();
        }


        /// <summary>
        /// Keeps ObjectID but takes a new version from the coordinator. Fields are copied one by
        /// one, so a property added to objFreqInput must also be added here and in ApplyChanges.
        /// </summary>
        private objFreqInput DeepClone(objFreqInput source)
        {
            var clone = new objFreqInput(PDMApplicationCoordinator.Instance.GetNewObjectVersion())
            {
                ObjectID = source.ObjectID,
                Name = source.Name,
                SourcePin = source.SourcePin,
                Pullup = source.Pullup,
                FilterLevel = source.FilterLevel,
                TriggerLevelVoltage = source.TriggerLevelVoltage,
                TriggerEdge = source.TriggerEdge
            };

            return clone;
        }

        private void frmWizFreqInput_Load(object sender, System.EventArgs e)
        {
            // With the designer values at unit scale, Cancel lands at x = 687 − 9 − 75 = 603,
            // Finish at 603 − 6 − 75 = 522 and Help at 441. Each is at y = 457 − 33 − 7 = 417,
            // which matches the designer positions.
            WizardLayoutHelper.PlaceRightRow(this, CurrentAutoScaleDimensions, AutoScaleDimensions, designRightMargin: 9, designBottomMargin: 7, designSpacing: 6, btnHelp, btnFinish, btnCancel);
            // The bitmap is sized from the picture box after layout, so drawing covers its real
            // size.
            bmp = new Bitmap(picHeaderView.Width, picHeaderView.Height);
            g = Graphics.FromImage(bmp);
            HeaderDisplayArea = new Rectangle(0, 0, picHeaderView.Width, picHeaderView.Height);
            cmbPullupMode.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbTrigDir.DropDownStyle = ComboBoxStyle.DropDownList;
            UpdatePinImage();
        }

        private void btnSelectPin_Click(object sender, System.EventArgs e)
        {
            string currentPin = editableFreqInput.SourcePin;
            System.Collections.Generic.List<string> pinList = null;
            using (frmPinSelector frmPinSelector = new frmPinSelector(PDMPinsType.AnalogInput, currentPin, pinList, true))
            {
                // OK with a pin sets it, OK with no pin clears it, and any other result changes
                // nothing.
                if (frmPinSelector.ShowDialog() == DialogResult.OK && frmPinSelector.SelectedPin != null)
                {
                    objRWPin SelectedPin = frmPinSelector.SelectedPin;
                    UpdateSelectedPinInfoLabel(SelectedPin);
                    // Stored as the connector name followed by the pin number, the same form that
                    // the label lookup rebuilds.
                    editableFreqInput.SourcePin = $"{SelectedPin.ConnectorName}{SelectedPin.PinNumber}";
                    UpdatePinImage();
                }
                else if (frmPinSelector.DialogResult == DialogResult.OK)
                {
                    // Clear Pin (OK without a SelectedPin) resets the pin to "0", the unset value
                    // used throughout this form; Cancel leaves it.
                    editableFreqInput.SourcePin = "0";
                    UpdateSelectedPinInfoLabel(frmPinSelector.SelectedPin);
                    UpdatePinImage();
                }
            }
        }

        private void btnFinish_Click(object sender, System.EventArgs e)
        {
            // "0" marks an unset pin. Finish refuses it and the dialog stays open.
            if (editableFreqInput.SourcePin == "0")
            {
                MessageBox.Show("Please select a valid pin before finishing.", "Pin Not Selected", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Every control is read again here because pullup and filter have no change handlers.
            editableFreqInput.Name = txtName.Text;
            editableFreqInput.Pullup = (PullupMode)cmbPullupMode.SelectedItem;
            editableFreqInput.FilterLevel = (int)numFilterLevel.Value;
            editableFreqInput.TriggerLevelVoltage = (float)numTripVoltage.Value;
            editableFreqInput.TriggerEdge = (objFreqInput.EdgeMode)cmbTrigDir.SelectedItem;

            if (originalFreqInput != null)
            {
                // The original is updated in place, so other references to it see the new values.
                // Its ObjectID and version are kept.
                ApplyChanges(editableFreqInput, originalFreqInput);
                FinalResult = originalFreqInput;
            }
            else
            {
                FinalResult = editableFreqInput;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void ApplyChanges(objFreqInput source, objFreqInput target)
        {
            target.Name = source.Name;
            target.SourcePin = source.SourcePin;
            target.Pullup = source.Pullup;
            target.FilterLevel = source.FilterLevel;
            target.TriggerLevelVoltage = source.TriggerLevelVoltage;
            target.TriggerEdge = source.TriggerEdge;
        }

        private void UpdatePinImage()
        {
            g.Clear(Color.Transparent);

            if (editableFreqInput != null)
            {
                if (editableFreqInput.SourcePin != "0")
                {
                    // The scale is the current width over the 666-pixel designer width, so a
                    // 999-pixel box gives 1.5.
                    VisualisorPDMConnectorDisplay.Instance.DisplayAndHighlightPinsByType(g, HeaderDisplayArea, picHeaderView.Width / 666f, null, Color.Blue, editableFreqInput.SourcePin);
                }
                else
                {
                    VisualisorPDMConnectorDisplay.Instance.DisplayAndHighlightPinsByType(g, HeaderDisplayArea, picHeaderView.Width / 666f, null, Color.Blue);
                }
            }
            AppLogger.LogInformation("UpdatePinImage");
            // The same bitmap is assigned again and invalidated so the picture box repaints the
            // new drawing.
            picHeaderView.Image = bmp;
            picHeaderView.Invalidate();
        }

        private void txtName_TextChanged(object sender, System.EventArgs e)
        {
            editableFreqInput.Name = txtName.Text;
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void cmbTrigDir_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (editableFreqInput == null)
                return;

            editableFreqInput.TriggerEdge = (objFreqInput.EdgeMode)cmbTrigDir.SelectedItem;
            if (visualisorGraph != null)
                visualisorGraph.Refresh();
        }

        private void numTripVoltage_ValueChanged(object sender, System.EventArgs e)
        {
            editableFreqInput.TriggerLevelVoltage = (float)numTripVoltage.Value;
            if (visualisorGraph != null)
                visualisorGraph.Refresh();
        }

        private void UpdateSelectedPinInfoLabel(objRWPin explicitPin = null)
        {
            objRWPin selectedPin = explicitPin;
            if (selectedPin == null)
            {
                string sourcePin = editableFreqInput.SourcePin?.Trim();
                if (string.IsNullOrWhiteSpace(sourcePin) || sourcePin == "0")
                {
                    lblSelectedPinInfo.Text = "PIN NOT SET";
                    return;
                }

                // Compares the trimmed connector name plus pin number without case, so connector
                // "A" with pin 5 matches "a5".
                selectedPin = PinsController.Instance.pins.FirstOrDefault(p =>
                    string.Equals((p.ConnectorName ?? string.Empty).Trim() + p.PinNumber.ToString().Trim(), sourcePin, System.StringComparison.OrdinalIgnoreCase));
            }

            if (selectedPin != null)
            {
                lblSelectedPinInfo.Text = $"{selectedPin.ConnectorName}{selectedPin.PinNumber} | {selectedPin.MENaming}";
                return;
            }

            // When no pin matches, the raw stored string is shown instead.
            lblSelectedPinInfo.Text = editableFreqInput.SourcePin ?? "PIN NOT SET";
        }

        private void btnHelp_Click(object sender, System.EventArgs e)
        {
            CHMLauncher.OpenHelpByID(this, 27);
        }
    }
}
