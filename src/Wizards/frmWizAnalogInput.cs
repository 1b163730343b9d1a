/*
 * Runs a modal dialog that creates a new analog input or edits an existing one, always working on
 * a separate objAnalogInput copy held in editableCopy. Each control's change handler writes
 * straight into that copy, and the header picture and transfer-function graph are redrawn from it.
 * Finish copies the edits onto the original (edit mode) or hands back the copy (create mode)
 * through FinalResult, but only once a source pin is chosen. The header bitmap and its Graphics
 * are created in the Load handler, so pin redrawing works only after the form has loaded. Layout
 * state is logged at construction, load, show and resize-end.
 */
using EVLAZA.Core;
using EVLAZA.HelperClasses;
using EVLAZA.PDMObjects;
using EVLAZA.PDMObjects.Pins;
using EVLAZA.UI.VisualElements;

namespace EVLAZA.Wizards
{
    public partial class frmWizAnalogInput : Form
    {
        /// <summary>
        /// Off-screen image for the connector header, sized to picHeaderView in the Load handler;
        /// UpdatePinImage clears it, redraws it through g and assigns it to the picture box.
        /// </summary>
        Bitmap bmp;
        Graphics g;

        /// <summary>
        /// Whole drawing area of the header bitmap, starting at 0,0 with the picture box's width
        /// and height.
        /// </summary>
        RectangleF HeaderDisplayArea;

        /// <summary>
        /// Draws editableCopy's transfer function into picTfrFunction; the Refresh calls after unit
        /// or curve changes repaint it.
        /// </summary>
        VisualisorTransferFunctionGraph graph;

        // Track if we're editing an existing item or creating a new one
        private readonly objAnalogInput originalAnalogInput;
        // Create a copy we can safely edit without affecting the original until "Finish"
        private objAnalogInput editableCopy;

        /// <summary>
        /// Stays null until Finish succeeds; in edit mode it is the original object updated in
        /// place, in create mode it is the new copy.
        /// </summary>
        public objAnalogInput FinalResult { get; private set; }


        public frmWizAnalogInput(objAnalogInput existingAnalogInput = null)
        {
            InitializeComponent();

            // Populate combo box with pullup options
            cmbPullupMode.DataSource = Enum.GetValues(typeof(PullupMode));
            // DropDownList stops free text, so SelectedItem is always a PullupMode value that the
            // change handler can cast.
            cmbPullupMode.DropDownStyle = ComboBoxStyle.DropDownList;

            if (existingAnalogInput != null)
            {
                // Editing an existing item
                originalAnalogInput = existingAnalogInput;
                // Edits go to the clone, so Cancel leaves the caller's object untouched.
                editableCopy = DeepClone(existingAnalogInput);
                btnFinish.Text = "Save";
            }
            else
            {
                // Creating a new item
                originalAnalogInput = null;
                editableCopy = new objAnalogInput(PDMApplicationCoordinator.Instance.GetNewObjectVersion());

                int count = PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objAnalogInput>().Count;
                // The default name numbers from the count of existing analog inputs, e.g. two in
                // the repository gives "AnaIn3".
                editableCopy.Name = "AnaIn" + (count + 1);

                // Set default unit and pullup
                editableCopy.TransferFunction.OutputUnit = "%";
                editableCopy.ReportingUnit = "%";
                btnFinish.Text = "Create";
            }

            // Initialize UI fields from the copy
            txtName.Text = editableCopy.Name;
            // Called with no pin, so the label is worked out from editableCopy.SourcePin; this
            // needs no bitmap and is safe before Load.
            UpdateSelectedPinInfoLabel();
            // Setting Text raises textBox1_TextChanged, which writes to OutputLinks[1] and
            // TransferFunction, so both must already exist on editableCopy.
            txtUnit.Text = editableCopy.ReportingUnit;
            cmbPullupMode.SelectedItem = editableCopy.Pullup;
            // NumericUpDown rejects values outside its range, 0 to 10 from the designer, so a
            // stored FilterLevel outside that range throws here.
            numFilterLevel.Value = (decimal)editableCopy.FilterLevel;

            graph = new VisualisorTransferFunctionGraph(picTfrFunction, editableCopy.TransferFunction, true, true);

            txtUnit.Text = editableCopy.ReportingUnit;
            editableCopy.TransferFunction.OutputUnit = txtUnit.Text;

            LogLayoutState("PostConstructor");
        }

