/*
 * A dialog that creates or edits a wiper module (objModuleWiper). When editing, the controls are
 * bound to a JSON deep copy rather than to the caller's object, and Finish copies every readable
 * and writable property back onto the original, so Cancel or closing leaves the original
 * untouched. Load binds the fields, tags each input with a matching property name for the rollover
 * help box, and then moves the inputs beside their labels. Change events set a dirty flag, and
 * FormClosing uses it to ask before discarding edits unless the dialog was closed with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Windows.Forms;
using EVLAZA.Core;
using EVLAZA.HelperClasses;
using EVLAZA.PDMObjects;
using EVLAZA.UI.WizardsGeneral;
using EVLAZA.Generators;

namespace EVLAZA.UI.Wizards
{
    public partial class frmWizWiperModule : Form
    {
        /// <summary>
        /// Stays null when a new module is being created; btnFinish_Click uses that to skip the
        /// copy-back.
        /// </summary>
        private objModuleWiper _originalWiper;
        /// <summary>
        /// The object every control is bound to; it is a fresh module or a detached copy of the one
        /// being edited.
        /// </summary>
        private objModuleWiper _editableWiper;
        /// <summary>
        /// Set by the change handlers added in BindFields and cleared only by Finish; FormClosing
        /// reads it.
        /// </summary>
        private bool _hasChanges = false;

        private ToolTip _toolTip = new ToolTip();

        /// <summary>
        /// For a new module this is the only route to the created object. For an edit it is the
        /// copy, and its values reach the original only through Finish.
        /// </summary>
        public objModuleWiper Result => _editableWiper;

        public frmWizWiperModule(objModuleWiper moduleToEdit = null)
        {
            InitializeComponent();

            if (moduleToEdit == null)
            {
                // Auto-naming counts the wipers already in the repository, so with two existing
                // the new one is named "Wiper3". After a deletion the name can repeat an existing
                // one, because nothing checks it.
                _editableWiper = new objModuleWiper(PDMApplicationCoordinator.Instance.GetNewObjectVersion());
                var existingWiper = PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objModuleWiper>();
                int number = existingWiper.Count;
                _editableWiper.Name = "Wiper" + (number + 1);
            }
            else
            {
                _originalWiper = moduleToEdit;
                // Working on a copy lets Cancel drop every edit, even though the bindings write
                // into the bound object as the user types.
                _editableWiper = DeepCopy(moduleToEdit); // Simple deep copy
            }
        }

        private objModuleWiper DeepCopy(objModuleWiper source)
        {
            // The round trip copies only what System.Text.Json serializes and can set back. Any
            // other member of the copy keeps whatever the deserialized object's construction gives
            // it.
            var json = JsonSerializer.Serialize(source);
            return JsonSerializer.Deserialize<objModuleWiper>(json);
        }

        private void frmWizWiperModule_Load(object sender, EventArgs e)
        {
            // Lays out the bottom button row using the scale between the design and the current
            // auto-scale dimensions.
            WizardLayoutHelper.PlaceRightRow(this, this.CurrentAutoScaleDimensions, this.AutoScaleDimensions,
                 10, 12, 6, btnHelp, btnFinish, btnCancel);

            // Binding must come first: it sets the combo's DataSource to WiperHighSpeedType
            // values, which the selection handler below relies on.
            BindFields(_editableWiper);
            AutoWireFieldDescriptions();

            // The handler is attached only after binding and then called once by hand, so the duty
            // inputs start enabled or disabled to match the loaded FastModeControlType.
            cmbFastModeControlType.SelectedIndexChanged += new System.EventHandler(cmbFastModeControlType_SelectedIndexChanged);
            cmbFastModeControlType_SelectedIndexChanged(cmbFastModeControlType, EventArgs.Empty);

            // Runs last, after scaling and binding, so the auto-sized labels report their final
            // Right edges.
            AlignInputsToLabels();
        }

        private void AlignInputsToLabels()
        {
            // The gap is 8 pixels at 96 DPI and grows with the DPI: at 144 DPI it is (int)(8 *
            // 1.5) = 12.
            int gap = (int)(8 * (DeviceDpi / 96.0));
            var pairs = new (Label label, Control input)[]
            {
                (label1,  txtName),                   // Name

                (label23, cmbFastModeControlType),    // Fast Mode
                (label19, numFastModeDriveDuty),      // Fast Mode Duty
                (label22, numSlowModeDriveDuty),      // Slow Mode Duty

                (label17, numWashWipeTimeWipers),     // Wiper (fast) Activation Time
                (label18, numWashWipeTimeWashers),    // Washer Spray Time

                (label4,  numPostWashWipeDelay),      // Post Wash Wipe Delay
                (label3,  numPostWashWipeCount),      // Post Wash Drip Wipe Count

                (label6,  numIntermittentDelayTime),  // Delay Between Wipes
                (label21, txtVSSForHigh),             // VSS Fast Trigger Value
                (label20, numRainVolumeForFast),      // Rain Sensor Trigger Value
                (label15, numBrakingStartDelay),      // Brake Start Delay
            };

            // Only the X position changes. An input follows its label's right edge, so a longer
            // label text pushes the input further right.
            foreach (var (lbl, input) in pairs)
                input.Left = lbl.Right + gap;   // keep same Top, just change X
        }



        private void cmbFastModeControlType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // If the selected item is not a WiperHighSpeedType, for example with no selection, the
            // enabled state of both duty inputs is left as it was.
            if(cmbFastModeControlType.SelectedItem is WiperHighSpeedType selectedType)
            {
                // Both duty inputs are used only in PWM mode; any other type disables both.
                bool isPWM = selectedType == WiperHighSpeedType.HighbyPWM;
                numFastModeDriveDuty.Enabled = isPWM;
                numSlowModeDriveDuty.Enabled = isPWM;
            }
        }

        private void BindFields(objModuleWiper module)
        {
            // This overload updates the module when the control validates, which is the WinForms
            // default.
            txtName.DataBindings.Add("Text", module, nameof(objModuleWiper.Name));
            // Each change handler is added after its binding, so the value the binding first
            // pushes into the control does not trigger it.
            txtName.TextChanged += (_, _) => _hasChanges = true;
            SetToolTipFromProperty(txtName, typeof(objModuleWiper), nameof(objModuleWiper.Name));

            // Formatting is on, with "N2" and an empty string for null. With en-US settings,
            // 1234.5 shows as "1,234.50", and the value is written back only on validation.
            txtVSSForHigh.DataBindings.Add("Text", module, nameof(objModuleWiper.VSSForHigh),true,DataSourceUpdateMode.OnValidation, "", "N2");
            txtVSSForHigh.TextChanged += (_, _) => _hasChanges = true;
            SetToolTipFromProperty(txtVSSForHigh, typeof(objModuleWiper), nameof(objModuleWiper.VSSForHigh));

            chkRunTillPark.DataBindings.Add("Checked", module, nameof(objModuleWiper.RunTillPark));
            chkRunTillPark.CheckedChanged += (_, _) => _hasChanges = true;
            SetToolTipFromProperty(chkRunTillPark, typeof(objModuleWiper), nameof(objModuleWiper.RunTillPark));

            chkBraking.DataBindings.Add("Checked", module, nameof(objModuleWiper.Braking));
            chkBraking.CheckedChanged += (_, _) => _hasChanges = true;
            SetToolTipFromProperty(chkBraking, typeof(objModuleWiper), nameof(objModuleWiper.Braking));

            numBrakingStartDelay.DataBindings.Add("Value", module, nameof(objModuleWiper.BrakingStartDelay));
            numBrakingStartDelay.ValueChanged += (_, _) => _hasChanges = true;
            SetToolTipFromProperty(numBrakingStartDelay, typeof(objModuleWiper), nameof(objModuleWiper.BrakingStartDelay));

            numWashWipeTimeWipers.DataBindings.Add("Value", module, nameof(objModuleWiper.WashWipeTimeWipers));
            numWashWipeTimeWipers.ValueChanged += (_, _) => _hasChanges = true;
            SetToolTipFromProperty(numWashWipeTimeWipers, typeof(objModuleWiper), nameof(objModuleWiper.WashWipeTimeWipers));

            numWashWipeTimeWashers.DataBindings.Add("Value", module, nameof(objModuleWiper.WashWipeTimeWashers));
            numWashWipeTimeWashers.ValueChanged += (_, _) => _hasChanges = true;
            SetToolTipFromProperty(numWashWipeTimeWashers, typeof(objModuleWiper), nameof(objModuleWiper.WashWipeTimeWashers));

            numRainVolumeForFast.DataBindings.Add("Value", module, nameof(objModuleWiper.RainVolumeForFast));
            numRainVolumeForFast.ValueChanged += (_, _) => _hasChanges = true;
            SetToolTipFromProperty(numRainVolumeForFast, typeof(objModuleWiper), nameof(objModuleWiper.RainVolumeForFast));

            numFastModeDriveDuty.DataBindings.Add("Value", module, nameof(objModuleWiper.FastModeDriveDuty));
            numFastModeDriveDuty.ValueChanged += (_, _) => _hasChanges = true;
            SetToolTipFromProperty(numFastModeDriveDuty, typeof(objModuleWiper), nameof(objModuleWiper.FastModeDriveDuty));

            numSlowModeDriveDuty.DataBindings.Add("Value", module, nameof(objModuleWiper.SlowModeDriveDuty));
            numSlowModeDriveDuty.ValueChanged += (_, _) => _hasChanges = true;
            SetToolTipFromProperty(numSlowModeDriveDuty, typeof(objModuleWiper), nameof(objModuleWiper.SlowModeDriveDuty));

            numPostWashWipeCount.DataBindings.Add("Value", module, nameof(objModuleWiper.PostWashWipeCount));
            numPostWashWipeCount.ValueChanged += (_, _) => _hasChanges = true;
            SetToolTipFromProperty(numPostWashWipeCount, typeof(objModuleWiper), nameof(objModuleWiper.PostWashWipeCount));

            numPostWashWipeDelay.DataBindings.Add("Value", module, nameof(objModuleWiper.PostWashWipedelayS));
            numPostWashWipeDelay.ValueChanged += (_, _) => _hasChanges = true;
            SetToolTipFromProperty(numPostWashWipeDelay, typeof(objModuleWiper), nameof(objModuleWiper.PostWashWipedelayS));

            numIntermittentDelayTime.DataBindings.Add("Value", module, nameof(objModuleWiper.IntermittentDelayTime));
            numIntermittentDelayTime.ValueChanged += (_, _) => _hasChanges = true;
            SetToolTipFromProperty(numIntermittentDelayTime, typeof(objModuleWiper), nameof(objModuleWiper.IntermittentDelayTime));

            // The items become the enum values themselves, so SelectedItem binds straight to the
            // enum property with no conversion.
            cmbFastModeControlType.DataSource = Enum.GetValues(typeof(WiperHighSpeedType));
            cmbFastModeControlType.DataBindings.Add("SelectedItem", module, nameof(objModuleWiper.FastModeControlType));
            cmbFastModeControlType.SelectedIndexChanged += (_, _) => _hasChanges = true;
            SetToolTipFromProperty(cmbFastModeControlType, typeof(objModuleWiper), nameof(objModuleWiper.FastModeControlType));
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void label14_Click(object sender, EventArgs e)
        {

        }

        private void txtVSSFastModeSpeed_TextChanged(object sender, EventArgs e)
        {

        }

        private void txtVSSFastModeSpeed_Validating(object sender, CancelEventArgs e)
        {
            // float.TryParse with the current culture accepts group separators, so the "N2" text,
            // such as "1,234.50", passes. Setting Cancel keeps focus in the box until the text
            // parses.
            if (!float.TryParse(txtVSSForHigh.Text, out _))
            {
                MessageBox.Show("Please enter a valid speed value (number).");
                e.Cancel = true;
                return;
            }
        }

        private void SetToolTipFromProperty(Control control, Type objectType, string propertyName)
        {

        }



        private void btnFinish_Click(object sender, EventArgs e)
        {
            // When creating, there is no original to copy onto; the caller reads Result.
            if (_originalWiper != null)
            {
                CopyToOriginal(_editableWiper, _originalWiper);
            }

            // Clearing the flag and setting OK before Close stops FormClosing from asking about
            // unsaved changes.
            _hasChanges = false;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void CopyToOriginal(objModuleWiper from, objModuleWiper to)
        {
            // Copies every public instance property with both a getter and a setter.
            // Reference-typed values are handed over as the copy's objects, not copied again.
            foreach (var prop in typeof(objModuleWiper).GetProperties())
            {
                if (prop.CanWrite && prop.CanRead)
                    prop.SetValue(to, prop.GetValue(from));
            }
        }

        private void frmWizWiperModule_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancel sets DialogResult to Cancel, so Cancel, the title bar close and any other
            // non-OK close all ask for confirmation once something has changed.
            if (_hasChanges && this.DialogResult != DialogResult.OK)
            {
                var result = MessageBox.Show(
                    "You have unsaved changes. Are you sure you want to discard them?",
                    "Unsaved Changes",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning);

                if (result != DialogResult.Yes)
                    e.Cancel = true; // Cancel the close if user doesn't confirm
            }
        }

        private void txtVSSFastModeSpeed_MouseMove(object sender, MouseEventArgs e)
        {
            // Runs on every mouse move over the box. It replaces the info text only when a
            // description exists, so an empty lookup leaves the previous text showing.
            string description = TooltipHelper.GetPropertyDescription(typeof(objModuleWiper), nameof(objModuleWiper.VSSForHigh));
            if (!string.IsNullOrWhiteSpace(description))
                lblFieldInfo.Text = description;
        }

        private void Field_MouseEnter(object sender, EventArgs e)
        {
            // Prefer control.Tag; fallback to parent control's Tag (e.g. inner parts of a NumericUpDown)
            var c = sender as Control;
            if (c == null) return;
            // The inner parts of a NumericUpDown carry no Tag, so their parent's Tag is used.
            // Controls that AutoWireFieldDescriptions never tagged return early.
            var propName = (c.Tag ?? c.Parent?.Tag) as string;
            if (propName == null) return;

            // A missing description clears the box instead of leaving stale text.
            lblFieldInfo.Text = TooltipHelper.GetPropertyDescription(typeof(objModuleWiper), propName) ?? "";
        }





        private void Field_MouseLeave(object sender, EventArgs e)
        {
            lblFieldInfo.Text = "";
        }

        private void AutoWireFieldDescriptions()
        {
            // The property list is read once and matched by name for each control below.
            var properties = typeof(objModuleWiper).GetProperties();

            // The walk also yields the inner parts of each NumericUpDown. Those are not of the
            // four input types, so the type filter skips them, and they are wired through their
            // parent further down.
            foreach (var ctrl in GetAllControls(this))
            {
                if (ctrl is TextBox || ctrl is CheckBox || ctrl is ComboBox || ctrl is NumericUpDown)
                {
                    string controlName = ctrl.Name;
                    string strippedName = StripPrefix(controlName);

                    AppLogger.LogInformation($"[AutoWire] Control: {controlName}, Stripped: {strippedName}");

                    // The match ignores case: cmbFastModeControlType strips to
                    // "FastModeControlType" and txtName to "Name", and both match properties. A
                    // control whose stripped name equals no property gets no rollover text.
                    string? matchedPropertyName = properties
                        .Select(p => p.Name)
                        .FirstOrDefault(pn => string.Equals(pn, strippedName, StringComparison.OrdinalIgnoreCase));

                    if (matchedPropertyName != null)
                    {
                        AppLogger.LogInformation($"[AutoWire] ✅ Matched to property: {matchedPropertyName}");
                        // The Tag holds the matched property's spelling, which Field_MouseEnter
                        // passes to the description lookup.
                        ctrl.Tag = matchedPropertyName;
                        ctrl.MouseEnter += new EventHandler(Field_MouseEnter);
                        ctrl.MouseClick += new MouseEventHandler(Field_MouseEnter);
                        ctrl.MouseLeave += new EventHandler(Field_MouseLeave);

                        if (ctrl is NumericUpDown numCtrl)
                        {
                            // The pointer is over the up/down buttons or the text part rather than
                            // the NumericUpDown itself, so those children need the same handlers
                            // to show the text.
                            foreach (var child in numCtrl.Controls)
                            {
                                if (child is Control)
                                {
                                    ((Control)child).MouseEnter += Field_MouseEnter;
                                    ((Control)child).MouseClick += Field_MouseEnter;
                                    ((Control)child).MouseLeave += Field_MouseLeave;
                                }
                            }
                        }
                    }
                    else
                    {
                        AppLogger.LogInformation($"[AutoWire] ⚠️ No matching property found for: {strippedName}");
                    }
                }
            }
        }

        private string StripPrefix(string controlName)
        {
            // "numeric" is checked before "num" because the first match wins; in the other order
            // "numericDelay" would strip to "ericDelay".
            string[] prefixes = { "numeric", "txt", "chk", "num", "cmb" };
            foreach (var prefix in prefixes)
            {
                // Only one prefix is removed, and a name with none of them comes back unchanged.
                if (controlName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    return controlName.Substring(prefix.Length);
            }
            return controlName;
        }

        private IEnumerable<Control> GetAllControls(Control parent)
        {
            // Depth-first and lazy: each control is yielded before its descendants, and the whole
            // tree is read through nested iterators.
            foreach (Control ctrl in parent.Controls)
            {
                yield return ctrl;
                foreach (var child in GetAllControls(ctrl))
                    yield return child;
            }
        }



        private void numFastModeDriveDuty_ValueChanged(object sender, EventArgs e)
        {

        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void numWashWipeTimeWipers_ValueChanged(object sender, EventArgs e)
        {

        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            CHMLauncher.OpenHelpByID(this, 38);
        }
    }
}
