/*
 * Lists the six data log commands as byte-coded constants 0 through 5, resolved from a received
 * byte through Enumeration.FromValue over the static fields below.
 */
using System;

namespace EVLAZA.Comms.Messages.Enumerations.Commands
{
    public class DataLogCommand : MessageCommand
    {
        protected DataLogCommand(byte value, string name) : base(value, name)
        {
        }

        /// <summary>
        /// Each byte must be unique within this type; DataLogCommand 0 and TriggerLoggerCommand 0,
        /// both named Is Supported, still compare unequal because their runtime types differ.
        /// </summary>
        public static DataLogCommand IsSupported = new IsSupportedDataLogCommand();
        /// <summary>
        /// ToString of this constant returns "Get Logs", the Name passed below, not the field name.
        /// </summary>
        public static DataLogCommand GetLogsSummary = new GetLogsDataLogCommand();
        public static DataLogCommand GetLogDetail = new GetLogDetailDataLogCommand();
        public static DataLogCommand GetLogRegion = new GetLogRegionDataLogCommand();
        public static DataLogCommand EraseLog = new EraseLogDataLogCommand();
        public static DataLogCommand FormatMemory = new FormatMemoryDataLogCommand();

        public static implicit operator byte(DataLogCommand e) => e.Value;
        /// <summary>
        /// A byte above 5 makes FromValue throw InvalidOperationException; 3 yields GetLogRegion.
        /// </summary>
        public static implicit operator DataLogCommand(byte e) => FromValue<DataLogCommand>(e);


        // Definition of all data log commands
        private class IsSupportedDataLogCommand : DataLogCommand
        {
            public IsSupportedDataLogCommand() : base(0, "Is Supported") { }
        }

        private class GetLogsDataLogCommand : DataLogCommand
        {
            public GetLogsDataLogCommand() : base(1, "Get Logs") { }
        }

        private class GetLogDetailDataLogCommand : DataLogCommand
        {
            public GetLogDetailDataLogCommand() : base(2, "Get Log Detail") { }
        }

        private class GetLogRegionDataLogCommand : DataLogCommand
        {
            public GetLogRegionDataLogCommand() : base(3, "Get Log Region") { }
        }

        private class EraseLogDataLogCommand : DataLogCommand
        {
            public EraseLogDataLogCommand() : base(4, "Erase Log") { }
        }

        private class FormatMemoryDataLogCommand : DataLogCommand
        {
            public FormatMemoryDataLogCommand() : base(5, "Format Memory") { }
        }

    }
}