        // Diagnostic: dumps DPI, scale dims, form size and button
        // anchor/location info so we can track an intermittent bug
        // where Accept/Cancel/HELP move off-position over time.
        private void LogLayoutState(string phase)
        {
            // Writes six log lines per call: one for the form, one per standard button, then the
            // group box and the header picture.
            AppLogger.LogInformation(
                $"[AnalogIn/{phase}] DeviceDpi={DeviceDpi}, ScaleDims={AutoScaleDimensions}, " +
                $"ScaleMode={AutoScaleMode}, CurrentScaleDims={CurrentAutoScaleDimensions}, " +
                $"FormSize={Size}, ClientSize={ClientSize}, FormBorderStyle={FormBorderStyle}");
            foreach (var b in new[] { btnHelp, btnFinish, btnCancel })
            {
                AppLogger.LogInformation(
                    $"[AnalogIn/{phase}]   {b.Name}: Location={b.Location}, " +
                    $"Size={b.Size}, Anchor={b.Anchor}, Visible={b.Visible}");
            }
            AppLogger.LogInformation(
                $"[AnalogIn/{phase}]   groupBox1: Location={groupBox1.Location}, " +
                $"Size={groupBox1.Size}, Anchor={groupBox1.Anchor}");
            AppLogger.LogInformation(
                $"[AnalogIn/{phase}]   picHeaderView: Location={picHeaderView.Location}, " +
                $"Size={picHeaderView.Size}, Anchor={picHeaderView.Anchor}");
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            LogLayoutState("OnShown");
        }

        // Mono's Form has no OnDpiChanged (nor DpiChangedEventArgs), so there is no DPI rescale to log:
        // protected override void OnDpiChanged(DpiChangedEventArgs e)
        // {
        //     // Logging before and after the base call records the layout on both sides of the DPI
        //     // rescale.
        //     LogLayoutState($"OnDpiChanged_Pre({e.DeviceDpiOld}->{e.DeviceDpiNew})");
        //     base.OnDpiChanged(e);
        //     LogLayoutState($"OnDpiChanged_Post({e.DeviceDpiOld}->{e.DeviceDpiNew})");
        // }

        protected override void OnResizeEnd(EventArgs e)
        {
            base.OnResizeEnd(e);
            // Moving the window also ends a resize-move cycle, so this logs after drags as well.
            LogLayoutState("OnResizeEnd");
        }

        // Create a deep copy for editing
        private objAnalogInput DeepClone(objAnalogInput source)
        {
            // The clone gets a fresh version number from the coordinator, not the source's.
            var clone = new objAnalogInput(PDMApplicationCoordinator.Instance.GetNewObjectVersion())
            {
                Name = source.Name,
                SourcePin = source.SourcePin,
                ReportingUnit = source.ReportingUnit,
                Pullup = source.Pullup,
                FilterLevel = source.FilterLevel
            };

            // Deep copy transfer function
            clone.TransferFunction = source.TransferFunction == null ? null : new TransferFunction
            {
                InputArray = new List<float>(source.TransferFunction.InputArray),
                OutputArray = new List<float>(source.TransferFunction.OutputArray),
                InputUnit = source.TransferFunction.InputUnit,
                OutputUnit = source.TransferFunction.OutputUnit,
                NumberOfEntries = source.TransferFunction.NumberOfEntries
            };

            return clone;
        }

