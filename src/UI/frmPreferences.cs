/*
 * Edits one saved setting, the default project folder: the constructor loads it into the text box
 * and shows the folder the dialogs would use now. Browse and Clear change only the text box, OK
 * checks and saves it, and Cancel discards it.
 */
using System;
using System.IO;
using System.Windows.Forms;
using EVLAZA.HelperClasses;

namespace EVLAZA.UI
{
    /// <summary>
    /// Sets the Default Project Folder that the open and save dialogs start in (see
    /// ProjectFolderHelper). A blank folder clears the setting, so the dialogs fall back to the
    /// Examples folder.
    /// </summary>
    public partial class frmPreferences : Form
    {
        public frmPreferences()
        {
            InitializeComponent();
            txtProjectFolder.Text = Properties.Settings.Default.DefaultProjectFolder;
            // The label is filled only here, so edits in the text box do not change it until the
            // form is opened again.
            UpdateEffectiveFolder();
        }

        private void UpdateEffectiveFolder()
        {
            lblEffectiveFolder.Text = "Dialogs currently open in: " + ProjectFolderHelper.GetDefault();
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (var dlg = new FolderBrowserDialog())
            {
                dlg.Description = "Choose the default project folder";
                // An empty box starts the browser at the folder the dialogs use now instead of at
                // a blank path.
                dlg.SelectedPath = string.IsNullOrWhiteSpace(txtProjectFolder.Text)
                    ? ProjectFolderHelper.GetDefault()
                    : txtProjectFolder.Text;

                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    txtProjectFolder.Text = dlg.SelectedPath;
                }
            }
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            txtProjectFolder.Text = string.Empty;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            string folder = txtProjectFolder.Text.Trim();

            // Text that is only spaces trims to empty, skips the existence check and is saved,
            // which clears the setting. A missing folder keeps the form open with nothing saved.
            if (folder.Length > 0 && !Directory.Exists(folder))
            {
                MessageBox.Show("The folder does not exist:\n" + folder, "Default Project Folder",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            Properties.Settings.Default.DefaultProjectFolder = folder;
            Properties.Settings.Default.Save();

            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
