/*
 * Holds a port scanner and, when a port is chosen, accepts it only if a device from the protocol
 * service has that exact ID. It then saves the port as the last port name and raises PortSelected.
 * A null or unknown port changes nothing and raises no event.
 */
using EVLAZA.Comms;
using EVLAZA.Comms.Model.Devices;
using EVLAZA.Properties;
using System;

namespace EVLAZA.UI.Model.PortScan
{
    public class PortScanModel : IPortScanModel
    {
        public IPortScanner PortScanner { get; private set; }

        private ProtocolService ProtocolService { get; set; }

        public event EventHandler<string> PortSelected;

        public PortScanModel(ProtocolService protocolService)
        {
            ProtocolService = protocolService;
            PortScanner = new PortScanner();

        }

        public void SelectPort(string port)
        {

            if (port != null)
            {
                
                // Stops at the first matching device, so the event is raised at most once per
                // call.
                foreach (var device in ProtocolService.GetDevices())
                {
                    if (device.DeviceId.Equals(port))
                    {
                        Settings.Default.LastPortName = port;
                        Settings.Default.Save();
                        PortSelected?.Invoke(this, port);
                        return;
                    }

                }
            }

        }

    }
}
