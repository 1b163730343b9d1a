using System;

namespace EVLAZA.Comms.Model.Devices
{
    /// <summary>
    /// Watches the system for serial ports appearing and disappearing.
    /// </summary>
    public interface IPortScanner
    {
        /// <summary>
        /// Event is raise when a communication port is added to the system. 
        /// </summary>
        event EventHandler<PortScannerEventArgs> PortAvailable;

        /// <summary>
        /// Event is raise when a communication port is removed from the system. 
        /// </summary>
        event EventHandler<PortScannerEventArgs> PortRemoved;

        /// <summary>
        /// Starts the IPortScanner service to scan for port available or removed from the system. 
        /// </summary>
        public void Start();

        /// <summary>
        /// Stops the IPortScanner service. 
        /// </summary>
        public void Stop();


    }
}
