using System.Windows.Forms;

namespace EVLAZA.UI.Component.PortScan
{
    /// <summary>
    /// Window for the port scan, made by MainForm.CreatePortScanForm.
    /// </summary>
    public class PortScanForm : Form
    {
        public PortScanForm()
        {
            Text = "Port Scan";
            StartPosition = FormStartPosition.CenterParent;
        }
    }
}
