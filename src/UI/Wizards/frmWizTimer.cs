/*
 * Shows a dialog that creates a new timer or edits an existing one. All edits go to a working copy
 * whose name, mode and reset time are bound two-way to the controls. Finish copies those three
 * values back onto the passed-in timer when editing, then exposes the copy as FinalResult. Cancel
 * closes with DialogResult.Cancel and leaves FinalResult unset. The constructor must call
 * InitializeComponent before adding bindings, because the bindings refer to the controls it
 * creates.
 */
using EVLAZA.Core;
using EVLAZA.HelperClasses;
using EVLAZA.PDMObjects;
using EVLAZA.UI.WizardsGeneral;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace EVLAZA.UI.Wizards
{
    public class frmWizTimer : Form
    {
        private readonly objTimer originalTimer;  // Null if creating new object
        private objTimer _editableTimer; // Used to track any changes made in this wizard
        /// <summary>
        /// Stays null unless Finish was clicked. When editing, it holds the clone, which by then
        /// carries the same three values as the original.
        /// </summary>
        public objTimer FinalResult { get; private set; }

        private IContainer components = null;
        private Button btnCancel;
        private Button btnFinish;
        private GroupBox groupBox1;
        private Label lblFieldInfo;
        private TextBox txtResetWhenValue;
        private Label label3;
        private TextBox txtResetValue;
        private Label label4;
        private Label label1;
        public TextBox txtName;
        private ComboBox cmbMode;
        private Label label2;
        private NumericUpDown resetTimeMsIn;
        private Button btnHelp;

        public frmWizTimer(objTimer timer = null)
        {
            InitializeComponent();

            // Determine if Edit or New mode
            if (timer != null) // Edit
            {
                originalTimer = timer;
                // Working on a clone means Cancel leaves the caller's timer untouched.
                this._editableTimer = originalTimer.DeepClone<objTimer>(); //< Clone versus deep copy, inherited members.
                this.btnFinish.Text = "Save";
            }
            else // New object creation
            {
                originalTimer = null;
                _editableTimer = new objTimer(PDMApplicationCoordinator.Instance.GetNewObjectVersion());
                int numCount = PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objTimer>().Count();
                // The default name counts existing timers. For example, with 2 timers in the
                // repository the new one is named "Timer3".
                _editableTimer.Name = "Timer" + (numCount + 1).ToString();
                this.btnFinish.Text = "Create";

            }

            // The list holds the enum values themselves, so SelectedItem can bind straight to Mode
            // without conversion.
            cmbMode.DataSource = Enum.GetValues(typeof(objTimer.TimerMode));

            // OnPropertyChanged writes every keystroke into the clone immediately.
            txtName.DataBindings.Add("Text", _editableTimer, nameof(_editableTimer.Name), false, DataSourceUpdateMode.OnPropertyChanged);
            cmbMode.DataBindings.Add("SelectedItem", _editableTimer, nameof(_editableTimer.Mode), false, DataSourceUpdateMode.OnPropertyChanged);
            // Mono raises no change event for SelectedItem, so the pick is written on SelectedIndexChanged.
            cmbMode.SelectedIndexChanged += (_, _) => cmbMode.DataBindings["SelectedItem"].WriteValue();
            // This binding replaces the designer's default of 3000 with the timer's own value. The
            // control's Minimum and Increment are both 5.
            resetTimeMsIn.DataBindings.Add("Value", _editableTimer, nameof(_editableTimer.ResetTimeMs), false, DataSourceUpdateMode.OnPropertyChanged);
        }

        /// <summary>
        /// Opens the wizard to create a new timer.
        /// </summary>
        public frmWizTimer() : this(null)
        {
        }

        private void frmWizTimer_Load(object sender, EventArgs e)
        {
            // Define right-aligned rows
            WizardLayoutHelper.PlaceRightRow(this, CurrentAutoScaleDimensions, AutoScaleDimensions,
                7, 6, 6,
                btnHelp, btnFinish, btnCancel);
        }

        private void label4_Click(object sender, EventArgs e)
        {

        }

        private void btnFinish_Click(object sender, EventArgs e)
        {
            // Values are copied into the existing object rather than replacing it, so any holder
            // of the original sees the change.
            if(originalTimer != null) //< Editing mode
            {
                originalTimer.Mode = _editableTimer.Mode;
                originalTimer.ResetTimeMs = _editableTimer.ResetTimeMs;
                originalTimer.Name = _editableTimer.Name;
            }

            FinalResult = _editableTimer;

            this.DialogResult = DialogResult.OK;
            this.Close();
        }


        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            CHMLauncher.OpenHelpByID(this, 41);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and positions the controls and wires the button, label and Load handlers. txtName
        /// accepts at most 17 characters.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmWizTimer));
            btnCancel = new Button();
            btnFinish = new Button();
            groupBox1 = new GroupBox();
            resetTimeMsIn = new NumericUpDown();
            label2 = new Label();
            cmbMode = new ComboBox();
            lblFieldInfo = new Label();
            label4 = new Label();
            label1 = new Label();
            txtName = new TextBox();
            btnHelp = new Button();
            groupBox1.SuspendLayout();
            ((ISupportInitialize)resetTimeMsIn).BeginInit();
            SuspendLayout();
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.Location = new Point(467, 164);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 33);
            btnCancel.TabIndex = 12;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // btnFinish
            // 
            btnFinish.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnFinish.Location = new Point(386, 164);
            btnFinish.Name = "btnFinish";
            btnFinish.Size = new Size(75, 33);
            btnFinish.TabIndex = 11;
            btnFinish.Text = "Finish";
            btnFinish.UseVisualStyleBackColor = true;
            btnFinish.Click += btnFinish_Click;
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(resetTimeMsIn);
            groupBox1.Controls.Add(label2);
            groupBox1.Controls.Add(cmbMode);
            groupBox1.Controls.Add(lblFieldInfo);
            groupBox1.Controls.Add(label4);
            groupBox1.Controls.Add(label1);
            groupBox1.Controls.Add(txtName);
            groupBox1.ForeColor = Color.Black;
            groupBox1.Location = new Point(12, 12);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(530, 146);
            groupBox1.TabIndex = 13;
            groupBox1.TabStop = false;
            groupBox1.Text = "Timer Settings";
            // 
            // resetTimeMsIn
            // 
            resetTimeMsIn.Increment = new decimal(new int[] { 5, 0, 0, 0 });
            resetTimeMsIn.Location = new Point(101, 87);
            resetTimeMsIn.Maximum = new decimal(new int[] { 268435455, 1042612833, 542101086, 0 });
            resetTimeMsIn.Minimum = new decimal(new int[] { 5, 0, 0, 0 });
            resetTimeMsIn.Name = "resetTimeMsIn";
            resetTimeMsIn.Size = new Size(101, 23);
            resetTimeMsIn.TabIndex = 16;
            resetTimeMsIn.Value = new decimal(new int[] { 3000, 0, 0, 0 });
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(29, 54);
            label2.Name = "label2";
            label2.Size = new Size(41, 15);
            label2.TabIndex = 15;
            label2.Text = "Mode:";
            // 
            // cmbMode
            // 
            cmbMode.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbMode.FormattingEnabled = true;
            cmbMode.Location = new Point(76, 51);
            cmbMode.Name = "cmbMode";
            cmbMode.Size = new Size(126, 23);
            cmbMode.TabIndex = 14;
            // 
            // lblFieldInfo
            // 
            lblFieldInfo.BorderStyle = BorderStyle.Fixed3D;
            lblFieldInfo.Location = new Point(211, 19);
            lblFieldInfo.Name = "lblFieldInfo";
            lblFieldInfo.Size = new Size(308, 116);
            lblFieldInfo.TabIndex = 11;
            lblFieldInfo.Text = resources.GetString("lblFieldInfo.Text");
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new Point(6, 89);
            label4.Name = "label4";
            label4.Size = new Size(96, 15);
            label4.TabIndex = 1;
            label4.Text = "Reset Time (mS):";
            label4.Click += label4_Click;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(28, 22);
            label1.Name = "label1";
            label1.Size = new Size(42, 15);
            label1.TabIndex = 1;
            label1.Text = "Name:";
            // 
            // txtName
            // 
            txtName.Location = new Point(76, 19);
            txtName.MaxLength = 17;
            txtName.Name = "txtName";
            txtName.Size = new Size(126, 23);
            txtName.TabIndex = 0;
            // 
            // btnHelp
            // 
            btnHelp.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnHelp.Location = new Point(305, 164);
            btnHelp.Name = "btnHelp";
            btnHelp.Size = new Size(75, 33);
            btnHelp.TabIndex = 11;
            btnHelp.Text = "Help";
            btnHelp.UseVisualStyleBackColor = true;
            btnHelp.Click += btnHelp_Click;
            // 
            // frmWizTimer
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(549, 203);
            Controls.Add(groupBox1);
            Controls.Add(btnCancel);
            Controls.Add(btnHelp);
            Controls.Add(btnFinish);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            MinimumSize = new Size(549, 203);
            Name = "frmWizTimer";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Timer Wizard";
            Load += frmWizTimer_Load;
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ((ISupportInitialize)resetTimeMsIn).EndInit();
            ResumeLayout(false);
        }
    }
}
