/*
 * Sends a storage-stats request when the button is clicked and shows the returned pool summaries
 * in the text box, with one blank line after each pool. The handler for the comm service's update
 * event is attached on each click and detached when the form closes.
 */
using EVLAZA.Comms.Messages.Models;
using EVLAZA.Comms.Messages.Sys;
using EVLAZA.Core;
using System.Text;

namespace EVLAZA.UI
{
    public partial class frmExpertStorageStats : Form
    {
        public frmExpertStorageStats()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            PDMApplicationCoordinator.Instance.CommService.ProtocolService.SendMessageFrame(new GetStorageStatsRequest());
            PDMApplicationCoordinator.Instance.CommService.PDMStorageStatsUpdate -= Instance_PDMStorageStatsUpdated;
            // Removing before adding keeps a single subscription however often the button is
            // clicked, so each update is shown once.
            PDMApplicationCoordinator.Instance.CommService.PDMStorageStatsUpdate += Instance_PDMStorageStatsUpdated;
        }

        private void Instance_PDMStorageStatsUpdated(object? sender, PoolSummary[] e)
        {
            DisplayPoolStats(e);
        }

        private void DisplayPoolStats(PoolSummary[] pools)
        {
            
            StringBuilder sb = new StringBuilder();

            foreach (var pool in pools)
            {
                sb.AppendLine(pool.ToString());
                sb.AppendLine();
            }

            // Thread safe GUI update
            this.Invoke(() => textBox1.Text = sb.ToString());
        }



        private void StorageStats_FormClosing(object sender, FormClosingEventArgs e)
        {
            PDMApplicationCoordinator.Instance.CommService.PDMStorageStatsUpdate -= Instance_PDMStorageStatsUpdated;
        }
    }
}
