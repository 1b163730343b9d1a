/*
 * Lets the user create a new PID regulator or edit an existing one. The constructor works on a
 * separate copy: a deep clone of the given object, or a freshly created object with a default
 * name. Each input is bound to that copy, so typing updates it right away, and the inputs also get
 * keystroke filters and hover descriptions. Finish checks that the name is non-blank and unique,
 * and when editing it copies every field back onto the original. When creating, the caller reads
 * FinalResult instead. Closing any other way leaves the original untouched, because only the copy
 * was changed.
 */
using EVLAZA.Core;
using EVLAZA.HelperClasses;
using EVLAZA.PDMObjects;
using EVLAZA.Generators;
using EVLAZA.UI.Helpers;
using EVLAZA.UI.WizardsGeneral;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace EVLAZA.UI.Wizards
{
    public partial class frmWizPidRegulator : Form
    {
        /// <summary>
        /// Stays null when the dialog creates a new regulator. When editing, it is excluded from
        /// the duplicate-name check by reference and receives the edited values on Finish.
        /// </summary>
        private objPidRegulator? _originalPid;
        /// <summary>
        /// All data bindings write to this object. When editing it is the clone, not the original,
        /// so FinalResult is only the saved object when creating.
        /// </summary>
        private objPidRegulator _editablePid;
        private readonly ToolTip _toolTip = new ToolTip();
        /// <summary>
        /// After OK on a new regulator, this is the object the caller should keep.
        /// </summary>
        public objPidRegulator FinalResult => _editablePid;

        public frmWizPidRegulator(objPidRegulator? existingPid = null)
        {
            InitializeComponent();
            _originalPid = existingPid;
            if (existingPid != null)
            {
                // Cloning keeps the live bindings from changing the original before Finish is
                // pressed.
                _editablePid = existingPid.DeepClone<objPidRegulator>();
            }
            else
            {
                _editablePid = new objPidRegulator(PDMApplicationCoordinator.Instance.GetNewObjectVersion());
                // The default name is the current regulator count plus one. For example, two
                // existing regulators give "PID3".
                _editablePid.Name = "PID" + (PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objPidRegulator>().Count + 1).ToString();
            }
            txtName.Text = _editablePid.Name;
            if (existingPid == null)
            {
                txtName.Text = "PID" + (PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objPidRegulator>().Count() + 1).ToString();
                // The button caption tells the user whether the dialog will add an object or save
                // changes to one.
                btnFinish.Text = "Create";
            }
            else
            {
                btnFinish.Text = "Save";
            }

            // OnPropertyChanged pushes every text change into the copy at once. Formatting is
            // enabled so the numeric properties are parsed from the text.
            txtName.DataBindings.Add("Text", _editablePid, nameof(_editablePid.Name), true, DataSourceUpdateMode.OnPropertyChanged);
            txtKp.DataBindings.Add("Text", _editablePid, nameof(_editablePid.ProportionalGain), true, DataSourceUpdateMode.OnPropertyChanged);
            txtKi.DataBindings.Add("Text", _editablePid, nameof(_editablePid.IntegralGain), true, DataSourceUpdateMode.OnPropertyChanged);
            txtKd.DataBindings.Add("Text", _editablePid, nameof(_editablePid.DerivativeGain), true, DataSourceUpdateMode.OnPropertyChanged);
            txtIntMin.DataBindings.Add("Text", _editablePid, nameof(_editablePid.IntegratorMin), true, DataSourceUpdateMode.OnPropertyChanged);
            txtIntMax.DataBindings.Add("Text", _editablePid, nameof(_editablePid.IntegratorMax), true, DataSourceUpdateMode.OnPropertyChanged);
            txtOutMin.DataBindings.Add("Text", _editablePid, nameof(_editablePid.OutputMin), true, DataSourceUpdateMode.OnPropertyChanged);
            txtOutMax.DataBindings.Add("Text", _editablePid, nameof(_editablePid.OutputMax), true, DataSourceUpdateMode.OnPropertyChanged);
            txtTimeStep.DataBindings.Add("Text", _editablePid, nameof(_editablePid.TimeStepMs), true, DataSourceUpdateMode.OnPropertyChanged);
            txtCustomTerm.DataBindings.Add("Text", _editablePid, nameof(_editablePid.CustomCompensation), true, DataSourceUpdateMode.OnPropertyChanged);
            // The enum values are loaded as the list before SelectedItem is bound, so the bound
            // Direction value can be found among the items.
            cmbDirection.DataSource = Enum.GetValues(typeof(objPidRegulator.ControlDirection));
            cmbDirection.DataBindings.Add("SelectedItem", _editablePid, nameof(_editablePid.Direction), true, DataSourceUpdateMode.OnPropertyChanged);
            // Mono raises no change event for SelectedItem, so the pick is written on SelectedIndexChanged.
            cmbDirection.SelectedIndexChanged += (_, _) => cmbDirection.DataBindings["SelectedItem"].WriteValue();

            // The gains and limits accept signed decimals, while the time step accepts only
            // integers.
            foreach (var box in new[] { txtKp, txtKi, txtKd, txtIntMin, txtIntMax, txtOutMin, txtOutMax })
                box.KeyPress += TextBox_FloatOnly_KeyPress;
            txtTimeStep.KeyPress += Helpers.TextBoxInputValidator.IntegerOnly_KeyPress;
            // Each Tag holds a property name of the regulator type, which Field_MouseEnter uses to
            // look up the text shown in lblFieldInfo.
            txtName.Tag = nameof(_editablePid.Name);
            txtKp.Tag = nameof(_editablePid.ProportionalGain);
            txtKi.Tag = nameof(_editablePid.IntegralGain);
            txtKd.Tag = nameof(_editablePid.DerivativeGain);
            txtIntMin.Tag = nameof(_editablePid.IntegratorMin);
            txtIntMax.Tag = nameof(_editablePid.IntegratorMax);
            txtOutMin.Tag = nameof(_editablePid.OutputMin);
            txtOutMax.Tag = nameof(_editablePid.OutputMax);
            txtTimeStep.Tag = nameof(_editablePid.TimeStepMs);
            txtCustomTerm.Tag = nameof(_editablePid.CustomCompensation);
            cmbDirection.Tag = nameof(_editablePid.Direction);

            foreach (var c in new Control[] { txtName, txtKp, txtKi, txtKd, txtIntMin, txtIntMax, txtOutMin, txtOutMax, txtTimeStep, txtCustomTerm, cmbDirection })
            {
                c.MouseEnter += Field_MouseEnter;
                // A click also shows the description, so it can be brought back without moving the
                // mouse out and in again.
                c.MouseClick += Field_MouseEnter;
                c.MouseLeave += Field_MouseLeave;
            }
        }

        private void btnFinish_Click(object sender, EventArgs e)
        {
            // The name is read straight from the box here instead of relying on the binding having
            // already written it.
            _editablePid.Name = txtName.Text;
            if (string.IsNullOrWhiteSpace(_editablePid.Name))
            {
                MessageBox.Show("Please enter a valid name.", "Validation Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Comparing by reference leaves out the regulator being edited, so saving "PID1" under
            // its own unchanged name passes. When creating, _originalPid is null and any regulator
            // with the same name counts as a clash.
            bool nameExists =
                         PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objPidRegulator>().Any(x => (object)x != (object?)_originalPid && x.Name == _editablePid.Name);

            if (nameExists)
            {
                MessageBox.Show("The name is already in use. Please choose another name.", "Duplicate Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Values are copied one field at a time onto the existing object so that anything
            // holding a reference to it sees the edits. A new property must be added here too, or
            // its edits are lost on Save.
            if (_originalPid != null)
            {
                _originalPid.Name = _editablePid.Name;
                _originalPid.ProportionalGain = _editablePid.ProportionalGain;
                _originalPid.IntegralGain = _editablePid.IntegralGain;
                _originalPid.DerivativeGain = _editablePid.DerivativeGain;
                _originalPid.IntegratorMin = _editablePid.IntegratorMin;
                _originalPid.IntegratorMax = _editablePid.IntegratorMax;
                _originalPid.OutputMin = _editablePid.OutputMin;
                _originalPid.OutputMax = _editablePid.OutputMax;
                _originalPid.TimeStepMs = _editablePid.TimeStepMs;
                _originalPid.CustomCompensation = _editablePid.CustomCompensation;
                _originalPid.Direction = _editablePid.Direction;
            }

            // DialogResult OK tells the caller that the values were accepted.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e) => this.Close();
        private void frmWizPidRegulator_Load(object sender, EventArgs e)
        {
            // Lays out the Help, Finish and Cancel buttons in a row on the right. It passes both
            // the current and the design-time scale dimensions.
            WizardLayoutHelper.PlaceRightRow(
                this, this.CurrentAutoScaleDimensions, this.AutoScaleDimensions,
                11, 7, 6,
                btnHelp, btnFinish, btnCancel
            );
        }

        /// <summary>
        /// Only single keystrokes are filtered: control keys such as Backspace always pass, and
        /// then only a leading minus sign, one decimal point and digits are let through. For
        /// example, with "12" in the box and the caret at the end, '-' is rejected, while typing
        /// '.' gives "12.".
        /// </summary>
        private void TextBox_FloatOnly_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (char.IsControl(e.KeyChar))
                return;
            if (!(sender is TextBox tb))
                return;

            // Allow '-' only at start and only once
            if (e.KeyChar == '-')
            {
                // A minus sign is accepted only when the caret is at the start and the text has no
                // minus sign yet.
                if (tb.SelectionStart != 0 || tb.Text.Contains("-"))
                    e.Handled = true;
                return;
            }

            // Allow '.' only once
            if (e.KeyChar == '.')
            {
                if (tb.Text.Contains("."))
                    e.Handled = true;
                return;
            }

            // Allow digits
            if (!char.IsDigit(e.KeyChar))
                e.Handled = true;
        }

        /// <summary>
        /// Controls without a string Tag are ignored. A missing description shows as empty text.
        /// </summary>
        private void Field_MouseEnter(object? sender, EventArgs e)
        {
            if (sender is Control ctrl && ctrl.Tag is string propName)
            {
                lblFieldInfo.Text = TooltipHelper.GetPropertyDescription(typeof(objPidRegulator), propName) ?? "";
            }
        }
        private void Field_MouseLeave(object? sender, EventArgs e) => lblFieldInfo.Text = "";
        /// <summary>
        /// Automatically assigns Tag=<property name> to all inputs with names like 'numeric<PropertyName>',
        /// and wires up description events.
        /// </summary>
        private void AutoWireFieldDescriptions()
        {
            // List all property names for matching (case-insensitive)
            var propNames = typeof(objPidRegulator).GetProperties().Select(p => p.Name).ToList();

            foreach (var ctrl in GetAllControls(this))
            {
                // Only consider input controls, skip labels, buttons, etc.
                if (ctrl is TextBox || ctrl is CheckBox || ctrl is ComboBox || ctrl is NumericUpDown)
                {
                    // Remove prefix (e.g. "numeric", "txt", etc.)
                    string controlName = ctrl.Name;
                    string strippedName = StripPrefix(controlName);

                    // Find a perfect match (ignoring case)
                    var match = propNames.FirstOrDefault(pn => string.Equals(pn, strippedName, StringComparison.OrdinalIgnoreCase));

                    // Controls whose stripped name matches no property keep their Tag and get no
                    // handlers.
                    if (match != null)
                    {
                        ctrl.Tag = match;
                        ctrl.MouseEnter += Field_MouseEnter;
                        ctrl.MouseClick += Field_MouseEnter;
                        ctrl.MouseLeave += Field_MouseLeave;
                    }
                }
            }
        }

        /// <summary>
        /// Prefixes are tried in order and only the first match is removed. "numeric" comes before
        /// "num", so "numericGain" becomes "Gain" rather than "ericGain".
        /// </summary>
        private string StripPrefix(string controlName)
        {
            string[] prefixes = new[] { "numeric", "txt", "chk", "num", "cmb" };
            foreach (var prefix in prefixes)
            {
                if (controlName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    return controlName.Substring(prefix.Length);
            }
            return controlName;
        }

        /// <summary>
        /// Walks the tree depth-first, yielding each control before its children, so controls
        /// inside groupBox1 are included.
        /// </summary>
        private IEnumerable<Control> GetAllControls(Control parent)
        {
            foreach (Control ctrl in parent.Controls)
            {
                yield return ctrl;
                foreach (var c in GetAllControls(ctrl))
                    yield return c;
            }
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            // Opens the help topic for this dialog, with this form passed as the owner.
            EVLAZA.HelperClasses.CHMLauncher.OpenHelpByID(this, 43);
        }
    }
}
