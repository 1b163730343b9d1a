/*
 * Holds the single DBW command, value 0, for the DBW message class.
 */
namespace EVLAZA.Comms.Messages.Enumerations.Commands
{
    public class DBWCommand : MessageCommand
    {
        protected DBWCommand(byte value, string name) : base(value, name)
        {
        }

        /// <summary>
        /// Typed as MessageCommand, so assigning it to a DBWCommand variable needs an explicit
        /// cast; lookup by byte still finds it.
        /// </summary>
        public static MessageCommand SetDBWDuty = new SetDBWDutyDBWCommand();

        public static implicit operator byte(DBWCommand e) => e.Value;

        public static implicit operator DBWCommand(byte e) => FromValue<DBWCommand>(e);


        // Definition of all dbw commands

        private class SetDBWDutyDBWCommand : DBWCommand
        {
            public SetDBWDutyDBWCommand() : base(0, "Set DBW Duty") { }
        }
    }
}
