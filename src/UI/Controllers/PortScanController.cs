/*
 * Watches serial ports through the model's port scanner and fills the start hub form with the
 * devices that answer on them. When a port appears, the controller opens a serial device on it and
 * tries to connect through a device controller. On success it records a DeviceInformationModel in
 * the shared Devices list and shows it on the form, and every probe disconnects and disposes what
 * it opened. When a port disappears, each recorded device on that port leaves both the list and
 * the form. Choosing a device hands its port to the model and closes the form, and closing or
 * disposing the form unhooks the handlers so later scanner events are ignored.
 */
using System;
using System.Collections.Generic;
using EVLAZA.Comms;
using EVLAZA.Comms.Devices.Controller;
using EVLAZA.Comms.Devices.Model;
using EVLAZA.Comms.Devices.Serial;
using EVLAZA.Comms.Model.Devices;
using EVLAZA.ExtensionMethods.UI;
using EVLAZA.UI.Model.PortScan;
using EVLAZA.Util.Log;

namespace EVLAZA.UI.Controllers
{
    public class PortScanController
    {
        private static readonly ILogger Logger = LogRepository.Instance["UI"];
        private string selectedPort;
        /// <summary>
        /// Set once the form closes or is disposed; the scanner handlers and the callbacks they
        /// queue for the form check it so they stop touching a torn-down form.
        /// </summary>
        private bool _isDisposed = false;

        private frmStartHub View { get; set; }
        private IPortScanModel Model { get; set; }

        /// <summary>
        /// Shared by scanner event handlers, which add and remove entries while holding a lock on
        /// the list itself.
        /// </summary>
        private List<DeviceInformationModel> Devices = new List<DeviceInformationModel>();

        public PortScanController(frmStartHub view, IPortScanModel model)
        {
            View = view ?? throw new ArgumentNullException("view");
            Model = model ?? throw new ArgumentNullException("model");

            // Passing null clears the checking-port indicator, as the finally block of
            // OnPortAvailable does after each probe.
            View.CheckingPort(null);
            View.PortSelected += OnViewPortSelected;
            View.Disposed += OnViewDisposed;
            // FormClosed goes to the same cleanup; a second run finds View and Model null, so it
            // only clears the list and sets the flag again.
            View.FormClosed += OnViewDisposed;

            if (Model?.PortScanner != null)
            {
                Model.PortScanner.PortAvailable += OnPortAvailable;
                Model.PortScanner.PortRemoved += OnPortRemoved;
                // The handlers are attached before Start so ports reported as soon as scanning
                // begins reach them.
                Model.PortScanner.Start();
            }
            else
            {
                Logger.LogError("PortScanModel or PortScanner is null. Cannot start scanning.");
            }
        }

        private void OnViewDisposed(object sender, EventArgs e)
        {
            if (View != null)
            {
                View.PortSelected -= OnViewPortSelected;
                View.Disposed -= OnViewDisposed;
            }

            if (Model != null)
            {
                Model.PortScanner.Stop();
                Model.PortScanner.PortAvailable -= OnPortAvailable;
                Model.PortScanner.PortRemoved -= OnPortRemoved;
            }

            // With View null, the guards at the top of both port handlers return at once.
            View = null;
            Model = null;
            Devices?.Clear();
            _isDisposed = true;
            AppLogger.LogInformation("PortScanController disposed");
        }


        private void OnPortRemoved(object sender, PortScannerEventArgs args)
        {
            // Scanner events can still arrive after the form is gone, so they are dropped here.
            if (_isDisposed || View == null || View.IsDisposed)
                return;

            string removedPort = args.Port;
            // Matches are gathered first and removed in a second loop, because removing from a
            // List while a foreach walks it throws InvalidOperationException.
            List<DeviceInformationModel> devicesToRemove = new List<DeviceInformationModel>();
            lock (Devices)
            {
                foreach (DeviceInformationModel dev in Devices)
                {
                    if (dev.Port.Equals(removedPort))
                    {
                        devicesToRemove.Add(dev);
                    }
                }

                foreach (DeviceInformationModel dev in devicesToRemove)
                {
                    Devices.Remove(dev);
                    View.InvokeIfRequired(() =>
                    {
                        // Re-checked inside the callback because it can run after the check at the
                        // top of the method.
                        if (!_isDisposed && !View.IsDisposed)
                            View.RemoveDevice(dev);
                    });
                }
            }
        }

        private void OnPortAvailable(object sender, PortScannerEventArgs args)
        {
            if (_isDisposed || View == null || View.IsDisposed)
                return;

            string port = args.Port;
            // True only when Connect returns device info; a false value marks the event cancelled
            // in the finally block.
            bool succeeded = false;
            SerialDevice dev = null;
            DeviceController controller = null;

            try
            {
                View.InvokeIfRequired(() =>
                {
                    if (!_isDisposed && !View.IsDisposed)
                        View.CheckingPort(port);
                });

                dev = new SerialDevice(port);
                controller = new DeviceController(new DeviceModel(dev));
                // A null result is treated as no device on this port.
                DeviceInfo controllerDevice = controller.Connect();

                if (controllerDevice != null)
                {
                    succeeded = true;
                    DeviceInformationModel model = new DeviceInformationModel(controllerDevice.ProductName,
                        controllerDevice.ModelName,
                        controllerDevice.Version,
                        "",
                        "",
                        port);

                    lock (Devices)
                    {
                        Devices.Add(model);
                    }
                    View.InvokeIfRequired(() =>
                    {
                        if (!_isDisposed && !View.IsDisposed)
                            View.AddDevice(model);
                    });
                }
                // Disconnects straight after the probe; the finally block disconnects and disposes
                // again whether or not this line was reached.
                controller?.Disconnect();

                if (!succeeded)
                {
                    Logger.LogInfo("Port " + port + " didn't connect at default speed, trying slow.");
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Error checking port " + port + ": " + ex.Message);
                // Any failure while probing is logged and marks the event cancelled.
                args.Cancel = true;
            }
            finally
            {
                controller?.Disconnect();
                (controller as IDisposable)?.Dispose();
                (dev as IDisposable)?.Dispose();
                // View may have been set to null by OnViewDisposed while the probe ran, hence the
                // null-conditional call.
                View?.InvokeIfRequired(() =>
                {
                    if (!_isDisposed && View != null && !View.IsDisposed)
                        View.CheckingPort(null);
                });

                // Covers every path with no answering device, including exceptions.
                if (!succeeded)
                {
                    args.Cancel = true;
                }
            }
        }

        private void OnViewPortSelected(object sender, DeviceInformationModel port)
        {
            // A null device gives a null port, which is still passed to the model.
            selectedPort = port?.Port;
            Model.SelectPort(selectedPort);
            // Closed last: under Mono, Close raises FormClosed at once, and OnViewDisposed nulls Model.
            View.Close();
        }
    }
}
