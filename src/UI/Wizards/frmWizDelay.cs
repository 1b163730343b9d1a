/*
 * Shows a dialog that either creates a new delay object or edits an existing one. The constructor
 * fills a working copy and the controls from it. The finish button writes the control values back
 * into that copy and checks the name. In edit mode it then copies the fields onto the original
 * object, which becomes FinalResult. In create mode the working copy itself becomes FinalResult.
 * FinalResult is set only on a successful finish, so after Cancel or closing the window it stays
 * null.
 */
using EVLAZA.Core;
using EVLAZA.HelperClasses;
using EVLAZA.PDMObjects;
using EVLAZA.UI.Wizards;
using EVLAZA.UI.WizardsGeneral;


namespace EVLAZA.UI.Wizards
{
    /// <summary>
    /// Wizard form for creating and editing delay modules.
    /// Supports both creation and editing workflows.
    /// </summary>
    public partial class frmWizDelay : Form
    {
        /// <summary>
        /// Null marks create mode, and btnFinish_Click uses that to choose which object to return.
        /// </summary>
        private readonly objDelay originalDelay; 
        private objDelay editableDelay;
        private ToolTip toolTip;

        public objDelay FinalResult { get; private set; }

        public frmWizDelay(objDelay existingDelay = null)
        {
            InitializeComponent();
            if (existingDelay != null)
            {
                // === EDIT MODE ===
                originalDelay = existingDelay;
                // The copy gets a fresh version from the coordinator. Only Name, DelayTimeMs and
                // Description ever reach the original, through ApplyChanges, so cancelling leaves
                // the original untouched.
                editableDelay = DeepClone(existingDelay); // Work on a copy
                btnFinish.Text = "Save";
                Text = "Edit Delay Module";
            }
            else
            {
                // === CREATE MODE ===
                originalDelay = null;

                editableDelay = new objDelay(
                    PDMApplicationCoordinator.Instance.GetNewObjectVersion());
                // The default name counts the delay objects already in the repository. With 3
                // existing, the new one is named "Delay_4".
                int existingCount = PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objDelay>().Count();
                editableDelay.Name = $"Delay_{existingCount + 1 }";
                editableDelay.DelayTimeMs = 1000;
                btnFinish.Text = "Create";
                Text = "Create Delay Module";
            }

            // --- Initialize Controls ---
            txtName.Text = editableDelay.Name;
            // NumericUpDown throws if Value lies outside its range. The designer sets that range
            // to 0..600000, so DelayTimeMs must fall within it.
            numDelayTime.Value = editableDelay.DelayTimeMs;

            // --- Shortcut ---
            numDelayTime.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                {
                    // Suppressing the key press stops Enter from being handled by the control.
                    // PerformClick then runs the same validation as a mouse click.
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
            toolTip.SetToolTip(txtName, PropertyHelper.GetDescription<objDelay>(nameof(editableDelay.Name)));
            toolTip.SetToolTip(numDelayTime, PropertyHelper.GetDescription<objDelay>(nameof(editableDelay.DelayTimeMs)));
        }

        private objDelay DeepClone(objDelay source)
        {
            return new objDelay(PDMApplicationCoordinator.Instance.GetNewObjectVersion())
            {
                Name = source.Name,
                DelayTimeMs = source.DelayTimeMs,
                Description = source.Description
            };
        }

        private void ApplyChanges(objDelay source, objDelay target)
        {
            target.Name = source.Name;
            target.DelayTimeMs = source.DelayTimeMs;
            target.Description = source.Description;
        }

        private void btnFinish_Click(object sender, EventArgs e)
        {
            // The name is trimmed before the check below, so a name of only spaces is rejected.
            // The delay value has no decimal places, so the int cast keeps it intact.
            editableDelay.Name = txtName.Text.Trim();
            editableDelay.DelayTimeMs = (int)numDelayTime.Value;

            if (string.IsNullOrWhiteSpace(editableDelay.Name))
            {
                MessageBox.Show("Name cannot be empty.", "Validation Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Returning keeps the dialog open. The working copy already holds the typed
                // values, but the original is not yet changed.
                return;
            }

            // --- Apply changes to original if editing ---
            if (originalDelay != null)
            {
                // The caller gets back the same object reference it passed in, now updated.
                ApplyChanges(editableDelay, originalDelay);
                FinalResult = originalDelay; // Return original object with updates
            }
            else
            {
                FinalResult = editableDelay; // Return new object
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void frmWizDelay_Load(object sender, EventArgs e)
        {
            WizardLayoutHelper.PlaceRightRow(
                this, // your form
                this.CurrentAutoScaleDimensions,
                this.AutoScaleDimensions,
                12, // right margin
                12, // bottom margin
                6, // space between buttons
                btnHelp, btnFinish, btnCancel
            );
            // BeginInvoke queues the focus and select-all to run after Load returns, so they apply
            // to the shown form.
            BeginInvoke((MethodInvoker)(() =>
            {
                this.numDelayTime.Focus();                       // keyboard focus
                this.numDelayTime.Select(0, this.numDelayTime.Text.Length); // highlight entire text
            }));
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            CHMLauncher.OpenHelpByID(this, CHMItems.EditDelay);
        }
    }
}
