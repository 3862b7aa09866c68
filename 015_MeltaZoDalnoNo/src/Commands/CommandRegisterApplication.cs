/*
 * Handles the "register" command: register [name] [version] [install path] records the
 * application in the updater's registry table, so that the default run updates it.
 */
using System;
using System.Globalization;

namespace MeltaZo.DalnoNo.Commands
{
    public class CommandRegisterApplication : Command
    {
        public const string CommandTag = "register";

        static CommandRegisterApplication _instance;
        public static Command Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CommandRegisterApplication();
                }
                return _instance;
            }
        }

        private CommandRegisterApplication() : base(CommandTag) { }

        public override CommandResult Process(string[] args)
        {
            int index = GetCommandIndex(args);
            if (index == -1 || args.Length < index + 4)
            {
                Logger.Error("Invalid number of parameters for register");
                Console.Write("Usage : DalnoNo ");
                Console.WriteLine(Help());
                return CommandResult.ReturnError;
            }

            string name = Tools.StripQuotes(args[index + 1]);
            Version version;
            try
            {
                version = new Version(Tools.StripQuotes(args[index + 2]));
            }
            catch (Exception ex)
            {
                Logger.Error("Invalid version for register: " + args[index + 2]);
                Logger.Error(ex);
                return CommandResult.ReturnError;
            }
            string installPath = Tools.StripQuotes(args[index + 3]);

            Logger.Info("Registering {0} {1} at {2}", name, version, installPath);
            TaldarenUpdateEngine.Instance.RegisterTaldarenApplication(name, version, installPath);
            return CommandResult.ReturnSuccess;
        }

        public override string Help()
        {
            return string.Format(CultureInfo.InvariantCulture,
                "{0} [name] [version] [install path]", CommandName);
        }
    }
}
