/*
 * Given a frame, works out which reply should be expected for it, if any. Each listed request maps
 * to a reply of type RSP with the same class and command. The two region-data replies map to an
 * empty info, and any other frame throws.
 */
using EVLAZA.Comms.Messages.DataLog;
using EVLAZA.Comms.Messages.FirmwareUpdate;
using EVLAZA.Comms.Messages.Sys;
using EVLAZA.Comms.Messages.Enumerations.Type;
using EVLAZA.Comms.Messages.Models;
using EVLAZA.Comms.Messages.Modules;
using EVLAZA.Comms.Messages.Reporting;

namespace EVLAZA.Comms.Messages
{
    public class MessageResponseInfoVisitor : IMessageVisitor<ResponseInfo>, IMessageRequestVisitor<ResponseInfo>, IMessageResponseVisitor<ResponseInfo>
    {
        public ResponseInfo GetResponseInfo(IMessageFrame frame)
        {

            switch (frame)
            {
                case GetPDMInfoRequest req:
                case GetDataEntityListRequest req5:
                case FactoryResetRequest req1:
                case GetPDMObjRequest req2:
                case RemovePDMObjRequest req6:
                case SetPDMObjRequest req7:
                case EditPDMObjRequest req16:
                case SendReportRequest req3:
                case StartFWUpdateRequest req4:
                case GetStorageStatsRequest req8:
                case SetKeypadConfigRequest req9:
                case SetRTCRequest req10:
                case EraseLogRequest req11:
                case FormatMemoryRequest req12:
                case GetLogDetailRequest req13:
                case GetLogRegionRequest req14:
                case GetLogsSummaryRequest req15:
                    // No id is supplied, so the result has HasId false and Id 0.
                    return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
                case RegionDataGetResponse resp1:
                case RegionInfoGetResponse resp2:
                    //they don't have a clear way of knowing what was requested
                    return new ResponseInfo();
            }

            // Frames in neither list, including requests not listed above, end here with
            // ArgumentException, so each new request type must be added to the cases.
            throw new System.ArgumentException("Unknown frame type");
        }
    }
}
