/*
 * Serves firmware image data to the device while an update is running. StartFirmwareUpdate stops
 * reporting, sets InProgress and sends a start request carrying the image. The device then drives
 * the transfer by asking for region info and byte ranges of regions, answered from FWImageFile,
 * while progress goes to the view. A status report ends the session: InProgress is cleared, the
 * device is disconnected on success, the user sees the result and the view closes. Requests that
 * come while no update is running, or that name a bad region or range, get no reply, and
 * StartFirmwareUpdate reads FWImageFile, so it must be set first.
 */
using EVLAZA.Comms.Messages;
using EVLAZA.Comms.Messages.FirmwareUpdate;
using EVLAZA.Core;
using EVLAZA.Models.Firmware;
using EVLAZA.Resources;
using EVLAZA.UI.Views.Tools;
using System;
using System.IO;
using System.Linq;

namespace EVLAZA.UI.Controllers.Tools
{
    public class FirmwareUpdateProtocolMessageHandler : IDisposable
    {
        /// <summary>
        /// Firmware Image File
        /// </summary>
        public FWImageFile FWImageFile { get; set; }

        /// <summary>
        /// View
        /// </summary>
        private IFirmwareUpdateView FirmwareUpdateView { get; set; }

        /// <summary>
        /// Total bytes transfered
        /// </summary>
        private int TotalBytesSent { get; set; }

        /// <summary>
        /// True if FW Update is in progress
        /// </summary>
        private bool InProgress { get; set; }

        #region Construction & cleanup

        /// <summary>
        /// Constructor
        /// Registers to listen to Protocol messages.
        /// </summary>
        public FirmwareUpdateProtocolMessageHandler(IFirmwareUpdateView view)
        {
            // The subscription lasts until Dispose, so the instance receives every firmware
            // message in the meantime.
            FirmwareUpdateView = view;

            // Start listening to protocol messages
            PDMApplicationCoordinator.Instance.CommService.PDMObjectFirmwareUpdateMessageReceived += CommService_PDMObjectFirmwareUpdateMessageReceived;
        }
        #endregion

        #region FW Update Protocol message handling & protocol functions
        /// <summary>
        /// A single handler covers all firmware messages and picks the branch by the runtime type
        /// of the frame.
        /// </summary>
        private void CommService_PDMObjectFirmwareUpdateMessageReceived(object sender, MessageFrame msg)
        {

            // Handle region info GET
            if (msg is RegionInfoGetRequest)
            {
                RegionInfoGetRequest reg_info_get_msg = msg as RegionInfoGetRequest;

                // Region info requests outside a session get no reply.
                if (InProgress)
                {
                    if (!IsValidRegionIndex(reg_info_get_msg.RegionIdx))
                    {
                        return;
                    }

                    // The index is cast to byte for the response; it has already been checked
                    // against the region count.
                    RegionInfoGetResponse resp = new RegionInfoGetResponse((byte)reg_info_get_msg.RegionIdx,
                        FWImageFile.FirmwareData.Regions[reg_info_get_msg.RegionIdx]);

                    PDMApplicationCoordinator.Instance.CommService.ProtocolService.SendMessageFrame(resp);
                }

            }
            // Handle Region Data GET: user wants Nth number of bytes from Xth offset
            else if (msg is RegionDataGetRequest)
            {
                RegionDataGetRequest req = msg as RegionDataGetRequest;

                if(!InProgress)
                {
                    return;
                }

                if (!IsValidRegionIndex(req.RegionIdx))
                {
                    return;
                }

                FWImageRegion region = FWImageFile.FirmwareData.Regions[req.RegionIdx];

                long offset = req.Offset;
                long length = req.Length;
                // The range must lie inside the region, with the sum computed in long; for a
                // 1000-byte region, offset 900 with length 100 passes and length 101 is dropped.
                if (region?.data == null || offset < 0 || length < 0 || offset + length > region.data.Length)
                {
                    return;
                }

                RegionDataGetResponse resp = new RegionDataGetResponse((byte)req.RegionIdx, req.Offset, req.Length, region);


                // Counts every served request, so a range requested twice is counted twice in the
                // progress total.
                TotalBytesSent += (int)resp.Length;
                PDMApplicationCoordinator.Instance.CommService.ProtocolService.SendMessageFrame(resp);

                //Report update
                FirmwareUpdateView.UpdateProgress(($"Region {resp.RegionIndex}. Sent {resp.Offset}" +
                    $"//{resp.Region.data.Length} bytes"), TotalBytesSent, FWImageFile.FirmwareData.Size);


            }
            // Handle status report
            else if (msg is StatusReportResponse)
            {
                if (!InProgress)
                {
                    return;
                }

                StatusReportResponse status_reply = msg as StatusReportResponse;
                // Cleared before ProtocolStop so that any later requests for the session are
                // ignored.
                InProgress = false;
                // No extra status text is passed, so the dialog shows only the success or failure
                // wording.
                ProtocolStop(status_reply.Status.IsSuccessful(), "");               
            }
        }

        /// <summary>
        /// False when there is no image, no firmware data or no regions, and for any index outside
        /// 0 to count minus one.
        /// </summary>
        private bool IsValidRegionIndex(long regionIdx)
        {
            var regions = FWImageFile?.FirmwareData?.Regions;
            return regions != null && regionIdx >= 0 && regionIdx < regions.Count();
        }

        public void StartFirmwareUpdate()
        {
            // Reporting stops before the start request goes out.
            Core.PDMApplicationCoordinator.Instance.ReportingService.StopReporting();

            // Set before sending so the device's first requests after the start request are
            // answered rather than dropped.
            InProgress = true;
            PDMApplicationCoordinator.Instance.CommService.ProtocolService.SendMessageFrame(new StartFWUpdateRequest(FWImageFile));

            // Progress starts at 0 out of the image's total size, the same total used for each
            // data response.
            FirmwareUpdateView.UpdateProgress("Starting firmware Update...", 0, FWImageFile.FirmwareData.Size);
        }

        private void ProtocolStop(bool success, string status)
        {
            string message;
            if (success)
            {
                // The device is disconnected only after a successful update.
                PDMApplicationCoordinator.Instance.CommService.DisconnectDevice();
                message = "Update completed successfully. Next steps: \n1. Wait 30s\n2. Press OK and restart the PDMUI application.\n3. Re-upload your calibration file.\n" + status;
            }
            else
            {
                message = "Update failed.\n" + status;
            }

            if (success)
            {
                FirmwareUpdateView.MessageBoxDialog.ShowInformation($"{Strings.Success}\n\n{message}",
                    $"{Strings.FWUpdateCompletedTitle}");
            }
            else
            {
                FirmwareUpdateView.MessageBoxDialog.ShowError($"{Strings.Failure}\n\n{message}",
                    $"{Strings.FWUpdateCompletedTitle}");
            }

            // The view closes whether the update succeeded or failed.
            FirmwareUpdateView.CloseView();
        }
        #endregion

        #region IDispose
        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Stop listening to protocol messages
                    PDMApplicationCoordinator.Instance.CommService.PDMObjectFirmwareUpdateMessageReceived -= CommService_PDMObjectFirmwareUpdateMessageReceived;
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put clean-up code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
        }
        #endregion
    }
}
