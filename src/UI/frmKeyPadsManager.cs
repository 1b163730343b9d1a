/*
 * Shows a dialog listing the CAN keypad objects in the shared repository, sorted by name, with
 * add, remove and configure actions. Each action changes the repository through
 * PDMApplicationCoordinator and then rebuilds the list with LoadKeypads, which also resets
 * selection and button state. Adding prompts for a name until it is valid and unique across every
 * repository object, then hands it to the keypad wizard. Configuring gives the wizard a deep
 * clone, so cancelling leaves the stored keypad as it was, and an accepted result replaces the
 * original under the same ObjectID; double-clicking the list does the same as Configure.
 */
using Microsoft.VisualBasic;
using EVLAZA.Core;
using EVLAZA.PDMObjects;
using EVLAZA.UI.Wizards;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace EVLAZA.UI
{
    public partial class frmKeyPadsManager : Form
    {
        /// <summary>
        /// Upper limit on keypad name length, checked in btnAddKeypad_Click and shown in its
        /// prompt.
        /// </summary>
        private const int MAX_NAME_LEN = 17;

        public frmKeyPadsManager()
        {
            InitializeComponent();
            LoadKeypads();
        }

        /// <summary>
        /// Setting SelectedIndex to 0 raises SelectedIndexChanged, which also updates the buttons,
        /// and the two lines at the end cover an empty list, where no selection event occurs.
        /// </summary>
        private void LoadKeypads()
        {
            lstKeypads.Items.Clear();
            var keypads = PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objCANKeyPad>()
                .OrderBy(k => k.Name)
                .ToList();

            foreach (var k in keypads)
            {
                lstKeypads.Items.Add(k);
            }

            // DisplayMember makes the list show each keypad's Name rather than its ToString text.
            lstKeypads.DisplayMember = "Name";
            if (lstKeypads.Items.Count > 0)
                lstKeypads.SelectedIndex = 0;

            btnRemoveKeypad.Enabled = lstKeypads.Items.Count > 0;
            btnConfigureKeypad.Enabled = lstKeypads.Items.Count > 0;
        }

        /// <summary>
        /// The suggested name takes the tick count modulo 10000, so it is "KP" followed by 0 to
        /// 9999, for example ticks ending in 41234 give "KP1234".
        /// </summary>
        private void btnAddKeypad_Click(object sender, EventArgs e)
        {
            // Default name - ticks modulo to keep it short.
            string defaultName = "KP" + (DateTime.Now.Ticks % 10000).ToString();

            // Get name with validation
            string newName;
            // Each retry prompts again with the generated default, not the rejected text; InputBox
            // returns an empty string on Cancel, so cancelling and a blank entry both leave the
            // method.
            while (true)
            {
                newName = Interaction.InputBox(
                    $"Enter a name for the new keypad (max {MAX_NAME_LEN} characters, no special characters):",
                    "Set Keypad Name", defaultName);

                if (string.IsNullOrWhiteSpace(newName))
                {
                    MessageBox.Show("Keypad creation cancelled (no name entered).", "Cancelled",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                if (newName.Length > MAX_NAME_LEN)
                {
                    MessageBox.Show($"The name must be {MAX_NAME_LEN} characters or fewer.", "Invalid Name",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    continue;
                }

                // Only ASCII letters, digits and underscores are allowed, and the + requires at
                // least one character.
                var nameRegEx = new Regex(@"^[a-zA-Z0-9_]+$");
                if (!nameRegEx.IsMatch(newName))
                {
                    MessageBox.Show("Name can only contain letters, numbers, and underscores.", "Invalid Name",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    continue;
                }

                var allSystemObjects = PDMApplicationCoordinator.Instance.Repository.GetAll();
                // The name is compared without regard to case against every repository object, not
                // only keypads, so "kp12" clashes with an existing "KP12".
                var exists = allSystemObjects.Any(obj => obj.Name.Equals(newName, StringComparison.OrdinalIgnoreCase));
                if (!exists)
                {
                    break;
                }

                MessageBox.Show("An object with that name already exists. Please choose a different name.", "Duplicate Name",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            // Open wizard in Add mode
            using (frmWizCANKeyPad wizard = new frmWizCANKeyPad(null, newName))
            {
                wizard.ShowDialog();

                // A wizard that is cancelled, or that returns no keypad, adds nothing; the list is
                // reloaded in every case.
                if (wizard.DialogResult == DialogResult.OK)
                {
                    var newKeypad = wizard.GetConfiguredKeyPad();
                    if (newKeypad != null)
                    {
                        // Add to the system
                        PDMApplicationCoordinator.Instance.AddObjectToSystem(newKeypad);
                        AppLogger.LogInformation($"Keypad created successfully: {newKeypad.Name}");
                        AppLogger.LogInformation($"Keypad Name: {newKeypad.Name}");
                        AppLogger.LogInformation($"Keypad ID: {newKeypad.ObjectID}");
                        AppLogger.LogInformation($"Keypad Buttons: {newKeypad.Buttons.Count}");
                        AppLogger.LogInformation($"Keypad Store Button States: {newKeypad.StoreButtonStates}");
                        AppLogger.LogInformation($"Keypad Button 1 Name: {newKeypad.Buttons[0].Name}");
                        AppLogger.LogInformation($"Keypad Button 1 ID: {newKeypad.Buttons[0].ObjectID}");
                    }
                    else
                    {
                        MessageBox.Show("Failed to create keypad. Please try again.", "Error",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }

            // Reload keypad list to include newly added keypad.
            LoadKeypads();
        }

        /// <summary>
        /// The keypad is detached from the list and the buttons disabled before any repository
        /// removal, and its buttons are removed from the repository before the keypad itself.
        /// </summary>
        private void btnRemoveKeypad_Click(object sender, EventArgs e)
        {
            var keypad = lstKeypads.SelectedItem as objCANKeyPad;
            if (keypad == null) return;

            var result = MessageBox.Show($"Are you sure you want to remove keypad '{keypad.Name}'?",
                "Confirm Removal", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (result == DialogResult.Yes)
            {
                // Clear selection FIRST so the form isn't bound to the item we're about to remove
                lstKeypads.SelectedIndex = -1;
                lstKeypads.Items.Remove(keypad);

                btnRemoveKeypad.Enabled = false;
                btnConfigureKeypad.Enabled = false;

                // Remove keypad and its buttons from the main registry
                foreach (var btn in keypad.Buttons.ToList())
                {
                    // The loop runs over a ToList copy, so changes to keypad.Buttons during
                    // removal do not affect it.
                    PDMApplicationCoordinator.Instance.RemoveObjectFromSystemById(btn.ObjectID);
                }
                PDMApplicationCoordinator.Instance.RemoveObjectFromSystemById(keypad.ObjectID);

                // Defer the refresh to the UI thread message loop
                BeginInvoke(new Action(() => {
                    // BeginInvoke runs this after the handler returns; the main window is found
                    // under the name "MainFormVisualDesigner", and if it is not open or is not a
                    // MainForm the refresh is skipped.
                    LoadKeypads();
                    var mainForm = Application.OpenForms["MainFormVisualDesigner"] as MainForm;
                    mainForm?.RefreshDisplay();
                }));
            }
        }

        /// <summary>
        /// The wizard edits a deep clone, so the stored keypad changes only when an accepted result
        /// replaces it below.
        /// </summary>
        private void btnConfigureKeypad_Click(object sender, EventArgs e)
        {
            var keypad = lstKeypads.SelectedItem as objCANKeyPad;
            if (keypad != null)
            {
                using (frmWizCANKeyPad wizard = new frmWizCANKeyPad(keypad.DeepClone<objCANKeyPad>(), ""))
                {
                    wizard.ShowDialog();

                    if (wizard.DialogResult == DialogResult.OK)
                    {
                        var conf = wizard.GetConfiguredKeyPad();
                        if (conf != null)
                        {
                            // The original is removed before the edited copy is added, and the
                            // copy takes the original's ObjectID so the replacement keeps the same
                            // identifier.
                            PDMApplicationCoordinator.Instance.RemoveObjectFromSystemById(keypad.ObjectID);

                            conf.ObjectID = keypad.ObjectID;
                            PDMApplicationCoordinator.Instance.AddObjectToSystem(conf);

                            LoadKeypads();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Remove and Configure are enabled only while a keypad is selected.
        /// </summary>
        private void lstKeypads_SelectedIndexChanged(object sender, EventArgs e)
        {
            btnRemoveKeypad.Enabled = (lstKeypads.SelectedItem != null);
            btnConfigureKeypad.Enabled = (lstKeypads.SelectedItem != null);
        }

        private void btnClose_Click_1(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The current selection is opened, not the item under the pointer, and the edit follows
        /// the same clone, remove and re-add steps as btnConfigureKeypad_Click.
        /// </summary>
        private void lstKeypads_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            var keypad = lstKeypads.SelectedItem as objCANKeyPad;
            if (keypad != null)
            {
                using (frmWizCANKeyPad wizard = new frmWizCANKeyPad(keypad.DeepClone<objCANKeyPad>(), ""))
                {
                    wizard.ShowDialog();

                    if (wizard.DialogResult == DialogResult.OK)
                    {
                        var conf = wizard.GetConfiguredKeyPad();
                        if (conf != null)
                        {
                            PDMApplicationCoordinator.Instance.RemoveObjectFromSystemById(keypad.ObjectID);

                            conf.ObjectID = keypad.ObjectID;
                            PDMApplicationCoordinator.Instance.AddObjectToSystem(conf);

                            LoadKeypads();
                        }
                    }
                }
            }
        }

        private void frmKeyPadsManager_Load(object sender, EventArgs e)
        {

        }
    }
}
