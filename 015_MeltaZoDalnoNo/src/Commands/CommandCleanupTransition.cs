/*
 * Handles the "cleanuptransition" command, with which the self-updated DalnoNo.exe is started
 * (ProcessSelfUpdate): cleanuptransition [transition folder] deletes the temporary copy of the
 * updater that ran the self-update.
 */
using System;
using System.Globalization;
using MeltaZo.DalnoNo.General;

namespace MeltaZo.DalnoNo.Commands
{
    public class CommandCleanupTransition : Command
    {
        public const string CommandTag = "cleanuptransition";

        static CommandCleanupTransition _instance;
        public static Command Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CommandCleanupTransition();
                }
                return _instance;
            }
        }

        private CommandCleanupTransition() : base(CommandTag) { }

        public override CommandResult Process(string[] args)
        {
            int index = GetCommandIndex(args);
            if (index == -1 || args.Length < index + 2)
            {
                Logger.Error("Invalid number of parameters for cleanuptransition");
                return CommandResult.ReturnError;
            }

            string transitionDirectory = Tools.StripQuotes(args[index + 1]);
            Logger.Info("Removing transition copy : " + transitionDirectory);
            FileUtilities.SafeDeleteDirectory(transitionDirectory);
            return CommandResult.ReturnSuccess;
        }

        public override string Help()
        {
            return string.Format(CultureInfo.InvariantCulture,
                "{0} [transition path]", CommandName);
        }
    }
}
