/*
 * Polls the system's serial port names on a one-shot timer and reports changes. Each tick compares
 * the current names with the set it knows, raises PortRemoved for vanished names and then
 * PortAvailable for new ones, and records only the changes whose handlers left Cancel false. The
 * timer is restarted at the end of each tick while discovery is enabled, so scans never overlap
 * and each starts one interval after the previous one ended. Start clears the known set, so every
 * present port is reported again.
 */
using EVLAZA.ExtensionMethods.Generic;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Timers;

namespace EVLAZA.Comms.Model.Devices
{
    public class PortScannerEventArgs : EventArgs
    {
        public string Port { get; private set; }
        public bool Cancel { get; set; }

        public PortScannerEventArgs(string port, bool cancel)
        {
            Port = port;
            Cancel = cancel;
        }
    }

    public class PortScanner : IPortScanner
    {
        /// <summary>
        /// Default polling interval in milliseconds.
        /// </summary>
        private static readonly double TIMEOUT_MS = 500;

        public event EventHandler<PortScannerEventArgs> PortAvailable;
        public event EventHandler<PortScannerEventArgs> PortRemoved;
        /// <summary>
        /// volatile so that a Stop on another thread is seen by a tick in progress, which then
        /// raises no more events and does not restart the timer.
        /// </summary>
        private volatile bool discoveryEnabled;

        private ISet<string> SerialPorts { get; set; }
        private System.Timers.Timer Timer { get; set; }

        public PortScanner() : this(TIMEOUT_MS)
        {
        }

        public PortScanner(double timeoutMs)
        {
            SerialPorts = new SortedSet<string>();
            Timer = new System.Timers.Timer();
            Timer.AutoReset = false;
            Timer.Interval = timeoutMs;
            Timer.Elapsed += OnTimerElapsed;
        }

        public void Start()
        {
            discoveryEnabled = true;
            SerialPorts.Clear();
            Timer.Start();
        }

        public void Stop()
        {
            discoveryEnabled = false;
            Timer.Stop();
        }

        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Gets the port names which are stored alphabetically

            try
            {
                // Example: known {COM1, COM3} and scanned {COM1, COM4} raise PortRemoved for COM3,
                // then PortAvailable for COM4, leaving {COM1, COM4} if neither is cancelled.
                SortedSet<string> scannedPorts = new SortedSet<string>();
                scannedPorts.UnionWith(SerialPort.GetPortNames());

                var portsAdded = scannedPorts.Except(SerialPorts);
                var portsRemoved = SerialPorts.Except(scannedPorts);
                List<string> successfulAdded = new List<string>();
                List<string> successfulRemoved = new List<string>();

                foreach (var port in portsRemoved)
                {
                    if (!discoveryEnabled)
                    {
                        break;
                    }

                    PortScannerEventArgs args = new PortScannerEventArgs(port, false);
                    this.InvokeSafe(PortRemoved, this, args);
                    // A cancelled change stays out of SerialPorts, so the same port is reported
                    // again on the next tick.
                    if (!args.Cancel)
                    {
                        successfulRemoved.Add(port);
                    }
                }

                foreach (var port in portsAdded)
                {
                    if (!discoveryEnabled)
                    {
                        break;
                    }

                    PortScannerEventArgs args = new PortScannerEventArgs(port, false);
                    this.InvokeSafe(PortAvailable, this, args);
                    if (!args.Cancel)
                    {
                        successfulAdded.Add(port);
                    }
                }


                // Changes are applied only after both loops, because Except enumerates SerialPorts
                // lazily and changing the set during that enumeration would throw.
                foreach (var port in successfulRemoved)
                {
                    SerialPorts.Remove(port);
                }

                foreach (var port in successfulAdded)
                {
                    SerialPorts.Add(port);
                }

            }
            finally
            {
                // The finally restarts the timer even when a scan throws.
                if (discoveryEnabled)
                {
                    Timer.Start();
                }
            }
        }
    }
}