        private void frmWizAnalogInput_Load(object sender, EventArgs e)
        {
            LogLayoutState("OnLoad_Pre");

            // Re-anchor the standard-button row at runtime.
            // The row is positioned explicitly using CurrentAutoScaleDimensions
            // so the values reflect the actual DPI the form is being shown at,
            // and Y is set to (clientHeight - btn.Height - margin) which
            // is independent of cumulative drift.
            float scaleX = CurrentAutoScaleDimensions.Width / AutoScaleDimensions.Width;
            // Ratio of the current scaling to the design scaling, e.g. 14x30 against 7x15 gives 2,
            // so the 11, 6 and 6 pixel margins become 22, 12 and 12.
            float scaleY = CurrentAutoScaleDimensions.Height / AutoScaleDimensions.Height;

            int scaledRightMargin = (int)Math.Round(11f * scaleX);
            int scaledBottomMargin = (int)Math.Round(6f * scaleY);
            int scaledGap = (int)Math.Round(6f * scaleX);

            // Buttons are placed right to left from the client edges; at scale 1 with the 688x430
            // client size this gives Cancel at x 602, Finish at 521, Help at 440, all at y 391.
            int yTop = ClientSize.Height - btnCancel.Height - scaledBottomMargin;
            int xCancel = ClientSize.Width - btnCancel.Width - scaledRightMargin;
            int xFinish = xCancel - btnFinish.Width - scaledGap;
            int xHelp = xFinish - btnHelp.Width - scaledGap;

            btnCancel.Location = new Point(xCancel, yTop);
            btnFinish.Location = new Point(xFinish, yTop);
            btnHelp.Location = new Point(xHelp, yTop);

            // Raising the buttons in this order leaves Cancel on top, then Finish, then Help, so
            // no overlapping control covers them.
            btnHelp.BringToFront();
            btnFinish.BringToFront();
            btnCancel.BringToFront();

            LogLayoutState("OnLoad_Post");

            // The bitmap is created here and not in the constructor, so the header's size at load
            // time is used.
            bmp = new Bitmap(picHeaderView.Width, picHeaderView.Height);
            g = Graphics.FromImage(bmp);

            HeaderDisplayArea = new RectangleF(0, 0, picHeaderView.Width, picHeaderView.Height);

            UpdatePinImage();
        }

        // Wizard Controls event handlers - bound to editableCopy
        private void txtName_TextChanged(object sender, EventArgs e)
        {
            editableCopy.Name = txtName.Text;
        }

        // Functions for pin display and pin selection
        void UpdatePinImage()
        {
            // Clearing first keeps an earlier highlighted pin from showing through the new
            // drawing.
            g.Clear(Color.Transparent);

            if (editableCopy != null)
            {
                // "0" marks no pin, so the connector is drawn without a highlighted pin.
                if (editableCopy.SourcePin != "0")
                {
                    // The scale argument is the current header width over 666, the designer width,
                    // so an unchanged header gives 1.
                    VisualisorPDMConnectorDisplay.Instance.DisplayAndHighlightPinsByType(g, HeaderDisplayArea, picHeaderView.Width / 666f, null, Color.Orange,
                    editableCopy.SourcePin);
                }
                else
                {
                    VisualisorPDMConnectorDisplay.Instance.DisplayAndHighlightPinsByType(g, HeaderDisplayArea, picHeaderView.Width / 666f, null, Color.Orange);
                }
            }
            AppLogger.LogInformation("UpdatePinImage");

            picHeaderView.Image = bmp;
            picHeaderView.Invalidate();
        }

        private void ShowPinSelect()
        {
            string currentPin = editableCopy.SourcePin;
            List<string> disallowedPins = null;
            // The selector opens on the current pin and is disposed when this method returns.
            using var pinSelector = new frmPinSelector(PDMPinsType.AnalogInput, currentPin, disallowedPins);

            // Nothing changes when the dialog is cancelled; Clear Pin answers OK with no pin.
            if (pinSelector.ShowDialog() == DialogResult.OK && pinSelector.SelectedPin != null)
            {
                var selectedPin = pinSelector.SelectedPin;
                // Passing the chosen pin lets the label show it directly without looking it up
                // again by name.
                UpdateSelectedPinInfoLabel(selectedPin);
                editableCopy.SourcePin = $"{selectedPin.ConnectorName}{selectedPin.PinNumber}";
                UpdatePinImage();
            }
            else if (pinSelector.DialogResult == DialogResult.OK)
            {
                // Reached when OK comes back with no pin: "0" stores the cleared state, and the
                // null pin makes the label fall back to "PIN NOT SET".
                editableCopy.SourcePin = "0";
                UpdateSelectedPinInfoLabel(pinSelector.SelectedPin);
                UpdatePinImage();
            }
        }

        private void UpdateSelectedPinInfoLabel(objRWPin explicitPin = null)
        {
            objRWPin selectedPin = explicitPin;

            if (selectedPin == null)
            {
                // With no pin given, the stored text is trimmed and "0", empty or whitespace all
                // show as not set.
                string sourcePin = editableCopy.SourcePin?.Trim();
                if (string.IsNullOrWhiteSpace(sourcePin) || sourcePin == "0")
                {
                    lblSelectedPinInfo.Text = "PIN NOT SET";
                    return;
                }

                // Matches connector name plus pin number, both trimmed, ignoring case, e.g.
                // connector "A " with pin 3 matches a stored "a3".
                selectedPin = PinsController.Instance.pins.FirstOrDefault(p =>
                    string.Equals((p.ConnectorName ?? string.Empty).Trim() + p.PinNumber.ToString().Trim(),
                                  sourcePin,
                                  StringComparison.OrdinalIgnoreCase));
            }

            if (selectedPin != null)
            {
                lblSelectedPinInfo.Text = $"{selectedPin.ConnectorName}{selectedPin.PinNumber} | {selectedPin.MENaming}";
                return;
            }

            // No pin in the list matched, so the raw stored text is shown as-is.
            lblSelectedPinInfo.Text = editableCopy.SourcePin ?? "PIN NOT SET";
        }

