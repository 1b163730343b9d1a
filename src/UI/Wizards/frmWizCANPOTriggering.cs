/*
 * Creates or edits one objCANPOTriggering through a fixed dialog covering its name, CAN bus, base
 * address, start bit, bit count, timeout and two per-output settings for outputs 1 to 24. The
 * constructor picks a working object (a deep clone of the given one, or a new one with a generated
 * name) and ties the single-value fields to controls by data binding. The two per-output settings
 * are instead copied pin by pin into two columns of 24 checkboxes. The quick buttons only flip
 * checkboxes, and nothing reaches the object's masks until Finish calls SaveMasksFromUI. On Finish
 * in edit mode, each field is copied back onto the passed-in object before FinalResult is set,
 * while Cancel leaves FinalResult null and the passed-in object untouched.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using EVLAZA.Core;
using EVLAZA.HelperClasses;
using EVLAZA.PDMObjects;
using EVLAZA.UI.WizardsGeneral;

namespace EVLAZA.UI.Wizards
{
    public class frmWizCANPOTriggering : Form
    {
        private IContainer components = null;
        private Button btnCancel, btnFinish, btnHelp;
        private GroupBox groupBox1;
        private Label lblName, label1, label2, label3, label4, label5, label6;
        public TextBox txtName;
        private ComboBox cmbCANBus;
        private NumericUpDown numBaseAddress, numStartBit, numBitCount, numTimeoutMs;
        private ComboBox cmbTimeoutMode;
        private GroupBox groupBoxOutputs;
        private GroupBox groupBoxPolarity;
        private Button btnEnableAll, btnClearAll, btnPolarityAllHigh, btnPolarityAllLow;

        /// <summary>
        /// Stays null unless Finish is clicked; in create mode it is the new object, in edit mode
        /// it is the working clone whose values were just copied onto the passed-in object.
        /// </summary>
        public objCANPOTriggering FinalResult { get; private set; }

        /// <summary>
        /// Null means create mode; the constructor, Load and Finish all test it to choose between
        /// create and edit behaviour.
        /// </summary>
        private readonly objCANPOTriggering originalObject;
        /// <summary>
        /// Every binding and mask write targets this object; in edit mode it is a deep clone, so
        /// edits abandoned by Cancel never touch the original.
        /// </summary>
        private objCANPOTriggering _editableObject;

        /// <summary>
        /// Index i holds the control for output i + 1; LoadMasksToUI, SaveMasksFromUI and the quick
        /// buttons all depend on that order.
        /// </summary>
        private readonly List<CheckBox> _enabledChecks = new List<CheckBox>();
        private readonly List<CheckBox> _activeHighChecks = new List<CheckBox>();

        /// <summary>
        /// InitializeComponent replaces these instances with new ones that are the controls
        /// actually placed on the form, which is why BuildCheckBoxLists must run after it.
        /// </summary>
        private CheckBox chkPO1Enabled = new CheckBox();
        private CheckBox chkPO2Enabled = new CheckBox();
        private CheckBox chkPO3Enabled = new CheckBox();
        private CheckBox chkPO4Enabled = new CheckBox();
        private CheckBox chkPO5Enabled = new CheckBox();
        private CheckBox chkPO6Enabled = new CheckBox();
        private CheckBox chkPO7Enabled = new CheckBox();
        private CheckBox chkPO8Enabled = new CheckBox();
        private CheckBox chkPO9Enabled = new CheckBox();
        private CheckBox chkPO10Enabled = new CheckBox();
        private CheckBox chkPO11Enabled = new CheckBox();
        private CheckBox chkPO12Enabled = new CheckBox();
        private CheckBox chkPO13Enabled = new CheckBox();
        private CheckBox chkPO14Enabled = new CheckBox();
        private CheckBox chkPO15Enabled = new CheckBox();
        private CheckBox chkPO16Enabled = new CheckBox();
        private CheckBox chkPO17Enabled = new CheckBox();
        private CheckBox chkPO18Enabled = new CheckBox();
        private CheckBox chkPO19Enabled = new CheckBox();
        private CheckBox chkPO20Enabled = new CheckBox();
        private CheckBox chkPO21Enabled = new CheckBox();
        private CheckBox chkPO22Enabled = new CheckBox();
        private CheckBox chkPO23Enabled = new CheckBox();
        private CheckBox chkPO24Enabled = new CheckBox();

        private CheckBox chkPO1ActiveHigh = new CheckBox();
        private CheckBox chkPO2ActiveHigh = new CheckBox();
        private CheckBox chkPO3ActiveHigh = new CheckBox();
        private CheckBox chkPO4ActiveHigh = new CheckBox();
        private CheckBox chkPO5ActiveHigh = new CheckBox();
        private CheckBox chkPO6ActiveHigh = new CheckBox();
        private CheckBox chkPO7ActiveHigh = new CheckBox();
        private CheckBox chkPO8ActiveHigh = new CheckBox();
        private CheckBox chkPO9ActiveHigh = new CheckBox();
        private CheckBox chkPO10ActiveHigh = new CheckBox();
        private CheckBox chkPO11ActiveHigh = new CheckBox();
        private CheckBox chkPO12ActiveHigh = new CheckBox();
        private CheckBox chkPO13ActiveHigh = new CheckBox();
        private CheckBox chkPO14ActiveHigh = new CheckBox();
        private CheckBox chkPO15ActiveHigh = new CheckBox();
        private CheckBox chkPO16ActiveHigh = new CheckBox();
        private CheckBox chkPO17ActiveHigh = new CheckBox();
        private CheckBox chkPO18ActiveHigh = new CheckBox();
        private CheckBox chkPO19ActiveHigh = new CheckBox();
        private CheckBox chkPO20ActiveHigh = new CheckBox();
        private CheckBox chkPO21ActiveHigh = new CheckBox();
        private CheckBox chkPO22ActiveHigh = new CheckBox();
        private CheckBox chkPO23ActiveHigh = new CheckBox();
        private CheckBox chkPO24ActiveHigh = new CheckBox();

        public frmWizCANPOTriggering(objCANPOTriggering obj = null)
        {
            InitializeComponent();

            if (obj != null)
            {
                originalObject = obj;
                // Only the clone is bound to the controls, so the original changes nowhere but in
                // btnFinish_Click.
                _editableObject = originalObject.DeepClone<objCANPOTriggering>();
                btnFinish.Text = "Save";
            }
            else
            {
                originalObject = null;
                _editableObject = new objCANPOTriggering(PDMApplicationCoordinator.Instance.GetNewObjectVersion());

                // The default name numbers from the count of existing objects of this type, e.g.
                // three existing gives "CANPOTrig4".
                int count = PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objCANPOTriggering>().Count;
                _editableObject.Name = "CANPOTrig" + (count + 1).ToString();
                btnFinish.Text = "Create";
            }

            // Order matters: the lists must hold the final checkbox instances before LoadMasksToUI
            // indexes them, and bindings need _editableObject set above.
            BuildCheckBoxLists();
            BindControls();
            LoadMasksToUI();
        }

        private void BuildCheckBoxLists()
        {
            _enabledChecks.Clear();
            _enabledChecks.Add(chkPO1Enabled);
            _enabledChecks.Add(chkPO2Enabled);
            _enabledChecks.Add(chkPO3Enabled);
            _enabledChecks.Add(chkPO4Enabled);
            _enabledChecks.Add(chkPO5Enabled);
            _enabledChecks.Add(chkPO6Enabled);
            _enabledChecks.Add(chkPO7Enabled);
            _enabledChecks.Add(chkPO8Enabled);
            _enabledChecks.Add(chkPO9Enabled);
            _enabledChecks.Add(chkPO10Enabled);
            _enabledChecks.Add(chkPO11Enabled);
            _enabledChecks.Add(chkPO12Enabled);
            _enabledChecks.Add(chkPO13Enabled);
            _enabledChecks.Add(chkPO14Enabled);
            _enabledChecks.Add(chkPO15Enabled);
            _enabledChecks.Add(chkPO16Enabled);
            _enabledChecks.Add(chkPO17Enabled);
            _enabledChecks.Add(chkPO18Enabled);
            _enabledChecks.Add(chkPO19Enabled);
            _enabledChecks.Add(chkPO20Enabled);
            _enabledChecks.Add(chkPO21Enabled);
            _enabledChecks.Add(chkPO22Enabled);
            _enabledChecks.Add(chkPO23Enabled);
            _enabledChecks.Add(chkPO24Enabled);

            _activeHighChecks.Clear();
            _activeHighChecks.Add(chkPO1ActiveHigh);
            _activeHighChecks.Add(chkPO2ActiveHigh);
            _activeHighChecks.Add(chkPO3ActiveHigh);
            _activeHighChecks.Add(chkPO4ActiveHigh);
            _activeHighChecks.Add(chkPO5ActiveHigh);
            _activeHighChecks.Add(chkPO6ActiveHigh);
            _activeHighChecks.Add(chkPO7ActiveHigh);
            _activeHighChecks.Add(chkPO8ActiveHigh);
            _activeHighChecks.Add(chkPO9ActiveHigh);
            _activeHighChecks.Add(chkPO10ActiveHigh);
            _activeHighChecks.Add(chkPO11ActiveHigh);
            _activeHighChecks.Add(chkPO12ActiveHigh);
            _activeHighChecks.Add(chkPO13ActiveHigh);
            _activeHighChecks.Add(chkPO14ActiveHigh);
            _activeHighChecks.Add(chkPO15ActiveHigh);
            _activeHighChecks.Add(chkPO16ActiveHigh);
            _activeHighChecks.Add(chkPO17ActiveHigh);
            _activeHighChecks.Add(chkPO18ActiveHigh);
            _activeHighChecks.Add(chkPO19ActiveHigh);
            _activeHighChecks.Add(chkPO20ActiveHigh);
            _activeHighChecks.Add(chkPO21ActiveHigh);
            _activeHighChecks.Add(chkPO22ActiveHigh);
            _activeHighChecks.Add(chkPO23ActiveHigh);
            _activeHighChecks.Add(chkPO24ActiveHigh);
        }

        private void BindControls()
        {
            // Items are supplied before the SelectedItem bindings are added, so the bound enum
            // value can be matched to an item.
            cmbCANBus.DataSource = Enum.GetValues(typeof(CANBus));
            cmbTimeoutMode.DataSource = Enum.GetValues(typeof(CANPOTimeoutMode));

            // OnPropertyChanged writes each control change straight into _editableObject rather
            // than waiting for validation, so the values are already current when Finish runs.
            txtName.DataBindings.Add("Text", _editableObject, "Name", false, DataSourceUpdateMode.OnPropertyChanged);
            cmbCANBus.DataBindings.Add("SelectedItem", _editableObject, "CANBus", false, DataSourceUpdateMode.OnPropertyChanged);
            numBaseAddress.DataBindings.Add("Value", _editableObject, "BaseAddress", false, DataSourceUpdateMode.OnPropertyChanged);
            numStartBit.DataBindings.Add("Value", _editableObject, "StartBit", false, DataSourceUpdateMode.OnPropertyChanged);
            numBitCount.DataBindings.Add("Value", _editableObject, "BitCount", false, DataSourceUpdateMode.OnPropertyChanged);
            numTimeoutMs.DataBindings.Add("Value", _editableObject, "TimeoutMs", false, DataSourceUpdateMode.OnPropertyChanged);
            cmbTimeoutMode.DataBindings.Add("SelectedItem", _editableObject, "TimeoutMode", false, DataSourceUpdateMode.OnPropertyChanged);
            // Mono raises no change event for SelectedItem, so the picks are written on SelectedIndexChanged.
            foreach (var cmb in new[] { cmbCANBus, cmbTimeoutMode }) cmb.SelectedIndexChanged += (_, _) => cmb.DataBindings["SelectedItem"].WriteValue();
        }

        /// <summary>
        /// Reads both settings for pins 1 to 24 from the object, e.g. i = 0 fills the PO01 boxes
        /// from pin 1; the lists must already hold 24 entries each.
        /// </summary>
        private void LoadMasksToUI()
        {
            for (int i = 0; i < 24; i++)
            {
                int pin = i + 1;
                _enabledChecks[i].Checked = _editableObject.IsOutputEnabled(pin);
                _activeHighChecks[i].Checked = _editableObject.IsOutputActiveHigh(pin);
            }
        }

        /// <summary>
        /// Only btnFinish_Click calls this, so checkbox changes reach the object's masks only on
        /// Finish.
        /// </summary>
        private void SaveMasksFromUI()
        {
            for (int i = 0; i < 24; i++)
            {
                int pin = i + 1;
                _editableObject.SetOutputEnabled(pin, _enabledChecks[i].Checked);
                _editableObject.SetOutputActiveHigh(pin, _activeHighChecks[i].Checked);
            }
        }

        /// <summary>
        /// The four quick buttons change checkbox state only; the object is updated later by
        /// SaveMasksFromUI.
        /// </summary>
        private void btnEnableAll_Click(object sender, EventArgs e)
        {
            foreach (CheckBox cb in _enabledChecks)
                cb.Checked = true;
        }

        private void btnClearAll_Click(object sender, EventArgs e)
        {
            foreach (CheckBox cb in _enabledChecks)
                cb.Checked = false;
        }

        private void btnPolarityAllHigh_Click(object sender, EventArgs e)
        {
            foreach (CheckBox cb in _activeHighChecks)
                cb.Checked = true;
        }

        private void btnPolarityAllLow_Click(object sender, EventArgs e)
        {
            foreach (CheckBox cb in _activeHighChecks)
                cb.Checked = false;
        }

        private void btnFinish_Click(object sender, EventArgs e)
        {
            // Must run before the field copy below, otherwise the masks copied onto the original
            // would still hold their values from when the dialog opened.
            SaveMasksFromUI();

            // Edit mode writes each field onto the caller's object one by one; a property left out
            // of this list keeps its old value on the original.
            if (originalObject != null)
            {
                originalObject.Name = _editableObject.Name;
                originalObject.CANBus = _editableObject.CANBus;
                originalObject.BaseAddress = _editableObject.BaseAddress;
                originalObject.StartBit = _editableObject.StartBit;
                originalObject.BitCount = _editableObject.BitCount;
                originalObject.EnabledOutputsMask = _editableObject.EnabledOutputsMask;
                originalObject.ActiveHighMask = _editableObject.ActiveHighMask;
                originalObject.TimeoutMs = _editableObject.TimeoutMs;
                originalObject.TimeoutMode = _editableObject.TimeoutMode;
            }

            FinalResult = _editableObject;
            // Setting DialogResult lets a caller using ShowDialog tell Finish from Cancel or the
            // close box.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // FinalResult stays null here, and since edits went to the clone the caller's object
            // is unchanged.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            // Opens the help topic selected by the numeric ID, with this form as owner.
            CHMLauncher.OpenHelpByID(this, 41);
        }

        private void frmWizCANPOTriggering_Load(object sender, EventArgs e)
        {
            // Passes the current and designed autoscale dimensions, three numbers and the three
            // buttons to the helper, which positions the buttons once the real scaling is known.
            WizardLayoutHelper.PlaceRightRow(this, CurrentAutoScaleDimensions, AutoScaleDimensions,
                13, 10, 6,
                btnHelp, btnFinish, btnCancel);

            // In edit mode these controls still show their bound values, but they cannot be changed. The object
            // keeps its existing name, start bit and bit count.
            txtName.Enabled = originalObject == null;
            numStartBit.Enabled = originalObject == null;
            numBitCount.Enabled = originalObject == null;
        }

        private void chkPO24Enabled_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The shown code never assigns components, so on dispose only base.Dispose runs, and it
        /// disposes the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds every control and wires the button Click handlers and the Load event. It sets the
        /// input limits: name up to 17 characters, base address shown in hex from 0 to 0x1FFFFFFF,
        /// start bit 0 to 63, bit count 1 to 24, timeout 0 to 1000000. For bound controls, the
        /// values set here (such as timeout 500 and bit count 24) are replaced by the object's
        /// values once BindControls adds the bindings. Checkbox placement is left to
        /// CreateOutputCheckBoxes.
        /// </summary>
        private void InitializeComponent()
        {
            btnCancel = new Button();
            btnFinish = new Button();
            btnHelp = new Button();
            groupBox1 = new GroupBox();
            btnPolarityAllLow = new Button();
            btnPolarityAllHigh = new Button();
            btnClearAll = new Button();
            btnEnableAll = new Button();
            groupBoxPolarity = new GroupBox();
            chkPO24ActiveHigh = new CheckBox();
            chkPO23ActiveHigh = new CheckBox();
            chkPO22ActiveHigh = new CheckBox();
            chkPO21ActiveHigh = new CheckBox();
            chkPO20ActiveHigh = new CheckBox();
            chkPO19ActiveHigh = new CheckBox();
            chkPO18ActiveHigh = new CheckBox();
            chkPO17ActiveHigh = new CheckBox();
            chkPO16ActiveHigh = new CheckBox();
            chkPO15ActiveHigh = new CheckBox();
            chkPO14ActiveHigh = new CheckBox();
            chkPO13ActiveHigh = new CheckBox();
            chkPO12ActiveHigh = new CheckBox();
            chkPO11ActiveHigh = new CheckBox();
            chkPO10ActiveHigh = new CheckBox();
            chkPO9ActiveHigh = new CheckBox();
            chkPO8ActiveHigh = new CheckBox();
            chkPO7ActiveHigh = new CheckBox();
            chkPO6ActiveHigh = new CheckBox();
            chkPO5ActiveHigh = new CheckBox();
            chkPO4ActiveHigh = new CheckBox();
            chkPO3ActiveHigh = new CheckBox();
            chkPO2ActiveHigh = new CheckBox();
            chkPO1ActiveHigh = new CheckBox();
            groupBoxOutputs = new GroupBox();
            chkPO24Enabled = new CheckBox();
            chkPO23Enabled = new CheckBox();
            chkPO22Enabled = new CheckBox();
            chkPO21Enabled = new CheckBox();
            chkPO20Enabled = new CheckBox();
            chkPO19Enabled = new CheckBox();
            chkPO18Enabled = new CheckBox();
            chkPO17Enabled = new CheckBox();
            chkPO16Enabled = new CheckBox();
            chkPO15Enabled = new CheckBox();
            chkPO14Enabled = new CheckBox();
            chkPO13Enabled = new CheckBox();
            chkPO12Enabled = new CheckBox();
            chkPO11Enabled = new CheckBox();
            chkPO10Enabled = new CheckBox();
            chkPO9Enabled = new CheckBox();
            chkPO8Enabled = new CheckBox();
            chkPO7Enabled = new CheckBox();
            chkPO6Enabled = new CheckBox();
            chkPO5Enabled = new CheckBox();
            chkPO4Enabled = new CheckBox();
            chkPO3Enabled = new CheckBox();
            chkPO2Enabled = new CheckBox();
            chkPO1Enabled = new CheckBox();
            cmbTimeoutMode = new ComboBox();
            label6 = new Label();
            numTimeoutMs = new NumericUpDown();
            label5 = new Label();
            numBitCount = new NumericUpDown();
            label4 = new Label();
            numStartBit = new NumericUpDown();
            label3 = new Label();
            numBaseAddress = new NumericUpDown();
            label2 = new Label();
            cmbCANBus = new ComboBox();
            label1 = new Label();
            txtName = new TextBox();
            lblName = new Label();
            groupBox1.SuspendLayout();
            groupBoxPolarity.SuspendLayout();
            groupBoxOutputs.SuspendLayout();
            ((ISupportInitialize)numTimeoutMs).BeginInit();
            ((ISupportInitialize)numBitCount).BeginInit();
            ((ISupportInitialize)numStartBit).BeginInit();
            ((ISupportInitialize)numBaseAddress).BeginInit();
            SuspendLayout();
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.Location = new System.Drawing.Point(806, 622);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(80, 33);
            btnCancel.TabIndex = 100;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // btnFinish
            // 
            btnFinish.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnFinish.Location = new System.Drawing.Point(720, 622);
            btnFinish.Name = "btnFinish";
            btnFinish.Size = new System.Drawing.Size(80, 33);
            btnFinish.TabIndex = 99;
            btnFinish.Text = "Finish";
            btnFinish.UseVisualStyleBackColor = true;
            btnFinish.Click += btnFinish_Click;
            // 
            // btnHelp
            // 
            btnHelp.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnHelp.Location = new System.Drawing.Point(634, 622);
            btnHelp.Name = "btnHelp";
            btnHelp.Size = new System.Drawing.Size(80, 33);
            btnHelp.TabIndex = 98;
            btnHelp.Text = "Help";
            btnHelp.UseVisualStyleBackColor = true;
            btnHelp.Click += btnHelp_Click;
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(btnPolarityAllLow);
            groupBox1.Controls.Add(btnPolarityAllHigh);
            groupBox1.Controls.Add(btnClearAll);
            groupBox1.Controls.Add(btnEnableAll);
            groupBox1.Controls.Add(groupBoxPolarity);
            groupBox1.Controls.Add(groupBoxOutputs);
            groupBox1.Controls.Add(cmbTimeoutMode);
            groupBox1.Controls.Add(label6);
            groupBox1.Controls.Add(numTimeoutMs);
            groupBox1.Controls.Add(label5);
            groupBox1.Controls.Add(numBitCount);
            groupBox1.Controls.Add(label4);
            groupBox1.Controls.Add(numStartBit);
            groupBox1.Controls.Add(label3);
            groupBox1.Controls.Add(numBaseAddress);
            groupBox1.Controls.Add(label2);
            groupBox1.Controls.Add(cmbCANBus);
            groupBox1.Controls.Add(label1);
            groupBox1.Controls.Add(txtName);
            groupBox1.Controls.Add(lblName);
            groupBox1.Location = new System.Drawing.Point(12, 12);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(874, 604);
            groupBox1.TabIndex = 0;
            groupBox1.TabStop = false;
            groupBox1.Text = "CAN Power Output Trigger Settings";
            // 
            // btnPolarityAllLow
            // 
            btnPolarityAllLow.Location = new System.Drawing.Point(760, 564);
            btnPolarityAllLow.Name = "btnPolarityAllLow";
            btnPolarityAllLow.Size = new System.Drawing.Size(96, 28);
            btnPolarityAllLow.TabIndex = 97;
            btnPolarityAllLow.Text = "All Active Low";
            btnPolarityAllLow.UseVisualStyleBackColor = true;
            btnPolarityAllLow.Click += btnPolarityAllLow_Click;
            // 
            // btnPolarityAllHigh
            // 
            btnPolarityAllHigh.Location = new System.Drawing.Point(658, 564);
            btnPolarityAllHigh.Name = "btnPolarityAllHigh";
            btnPolarityAllHigh.Size = new System.Drawing.Size(96, 28);
            btnPolarityAllHigh.TabIndex = 96;
            btnPolarityAllHigh.Text = "All Active High";
            btnPolarityAllHigh.UseVisualStyleBackColor = true;
            btnPolarityAllHigh.Click += btnPolarityAllHigh_Click;
            // 
            // btnClearAll
            // 
            btnClearAll.Location = new System.Drawing.Point(226, 564);
            btnClearAll.Name = "btnClearAll";
            btnClearAll.Size = new System.Drawing.Size(90, 28);
            btnClearAll.TabIndex = 95;
            btnClearAll.Text = "Clear All";
            btnClearAll.UseVisualStyleBackColor = true;
            btnClearAll.Click += btnClearAll_Click;
            // 
            // btnEnableAll
            // 
            btnEnableAll.Location = new System.Drawing.Point(130, 564);
            btnEnableAll.Name = "btnEnableAll";
            btnEnableAll.Size = new System.Drawing.Size(90, 28);
            btnEnableAll.TabIndex = 94;
            btnEnableAll.Text = "Enable All";
            btnEnableAll.UseVisualStyleBackColor = true;
            btnEnableAll.Click += btnEnableAll_Click;
            // 
            // groupBoxPolarity
            // 
            groupBoxPolarity.Controls.Add(chkPO24ActiveHigh);
            groupBoxPolarity.Controls.Add(chkPO23ActiveHigh);
            groupBoxPolarity.Controls.Add(chkPO22ActiveHigh);
            groupBoxPolarity.Controls.Add(chkPO21ActiveHigh);
            groupBoxPolarity.Controls.Add(chkPO20ActiveHigh);
            groupBoxPolarity.Controls.Add(chkPO19ActiveHigh);
            groupBoxPolarity.Controls.Add(chkPO18ActiveHigh);
            groupBoxPolarity.Controls.Add(chkPO17ActiveHigh);
            groupBoxPolarity.Controls.Add(chkPO16ActiveHigh);
            groupBoxPolarity.Controls.Add(chkPO15ActiveHigh);
            groupBoxPolarity.Controls.Add(chkPO14ActiveHigh);
            groupBoxPolarity.Controls.Add(chkPO13ActiveHigh);
            groupBoxPolarity.Controls.Add(chkPO12ActiveHigh);
            groupBoxPolarity.Controls.Add(chkPO11ActiveHigh);
            groupBoxPolarity.Controls.Add(chkPO10ActiveHigh);
            groupBoxPolarity.Controls.Add(chkPO9ActiveHigh);
            groupBoxPolarity.Controls.Add(chkPO8ActiveHigh);
            groupBoxPolarity.Controls.Add(chkPO7ActiveHigh);
            groupBoxPolarity.Controls.Add(chkPO6ActiveHigh);
            groupBoxPolarity.Controls.Add(chkPO5ActiveHigh);
            groupBoxPolarity.Controls.Add(chkPO4ActiveHigh);
            groupBoxPolarity.Controls.Add(chkPO3ActiveHigh);
            groupBoxPolarity.Controls.Add(chkPO2ActiveHigh);
            groupBoxPolarity.Controls.Add(chkPO1ActiveHigh);
            groupBoxPolarity.Location = new System.Drawing.Point(449, 180);
            groupBoxPolarity.Name = "groupBoxPolarity";
            groupBoxPolarity.Size = new System.Drawing.Size(407, 378);
            groupBoxPolarity.TabIndex = 93;
            groupBoxPolarity.TabStop = false;
            groupBoxPolarity.Text = "Active High Polarity";
            // 
            // groupBoxOutputs
            // 
            groupBoxOutputs.Controls.Add(chkPO24Enabled);
            groupBoxOutputs.Controls.Add(chkPO23Enabled);
            groupBoxOutputs.Controls.Add(chkPO22Enabled);
            groupBoxOutputs.Controls.Add(chkPO21Enabled);
            groupBoxOutputs.Controls.Add(chkPO20Enabled);
            groupBoxOutputs.Controls.Add(chkPO19Enabled);
            groupBoxOutputs.Controls.Add(chkPO18Enabled);
            groupBoxOutputs.Controls.Add(chkPO17Enabled);
            groupBoxOutputs.Controls.Add(chkPO16Enabled);
            groupBoxOutputs.Controls.Add(chkPO15Enabled);
            groupBoxOutputs.Controls.Add(chkPO14Enabled);
            groupBoxOutputs.Controls.Add(chkPO13Enabled);
            groupBoxOutputs.Controls.Add(chkPO12Enabled);
            groupBoxOutputs.Controls.Add(chkPO11Enabled);
            groupBoxOutputs.Controls.Add(chkPO10Enabled);
            groupBoxOutputs.Controls.Add(chkPO9Enabled);
            groupBoxOutputs.Controls.Add(chkPO8Enabled);
            groupBoxOutputs.Controls.Add(chkPO7Enabled);
            groupBoxOutputs.Controls.Add(chkPO6Enabled);
            groupBoxOutputs.Controls.Add(chkPO5Enabled);
            groupBoxOutputs.Controls.Add(chkPO4Enabled);
            groupBoxOutputs.Controls.Add(chkPO3Enabled);
            groupBoxOutputs.Controls.Add(chkPO2Enabled);
            groupBoxOutputs.Controls.Add(chkPO1Enabled);
            groupBoxOutputs.Location = new System.Drawing.Point(18, 180);
            groupBoxOutputs.Name = "groupBoxOutputs";
            groupBoxOutputs.Size = new System.Drawing.Size(407, 378);
            groupBoxOutputs.TabIndex = 92;
            groupBoxOutputs.TabStop = false;
            groupBoxOutputs.Text = "CAN-Sensitive Power Outputs";
            // 
            // cmbTimeoutMode
            // 
            cmbTimeoutMode.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbTimeoutMode.FormattingEnabled = true;
            cmbTimeoutMode.Location = new System.Drawing.Point(650, 95);
            cmbTimeoutMode.Name = "cmbTimeoutMode";
            cmbTimeoutMode.Size = new System.Drawing.Size(206, 23);
            cmbTimeoutMode.TabIndex = 13;
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new System.Drawing.Point(560, 98);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(84, 15);
            label6.TabIndex = 12;
            label6.Text = "Timeout Mode:";
            // 
            // numTimeoutMs
            // 
            numTimeoutMs.Location = new System.Drawing.Point(410, 95);
            numTimeoutMs.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            numTimeoutMs.Name = "numTimeoutMs";
            numTimeoutMs.Size = new System.Drawing.Size(120, 23);
            numTimeoutMs.TabIndex = 11;
            numTimeoutMs.Value = new decimal(new int[] { 500, 0, 0, 0 });
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(322, 98);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(74, 15);
            label5.TabIndex = 10;
            label5.Text = "Timeout ms:";
            // 
            // numBitCount
            // 
            numBitCount.Location = new System.Drawing.Point(410, 61);
            numBitCount.Maximum = new decimal(new int[] { 24, 0, 0, 0 });
            numBitCount.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            numBitCount.Name = "numBitCount";
            numBitCount.Size = new System.Drawing.Size(120, 23);
            numBitCount.TabIndex = 9;
            numBitCount.Value = new decimal(new int[] { 24, 0, 0, 0 });
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(322, 64);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(53, 15);
            label4.TabIndex = 8;
            label4.Text = "Bit Count:";
            // 
            // numStartBit
            // 
            numStartBit.Location = new System.Drawing.Point(410, 27);
            numStartBit.Maximum = new decimal(new int[] { 63, 0, 0, 0 });
            numStartBit.Name = "numStartBit";
            numStartBit.Size = new System.Drawing.Size(120, 23);
            numStartBit.TabIndex = 7;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(322, 30);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(53, 15);
            label3.TabIndex = 6;
            label3.Text = "Start Bit:";
            // 
            // numBaseAddress
            // 
            numBaseAddress.Hexadecimal = true;
            numBaseAddress.Location = new System.Drawing.Point(110, 95);
            numBaseAddress.Maximum = new decimal(new int[] { 536870911, 0, 0, 0 });
            numBaseAddress.Name = "numBaseAddress";
            numBaseAddress.Size = new System.Drawing.Size(170, 23);
            numBaseAddress.TabIndex = 5;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(18, 98);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(78, 15);
            label2.TabIndex = 4;
            label2.Text = "Base Address:";
            // 
            // cmbCANBus
            // 
            cmbCANBus.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbCANBus.FormattingEnabled = true;
            cmbCANBus.Location = new System.Drawing.Point(110, 61);
            cmbCANBus.Name = "cmbCANBus";
            cmbCANBus.Size = new System.Drawing.Size(170, 23);
            cmbCANBus.TabIndex = 3;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(18, 64);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(54, 15);
            label1.TabIndex = 2;
            label1.Text = "CAN Bus:";
            // 
            // txtName
            // 
            txtName.Location = new System.Drawing.Point(110, 27);
            txtName.MaxLength = 17;
            txtName.Name = "txtName";
            txtName.Size = new System.Drawing.Size(170, 23);
            txtName.TabIndex = 1;
            // 
            // lblName
            // 
            lblName.AutoSize = true;
            lblName.Location = new System.Drawing.Point(18, 30);
            lblName.Name = "lblName";
            lblName.Size = new System.Drawing.Size(42, 15);
            lblName.TabIndex = 0;
            lblName.Text = "Name:";
            // 
            // groupBoxOutputs checkboxes
            // 
            CreateOutputCheckBoxes(groupBoxOutputs, true);

            // 
            // groupBoxPolarity checkboxes
            // 
            CreateOutputCheckBoxes(groupBoxPolarity, false);

            // 
            // frmWizCANPOTriggering
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(899, 665);
            Controls.Add(groupBox1);
            Controls.Add(btnCancel);
            Controls.Add(btnHelp);
            Controls.Add(btnFinish);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimumSize = new System.Drawing.Size(899, 665);
            Name = "frmWizCANPOTriggering";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "CAN Power Output Trigger Wizard";
            Load += frmWizCANPOTriggering_Load;
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            groupBoxPolarity.ResumeLayout(false);
            groupBoxPolarity.PerformLayout();
            groupBoxOutputs.ResumeLayout(false);
            groupBoxOutputs.PerformLayout();
            ((ISupportInitialize)numTimeoutMs).EndInit();
            ((ISupportInitialize)numBitCount).EndInit();
            ((ISupportInitialize)numStartBit).EndInit();
            ((ISupportInitialize)numBaseAddress).EndInit();
            ResumeLayout(false);

        }

        /// <summary>
        /// Lays out the 24 checkboxes of one column in three vertical runs of eight, naming each by
        /// its output number; enabledColumn picks the enable set or the polarity set.
        /// </summary>
        private void CreateOutputCheckBoxes(GroupBox host, bool enabledColumn)
        {
            CheckBox[] list = enabledColumn
                ? new[] { chkPO1Enabled, chkPO2Enabled, chkPO3Enabled, chkPO4Enabled, chkPO5Enabled, chkPO6Enabled, chkPO7Enabled, chkPO8Enabled,
                          chkPO9Enabled, chkPO10Enabled, chkPO11Enabled, chkPO12Enabled, chkPO13Enabled, chkPO14Enabled, chkPO15Enabled, chkPO16Enabled,
                          chkPO17Enabled, chkPO18Enabled, chkPO19Enabled, chkPO20Enabled, chkPO21Enabled, chkPO22Enabled, chkPO23Enabled, chkPO24Enabled }
                : new[] { chkPO1ActiveHigh, chkPO2ActiveHigh, chkPO3ActiveHigh, chkPO4ActiveHigh, chkPO5ActiveHigh, chkPO6ActiveHigh, chkPO7ActiveHigh, chkPO8ActiveHigh,
                          chkPO9ActiveHigh, chkPO10ActiveHigh, chkPO11ActiveHigh, chkPO12ActiveHigh, chkPO13ActiveHigh, chkPO14ActiveHigh, chkPO15ActiveHigh, chkPO16ActiveHigh,
                          chkPO17ActiveHigh, chkPO18ActiveHigh, chkPO19ActiveHigh, chkPO20ActiveHigh, chkPO21ActiveHigh, chkPO22ActiveHigh, chkPO23ActiveHigh, chkPO24ActiveHigh };

            for (int i = 0; i < list.Length; i++)
            {
                // Despite the names, row picks the horizontal run and col the vertical slot: i =
                // 10 (PO11) gives row 1, col 2, so Location (144, 104); i = 23 gives (270, 294).
                int row = i / 8;
                int col = i % 8;

                list[i].AutoSize = true;
                list[i].Location = new System.Drawing.Point(18 + (row * 126), 28 + (col * 38));
                list[i].Name = enabledColumn ? "chkPO" + (i + 1).ToString() + "Enabled" : "chkPO" + (i + 1).ToString() + "ActiveHigh";
                list[i].Size = new System.Drawing.Size(80, 19);
                // Tab order runs down each run of eight, then to the next run, matching output
                // number.
                list[i].TabIndex = i;
                // The "00" format pads to two digits (PO01 to PO24); both branches give the same
                // text, and the host group box title tells the two columns apart.
                list[i].Text = enabledColumn ? $"PO{(i + 1):00}" : $"PO{(i + 1):00}";
                list[i].UseVisualStyleBackColor = true;
                host.Controls.Add(list[i]);
            }
        }

    }
}
