/*
 * Lists the five module commands, values 0 through 4, as constants of private nested subclasses,
 * converted to and from the command byte like the other command sets.
 */
namespace EVLAZA.Comms.Messages.Enumerations.Commands
{
    public class ModulesCommand : MessageCommand
    {
        protected ModulesCommand(byte value, string name) : base(value, name)
        {
        }

        /// <summary>
        /// Each Value must be unique within this type, since FromValue returns the first match.
        /// </summary>
        public static ModulesCommand SetModule = new SetModuleModulesCommand();
        public static ModulesCommand GetModule = new GetModuleModulesCommand();
        /// <summary>
        /// Value 2 here and TablesCommand.StoreInNVM's value 6 share the name "Store In NVM" but
        /// are separate constants that never compare equal.
        /// </summary>
        public static ModulesCommand StoreInNVM = new StoreInNvmModulesCommand();
        public static ModulesCommand RemoveModule = new RemoveModuleModulesCommand();
        public static ModulesCommand EditModule = new EditModuleModulesCommand();

        public static implicit operator byte(ModulesCommand e) => e.Value;

        /// <summary>
        /// FromValue searches only fields declared on ModulesCommand, so 4 yields EditModule and 5
        /// throws InvalidOperationException.
        /// </summary>
        public static implicit operator ModulesCommand(byte e) => FromValue<ModulesCommand>(e);


        // Definition of all modules commands
        private class SetModuleModulesCommand : ModulesCommand
        {
            public SetModuleModulesCommand() : base(0, "Set Module") { }
        }

        private class GetModuleModulesCommand : ModulesCommand
        {
            public GetModuleModulesCommand() : base(1, "Get Module") { }
        }

        private class StoreInNvmModulesCommand : ModulesCommand
        {
            public StoreInNvmModulesCommand() : base(2, "Store In NVM") { }
        }

        private class RemoveModuleModulesCommand : ModulesCommand
        {
            public RemoveModuleModulesCommand() : base(3, "Remove Module") { }
        }

        private class EditModuleModulesCommand : ModulesCommand
        {
            public EditModuleModulesCommand() : base(4, "Edit Module") { }
        }

    }
}