        private void btnSelectPin_Click(object sender, EventArgs e)
        {
            ShowPinSelect();
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            editableCopy.ReportingUnit = txtUnit.Text;
            editableCopy.TransferFunction.OutputUnit = txtUnit.Text;
            // The second output link's name carries the unit, e.g. unit "V" gives "After TfrFnc
            // (V)".
            editableCopy.OutputLinks[1].OutputLinkName = "After TfrFnc (" + txtUnit.Text + ")";
            picTfrFunction.Refresh();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // FinalResult stays null and DialogResult is not set to OK, so the caller sees no
            // result.
            this.Close();
        }

        private void cmbPullupMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Setting DataSource in the constructor can raise this event before editableCopy is
            // assigned, hence the null check.
            if (editableCopy != null)
            {
                editableCopy.Pullup = (PullupMode)cmbPullupMode.SelectedItem;
            }
        }

        private void picTfrFunction_DoubleClick(object sender, EventArgs e)
        {
            // Open the TransferFunctionEditor dialog
            TransferFunction updatedTransferFunction;
            // The editor gets the copy's transfer function; only OK replaces it with the editor's
            // result, and a cancel keeps the old one.
            using (var frm = new frmWizTransferFunctionEditor(editableCopy.TransferFunction, true))
            {
                DialogResult result = frm.ShowDialog();
                if (result == DialogResult.OK)
                {
                    updatedTransferFunction = frm.FinalResult;
                    editableCopy.TransferFunction = updatedTransferFunction;
                }
            }
            // Repaints in both cases so the graph shows whatever the copy now holds.
            picTfrFunction.Refresh();
        }

        private void btnFinish_Click(object sender, EventArgs e)
        {
            // Validate the editable copy before finishing
            if (editableCopy.SourcePin == "0")
            {
                MessageBox.Show("Please select a valid pin before finishing.",
                                "Pin Not Selected",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                return;
            }

            if (originalAnalogInput != null)
            {
                // Editing existing item: apply changes back to original
                ApplyChanges(editableCopy, originalAnalogInput);
                FinalResult = originalAnalogInput;
            }
            else
            {
                // Creating new item: use editable copy
                FinalResult = editableCopy;
            }

            // Setting OK before closing is what tells a ShowDialog caller to read FinalResult.
            DialogResult = DialogResult.OK;
            this.Close();
        }

        private void ApplyChanges(objAnalogInput source, objAnalogInput target)
        {
            target.Name = source.Name;
            target.SourcePin = source.SourcePin;
            target.ReportingUnit = source.ReportingUnit;
            // Only the second output link's name is carried over, matching the one the unit
            // handler renames.
            target.OutputLinks[1].OutputLinkName = source.OutputLinks[1].OutputLinkName;
            target.Pullup = source.Pullup;
            target.FilterLevel = source.FilterLevel;
            target.TransferFunction = source.TransferFunction;
        }

        private void numFilterLevel_ValueChanged(object sender, EventArgs e)
        {
            // NumericUpDown gives a decimal; it is cast to float for FilterLevel.
            editableCopy.FilterLevel = (float)(float)numFilterLevel.Value;
        }

        private void picHeaderView_Click(object sender, EventArgs e)
        {
            // We clicked on the pin, so go to the pin selection dialog
            ShowPinSelect();
        }

        private void picTfrFunction_Click(object sender, EventArgs e)
        {
        }

        private void picTfrFunction_MouseEnter(object sender, EventArgs e)
        {
            // Shows the "Double Click to Edit" hint only while the pointer is over the graph.
            lblEditHint.Visible = true;
        }

        private void picTfrFunction_MouseLeave(object sender, EventArgs e)
        {
            lblEditHint.Visible = false;
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            // Opens the help file on a fixed topic ID, with this form as owner.
            CHMLauncher.OpenHelpByID(this, 25);
        }
    }
}
