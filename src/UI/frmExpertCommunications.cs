/*
 * Lists the protocol service's device channels, writes sent and received frames as text into the
 * output box, and shows cached device information on demand. Load takes the shared ProtocolService
 * from the application coordinator, fills the combo box and hooks the frame events. The handlers
 * pass their text to the UI thread before touching controls. The info button reads the
 * repository's DeviceInfo and sends no request, while the Clear DB button sends a factory reset
 * request.
 */
using EVLAZA.Comms;
using EVLAZA.Comms.Channels;
using EVLAZA.Comms.Messages;
using EVLAZA.Comms.Messages.Sys;
using EVLAZA.Core;

namespace EVLAZA.UI
{
    public partial class frmExpertCommunications : Form
    {
        /// <summary>
        /// Null until Load runs; the closing lambda also relies on it being set by then.
        /// </summary>
        ProtocolService? ps;
        List<IDeviceChannel> availableDevices = new List<IDeviceChannel>();

        public frmExpertCommunications()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Takes the device list once, when the form loads. Handlers are attached to the shared
        /// service here and taken off when the form closes.
        /// </summary>
        private void frmCommunications_Load(object sender, EventArgs e)
        {
            ps = PDMApplicationCoordinator.Instance.CommService.ProtocolService;
            availableDevices = ps.GetDevices();
            comboDevices.Items.Clear();

            foreach (var device in availableDevices)
            {
                // Only DeviceId goes into the combo, in the same order as availableDevices, so a
                // combo index can be matched back to its channel.
                comboDevices.Items.Add(device.DeviceId);
                Log("Found device: " + device.DeviceId);
            }

            if (comboDevices.Items.Count > 0)
            {
                comboDevices.SelectedIndex = 0;
            }

            ps.MessageFrameReceived += Ps_MessageFrameReceived;
            ps.MessageFrameSent += Ps_MessageFrameSent;
            // A closed form's handlers would throw on each frame and keep the service's later
            // handlers (a form opened again) from running.
            FormClosed += (s, a) => { ps.MessageFrameReceived -= Ps_MessageFrameReceived; ps.MessageFrameSent -= Ps_MessageFrameSent; };

        }

        private void Ps_MessageFrameSent(object sender, EVLAZA.Comms.Messages.MessageFrame f) => Log("SENT: " + f.GetType().Name);

        private void Ps_MessageFrameReceived(object sender, EVLAZA.Comms.Messages.MessageFrame frame)
        {
            // Only GetPDMInfoResponse frames are written out; every other received frame is
            // dropped here. Invoke blocks the raising thread until the UI thread has appended the
            // line.
            if(frame is GetPDMInfoResponse resp)
            {
                var line = $"Product: {resp.productName}, Model: {resp.modelName}, " +
                          $"Version: {resp.version}, FW: {resp.PDMFwVersion}";

                Invoke(() => txtOutput.AppendText(line + Environment.NewLine));
            }
            
        }

        private void Log(string message)
        {
            // Log runs on the UI thread from Load but may run on another thread from
            // Ps_MessageFrameSent, so it checks InvokeRequired.
            if (txtOutput.InvokeRequired)
            {
                txtOutput.Invoke(() =>
                    txtOutput.AppendText("[LOG] " + message + Environment.NewLine));
            }
            else
            {
                txtOutput.AppendText("[LOG] " + message + Environment.NewLine);
            }
        }

        private void btnConnect_Click(object sender, EventArgs e)
        {
        }

        private void DisplayPDMInfoBtn_Click(object sender, EventArgs e)
        {
            DeviceInformationModel PDMInfo = PDMApplicationCoordinator.Instance.Repository.DeviceInfo;
            if(PDMInfo != null)
            {
                modelNameTB.Text = PDMInfo.ModelName;
                productNameTB.Text = PDMInfo.ProductName;
                FWVersionTB.Text = PDMInfo.FWVersion;
                DEFVersionTB.Text = PDMInfo.Version.ToString();
                UUID_TB.Text = PDMInfo.UUID;
                // Used bytes are total times percent divided by 100, e.g. 20000 total at 35
                // percent gives "7000 / 20000 Bytes Used".
                totalMallocMemoryTB.Text = ((PDMInfo.TotalMallocMemory * PDMInfo.PercUsedMallocMemory)/100).ToString() + " / " + PDMInfo.TotalMallocMemory.ToString() + " Bytes Used";
                totalUTaskerMemoryTB.Text = ((PDMInfo.TotalUtaskerMemory * PDMInfo.PercUsedUtaskerMemory) / 100).ToString() + " / " + PDMInfo.TotalUtaskerMemory.ToString() + " Bytes Used";

                // The bars keep the default 0 to 100 range, so the percentages are set directly; a
                // value outside that range makes the Value setter throw.
                uTaskerMemoryPB.Value = (int)PDMInfo.PercUsedUtaskerMemory;
                MallocMemoryPB.Value = (int)PDMInfo.PercUsedMallocMemory;

            }
            
        }

        private void button3_Click(object sender, EventArgs e)
        {
            // The request is only sent; any reply reaches this form only through the frame
            // handlers above.
            PDMApplicationCoordinator.Instance.CommService.ProtocolService.SendMessageFrame(new FactoryResetRequest(true));
        }
    }
}
