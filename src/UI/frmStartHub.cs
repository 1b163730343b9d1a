using EVLAZA.Comms;
using EVLAZA.Core;
using EVLAZA.HelperClasses;
using System;
using System.Windows.Forms;

namespace EVLAZA.UI
{
    /// <summary>
    /// Start hub: a new blank offline design, an existing design, or one of the PDMs the port
    /// scan finds. Closing it with the window's X leaves ChosenAction at None.
    /// </summary>
    public partial class frmStartHub : Form
    {
        /// <summary>
        /// The choice the user made before the hub closed.
        /// </summary>
        public StartHubAction ChosenAction { get; private set; } = StartHubAction.None;

        /// <summary>
        /// The design file loaded for OpenExisting; null otherwise.
        /// </summary>
        public string SelectedPath { get; private set; }

        /// <summary>
        /// Raised with the PDM the user picked from the scanned list.
        /// </summary>
        public event EventHandler<DeviceInformationModel> PortSelected;

        public frmStartHub()
        {
            InitializeComponent();
            CheckingPort(null);
        }

        /// <summary>
        /// The hub with only the list of PDMs, for connecting from offline.
        /// </summary>
        public static frmStartHub CreateConnectionOnlyDialog()
        {
            frmStartHub form = new frmStartHub();
            form.Text = "Connect to PDM";
            form.pnlChoices.Visible = false;
            return form;
        }

        public void AddDevice(DeviceInformationModel device)
        {
            ListViewItem item = new ListViewItem(new[] { device.Port, device.ProductName, device.ModelName, device.Version.ToString() });
            item.Tag = device;
            lvDevices.Items.Add(item);
            if (lvDevices.SelectedItems.Count == 0)
            {
                item.Selected = true;
            }
        }

        public void RemoveDevice(DeviceInformationModel device)
        {
            foreach (ListViewItem item in lvDevices.Items)
            {
                if (item.Tag == device)
                {
                    lvDevices.Items.Remove(item);
                    break;
                }
            }
        }

        /// <summary>
        /// Shows the port being probed; null clears the indicator.
        /// </summary>
        public void CheckingPort(string port)
        {
            lblStatus.Text = port == null ? "Scanning for PDMs..." : "Checking " + port + "...";
        }

        private void btnNewBlank_Click(object sender, EventArgs e)
        {
            ChosenAction = StartHubAction.NewBlankOfflineMode;
            Close();
        }

        private void btnOpenExisting_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "ApexPDM Project Files (*.pdmproj)|*.pdmproj";
                dialog.Title = "Load Existing Project";
                ProjectFolderHelper.ApplyDefaultStartFolder(dialog);

                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                if (PDMApplicationCoordinator.Instance.LoadConfiguration(dialog.FileName))
                {
                    SelectedPath = dialog.FileName;
                    ChosenAction = StartHubAction.OpenExisting;
                    Close();
                }
                else
                {
                    MessageBox.Show("Error loading project.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void btnConnect_Click(object sender, EventArgs e)
        {
            if (lvDevices.SelectedItems.Count == 0)
            {
                return;
            }

            ChosenAction = StartHubAction.ConnectToPDM;
            PortSelected?.Invoke(this, (DeviceInformationModel)lvDevices.SelectedItems[0].Tag);
        }

        private void lvDevices_SelectedIndexChanged(object sender, EventArgs e)
        {
            btnConnect.Enabled = lvDevices.SelectedItems.Count > 0;
        }
    }
}
