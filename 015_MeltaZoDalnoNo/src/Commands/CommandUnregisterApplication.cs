/*
 * Handles the "unregister" command: unregister [name] [major version] removes the application
 * from the updater's registry table.
 */
using System;
using System.Globalization;

namespace MeltaZo.DalnoNo.Commands
{
    public class CommandUnregisterApplication : Command
    {
        public const string CommandTag = "unregister";

        static CommandUnregisterApplication _instance;
        public static Command Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CommandUnregisterApplication();
                }
                return _instance;
            }
        }

        private CommandUnregisterApplication() : base(CommandTag) { }

        public override CommandResult Process(string[] args)
        {
            int index = GetCommandIndex(args);
            int majorVersion;
            if (index == -1 || args.Length < index + 3 ||
                !int.TryParse(Tools.StripQuotes(args[index + 2]), out majorVersion))
            {
                Logger.Error("Invalid parameters for unregister");
                Console.Write("Usage : DalnoNo ");
                Console.WriteLine(Help());
                return CommandResult.ReturnError;
            }

            string name = Tools.StripQuotes(args[index + 1]);
            Logger.Info("Unregistering {0}.{1}", name, majorVersion);
            TaldarenUpdateEngine.Instance.UnregisterTaldarenApplication(name, majorVersion);
            return CommandResult.ReturnSuccess;
        }

        public override string Help()
        {
            return string.Format(CultureInfo.InvariantCulture,
                "{0} [name] [major version]", CommandName);
        }
    }
}
