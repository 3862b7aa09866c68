/*
 * Handles the "check" command: the tag is handed to the base class, Process reports success only
 * when Match accepts the arguments, and Help returns the command name alone.
 */
using System.Linq;
using System.Text;

namespace MeltaZo.DalnoNo.Commands
{
    class CommandCheckUpdates : Command
    {
        public const string CommandTag = "check";

        static CommandCheckUpdates _instance;
        /// <summary>
        /// Builds the object on first read and returns that same object on every later read.
        /// </summary>
        public static Command Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CommandCheckUpdates();
                }
                return _instance;
            }
        }

        public CommandCheckUpdates()
            :base(CommandTag)
        {
            
        }

        public override CommandResult Process(string[] args)
        {
            // Matching the arguments is the only check made; no other work happens before the
            // result is returned.
            if (!Match(args))
            {
                return CommandResult.ReturnError;
            }

            return CommandResult.ReturnSuccess;
        }

        public override string Help()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(CommandName);

            return sb.ToString();
        }      
    }
}
