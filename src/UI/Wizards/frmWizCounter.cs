using EVLAZA.Core;
using EVLAZA.HelperClasses;
using EVLAZA.PDMObjects;
using EVLAZA.UI.WizardsGeneral;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace EVLAZA.UI.Wizards
{
    public class frmWizCounter : Form
    {
        private readonly objCounter originalCounter;  // Null if creating new object
        private objCounter _editableCounter; // Used to track any changes made in this wizard
        public objCounter FinalResult { get; private set; }

        private IContainer components = null;
        private Button btnCancel;
        private Button btnFinish;
        private GroupBox groupBox1;
        private Label lblFieldInfo;
        private Label label1;
        public TextBox txtName;
        private Label label2;
        private NumericUpDown resetValueIn;
        private Label label3;
        private NumericUpDown resetWhenValueIn;

        public frmWizCounter(objCounter counter = null)
        {
            InitializeComponent();

            // Determine if Edit or New mode
            if (counter != null) // Edit
            {
                originalCounter = counter;
                // Edits go to a deep clone, so Cancel leaves the caller's counter untouched until
                // Finish copies the values back.
                this._editableCounter = originalCounter.DeepClone<objCounter>();
                this.btnFinish.Text = "Save";
            }
            else // New object creation
            {
                originalCounter = null;
                _editableCounter = new objCounter(PDMApplicationCoordinator.Instance.GetNewObjectVersion());
                int numCount = PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objCounter>().Count();
                _editableCounter.Name = "Counter" + (numCount + 1).ToString();
                this.btnFinish.Text = "Create";
            }

            lblFieldInfo.Text =
                "Reset Value: " + PropertyHelper.GetDescription<objCounter>(nameof(objCounter.ResetValue)) + Environment.NewLine + Environment.NewLine +
                "Reset When: " + PropertyHelper.GetDescription<objCounter>(nameof(objCounter.ResetWhenValue)) + Environment.NewLine + Environment.NewLine +
                "Connect the Step Up, Step Down and Reset triggers on the canvas.";

            txtName.DataBindings.Add("Text", _editableCounter, nameof(_editableCounter.Name), false, DataSourceUpdateMode.OnPropertyChanged);
            resetValueIn.DataBindings.Add("Value", _editableCounter, nameof(_editableCounter.ResetValue), false, DataSourceUpdateMode.OnPropertyChanged);
            resetWhenValueIn.DataBindings.Add("Value", _editableCounter, nameof(_editableCounter.ResetWhenValue), false, DataSourceUpdateMode.OnPropertyChanged);
        }

        private void frmWizCounter_Load(object sender, EventArgs e)
        {
            // Define right-aligned rows
            WizardLayoutHelper.PlaceRightRow(this, CurrentAutoScaleDimensions, AutoScaleDimensions,
                7, 6, 6,
                btnFinish, btnCancel);
        }

        private void btnFinish_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(_editableCounter.Name))
            {
                MessageBox.Show("Name cannot be empty.", "Validation Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Copy the fields into the existing instance rather than replacing it, so references
            // held elsewhere see the new values.
            if (originalCounter != null) //< Editing mode
            {
                originalCounter.Name = _editableCounter.Name;
                originalCounter.ResetValue = _editableCounter.ResetValue;
                originalCounter.ResetWhenValue = _editableCounter.ResetWhenValue;
                FinalResult = originalCounter;
            }
            else
            {
                FinalResult = _editableCounter;
            }

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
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
            btnCancel = new Button();
            btnFinish = new Button();
            groupBox1 = new GroupBox();
            resetWhenValueIn = new NumericUpDown();
            label3 = new Label();
            resetValueIn = new NumericUpDown();
            label2 = new Label();
            lblFieldInfo = new Label();
            label1 = new Label();
            txtName = new TextBox();
            groupBox1.SuspendLayout();
            ((ISupportInitialize)resetValueIn).BeginInit();
            ((ISupportInitialize)resetWhenValueIn).BeginInit();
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
            groupBox1.Controls.Add(resetWhenValueIn);
            groupBox1.Controls.Add(label3);
            groupBox1.Controls.Add(resetValueIn);
            groupBox1.Controls.Add(label2);
            groupBox1.Controls.Add(lblFieldInfo);
            groupBox1.Controls.Add(label1);
            groupBox1.Controls.Add(txtName);
            groupBox1.ForeColor = Color.Black;
            groupBox1.Location = new Point(12, 12);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(530, 146);
            groupBox1.TabIndex = 13;
            groupBox1.TabStop = false;
            groupBox1.Text = "Counter Settings";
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
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(6, 54);
            label2.Name = "label2";
            label2.Size = new Size(70, 15);
            label2.TabIndex = 15;
            label2.Text = "Reset Value:";
            // 
            // resetValueIn
            // 
            resetValueIn.Location = new Point(101, 51);
            resetValueIn.Maximum = new decimal(new int[] { int.MaxValue, 0, 0, 0 });
            resetValueIn.Minimum = new decimal(new int[] { int.MaxValue, 0, 0, int.MinValue });
            resetValueIn.Name = "resetValueIn";
            resetValueIn.Size = new Size(101, 23);
            resetValueIn.TabIndex = 16;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(6, 89);
            label3.Name = "label3";
            label3.Size = new Size(70, 15);
            label3.TabIndex = 17;
            label3.Text = "Reset When:";
            // 
            // resetWhenValueIn
            // 
            resetWhenValueIn.Location = new Point(101, 87);
            resetWhenValueIn.Maximum = new decimal(new int[] { int.MaxValue, 0, 0, 0 });
            resetWhenValueIn.Minimum = new decimal(new int[] { int.MaxValue, 0, 0, int.MinValue });
            resetWhenValueIn.Name = "resetWhenValueIn";
            resetWhenValueIn.Size = new Size(101, 23);
            resetWhenValueIn.TabIndex = 18;
            resetWhenValueIn.Value = new decimal(new int[] { 10, 0, 0, 0 });
            // 
            // lblFieldInfo
            // 
            lblFieldInfo.BorderStyle = BorderStyle.Fixed3D;
            lblFieldInfo.Location = new Point(211, 19);
            lblFieldInfo.Name = "lblFieldInfo";
            lblFieldInfo.Size = new Size(308, 116);
            lblFieldInfo.TabIndex = 11;
            // 
            // frmWizCounter
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(549, 203);
            Controls.Add(groupBox1);
            Controls.Add(btnCancel);
            Controls.Add(btnFinish);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            MinimumSize = new Size(549, 203);
            Name = "frmWizCounter";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Counter Wizard";
            Load += frmWizCounter_Load;
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ((ISupportInitialize)resetValueIn).EndInit();
            ((ISupportInitialize)resetWhenValueIn).EndInit();
            ResumeLayout(false);
        }
    }
}
