/*
 * Lists the four firmware update commands, values 0 through 3, used as the command byte of the
 * FirmwareUpdate requests and responses together with MessageClass.FirmwareUpdate.
 */
namespace EVLAZA.Comms.Messages.Enumerations.Commands
{
    public class FirmwareUpdateCommand : MessageCommand
    {

        protected FirmwareUpdateCommand(byte value, string name) : base(value, name)
        {
        }

        /// <summary>
        /// Lookups match on Value alone, so reordering these fields changes no byte on the wire,
        /// while changing a base value does.
        /// </summary>
        public static FirmwareUpdateCommand StartFirmwareUpdate = new StartFirmwareUpdateFirmwareUpdateCommand();
        public static FirmwareUpdateCommand RegionInfoGet = new RegionInfoGetFirmwareUpdateCommand();
        public static FirmwareUpdateCommand RegionDataGet = new RegionDataGetFirmwareUpdateCommand();
        public static FirmwareUpdateCommand StatusReport = new StatusReportFirmwareUpdateCommand();

        public static implicit operator byte(FirmwareUpdateCommand e) => e.Value;

        /// <summary>
        /// Converts a received command byte; 2 yields RegionDataGet, and any byte above 3 throws
        /// InvalidOperationException.
        /// </summary>
        public static implicit operator FirmwareUpdateCommand(byte e) => FromValue<FirmwareUpdateCommand>(e);


        // Definition of all firmware update commands
        private class StartFirmwareUpdateFirmwareUpdateCommand : FirmwareUpdateCommand
        {
            public StartFirmwareUpdateFirmwareUpdateCommand() : base(0, "Start Firmware Update") { }
        }

        private class RegionInfoGetFirmwareUpdateCommand : FirmwareUpdateCommand
        {
            public RegionInfoGetFirmwareUpdateCommand() : base(1, "Region Info Get") { }
        }

        private class RegionDataGetFirmwareUpdateCommand : FirmwareUpdateCommand
        {
            /// <summary>
            /// ToString gives "Data Get" for this constant.
            /// </summary>
            public RegionDataGetFirmwareUpdateCommand() : base(2, "Data Get") { }
        }

        private class StatusReportFirmwareUpdateCommand : FirmwareUpdateCommand
        {
            public StatusReportFirmwareUpdateCommand() : base(3, "Status Report") { }
        }


    }
}
