/*
 * Edits a bi-directional motor through a dialog whose controls are bound to a working copy, so
 * nothing reaches the real object until Finish. The constructor picks edit or create mode, builds
 * the working copy, binds each control with OnPropertyChanged and loads tooltips. Finish checks
 * the name, then either copies every field back onto the motor that was passed in or hands the new
 * object out through FinalResult, and returns DialogResult.OK. InitializeComponent builds all
 * controls in code and must run before the constructor binds them.
 */
using EVLAZA.Core;
using EVLAZA.HelperClasses;
using EVLAZA.PDMObjects;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace EVLAZA.UI.WizardsGeneral
{
    /// <summary>
    /// Creates or edits a bi-directional motor. Only the behaviour and stall settings are set
    /// here; the command, enable and current-sense inputs are connected on the canvas.
    /// </summary>
    public class frmWizBiDirMotor : Form
    {
        /// <summary>
        /// Its nullness alone decides, in btnFinish_Click, whether values are copied back or the
        /// working copy is returned.
        /// </summary>
        private readonly objBiDirMotor originalMotor;  // Null if creating new object
        /// <summary>
        /// Every binding writes here; in create mode this same instance becomes FinalResult.
        /// </summary>
        private objBiDirMotor _editableMotor;
        /// <summary>
        /// Stays null unless Finish passes validation, so a Cancel or a closed window leaves it
        /// unset.
        /// </summary>
        public objBiDirMotor FinalResult { get; private set; }

        private IContainer components = null;
        private ToolTip toolTip;
        private Button btnCancel;
        private Button btnFinish;
        private GroupBox grpBehaviour;
        private GroupBox grpStall;
        private TextBox txtName;
        private ComboBox cmbPolarity;
        private NumericUpDown numMaxRunTimeMs;
        private NumericUpDown numDeadtimeMs;
        private CheckBox chkAllowReverseWhileRunning;
        private CheckBox chkInvertCommand;
        private CheckBox chkEnableStallDetection;
        private NumericUpDown numStallCurrent;
        private NumericUpDown numStallTimeMs;
        private CheckBox chkAutoStopOnStall;
        private CheckBox chkReverseOnStall;

        public frmWizBiDirMotor(objBiDirMotor motor = null)
        {
            InitializeComponent();

            // Items are loaded before the SelectedItem binding is added below, so the bound
            // polarity can be matched to an entry in the list.
            cmbPolarity.DataSource = Enum.GetValues(typeof(objBiDirMotor.DirectionPolarity));

            if (motor != null) // Edit
            {
                originalMotor = motor;
                // Edits go to a clone, so Cancel leaves the caller's motor untouched until Finish
                // copies the values back.
                _editableMotor = originalMotor.DeepClone<objBiDirMotor>();
                btnFinish.Text = "Save";
                Text = "Edit Bi-Directional Motor";
            }
            else // New object creation
            {
                originalMotor = null;
                _editableMotor = new objBiDirMotor(PDMApplicationCoordinator.Instance.GetNewObjectVersion());
                // The default name is the count of existing motors plus one; with two motors
                // already present the new one is called "Motor3".
                int numCount = PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objBiDirMotor>().Count();
                _editableMotor.Name = "Motor" + (numCount + 1).ToString();
                btnFinish.Text = "Create";
                Text = "Create Bi-Directional Motor";
            }

            // OnPropertyChanged writes each keystroke into the copy, so the name check in Finish
            // sees the current text even if the box still has focus.
            txtName.DataBindings.Add("Text", _editableMotor, nameof(_editableMotor.Name), false, DataSourceUpdateMode.OnPropertyChanged);
            cmbPolarity.DataBindings.Add("SelectedItem", _editableMotor, nameof(_editableMotor.RelayPolarity), false, DataSourceUpdateMode.OnPropertyChanged);
            // Mono raises no change event for SelectedItem, so the pick is written on SelectedIndexChanged.
            cmbPolarity.SelectedIndexChanged += (_, _) => cmbPolarity.DataBindings["SelectedItem"].WriteValue();
            numMaxRunTimeMs.DataBindings.Add("Value", _editableMotor, nameof(_editableMotor.MaxRunTimeMs), false, DataSourceUpdateMode.OnPropertyChanged);
            numDeadtimeMs.DataBindings.Add("Value", _editableMotor, nameof(_editableMotor.DirectionChangeDeadtimeMs), false, DataSourceUpdateMode.OnPropertyChanged);
            chkAllowReverseWhileRunning.DataBindings.Add("Checked", _editableMotor, nameof(_editableMotor.AllowReverseWhileRunning), false, DataSourceUpdateMode.OnPropertyChanged);
            chkInvertCommand.DataBindings.Add("Checked", _editableMotor, nameof(_editableMotor.InvertCommand), false, DataSourceUpdateMode.OnPropertyChanged);
            chkEnableStallDetection.DataBindings.Add("Checked", _editableMotor, nameof(_editableMotor.EnableStallDetection), false, DataSourceUpdateMode.OnPropertyChanged);
            numStallCurrent.DataBindings.Add("Value", _editableMotor, nameof(_editableMotor.StallCurrentThreshold), false, DataSourceUpdateMode.OnPropertyChanged);
            numStallTimeMs.DataBindings.Add("Value", _editableMotor, nameof(_editableMotor.StallTimeMs), false, DataSourceUpdateMode.OnPropertyChanged);
            chkAutoStopOnStall.DataBindings.Add("Checked", _editableMotor, nameof(_editableMotor.AutoStopOnStall), false, DataSourceUpdateMode.OnPropertyChanged);
            chkReverseOnStall.DataBindings.Add("Checked", _editableMotor, nameof(_editableMotor.ReverseOnStall), false, DataSourceUpdateMode.OnPropertyChanged);

            // The stall settings only matter while stall detection is on.
            chkEnableStallDetection.CheckedChanged += (s, e) => UpdateStallControls();
            // Runs once now so the enabled state matches the value loaded from the motor, without
            // waiting for a change event.
            UpdateStallControls();

            // Tooltip text comes from the property descriptions on objBiDirMotor, so the wording
            // lives with the model.
            toolTip.SetToolTip(cmbPolarity, PropertyHelper.GetDescription<objBiDirMotor>(nameof(objBiDirMotor.RelayPolarity)));
            toolTip.SetToolTip(numMaxRunTimeMs, PropertyHelper.GetDescription<objBiDirMotor>(nameof(objBiDirMotor.MaxRunTimeMs)));
            toolTip.SetToolTip(numDeadtimeMs, PropertyHelper.GetDescription<objBiDirMotor>(nameof(objBiDirMotor.DirectionChangeDeadtimeMs)));
            toolTip.SetToolTip(chkAllowReverseWhileRunning, PropertyHelper.GetDescription<objBiDirMotor>(nameof(objBiDirMotor.AllowReverseWhileRunning)));
            toolTip.SetToolTip(chkInvertCommand, PropertyHelper.GetDescription<objBiDirMotor>(nameof(objBiDirMotor.InvertCommand)));
            toolTip.SetToolTip(chkEnableStallDetection, PropertyHelper.GetDescription<objBiDirMotor>(nameof(objBiDirMotor.EnableStallDetection)));
            toolTip.SetToolTip(numStallCurrent, PropertyHelper.GetDescription<objBiDirMotor>(nameof(objBiDirMotor.StallCurrentThreshold)));
            toolTip.SetToolTip(numStallTimeMs, PropertyHelper.GetDescription<objBiDirMotor>(nameof(objBiDirMotor.StallTimeMs)));
            toolTip.SetToolTip(chkAutoStopOnStall, PropertyHelper.GetDescription<objBiDirMotor>(nameof(objBiDirMotor.AutoStopOnStall)));
            toolTip.SetToolTip(chkReverseOnStall, PropertyHelper.GetDescription<objBiDirMotor>(nameof(objBiDirMotor.ReverseOnStall)));
        }

        /// <summary>
        /// This only greys the controls out; their bound values are kept and are still copied on
        /// Finish while stall detection is off.
        /// </summary>
        private void UpdateStallControls()
        {
            numStallCurrent.Enabled = chkEnableStallDetection.Checked;
            numStallTimeMs.Enabled = chkEnableStallDetection.Checked;
            chkAutoStopOnStall.Enabled = chkEnableStallDetection.Checked;
            chkReverseOnStall.Enabled = chkEnableStallDetection.Checked;
        }

        private void frmWizBiDirMotor_Load(object sender, EventArgs e)
        {
            // Runs on Load rather than in the constructor, so the helper gets the form's current
            // scale together with its design-time scale when it places the two buttons.
            WizardLayoutHelper.PlaceRightRow(this, CurrentAutoScaleDimensions, AutoScaleDimensions,
                7, 6, 6,
                btnFinish, btnCancel);
        }

        private void btnFinish_Click(object sender, EventArgs e)
        {
            // An empty or whitespace-only name keeps the dialog open, and all other edits stay in
            // the copy.
            if (string.IsNullOrWhiteSpace(_editableMotor.Name))
            {
                MessageBox.Show("Name cannot be empty.", "Validation Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Copy the fields into the existing instance rather than replacing it, so the caller
            // refreshes the same node.
            if (originalMotor != null) //< Editing mode
            {
                // Every editable property is copied by hand, so a new property on objBiDirMotor
                // must be added to this list or edits to it are lost in edit mode.
                originalMotor.Name = _editableMotor.Name;
                originalMotor.RelayPolarity = _editableMotor.RelayPolarity;
                originalMotor.MaxRunTimeMs = _editableMotor.MaxRunTimeMs;
                originalMotor.DirectionChangeDeadtimeMs = _editableMotor.DirectionChangeDeadtimeMs;
                originalMotor.AllowReverseWhileRunning = _editableMotor.AllowReverseWhileRunning;
                originalMotor.InvertCommand = _editableMotor.InvertCommand;
                originalMotor.EnableStallDetection = _editableMotor.EnableStallDetection;
                originalMotor.StallCurrentThreshold = _editableMotor.StallCurrentThreshold;
                originalMotor.StallTimeMs = _editableMotor.StallTimeMs;
                originalMotor.AutoStopOnStall = _editableMotor.AutoStopOnStall;
                originalMotor.ReverseOnStall = _editableMotor.ReverseOnStall;
                FinalResult = originalMotor;
            }
            else
            {
                // No copy is needed in create mode, because the working copy was never shared with
                // anyone.
                FinalResult = _editableMotor;
            }

            // ShowDialog returns OK only through this path, so after OK FinalResult is never null.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Also reached through Escape, because btnCancel is the form's CancelButton; the clone
            // or the new object is simply dropped.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            // components owns the tooltip, so disposing it here releases the tooltip as well.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private static Label AddLabel(Control parent, string text, int x, int y)
        {
            // The label sits 3 pixels lower than the given y so its text lines up with the
            // 23-pixel input placed at the same y.
            var label = new Label { AutoSize = true, Location = new Point(x, y + 3), Text = text };
            parent.Controls.Add(label);
            return label;
        }

        private static NumericUpDown AddNumeric(Control parent, int x, int y, decimal max, int decimals, decimal increment)
        {
            // Minimum is left at its default of 0, so each field accepts 0 to max; stall current,
            // for example, runs from 0 to 100 in steps of 0.5 with two decimals.
            var num = new NumericUpDown
            {
                Location = new Point(x, y),
                Size = new Size(101, 23),
                Maximum = max,
                DecimalPlaces = decimals,
                Increment = increment
            };
            parent.Controls.Add(num);
            return num;
        }

        private static CheckBox AddCheck(Control parent, string text, int x, int y)
        {
            var chk = new CheckBox { AutoSize = true, Location = new Point(x, y), Text = text };
            parent.Controls.Add(chk);
            return chk;
        }

        /// <summary>
        /// Builds the layout in code, with the two group boxes side by side (x 12 to 312 and x 320
        /// to 600) inside the 612-pixel client width. The name box caps input at 17 characters, and
        /// the millisecond fields stop at ushort.MaxValue.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            toolTip = new ToolTip(components) { AutoPopDelay = 5000, InitialDelay = 500, ReshowDelay = 500, ShowAlways = true };
            btnCancel = new Button();
            btnFinish = new Button();
            grpBehaviour = new GroupBox();
            grpStall = new GroupBox();
            SuspendLayout();
            // 
            // grpBehaviour
            // 
            grpBehaviour.Location = new Point(12, 12);
            grpBehaviour.Size = new Size(300, 215);
            grpBehaviour.Text = "Motor Settings";
            AddLabel(grpBehaviour, "Name:", 10, 22);
            txtName = new TextBox { Location = new Point(160, 22), Size = new Size(126, 23), MaxLength = 17 };
            grpBehaviour.Controls.Add(txtName);
            AddLabel(grpBehaviour, "Relay Polarity:", 10, 54);
            cmbPolarity = new ComboBox { Location = new Point(160, 54), Size = new Size(126, 23), DropDownStyle = ComboBoxStyle.DropDownList };
            grpBehaviour.Controls.Add(cmbPolarity);
            AddLabel(grpBehaviour, "Max Run Time (ms):", 10, 86);
            numMaxRunTimeMs = AddNumeric(grpBehaviour, 160, 86, ushort.MaxValue, 0, 100);
            AddLabel(grpBehaviour, "Direction Deadtime (ms):", 10, 118);
            numDeadtimeMs = AddNumeric(grpBehaviour, 160, 118, ushort.MaxValue, 0, 10);
            chkAllowReverseWhileRunning = AddCheck(grpBehaviour, "Allow reverse while running", 10, 152);
            chkInvertCommand = AddCheck(grpBehaviour, "Invert Forward/Reverse commands", 10, 180);
            // 
            // grpStall
            // 
            grpStall.Location = new Point(320, 12);
            grpStall.Size = new Size(280, 215);
            grpStall.Text = "Stall Detection";
            chkEnableStallDetection = AddCheck(grpStall, "Enable stall detection", 10, 22);
            AddLabel(grpStall, "Stall Current (A):", 10, 54);
            numStallCurrent = AddNumeric(grpStall, 160, 54, 100, 2, 0.5m);
            AddLabel(grpStall, "Stall Time (ms):", 10, 86);
            numStallTimeMs = AddNumeric(grpStall, 160, 86, ushort.MaxValue, 0, 10);
            chkAutoStopOnStall = AddCheck(grpStall, "Stop motor on stall", 10, 122);
            chkReverseOnStall = AddCheck(grpStall, "Briefly reverse after stall", 10, 150);
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.Location = new Point(525, 235);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 33);
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // btnFinish
            // 
            btnFinish.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnFinish.Location = new Point(444, 235);
            btnFinish.Name = "btnFinish";
            btnFinish.Size = new Size(75, 33);
            btnFinish.Text = "Finish";
            btnFinish.UseVisualStyleBackColor = true;
            btnFinish.Click += btnFinish_Click;
            // 
            // frmWizBiDirMotor
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(612, 276);
            Controls.Add(grpBehaviour);
            Controls.Add(grpStall);
            Controls.Add(btnCancel);
            Controls.Add(btnFinish);
            AcceptButton = btnFinish;
            CancelButton = btnCancel;
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            MinimumSize = new Size(612, 276);
            Name = "frmWizBiDirMotor";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Bi-Directional Motor Wizard";
            Load += frmWizBiDirMotor_Load;
            ResumeLayout(false);
        }
    }
}
