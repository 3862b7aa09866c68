namespace MeltaZo.DalnoNo.Commands
{
    public abstract class Command
    {
        /// <summary>
        /// While executing, there will be a single command array.
        /// This is the commands being aggregated for operation.
        /// </summary>
        private static string[] _commandLineArgs = null;
        public static string[] CommandLineArgs
        {
            get { return Command._commandLineArgs; }
            set { Command._commandLineArgs = value; }
        }

        private string _commandName;
        public string CommandName
        {
            get { return _commandName; }
        }

        protected Command(string commandName)
        {
            _commandName = commandName;
        }

        public abstract CommandResult Process(string[] args);
        public abstract string Help();

        /// <summary>
        /// Matches based on the collection of command arguments.
        /// </summary>
        public bool Match()
        {
            return Match(_commandLineArgs);
        }
        /// <summary>
        /// Matches based on the input command arguments
        /// </summary>
        public virtual bool Match(string[] args)
        {
            if (args == null || args.Length == 0)
            {
                return false;
            }
            foreach (string arg in args)
            {
                if (arg == _commandName)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Processing on the stored command arguments.
        /// </summary>
        public CommandResult Process()
        {
            return Process(Command.CommandLineArgs);
        }

        public virtual void Remove()
        {
            //empty capability
        }

        /// <summary>
        /// Returns the index of the command tag in the given array
        /// of string (command line args), or -1 if not found.
        /// </summary>
        protected int GetCommandIndex(string[] args)
        {
            for (int index = 0; index < args.Length; index++)
            {
                string arg = args[index];
                if (arg == _commandName)
                    return index;
            }
            return -1;
        }

    }

}
