/*
 * A dialog for creating or editing one lighting module, working on a separate copy so that the
 * original is only changed on a successful Finish. The constructor fills the controls from that
 * copy, and each control's change handler writes straight back into it. On Finish, the copy is
 * either returned as a new object or copied field by field into the original. The original then
 * keeps its identity, while the copy's version number is thrown away.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using EVLAZA.Core;
using EVLAZA.HelperClasses;
using EVLAZA.PDMObjects;
using EVLAZA.UI.WizardsGeneral;

namespace EVLAZA.UI.Wizards
{
    public class frmWizModuleLighting : Form
    {
        /// <summary>
        /// Null means create mode. Otherwise this is the caller's object, which is only written to
        /// in ApplyChanges.
        /// </summary>
        private readonly objModuleLighting? _original;
        /// <summary>
        /// The working copy that every change handler writes to. Cancelling simply drops it.
        /// </summary>
        private objModuleLighting _editable;

        /// <summary>
        /// Only assigned on the OK path, so callers should read it only after DialogResult.OK.
        /// After Cancel it is still null.
        /// </summary>
        public objModuleLighting FinalResult { get; private set; } = null!;

        public frmWizModuleLighting(objModuleLighting? existing = null)
        {
            InitializeComponent();
            // This must run before _editable is assigned. Binding DataSource raises
            // SelectedIndexChanged, which its handler ignores while _editable is null.
            PopulatePassModeComboBox();

            if (existing != null)
            {
                _original = existing;
                _editable = DeepClone(existing);
                btnFinish.Text = "Save";
            }
            else
            {
                _original = null;
                _editable = new objModuleLighting(PDMApplicationCoordinator.Instance.GetNewObjectVersion());
                int count = PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objModuleLighting>().Count;
                // The default name counts the existing modules: with two in the repository, the
                // name becomes "Lighting3".
                _editable.Name = "Lighting" + (count + 1).ToString();
                btnFinish.Text = "Create";
            }

            txtName.Text = _editable.Name;
            chkAllowDippedWithMains.Checked = _editable.AllowDippedWithMains;
            cboPassMode.SelectedValue = _editable.PassMode;
            // These assignments require the model values to be in the designer ranges (interval
            // 0.05 to 10, count 1 to 100), because NumericUpDown.Value rejects values outside
            // Minimum to Maximum.
            numFlashInterval.Value = (decimal)_editable.PassFlashInterval;
            numFlashCount.Value = _editable.PassFlashCount;

            // Called explicitly because SelectedIndexChanged does not fire when the assigned mode
            // matches the selection that binding already made.
            UpdateUIState();
        }

        private void PopulatePassModeComboBox()
        {
            var list = Enum.GetValues(typeof(objModuleLighting.LightingPassMode))
                   .Cast<objModuleLighting.LightingPassMode>()
                   .Select(e => new { Value = e, Description = GetEnumDescription(e) })
                   .ToList();

            cboPassMode.DisplayMember = "Description";
            cboPassMode.ValueMember = "Value";
            cboPassMode.DataSource = list;
        }

        /// <summary>
        /// Falls back to the enum member's name when it has no DescriptionAttribute.
        /// </summary>
        private string GetEnumDescription(Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attributes = (System.ComponentModel.DescriptionAttribute[])field.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
            return attributes.Length > 0 ? attributes[0].Description : value.ToString();
        }

        private void UpdateUIState()
        {
            // Any mode not listed below leaves the enabled states as they were.
            if (cboPassMode.SelectedValue is objModuleLighting.LightingPassMode mode)
            {
                switch (mode)
                {
                    case objModuleLighting.LightingPassMode.OnWhileTriggered:
                        numFlashInterval.Enabled = false;
                        numFlashCount.Enabled = false;
                        break;
                    case objModuleLighting.LightingPassMode.FlashWhileTriggered:
                        numFlashInterval.Enabled = true;
                        numFlashCount.Enabled = false;
                        break;
                    case objModuleLighting.LightingPassMode.FlashFixedCount:
                        numFlashInterval.Enabled = true;
                        numFlashCount.Enabled = true;
                        break;                   
                }
            }
        }

        /// <summary>
        /// Gets a fresh object version instead of copying src's, and gives it new trigger objects,
        /// so edits never touch the original's triggers.
        /// </summary>
        private objModuleLighting DeepClone(objModuleLighting src)
        {
            return new objModuleLighting(PDMApplicationCoordinator.Instance.GetNewObjectVersion())
            {
                Name = src.Name,
                AllowDippedWithMains = src.AllowDippedWithMains,
                PassMode = src.PassMode,
                PassFlashInterval = src.PassFlashInterval,
                PassFlashCount = src.PassFlashCount,

                SideLights = CloneTrigger(src.SideLights),
                DippedBeamTrigger = CloneTrigger(src.DippedBeamTrigger),
                MainBeamTrigger = CloneTrigger(src.MainBeamTrigger),
                PassTrigger = CloneTrigger(src.PassTrigger),
                RearFogTrigger = CloneTrigger(src.RearFogTrigger),
                FrontFogTrigger = CloneTrigger(src.FrontFogTrigger)
            };
        }

        private TriggerSource CloneTrigger(TriggerSource src)
        {
            // A null trigger turns into an empty TriggerSource, so a copied module never holds
            // null triggers.
            if (src == null) return new TriggerSource();
            return new TriggerSource { SourceObjectID = src.SourceObjectID, OutputLinkID = src.OutputLinkID };
        }

        private void btnFinish_Click(object sender, EventArgs e)
        {
            // Validation reads the model rather than the text box, which works because
            // txtName_TextChanged keeps the two in step.
            if (!ValidateForm()) return;

            if (_original != null)
            {
                // Copying fields into the original, rather than replacing it, lets existing
                // references to the module see the edits.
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
        /// btnCancel.DialogResult is Cancel in the designer, so closing here returns Cancel and
        /// leaves FinalResult unset.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e) => Close();

        private bool ValidateForm()
        {
            // Only the name is checked. The pass settings are already limited by the control
            // ranges.
            if (string.IsNullOrWhiteSpace(_editable.Name))
            {
                MessageBox.Show("Please enter a name.", "Validation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtName.Focus();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Trigger sources are copied again instead of assigned, so dst and src share no
        /// TriggerSource instances.
        /// </summary>
        private void ApplyChanges(objModuleLighting src, objModuleLighting dst)
        {
            dst.Name = src.Name;
            dst.AllowDippedWithMains = src.AllowDippedWithMains;
            dst.PassMode = src.PassMode;
            dst.PassFlashInterval = src.PassFlashInterval;
            dst.PassFlashCount = src.PassFlashCount;

            dst.SideLights = CloneTrigger(src.SideLights);
            dst.DippedBeamTrigger = CloneTrigger(src.DippedBeamTrigger);
            dst.MainBeamTrigger = CloneTrigger(src.MainBeamTrigger);
            dst.PassTrigger = CloneTrigger(src.PassTrigger);
            dst.RearFogTrigger = CloneTrigger(src.RearFogTrigger);
            dst.FrontFogTrigger = CloneTrigger(src.FrontFogTrigger);
        }

        private void frmWizModuleLighting_Load(object sender, EventArgs e)
        {
            // Lays out the Help, Finish and Cancel buttons through the shared helper at load time,
            // passing both the current and the design-time scale dimensions.
            WizardLayoutHelper.PlaceRightRow(this, CurrentAutoScaleDimensions, AutoScaleDimensions, 12, 12, 6, btnHelp, btnFinish, btnCancel);
        }

        // --- Event Handlers ---

        private void txtName_TextChanged(object sender, EventArgs e)
        {
            _editable.Name = txtName.Text;
        }

        private void chkAllowDippedWithMains_CheckedChanged(object sender, EventArgs e)
        {
            _editable.AllowDippedWithMains = chkAllowDippedWithMains.Checked;
        }

        private void cboPassMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Guards against the event raised while PopulatePassModeComboBox binds the list in the
            // constructor.
            if (_editable == null) return;

            PDMObjects.objModuleLighting.LightingPassMode selectedMode;

            if (cboPassMode.SelectedValue is objModuleLighting.LightingPassMode m)
            {
                selectedMode = m;
                _editable.PassMode = selectedMode; // Update Model
                UpdateUIState();                   // Call Shared Logic
            }
        }

        private void numFlashInterval_ValueChanged(object sender, EventArgs e)
        {
            // The decimal value is stored as float, so a value such as 0.05 may not stay exactly
            // 0.05.
            _editable.PassFlashInterval = (float)numFlashInterval.Value;
        }

        private void numFlashCount_ValueChanged(object sender, EventArgs e)
        {
            // The count control has no decimal places, so the cast drops nothing.
            _editable.PassFlashCount = (int)numFlashCount.Value;
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            CHMLauncher.OpenHelpByID(this, 40);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The decimal constants encode a scale in their last element: interval minimum 0.05,
        /// increment 0.1, default 0.5; count minimum 1, default 3.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtName = new System.Windows.Forms.TextBox();
            this.chkAllowDippedWithMains = new System.Windows.Forms.CheckBox();
            this.btnFinish = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.lblDescription = new System.Windows.Forms.Label();
            this.grpPassSettings = new System.Windows.Forms.GroupBox();
            this.numFlashCount = new System.Windows.Forms.NumericUpDown();
            this.lblFlashCount = new System.Windows.Forms.Label();
            this.numFlashInterval = new System.Windows.Forms.NumericUpDown();
            this.lblFlashInterval = new System.Windows.Forms.Label();
            this.cboPassMode = new System.Windows.Forms.ComboBox();
            this.lblPassMode = new System.Windows.Forms.Label();
            this.btnHelp = new Button();
            this.grpPassSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numFlashCount)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numFlashInterval)).BeginInit();
            this.SuspendLayout();

            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(114, 12);
            this.txtName.Name = "txtName";
            // this.txtName.PlaceholderText = "Name"; (TextBox has no PlaceholderText on net48 or Mono)
            this.txtName.Size = new System.Drawing.Size(256, 23);
            this.txtName.TabIndex = 0;
            this.txtName.TextChanged += new System.EventHandler(this.txtName_TextChanged);

            // 
            // chkAllowDippedWithMains
            // 
            this.chkAllowDippedWithMains.AutoSize = true;
            this.chkAllowDippedWithMains.Location = new System.Drawing.Point(114, 45);
            this.chkAllowDippedWithMains.Name = "chkAllowDippedWithMains";
            this.chkAllowDippedWithMains.Size = new System.Drawing.Size(158, 19);
            this.chkAllowDippedWithMains.TabIndex = 1;
            this.chkAllowDippedWithMains.Text = "Allow Dipped with Mains";
            this.chkAllowDippedWithMains.UseVisualStyleBackColor = true;
            this.chkAllowDippedWithMains.CheckedChanged += new System.EventHandler(this.chkAllowDippedWithMains_CheckedChanged);

            // 
            // btnFinish
            // 
            this.btnFinish.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFinish.Location = new System.Drawing.Point(195, 269);
            this.btnFinish.Name = "btnFinish";
            this.btnFinish.Size = new System.Drawing.Size(85, 31);
            this.btnFinish.TabIndex = 2;
            this.btnFinish.Text = "Finish";
            this.btnFinish.UseVisualStyleBackColor = true;
            this.btnFinish.Click += new System.EventHandler(this.btnFinish_Click);

            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(286, 269);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(94, 31);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);

            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(60, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(42, 15);
            this.label1.TabIndex = 4;
            this.label1.Text = "Name:";

            // 
            // lblDescription
            // 
            this.lblDescription.ForeColor = System.Drawing.SystemColors.GrayText;
            this.lblDescription.Location = new System.Drawing.Point(12, 67);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(368, 41); // Wrapped height
            this.lblDescription.TabIndex = 5;
            this.lblDescription.Text = "If checked, Dipped beams remain ON when Main beams are active. If unchecked, Dipped beams turn OFF when Mains are active.";

            // 
            // grpPassSettings
            // 
            this.grpPassSettings.Controls.Add(this.numFlashCount);
            this.grpPassSettings.Controls.Add(this.lblFlashCount);
            this.grpPassSettings.Controls.Add(this.numFlashInterval);
            this.grpPassSettings.Controls.Add(this.lblFlashInterval);
            this.grpPassSettings.Controls.Add(this.cboPassMode);
            this.grpPassSettings.Controls.Add(this.lblPassMode);
            this.grpPassSettings.Location = new System.Drawing.Point(12, 115);
            this.grpPassSettings.Name = "grpPassSettings";
            this.grpPassSettings.Size = new System.Drawing.Size(368, 137);
            this.grpPassSettings.TabIndex = 6;
            this.grpPassSettings.TabStop = false;
            this.grpPassSettings.Text = "Pass / Flash Settings";

            // 
            // numFlashCount
            // 
            this.numFlashCount.Location = new System.Drawing.Point(125, 96);
            this.numFlashCount.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numFlashCount.Name = "numFlashCount";
            this.numFlashCount.Size = new System.Drawing.Size(80, 23);
            this.numFlashCount.TabIndex = 5;
            this.numFlashCount.Value = new decimal(new int[] { 3, 0, 0, 0 });
            this.numFlashCount.ValueChanged += new System.EventHandler(this.numFlashCount_ValueChanged);

            // 
            // lblFlashCount
            // 
            this.lblFlashCount.AutoSize = true;
            this.lblFlashCount.Location = new System.Drawing.Point(46, 98);
            this.lblFlashCount.Name = "lblFlashCount";
            this.lblFlashCount.Size = new System.Drawing.Size(73, 15);
            this.lblFlashCount.TabIndex = 4;
            this.lblFlashCount.Text = "Flash Count:";

            // 
            // numFlashInterval
            // 
            this.numFlashInterval.DecimalPlaces = 2;
            this.numFlashInterval.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.numFlashInterval.Location = new System.Drawing.Point(125, 62);
            this.numFlashInterval.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            this.numFlashInterval.Minimum = new decimal(new int[] { 5, 0, 0, 131072 });
            this.numFlashInterval.Name = "numFlashInterval";
            this.numFlashInterval.Size = new System.Drawing.Size(80, 23);
            this.numFlashInterval.TabIndex = 3;
            this.numFlashInterval.Value = new decimal(new int[] { 5, 0, 0, 65536 });
            this.numFlashInterval.ValueChanged += new System.EventHandler(this.numFlashInterval_ValueChanged);

            // 
            // lblFlashInterval
            // 
            this.lblFlashInterval.AutoSize = true;
            this.lblFlashInterval.Location = new System.Drawing.Point(15, 64);
            this.lblFlashInterval.Name = "lblFlashInterval";
            this.lblFlashInterval.Size = new System.Drawing.Size(107, 15);
            this.lblFlashInterval.TabIndex = 2;
            this.lblFlashInterval.Text = "Flash Interval (sec):";

            // 
            // cboPassMode
            // 
            this.cboPassMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboPassMode.FormattingEnabled = true;
            this.cboPassMode.Location = new System.Drawing.Point(125, 27);
            this.cboPassMode.Name = "cboPassMode";
            this.cboPassMode.Size = new System.Drawing.Size(222, 23);
            this.cboPassMode.TabIndex = 1;
            this.cboPassMode.SelectedIndexChanged += new System.EventHandler(this.cboPassMode_SelectedIndexChanged);

            // 
            // lblPassMode
            // 
            this.lblPassMode.AutoSize = true;
            this.lblPassMode.Location = new System.Drawing.Point(52, 30);
            this.lblPassMode.Name = "lblPassMode";
            this.lblPassMode.Size = new System.Drawing.Size(67, 15);
            this.lblPassMode.TabIndex = 0;
            this.lblPassMode.Text = "Pass Mode:";

            //
            // btnHelp
            //
            this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnHelp.Location = new System.Drawing.Point(104, 269);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(85, 31);
            this.btnHelp.TabIndex = 2;
            this.btnHelp.Text = "Help";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);

            // 
            // frmWizModuleLighting
            // 
            this.AcceptButton = this.btnFinish;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(392, 312);
            this.Controls.Add(this.grpPassSettings);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnFinish);
            this.Controls.Add(this.chkAllowDippedWithMains);
            this.Controls.Add(this.txtName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MinimumSize = new System.Drawing.Size(392, 312);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmWizModuleLighting";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Lighting Module Wizard";
            this.Load += new System.EventHandler(this.frmWizModuleLighting_Load);
            this.grpPassSettings.ResumeLayout(false);
            this.grpPassSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numFlashCount)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numFlashInterval)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// Nothing in InitializeComponent assigns this field, which is why Dispose checks it for
        /// null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private TextBox txtName;
        private CheckBox chkAllowDippedWithMains;
        private Button btnFinish;
        private Button btnCancel;
        private Label label1;
        private Label lblDescription;
        private GroupBox grpPassSettings;
        private ComboBox cboPassMode;
        private Label lblPassMode;
        private NumericUpDown numFlashCount;
        private Label lblFlashCount;
        private NumericUpDown numFlashInterval;
        private Label lblFlashInterval;
        private Button btnHelp;
    }
}
