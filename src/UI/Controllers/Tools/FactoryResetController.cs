using EVLAZA.Comms.Messages;
using EVLAZA.Comms.Messages.Enumerations;
using Status = EVLAZA.Comms.Messages.Enumerations.Status;
using EVLAZA.Comms.Messages.Sys;
using EVLAZA.Core;
using EVLAZA.UI.Forms.Tools;
using System;

namespace EVLAZA.UI.Controllers.Tools
{
    /// <summary>
    /// Sends a factory-reset request when the view starts one and reports the device's response
    /// back to the view.
    /// </summary>
    public class FactoryResetController : IDisposable
    {
        /// <summary>
        /// View
        /// </summary>
        private FactoryResetForm FactoryResetView;

        private bool disposedValue;

        private volatile bool resetSent;

        /// <summary>
        /// The subscription is on the app-wide comm service, so it lasts until Dispose. The view's
        /// Disposed event triggers that.
        /// </summary>
        public FactoryResetController(FactoryResetForm view)
        {
            // Listen to PDM communication service events
            PDMApplicationCoordinator.Instance.CommService.PDMFactoryResetMessageReceived += CommService_PDMFactoryResetMessageReceived; ;

            FactoryResetView = view ?? throw new NullReferenceException("View is null");
            FactoryResetView.Start += View_Start;

            FactoryResetView.Disposed += FactoryResetView_Disposed;


        }

        private void CommService_PDMFactoryResetMessageReceived(object sender, MessageFrame e)
        {
            if (e is FactoryResetResponse msg)
            {
                // Only a Success status counts as success. Any other status is reported as
                // failure.
                FactoryResetView.UpdateUIFinalizeStatus(msg.Status == Status.MessageStatus.Success);

                // The PDM now holds nothing: as after the reset of a design load, the repository
                // (and the canvas with it), its object ids and the reported values start empty.
                // Only this view's own reset does it here; a design load resets the PDM too.
                bool ownReset = resetSent;
                resetSent = false;
                if (ownReset && msg.Status == Status.MessageStatus.Success)
                {
                    PDMApplicationCoordinator.Instance.Repository.Clear();
                    PDMApplicationCoordinator.Instance.Repository.ResetObjectIdCounter();
                    PDMApplicationCoordinator.Instance.ReportingService.ClearObjects();
                }
            }
        }

        /// <summary>
        /// Reset Button click event handler 
        /// </summary>
        private void View_Start(object sender, EventArgs e)
        {
            var factory_reset = new FactoryResetRequest(true);
            resetSent = true;
            PDMApplicationCoordinator.Instance.CommService.ProtocolService.SendMessageFrame(factory_reset);
        }

        private void FactoryResetView_Disposed(object sender, EventArgs e)
        {
            Dispose();
        }

        protected virtual void Dispose(bool disposing)
        {
            // The guard makes repeat Dispose calls harmless, so the unsubscribe runs once.
            if (!disposedValue)
            {
                // Stop listening to PDM communication service events
                PDMApplicationCoordinator.Instance.CommService.PDMFactoryResetMessageReceived -= CommService_PDMFactoryResetMessageReceived; ;

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
        }

    }
}
