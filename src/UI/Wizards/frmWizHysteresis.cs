/*
 * Shows a Windows Forms dialog that creates a new hysteresis object or edits an existing one
 * through a working copy. The constructor builds that copy, either cloned or fresh with a
 * generated name, and loads it into the controls. Each control's change handler then writes
 * straight back into the copy. On Finish the copy is validated, then either copied field by field
 * onto the original or handed out as a new object through FinalResult, and the dialog closes with
 * OK. On load, the button row and input fields are repositioned for the current DPI.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EVLAZA.HelperClasses;
using EVLAZA.PDMObjects;
using EVLAZA.UI.WizardsGeneral;
using EVLAZA.Core;

namespace EVLAZA.UI.Wizards
{
    public class frmWizHysteresis : Form
    {
        private readonly objHysteresis _original;
        /// <summary>
        /// Working copy that every change handler writes into; the caller's object is not touched
        /// until Finish passes validation.
        /// </summary>
        private objHysteresis _editable;

        private System.ComponentModel.IContainer components;
        private TextBox txtName;
        private NumericUpDown numRise;
        private NumericUpDown numFall;
        private NumericUpDown numRiseDelay;
        private NumericUpDown numFallDelay;
        private CheckBox chkInvert;
        private CheckBox chkInitialState;
        private Button btnFinish;
        private Button btnCancel;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Button btnHelp;

        /// <summary>
        /// Stays null unless Finish succeeds; when editing, it is the same instance that was passed
        /// to the constructor.
        /// </summary>
        public objHysteresis FinalResult { get; private set; }

        public frmWizHysteresis(objHysteresis existing = null)
        {
            InitializeComponent();

            if (existing != null)
            {
                _original = existing;
                _editable = DeepClone(existing);
                btnFinish.Text = "Save";
            }
            else
            {
                _original = null;
                _editable = new objHysteresis(PDMApplicationCoordinator.Instance.GetNewObjectVersion());
                // The default name comes from the repository count: with three existing hysteresis
                // objects the new one is named "Hysteresis4".
                int nextIdx = PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objHysteresis>().Count;
                _editable.Name = "Hysteresis" + (nextIdx + 1);
                btnFinish.Text = "Create";
            }

            // Setting these values fires the handlers wired in InitializeComponent, which write
            // the same values back into _editable. NumericUpDown throws if a value lies outside
            // its range, which is ±100000 for thresholds and 0 to 600000 for delays.
            txtName.Text = _editable.Name;
            numRise.Value = (decimal)_editable.RisingThreshold;
            numFall.Value = (decimal)_editable.FallingThreshold;
            numRiseDelay.Value = _editable.RisingDelayMs;
            numFallDelay.Value = _editable.FallingDelayMs;
            chkInvert.Checked = _editable.InvertOutput;
            chkInitialState.Checked = _editable.InitialState;
        }

        /// <summary>
        /// The clone gets a newly issued object version rather than the source's. Its Input is a
        /// new TriggerSource, and a null source Input becomes IDs 0 and 0.
        /// </summary>
        private objHysteresis DeepClone(objHysteresis src)
        {
            return new objHysteresis(PDMApplicationCoordinator.Instance.GetNewObjectVersion())
            {
                Name = src.Name,
                RisingThreshold = src.RisingThreshold,
                FallingThreshold = src.FallingThreshold,
                RisingDelayMs = src.RisingDelayMs,
                FallingDelayMs = src.FallingDelayMs,
                InvertOutput = src.InvertOutput,
                InitialState = src.InitialState,
                Input = new TriggerSource()
                {
                    SourceObjectID = src.Input?.SourceObjectID ?? 0,
                    OutputLinkID = src.Input?.OutputLinkID ?? 0
                }
            };
        }

        private void btnFinish_Click(object sender, EventArgs e)
        {
            // Validation runs first, so a rejected form leaves the original unchanged and the
            // dialog open.
            if (!ValidateForm()) return;

            if (_original != null)
            {
                // Copying onto the original, rather than returning the clone, keeps callers'
                // existing references to that object current.
                ApplyChanges(_editable, _original);
                FinalResult = _original;
            }
            else
            {
                FinalResult = _editable;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// FinalResult stays null here; the Cancel result comes from the button's DialogResult
        /// property set in InitializeComponent.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e) => Close();

        private bool ValidateForm()
        {
            if (string.IsNullOrWhiteSpace(_editable.Name))
            {
                MessageBox.Show("Please enter a name.", "Validation",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtName.Focus();
                return false;
            }

            // Equal values are rejected too: rising 5.00 with falling 5.00 fails this check.
            if (_editable.RisingThreshold <= _editable.FallingThreshold)
            {
                MessageBox.Show(
                    "Rising Threshold must be GREATER than Falling Threshold.",
                    "Validation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                numRise.Focus();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Field list mirrors DeepClone; a property added to objHysteresis has to be copied in both
        /// places. Input is replaced with a fresh TriggerSource rather than shared with the working
        /// copy.
        /// </summary>
        private void ApplyChanges(objHysteresis src, objHysteresis dst)
        {
            dst.Name            = src.Name;
            dst.RisingThreshold = src.RisingThreshold;
            dst.FallingThreshold= src.FallingThreshold;
            dst.RisingDelayMs   = src.RisingDelayMs;
            dst.FallingDelayMs  = src.FallingDelayMs;
            dst.InvertOutput    = src.InvertOutput;
            dst.InitialState    = src.InitialState;
            dst.Input           = new TriggerSource()
            {
                SourceObjectID = src.Input?.SourceObjectID ?? 0,
                OutputLinkID   = src.Input?.OutputLinkID  ?? 0
            };
        }

        /// <summary>
        /// A SourceObjectID of 0 counts as unset; ID 7 with output 2 gives "Obj 7, Output 2".
        /// </summary>
        private static string FormatTrigger(TriggerSource ts) =>
            ts == null || ts.SourceObjectID == 0 ? "(not set)" : $"Obj {ts.SourceObjectID}, Output {ts.OutputLinkID}";

        private void frmWizHysteresis_Load(object sender, EventArgs e)
        {
            Control[] ctrls = new Control[] { btnHelp, btnFinish, btnCancel };
            // Lays out the Help, Finish and Cancel buttons from the current and design-time
            // scaling, before the inputs are aligned.
            WizardLayoutHelper.PlaceRightRow(this, CurrentAutoScaleDimensions, AutoScaleDimensions, 12, 8, 6, ctrls);
            AlignInputsToLabels();
        }

        private void AlignInputsToLabels()
        {
            // Scales the 8-pixel design gap to the monitor: at 144 DPI it becomes 8 × 1.5 = 12
            // pixels.
            int gapX = (int)(8 * (DeviceDpi / 96.0));
            var pairs = new[]{
            (label: label1, ctrl: (Control)txtName),
            (label: label2, ctrl: (Control)numRise),
            (label: label3, ctrl: (Control)numFall),
            (label: label4, ctrl: (Control)numRiseDelay),
            (label: label5, ctrl: (Control)numFallDelay) };

            foreach (var (lbl, ctrl) in pairs)
            {
                // Only the horizontal position moves, so auto-sized labels that grow under scaling
                // cannot overlap their inputs.
                ctrl.Left = lbl.Right + gapX;
            }
        }

        private void txtName_TextChanged(object sender, EventArgs e)
        => _editable.Name = txtName.Text;
        /// <summary>
        /// Decimal control values are narrowed to float for thresholds and to int for delays, whose
        /// 600000 maximum fits an int.
        /// </summary>
        private void numRise_ValueChanged            (object s, EventArgs e) => _editable.RisingThreshold = (float)numRise.Value;
        private void numFall_ValueChanged            (object s, EventArgs e) => _editable.FallingThreshold = (float)numFall.Value;
        private void numRiseDelay_ValueChanged       (object s, EventArgs e) => _editable.RisingDelayMs   = (int)numRiseDelay.Value;
        private void numFallDelay_ValueChanged       (object s, EventArgs e) => _editable.FallingDelayMs  = (int)numFallDelay.Value;
        private void chkInvert_CheckedChanged        (object s, EventArgs e) => _editable.InvertOutput    = chkInvert.Checked;
        private void chkInitialState_CheckedChanged  (object s, EventArgs e) => _editable.InitialState    = chkInitialState.Checked;

        private void label3_Click(object sender, EventArgs e)
        {
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            CHMLauncher.OpenHelpByID(this, (int)EVLAZA.HelpMappings.HelpTopic.HysteresisWizard);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            txtName = new TextBox();
            numRise = new NumericUpDown();
            numFall = new NumericUpDown();
            numRiseDelay = new NumericUpDown();
            numFallDelay = new NumericUpDown();
            chkInvert = new CheckBox();
            chkInitialState = new CheckBox();
            btnFinish = new Button();
            btnCancel = new Button();
            label1 = new Label();
            label2 = new Label();
            label3 = new Label();
            label4 = new Label();
            label5 = new Label();
            btnHelp = new Button();
            ((System.ComponentModel.ISupportInitialize)numRise).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numFall).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numRiseDelay).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numFallDelay).BeginInit();
            SuspendLayout();
            // 
            // txtName
            // 
            txtName.Location = new Point(114, 12);
            txtName.Name = "txtName";
            // txtName.PlaceholderText = "Name"; (TextBox has no PlaceholderText on net48 or Mono)
            txtName.Size = new Size(100, 23);
            txtName.TabIndex = 0;
            txtName.TextChanged += txtName_TextChanged;
            // 
            // numRise
            // 
            numRise.DecimalPlaces = 2;
            numRise.Location = new Point(114, 41);
            numRise.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            numRise.Minimum = new decimal(new int[] { 100000, 0, 0, int.MinValue });
            numRise.Name = "numRise";
            numRise.Size = new Size(100, 23);
            numRise.TabIndex = 1;
            numRise.ValueChanged += numRise_ValueChanged;
            // 
            // numFall
            // 
            numFall.DecimalPlaces = 2;
            numFall.Location = new Point(114, 70);
            numFall.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            numFall.Minimum = new decimal(new int[] { 100000, 0, 0, int.MinValue });
            numFall.Name = "numFall";
            numFall.Size = new Size(100, 23);
            numFall.TabIndex = 1;
            numFall.ValueChanged += numFall_ValueChanged;
            // 
            // numRiseDelay
            // 
            numRiseDelay.Location = new Point(305, 41);
            numRiseDelay.Maximum = new decimal(new int[] { 600000, 0, 0, 0 });
            numRiseDelay.Name = "numRiseDelay";
            numRiseDelay.Size = new Size(68, 23);
            numRiseDelay.TabIndex = 1;
            numRiseDelay.ValueChanged += numRiseDelay_ValueChanged;
            // 
            // numFallDelay
            // 
            numFallDelay.Location = new Point(305, 70);
            numFallDelay.Maximum = new decimal(new int[] { 600000, 0, 0, 0 });
            numFallDelay.Name = "numFallDelay";
            numFallDelay.Size = new Size(68, 23);
            numFallDelay.TabIndex = 1;
            numFallDelay.ValueChanged += numFallDelay_ValueChanged;
            // 
            // chkInvert
            // 
            chkInvert.AutoSize = true;
            chkInvert.Location = new Point(70, 109);
            chkInvert.Name = "chkInvert";
            chkInvert.Size = new Size(97, 19);
            chkInvert.TabIndex = 2;
            chkInvert.Text = "Invert Output";
            chkInvert.UseVisualStyleBackColor = true;
            chkInvert.CheckedChanged += chkInvert_CheckedChanged;
            // 
            // chkInitialState
            // 
            chkInitialState.AutoSize = true;
            chkInitialState.Location = new Point(233, 109);
            chkInitialState.Name = "chkInitialState";
            chkInitialState.Size = new Size(103, 19);
            chkInitialState.TabIndex = 3;
            chkInitialState.Text = "Initial State On";
            chkInitialState.UseVisualStyleBackColor = true;
            chkInitialState.CheckedChanged += chkInitialState_CheckedChanged;
            // 
            // btnFinish
            // 
            btnFinish.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnFinish.Location = new Point(195, 134);
            btnFinish.Name = "btnFinish";
            btnFinish.Size = new Size(85, 31);
            btnFinish.TabIndex = 4;
            btnFinish.Text = "Finish";
            btnFinish.UseVisualStyleBackColor = true;
            btnFinish.Click += btnFinish_Click;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(286, 134);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(94, 31);
            btnCancel.TabIndex = 4;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(70, 15);
            label1.Name = "label1";
            label1.Size = new Size(42, 15);
            label1.TabIndex = 5;
            label1.Text = "Name:";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(14, 43);
            label2.Name = "label2";
            label2.Size = new Size(98, 15);
            label2.TabIndex = 6;
            label2.Text = "Rising Threshold:";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(10, 72);
            label3.Name = "label3";
            label3.Size = new Size(101, 15);
            label3.TabIndex = 6;
            label3.Text = "Falling Threshold:";
            label3.Click += label3_Click;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new Point(233, 43);
            label4.Name = "label4";
            label4.Size = new Size(66, 15);
            label4.TabIndex = 6;
            label4.Text = "Delay (ms):";
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new Point(233, 72);
            label5.Name = "label5";
            label5.Size = new Size(66, 15);
            label5.TabIndex = 6;
            label5.Text = "Delay (ms):";
            // 
            // btnHelp
            // 
            btnHelp.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnHelp.Location = new Point(104, 134);
            btnHelp.Name = "btnHelp";
            btnHelp.Size = new Size(85, 31);
            btnHelp.TabIndex = 4;
            btnHelp.Text = "Help";
            btnHelp.UseVisualStyleBackColor = true;
            btnHelp.Click += btnHelp_Click;
            // 
            // frmWizHysteresis
            // 
            AcceptButton = btnFinish;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(392, 173);
            Controls.Add(label3);
            Controls.Add(label5);
            Controls.Add(label4);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(btnCancel);
            Controls.Add(btnHelp);
            Controls.Add(btnFinish);
            Controls.Add(chkInitialState);
            Controls.Add(chkInvert);
            Controls.Add(numFall);
            Controls.Add(numFallDelay);
            Controls.Add(numRiseDelay);
            Controls.Add(numRise);
            Controls.Add(txtName);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            MinimumSize = new Size(392, 173);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmWizHysteresis";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Hysteresis Wizard";
            Load += frmWizHysteresis_Load;
            ((System.ComponentModel.ISupportInitialize)numRise).EndInit();
            ((System.ComponentModel.ISupportInitialize)numFall).EndInit();
            ((System.ComponentModel.ISupportInitialize)numRiseDelay).EndInit();
            ((System.ComponentModel.ISupportInitialize)numFallDelay).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
