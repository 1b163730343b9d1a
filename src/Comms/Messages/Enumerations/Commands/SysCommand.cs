/*
 * Lists the nine system commands, values 0 through 8, converted to and from the command byte
 * through Enumeration's reflection lookup. The fields are typed as MessageCommand rather than
 * SysCommand, which does not affect lookup, because GetAll reads each field's object and casts it,
 * and every object here is a SysCommand subclass instance.
 */
using System.Collections.Generic;

namespace EVLAZA.Comms.Messages.Enumerations.Commands
{
    public class SysCommand : MessageCommand
    {
        protected SysCommand(byte value, string name) : base(value, name)
        {
        }

        /// <summary>
        /// Assigning one of these to a SysCommand variable needs an explicit cast, since only the
        /// field type, MessageCommand, is known at compile time.
        /// </summary>
        public static MessageCommand GetPDMInfo = new GetPDMInfoSysCommand();
        public static MessageCommand GetDataEntityList = new GetDataEntityListSysCommand();
        public static MessageCommand GetHash = new GetHashSysCommand();
        public static MessageCommand SetRTC = new SetRTCSysCommand();
        /// <summary>
        /// Only the byte and the runtime type matter for equality and lookup; nested class names
        /// are not read.
        /// </summary>
        public static MessageCommand FactoryReset = new FactoryResetCommand();
        public static MessageCommand PWLockSetState = new PWLockSetStateCommand();
        public static MessageCommand PWLockGetState = new PWLockGetStateCommand();
        public static MessageCommand GetStorageStats = new GetStorageStatsCommand();
        public static MessageCommand SetKeypadConfig = new SetKeypadConfigCommand();

        public static implicit operator byte(SysCommand e) => e.Value;

        /// <summary>
        /// 7 converts to GetStorageStats; a byte above 8 throws InvalidOperationException.
        /// </summary>
        public static implicit operator SysCommand(byte e) => FromValue<SysCommand>(e);


        // Definition of all sys commands
        private class GetPDMInfoSysCommand : SysCommand
        {
            public GetPDMInfoSysCommand() : base(0, "Get PDM Info") { }
        }

        private class GetDataEntityListSysCommand : SysCommand
        {
            /// <summary>
            /// This Name is a longer phrase, and ToString returns it as is.
            /// </summary>
            public GetDataEntityListSysCommand() : base(1, "Get Data Entity List for a certain type") { }
        }

        private class GetHashSysCommand : SysCommand
        {
            public GetHashSysCommand() : base(2, "Get Hash") { }
        }
        
        private class SetRTCSysCommand : SysCommand
        {
            public SetRTCSysCommand() : base(3, "Set RTC") { }
        }

        private class FactoryResetCommand : SysCommand
        {
            public FactoryResetCommand() : base(4, "Factory Reset") { }
        }
        
        private class PWLockSetStateCommand : SysCommand
        {
            public PWLockSetStateCommand() : base(5, "PW Lock Set State") { }
        }

        private class PWLockGetStateCommand : SysCommand
        {
            public PWLockGetStateCommand() : base(6, "PW Lock Get State") { }
        }

        private class GetStorageStatsCommand : SysCommand
        {
            public GetStorageStatsCommand() : base(7, "Get Storage Stats") { }
        }

        private class SetKeypadConfigCommand : SysCommand
        {
            public SetKeypadConfigCommand() : base(8, "Set Keypad Config") { }
        }

    }
}
