using EVLAZA.Core;
using EVLAZA.HelperClasses;
using EVLAZA.PDMObjects;
using EVLAZA.UI.WizardsGeneral;


namespace EVLAZA.UI.Wizards
{
    /// <summary>
    /// Wizard form for creating and editing constants.
    /// Supports both creation and editing workflows.
    /// </summary>
    public partial class frmWizConstant : Form
    {
        private readonly objConstant originalConstant;
        private objConstant editableConstant;
        private ToolTip toolTip;

        public objConstant FinalResult { get; private set; }

        public frmWizConstant(objConstant existingConstant = null)
        {
            InitializeComponent();
            if (existingConstant != null)
            {
                // === EDIT MODE ===
                originalConstant = existingConstant;
                editableConstant = DeepClone(existingConstant); // Work on a copy
                btnFinish.Text = "Save";
                Text = "Edit Constant";
            }
            else
            {
                // === CREATE MODE ===
                originalConstant = null;

                editableConstant = new objConstant(
                    PDMApplicationCoordinator.Instance.GetNewObjectVersion());
                int existingCount = PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objConstant>().Count();
                editableConstant.Name = $"Constant_{existingCount + 1}";
                btnFinish.Text = "Create";
                Text = "Create Constant";
            }

            // --- Initialize Controls ---
            txtName.Text = editableConstant.Name;
            numValue.Value = (decimal)editableConstant.ConstantValue;

            // --- Shortcut ---
            numValue.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                {
                    e.SuppressKeyPress = true;
                    btnFinish.PerformClick();
                }
            };

            // --- Initialize Tooltip ---
            toolTip = new ToolTip
            {
                AutoPopDelay = 5000,
                InitialDelay = 500,
                ReshowDelay = 500,
                ShowAlways = true
            };
            toolTip.SetToolTip(txtName, PropertyHelper.GetDescription<objConstant>(nameof(editableConstant.Name)));
            toolTip.SetToolTip(numValue, "The value of this constant. 1=TRUE, 0=FALSE but can be a float i.e. 3.78");
        }

        private objConstant DeepClone(objConstant source)
        {
            return new objConstant(PDMApplicationCoordinator.Instance.GetNewObjectVersion())
            {
                Name = source.Name,
                ConstantValue = source.ConstantValue,
                Description = source.Description
            };
        }

        private void ApplyChanges(objConstant source, objConstant target)
        {
            target.Name = source.Name;
            target.ConstantValue = source.ConstantValue;
            target.Description = source.Description;
        }

        private void btnFinish_Click(object sender, EventArgs e)
        {
            editableConstant.Name = txtName.Text.Trim();
            editableConstant.ConstantValue = (float)numValue.Value;

            if (string.IsNullOrWhiteSpace(editableConstant.Name))
            {
                MessageBox.Show("Name cannot be empty.", "Validation Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // --- Apply changes to original if editing ---
            if (originalConstant != null)
            {
                ApplyChanges(editableConstant, originalConstant);
                FinalResult = originalConstant; // Return original object with updates
            }
            else
            {
                FinalResult = editableConstant; // Return new object
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // FinalResult stays null on cancel.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void frmWizConstant_Load(object sender, EventArgs e)
        {
            WizardLayoutHelper.PlaceRightRow(
                this,
                this.CurrentAutoScaleDimensions,
                this.AutoScaleDimensions,
                12, // right margin
                12, // bottom margin
                6, // space between buttons
                btnFinish, btnCancel
            );
            BeginInvoke((MethodInvoker)(() =>
            {
                this.numValue.Focus();
                this.numValue.Select(0, this.numValue.Text.Length);
            }));
        }
    }
}
