/*
 * Lists the three trigger logger commands, values 0 through 2, in fields typed as MessageCommand,
 * which lookup by byte still finds because it casts each field's object.
 */
namespace EVLAZA.Comms.Messages.Enumerations.Commands
{
    public class TriggerLoggerCommand : MessageCommand
    {
        protected TriggerLoggerCommand(byte value, string name) : base(value, name)
        {
        }

        /// <summary>
        /// Has the same value and Name as DataLogCommand.IsSupported but a different runtime type,
        /// so the two compare unequal.
        /// </summary>
        public static MessageCommand IsSupported = new IsSupportedTriggerLoggerCommand();
        public static MessageCommand SetState = new SetStateTriggerLoggerCommand();
        public static MessageCommand Report = new ReportTriggerLoggerCommand();

        public static implicit operator byte(TriggerLoggerCommand e) => e.Value;

        /// <summary>
        /// A byte above 2 throws InvalidOperationException.
        /// </summary>
        public static implicit operator TriggerLoggerCommand(byte e) => FromValue<TriggerLoggerCommand>(e);


        // Definition of all trigger logger commands
        private class IsSupportedTriggerLoggerCommand : TriggerLoggerCommand
        {
            public IsSupportedTriggerLoggerCommand() : base(0, "Is Supported") { }
        }

        private class SetStateTriggerLoggerCommand : TriggerLoggerCommand
        {
            public SetStateTriggerLoggerCommand() : base(1, "Set State") { }
        }

        private class ReportTriggerLoggerCommand : TriggerLoggerCommand
        {
            public ReportTriggerLoggerCommand() : base(2, "Report") { }
        }

    }
}
