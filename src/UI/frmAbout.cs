using System;
using System.Windows.Forms;
using EVLAZA.HelperClasses;
using EVLAZA.Models.App;

namespace EVLAZA.UI
{
    /// <summary>
    /// Shows the program name and software version, and lets the user enter the expert mode
    /// password. ExpertModeEnabled tells the caller whether expert mode is on when the dialog closes.
    /// </summary>
    public partial class frmAbout : Form
    {
        public bool ExpertModeEnabled => ExpertModeModel.GetInstance().IsEnabled;

        public frmAbout()
        {
            InitializeComponent();
        }

        private void frmAbout_Load(object sender, EventArgs e)
        {
            lblVersion.Text = "Software version: " + ChangeLogEntry.GetSoftwareVersion();
            lblExpertState.Text = ExpertModeEnabled ? "Expert mode is enabled." : string.Empty;
        }

        private void btnEnableExpert_Click(object sender, EventArgs e)
        {
            // The model checks the password; a wrong one leaves expert mode off.
            if (ExpertModeModel.GetInstance().TryEnable(txtExpertPassword.Text))
            {
                lblExpertState.Text = "Expert mode is enabled.";
            }
            else
            {
                lblExpertState.Text = "Incorrect password.";
            }
            txtExpertPassword.Clear();
        }
    }
}
