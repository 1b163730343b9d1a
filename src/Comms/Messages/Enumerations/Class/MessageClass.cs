/*
 * Defines the nine message classes as a closed set of byte-coded constants, values 0 through 8,
 * each an instance of its own private nested subclass. Conversion to byte reads Value, and
 * conversion from byte searches the public static fields below through Enumeration.FromValue.
 * Adding a class therefore needs both a nested subclass and a public static field, or its byte
 * will not map back.
 */
using EVLAZA.Comms.Messages.Enumerations.Commands;

namespace EVLAZA.Comms.Messages.Enumerations.Class
{
    public class MessageClass : Enumeration
    {
        protected MessageClass(byte value, string name) : base(value, name)
        {
        }
        public static implicit operator byte(MessageClass e) => e.Value;
        /// <summary>
        /// Throws InvalidOperationException for a byte with no matching field: (byte)5 converts to
        /// FirmwareUpdate, while (byte)9 throws.
        /// </summary>
        public static implicit operator MessageClass(byte e) => FromValue<MessageClass>(e);

        /// <summary>
        /// Each value must stay unique within MessageClass, since FromValue returns only the first
        /// field whose Value matches.
        /// </summary>
        public static MessageClass Reporting = new ReportingMessageClass();
        public static MessageClass Tables = new TablesMessageClass();
        public static MessageClass Modules = new ModulesMessageClass();
        public static MessageClass DataLinks = new DataLinksMessageClass();
        public static MessageClass Sys = new SysMessageClass();
        public static MessageClass FirmwareUpdate = new FirmwareUpdateMessageClass();
        public static MessageClass DataLog = new DataLogMessageClass();
        public static MessageClass TriggerLogger = new TriggerLoggerMessageClass();
        public static MessageClass DBW = new DBWMessageClass();

        // Definition of all message classes

        private class ReportingMessageClass : MessageClass
        {
            /// <summary>
            /// The byte passed to the base constructor is the wire value; the string becomes Name
            /// and, with no description set, is also what ToString returns.
            /// </summary>
            public ReportingMessageClass() : base(0, "Reporting") { }
        }

        private class TablesMessageClass : MessageClass
        {
            public TablesMessageClass() : base(1, "Tables") { }
        }

        private class ModulesMessageClass : MessageClass
        {
            public ModulesMessageClass() : base(2, "Modules") { }
        }

        private class DataLinksMessageClass : MessageClass
        {
            public DataLinksMessageClass() : base(3, "DataLinks") { }
        }

        private class SysMessageClass : MessageClass
        {
            public SysMessageClass() : base(4, "Sys") { }
        }

        private class FirmwareUpdateMessageClass : MessageClass
        {
            public FirmwareUpdateMessageClass() : base(5, "Firmware Update") { }
        }
        
        private class DataLogMessageClass : MessageClass
        {
            public DataLogMessageClass() : base(6, "DataLog") { }
        }
        
        private class TriggerLoggerMessageClass : MessageClass
        {
            public TriggerLoggerMessageClass() : base(7, "TriggerLogger") { }
        }

        private class DBWMessageClass : MessageClass
        {
            public DBWMessageClass() : base(8, "DBW") { }
        }

    }
}
