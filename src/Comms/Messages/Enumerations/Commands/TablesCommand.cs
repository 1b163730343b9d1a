/*
 * Lists the eight table commands, values 0 through 7, under an abstract base whose constants are
 * private nested subclass instances. A command byte converts back through Enumeration.FromValue,
 * which scans the public static fields declared here.
 */
namespace EVLAZA.Comms.Messages.Enumerations.Commands
{
    public abstract class TablesCommand : MessageCommand
    {
        protected TablesCommand(byte value, string name) : base(value, name)
        {
        }

        /// <summary>
        /// Each Value must stay unique here; a duplicate would make FromValue return whichever
        /// matching field reflection yields first.
        /// </summary>
        public static TablesCommand SetTable = new SetTableTablesCommand();
        public static TablesCommand GetTable = new GetTableTablesCommand();
        public static TablesCommand EnableTable = new EnableTableTablesCommand();
        public static TablesCommand DisableTable = new DisableTableTablesCommand();
        public static TablesCommand SetDataAtOffsets = new SetDataAtOffsetsTablesCommand();
        /// <summary>
        /// Field GetDataAtOffset holds the value 5 constant built from
        /// GetDataAtOffsetsTablesCommand.
        /// </summary>
        public static TablesCommand GetDataAtOffset = new GetDataAtOffsetsTablesCommand();
        /// <summary>
        /// Shares the Name "Store In NVM" with ModulesCommand.StoreInNVM, but the values differ, 6
        /// against 2, and so do the runtime types, so the two never compare equal.
        /// </summary>
        public static TablesCommand StoreInNVM = new StoreInNvmTablesCommand();
        public static TablesCommand SetTableReporting = new SetTableReportingTablesCommand();

        public static implicit operator byte(TablesCommand e) => e.Value;

        /// <summary>
        /// 6 converts to StoreInNVM; 8 or above throws InvalidOperationException.
        /// </summary>
        public static implicit operator TablesCommand(byte e) => FromValue<TablesCommand>(e);


        // Definition of all tables commands
        private class SetTableTablesCommand : TablesCommand
        {
            public SetTableTablesCommand() : base(0, "Set Table") { }
        }

        private class GetTableTablesCommand : TablesCommand
        {
            public GetTableTablesCommand() : base(1, "Get Table") { }
        }

        private class EnableTableTablesCommand : TablesCommand
        {
            public EnableTableTablesCommand() : base(2, "Enable Table") { }
        }

        private class DisableTableTablesCommand : TablesCommand
        {
            public DisableTableTablesCommand() : base(3, "Disable Table") { }
        }

        private class SetDataAtOffsetsTablesCommand : TablesCommand
        {
            public SetDataAtOffsetsTablesCommand() : base(4, "Set Data At Offsets") { }
        }

        private class GetDataAtOffsetsTablesCommand : TablesCommand
        {
            public GetDataAtOffsetsTablesCommand() : base(5, "Get Data At Offeset") { }
        }

        private class StoreInNvmTablesCommand : TablesCommand
        {
            public StoreInNvmTablesCommand() : base(6, "Store In NVM") { }
        }

        private class SetTableReportingTablesCommand : TablesCommand
        {
            public SetTableReportingTablesCommand() : base(7, "Set Table Reporting") { }
        }
    }
}
