/*
 * Defines the one reporting command, Send Report with value 0; the class is abstract, so its
 * constant is an instance of a private nested subclass.
 */
namespace EVLAZA.Comms.Messages.Enumerations.Commands
{
    public abstract class ReportingCommand : MessageCommand
    {
        protected ReportingCommand(byte value, string name) : base(value, name)
        {
        }

        public static ReportingCommand SendReport = new SendReportReportingCommand();

        public static implicit operator byte(ReportingCommand e) => e.Value;

        /// <summary>
        /// Only byte 0 converts; any other throws InvalidOperationException.
        /// </summary>
        public static implicit operator ReportingCommand(byte e) => FromValue<ReportingCommand>(e);


        // Definition of all reporting commands

        private class SendReportReportingCommand : ReportingCommand
        {
            public SendReportReportingCommand() : base(0, "Send Report") { }
        }
    }
}
