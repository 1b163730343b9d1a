/*
 * A dialog that creates a new blinker module or edits an existing one. The constructor picks the
 * mode: given a blinker, it works on a field-by-field copy; given none, it builds a fresh object
 * named from the repository's blinker count. The controls are filled from the working copy, and
 * Finish writes the control values back into it. In edit mode those values are then copied onto
 * the original, so callers keep the same reference. On load the buttons are laid out and hover
 * descriptions are wired by matching control names to property names.
 */
using EVLAZA.Core;
using EVLAZA.HelperClasses;
using EVLAZA.PDMObjects;
using EVLAZA.UI.VisualElements;
using EVLAZA.UI.WizardsGeneral;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace EVLAZA.UI.Wizards
{
    public class frmWizBlinker : Form
    {
        private VisualisorBlinkerGraph blinkerGraph;
        /// <summary>
        /// Null in create mode. It is written only in btnFinish_Click, so Cancel leaves it
        /// untouched.
        /// </summary>
        private readonly objModuleBlinker originalBlinker;
        private objModuleBlinker editableBlinker;
        private ToolTip toolTip;
        private IContainer components;
        private GroupBox groupBox1;
        private NumericUpDown numBlinkTimeOn;
        private Label label4;
        private Label label1;
        public TextBox txtName;
        private Button btnCancel;
        private Button btnFinish;
        private Label label6;
        private Label label5;
        private NumericUpDown numTypicalLowTriggerAmps;
        private Label label2;
        private NumericUpDown numBlinkTimeOff;
        private PictureBox pictureBox1;
        private CheckBox chkFastOnFault;
        private Label lblFieldInfo;
        private Button btnHelp;

        /// <summary>
        /// Stays null unless Finish is clicked. It is then the original object in edit mode or the
        /// new object in create mode.
        /// </summary>
        public objModuleBlinker FinalResult { get; private set; }

        public frmWizBlinker(objModuleBlinker existingBlinker = null)
        {
            InitializeComponent();
            blinkerGraph = new VisualisorBlinkerGraph(pictureBox1);

            if (existingBlinker != null)
            {
                originalBlinker = existingBlinker;
                // Edits go to this copy, so the original changes only when Finish is clicked.
                editableBlinker = DeepClone(existingBlinker);
                btnFinish.Text = "Save";
            }
            else
            {
                originalBlinker = null;
                editableBlinker = new objModuleBlinker(PDMApplicationCoordinator.Instance.GetNewObjectVersion());
                // With two blinkers in the repository the default name becomes "Blinker3". The
                // name is not checked against existing names.
                int blinkerCount = PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objModuleBlinker>().Count;
                editableBlinker.Name = "Blinker" + (blinkerCount + 1);
                btnFinish.Text = "Create";
            }

            txtName.Text = editableBlinker.Name;
            // The decimal casts must fall inside the designer ranges: 0.1 to 10 for both times and
            // 0 to 24 for the current. A value outside its range makes the NumericUpDown setter
            // throw.
            numBlinkTimeOff.Value = (decimal)editableBlinker.BlinkTimeOff;
            numBlinkTimeOn.Value = (decimal)editableBlinker.BlinkTimeOn;
            numTypicalLowTriggerAmps.Value = (decimal)editableBlinker.TypicalLowTriggerAmps;
            chkFastOnFault.Checked = editableBlinker.FastOnFault;
            // The third argument matches the one used by both time ValueChanged handlers.
            blinkerGraph.SetBlinkParameters(editableBlinker.BlinkTimeOn, editableBlinker.BlinkTimeOff, 5);

            toolTip = new ToolTip
            {
                AutoPopDelay = 5000,
                InitialDelay = 500,
                ReshowDelay = 500,
                ShowAlways = true
            };
        }

        /// <summary>
        /// Runs at Load, after every control exists and has its designer name. Each input control's
        /// name is mapped to an objModuleBlinker property. The exception table is checked first;
        /// otherwise the prefix is stripped and matched case-insensitively, so "numBlinkTimeOn"
        /// becomes "BlinkTimeOn". A control with no matching property gets no hover handlers.
        /// </summary>
        private void AutoWireFieldDescriptions()
        {
            var props = typeof(objModuleBlinker).GetProperties();
            var controlNameExceptions = new Dictionary<string, string>
            {
                { "numMinCurrent", "TypicalLowTriggerAmps" },
                { "fastOnFaultCB",  "FastOnFault" }
            };

            foreach (var ctrl in GetAllControls(this))
            {
                // Labels, buttons, the group box and the picture box are skipped.
                if (!(ctrl is TextBox || ctrl is CheckBox || ctrl is ComboBox || ctrl is NumericUpDown))
                    continue;

                string mappedName = null;

                if (controlNameExceptions.ContainsKey(ctrl.Name))
                {
                    mappedName = controlNameExceptions[ctrl.Name];
                }
                else
                {
                    string strippedName = StripPrefix(ctrl.Name);
                    mappedName = props
                        .Select(p => p.Name)
                        .FirstOrDefault(pn => string.Equals(pn, strippedName, StringComparison.OrdinalIgnoreCase));
                }

                if (mappedName != null)
                {
                    ctrl.Tag = mappedName;
                    ctrl.MouseEnter += Field_MouseEnter;
                    ctrl.MouseLeave += Field_MouseLeave;

                    // The inner child controls of a NumericUpDown receive the mouse events, so
                    // they are hooked as well. Their own Tag is empty, which is why
                    // Field_MouseEnter falls back to the parent's Tag.
                    if (ctrl is NumericUpDown numCtrl)
                    {
                        foreach (Control innerCtrl in numCtrl.Controls)
                        {
                            innerCtrl.MouseEnter += Field_MouseEnter;
                            innerCtrl.MouseLeave += Field_MouseLeave;
                        }
                    }
                }
            }
        }

        private void Field_MouseEnter(object sender, EventArgs e)
        {
            if (sender is Control ctrl)
            {
                object tagObject = ctrl.Tag ?? ctrl.Parent?.Tag;

                if (tagObject is string propName)
                {
                    // A property with no description clears the label instead of showing null.
                    lblFieldInfo.Text = PropertyHelper.GetDescription<objModuleBlinker>(propName) ?? "";
                }
            }
        }

        private void Field_MouseLeave(object sender, EventArgs e)
        {
            lblFieldInfo.Text = "Roll over an option to see information about it here.";
        }

        /// <summary>
        /// Depth-first: each control is yielded before its children, so controls nested inside
        /// groupBox1 are included.
        /// </summary>
        private IEnumerable<Control> GetAllControls(Control parent)
        {
            foreach (Control ctrl in parent.Controls)
            {
                yield return ctrl;
                foreach (var c in GetAllControls(ctrl)) yield return c;
            }
        }

        private string StripPrefix(string controlName)
        {
            // The order matters: "numeric" must come before "num". Otherwise "numericFoo" would
            // strip to "ericFoo" and match no property.
            string[] prefixes = { "numeric", "txt", "chk", "num", "cmb" };
            foreach (var prefix in prefixes)
            {
                if (controlName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    return controlName.Substring(prefix.Length);
            }
            return controlName;
        }

        private objModuleBlinker DeepClone(objModuleBlinker source)
        {
            // The copy gets a new object version from the coordinator rather than the source's
            // version. It also carries the trigger and current-source fields the form never shows,
            // so those survive the round trip.
            return new objModuleBlinker(PDMApplicationCoordinator.Instance.GetNewObjectVersion())
            {
                Name = source.Name,
                BlinkTimeOn = source.BlinkTimeOn,
                BlinkTimeOff = source.BlinkTimeOff,
                TypicalLowTriggerAmps = source.TypicalLowTriggerAmps,
                LeftTrigger = source.LeftTrigger,
                RightTrigger = source.RightTrigger,
                HazardTrigger = source.HazardTrigger,
                BrakeTrigger = source.BrakeTrigger,
                FastOnFault = source.FastOnFault,
                LeftCurSource = source.LeftCurSource,
                RightCurSource = source.RightCurSource
            };
        }

        private void btnFinish_Click(object sender, EventArgs e)
        {
            // Control values are written into the working copy before the mode is chosen, so both
            // branches see the edited values.
            editableBlinker.Name = txtName.Text;
            editableBlinker.BlinkTimeOff = (float)numBlinkTimeOff.Value;
            editableBlinker.BlinkTimeOn = (float)numBlinkTimeOn.Value;
            editableBlinker.TypicalLowTriggerAmps = (float)numTypicalLowTriggerAmps.Value;
            editableBlinker.FastOnFault = chkFastOnFault.Checked;

            if (originalBlinker != null)
            {
                // Copying onto the original keeps its identity for callers. The fields the form
                // does not show come from the clone, so they keep their original values.
                ApplyChanges(editableBlinker, originalBlinker);
                FinalResult = originalBlinker;
            }
            else
            {
                FinalResult = editableBlinker;
            }

            // Only Finish sets OK. Cancel just closes, and a modal form closed that way reports
            // Cancel.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void ApplyChanges(objModuleBlinker source, objModuleBlinker target)
        {
            target.Name = source.Name;
            target.BlinkTimeOn = source.BlinkTimeOn;
            target.BlinkTimeOff = source.BlinkTimeOff;
            target.TypicalLowTriggerAmps = source.TypicalLowTriggerAmps;
            target.LeftTrigger = source.LeftTrigger;
            target.RightTrigger = source.RightTrigger;
            target.HazardTrigger = source.HazardTrigger;
            target.BrakeTrigger = source.BrakeTrigger;
            target.FastOnFault = source.FastOnFault;
            target.LeftCurSource = source.LeftCurSource;
            target.RightCurSource = source.RightCurSource;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void frmWizBlinker_Load(object sender, EventArgs e)
        {
            // Places Help, Finish and Cancel in a row on the right. Spacing is scaled between the
            // current and designed auto-scale dimensions.
            WizardLayoutHelper.PlaceRightRow(
                this,
                CurrentAutoScaleDimensions,
                AutoScaleDimensions,
                8,
                11,
                6,
                btnHelp, btnFinish, btnCancel);

            AutoWireFieldDescriptions();
            blinkerGraph.Refresh();
        }

        private void numTimeOn_ValueChanged(object sender, EventArgs e)
        {
            // Both time handlers read both controls, so a change to either one redraws the graph
            // with the current on/off pair.
            blinkerGraph.SetBlinkParameters((float)numBlinkTimeOn.Value, (float)numBlinkTimeOff.Value, 5);
        }

        private void numTimeOff_ValueChanged(object sender, EventArgs e)
        {
            blinkerGraph.SetBlinkParameters((float)numBlinkTimeOn.Value, (float)numBlinkTimeOff.Value, 5);
        }

        private void numMinCurrent_ValueChanged(object sender, EventArgs e)
        {
            // The current value is not passed to the graph; changing it only repaints.
            blinkerGraph.Refresh();
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            CHMLauncher.OpenHelpByID(this, 39);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            groupBox1 = new GroupBox();
            lblFieldInfo = new Label();
            chkFastOnFault = new CheckBox();
            pictureBox1 = new PictureBox();
            numTypicalLowTriggerAmps = new NumericUpDown();
            label2 = new Label();
            numBlinkTimeOff = new NumericUpDown();
            label6 = new Label();
            label5 = new Label();
            numBlinkTimeOn = new NumericUpDown();
            label4 = new Label();
            label1 = new Label();
            txtName = new TextBox();
            btnCancel = new Button();
            btnFinish = new Button();
            btnHelp = new Button();
            groupBox1.SuspendLayout();
            ((ISupportInitialize)pictureBox1).BeginInit();
            ((ISupportInitialize)numTypicalLowTriggerAmps).BeginInit();
            ((ISupportInitialize)numBlinkTimeOff).BeginInit();
            ((ISupportInitialize)numBlinkTimeOn).BeginInit();
            SuspendLayout();
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(lblFieldInfo);
            groupBox1.Controls.Add(chkFastOnFault);
            groupBox1.Controls.Add(pictureBox1);
            groupBox1.Controls.Add(numTypicalLowTriggerAmps);
            groupBox1.Controls.Add(label2);
            groupBox1.Controls.Add(numBlinkTimeOff);
            groupBox1.Controls.Add(label6);
            groupBox1.Controls.Add(label5);
            groupBox1.Controls.Add(numBlinkTimeOn);
            groupBox1.Controls.Add(label4);
            groupBox1.Controls.Add(label1);
            groupBox1.Controls.Add(txtName);
            groupBox1.ForeColor = Color.Black;
            groupBox1.Location = new Point(8, 12);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(666, 212);
            groupBox1.TabIndex = 5;
            groupBox1.TabStop = false;
            groupBox1.Text = "Blnker Settings";
            // 
            // lblFieldInfo
            // 
            lblFieldInfo.BorderStyle = BorderStyle.FixedSingle;
            lblFieldInfo.Location = new Point(6, 168);
            lblFieldInfo.Name = "lblFieldInfo";
            lblFieldInfo.Size = new Size(654, 41);
            lblFieldInfo.TabIndex = 14;
            // 
            // chkFastOnFault
            // 
            chkFastOnFault.AutoSize = true;
            chkFastOnFault.CheckAlign = ContentAlignment.MiddleRight;
            chkFastOnFault.Location = new Point(18, 109);
            chkFastOnFault.Name = "chkFastOnFault";
            chkFastOnFault.RightToLeft = RightToLeft.No;
            chkFastOnFault.Size = new Size(96, 19);
            chkFastOnFault.TabIndex = 13;
            chkFastOnFault.Text = "Fast on Fault:";
            chkFastOnFault.UseVisualStyleBackColor = true;
            // 
            // pictureBox1
            // 
            pictureBox1.Location = new Point(238, 18);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(422, 147);
            pictureBox1.TabIndex = 8;
            pictureBox1.TabStop = false;
            // 
            // numTypicalLowTriggerAmps
            // 
            numTypicalLowTriggerAmps.DecimalPlaces = 1;
            numTypicalLowTriggerAmps.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            numTypicalLowTriggerAmps.Location = new Point(154, 139);
            numTypicalLowTriggerAmps.Maximum = new decimal(new int[] { 24, 0, 0, 0 });
            numTypicalLowTriggerAmps.Name = "numTypicalLowTriggerAmps";
            numTypicalLowTriggerAmps.Size = new Size(40, 23);
            numTypicalLowTriggerAmps.TabIndex = 12;
            numTypicalLowTriggerAmps.Value = new decimal(new int[] { 3, 0, 0, 0 });
            numTypicalLowTriggerAmps.ValueChanged += numMinCurrent_ValueChanged;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(18, 141);
            label2.Name = "label2";
            label2.Size = new Size(130, 15);
            label2.TabIndex = 11;
            label2.Text = "Bulb Fault Min Current:";
            // 
            // numBlinkTimeOff
            // 
            numBlinkTimeOff.DecimalPlaces = 1;
            numBlinkTimeOff.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            numBlinkTimeOff.Location = new Point(80, 80);
            numBlinkTimeOff.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            numBlinkTimeOff.Minimum = new decimal(new int[] { 1, 0, 0, 65536 });
            numBlinkTimeOff.Name = "numBlinkTimeOff";
            numBlinkTimeOff.Size = new Size(40, 23);
            numBlinkTimeOff.TabIndex = 10;
            numBlinkTimeOff.Value = new decimal(new int[] { 1, 0, 0, 0 });
            numBlinkTimeOff.ValueChanged += numTimeOff_ValueChanged;
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new Point(126, 53);
            label6.Name = "label6";
            label6.Size = new Size(51, 15);
            label6.TabIndex = 9;
            label6.Text = "Seconds";
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new Point(18, 82);
            label5.Name = "label5";
            label5.Size = new Size(57, 15);
            label5.TabIndex = 7;
            label5.Text = "Time Off:";
            // 
            // numBlinkTimeOn
            // 
            numBlinkTimeOn.DecimalPlaces = 1;
            numBlinkTimeOn.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            numBlinkTimeOn.Location = new Point(80, 51);
            numBlinkTimeOn.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            numBlinkTimeOn.Minimum = new decimal(new int[] { 1, 0, 0, 65536 });
            numBlinkTimeOn.Name = "numBlinkTimeOn";
            numBlinkTimeOn.Size = new Size(40, 23);
            numBlinkTimeOn.TabIndex = 3;
            numBlinkTimeOn.Value = new decimal(new int[] { 1, 0, 0, 0 });
            numBlinkTimeOn.ValueChanged += numTimeOn_ValueChanged;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new Point(18, 53);
            label4.Name = "label4";
            label4.Size = new Size(56, 15);
            label4.TabIndex = 1;
            label4.Text = "Time On:";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(12, 25);
            label1.Name = "label1";
            label1.Size = new Size(42, 15);
            label1.TabIndex = 1;
            label1.Text = "Name:";
            // 
            // txtName
            // 
            txtName.Location = new Point(60, 22);
            txtName.MaxLength = 17;
            txtName.Name = "txtName";
            txtName.Size = new Size(172, 23);
            txtName.TabIndex = 0;
            txtName.Text = "BlinkerMod1";
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.Location = new Point(599, 230);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 33);
            btnCancel.TabIndex = 7;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // btnFinish
            // 
            btnFinish.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnFinish.Location = new Point(518, 230);
            btnFinish.Name = "btnFinish";
            btnFinish.Size = new Size(75, 33);
            btnFinish.TabIndex = 6;
            btnFinish.Text = "Finish";
            btnFinish.UseVisualStyleBackColor = true;
            btnFinish.Click += btnFinish_Click;
            // 
            // btnHelp
            // 
            btnHelp.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnHelp.Location = new Point(437, 230);
            btnHelp.Name = "btnHelp";
            btnHelp.Size = new Size(75, 34);
            btnHelp.TabIndex = 8;
            btnHelp.Text = "Help";
            btnHelp.UseVisualStyleBackColor = true;
            btnHelp.Click += btnHelp_Click;
            // 
            // frmWizBlinker
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(682, 275);
            Controls.Add(btnHelp);
            Controls.Add(btnCancel);
            Controls.Add(btnFinish);
            Controls.Add(groupBox1);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            MinimumSize = new Size(682, 275);
            Name = "frmWizBlinker";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Blinker Wizard";
            Load += frmWizBlinker_Load;
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ((ISupportInitialize)pictureBox1).EndInit();
            ((ISupportInitialize)numTypicalLowTriggerAmps).EndInit();
            ((ISupportInitialize)numBlinkTimeOff).EndInit();
            ((ISupportInitialize)numBlinkTimeOn).EndInit();
            ResumeLayout(false);
        }
    }
}
