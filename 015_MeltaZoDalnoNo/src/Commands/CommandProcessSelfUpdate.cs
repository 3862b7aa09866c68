/*
 * Handles the selfupdate command that a transition copy of the updater receives. It checks that it
 * is not running from the registered updater install path and validates the package argument and
 * its file name. It then looks up the registered updater for the package's major version. Finally
 * it passes the package, the install path and any trailing launch arguments to
 * TaldarenUpdateEngine.ProcessSelfUpdate. Remove trims the command and its package argument from
 * the shared Command.CommandLineArgs, so they are not passed on again when the updated program is
 * relaunched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using MeltaZo.DalnoNo.General;

namespace MeltaZo.DalnoNo.Commands
{
    public class CommandProcessSelfUpdate : Command
    {
        public static Command Instance
        {
            get
            {
                return _instance;
            }
        }
        /// <summary>
        /// Created eagerly through the private constructor, so Instance always returns this one
        /// object.
        /// </summary>
        private static CommandProcessSelfUpdate _instance = new CommandProcessSelfUpdate();
        public const string CommandTag = "selfupdate";

        private CommandProcessSelfUpdate() :
              base(CommandTag)
        {
        }

        public override bool Match(string[] args)
        {
            return GetCommandIndex(args) > -1;
        }

        public override CommandResult Process(string[] args)
        {
            Logger.Info("Processing Self Update Command");
            int index = GetCommandIndex(args);
            if (index < 0)
            {
                Logger.Error("Invalid command received for self-update command");
                return CommandResult.ReturnError;
            }

            string localDirectory = FileUtilities.GetExecutingDirectory();
            TaldarenRegisteredApplication updaterApp = TaldarenApplicationRegistry.Instance.GetUpdaterApplication();
            // A case-insensitive match between this process's folder and the registered updater
            // install path ends the command with an error. This means the extraction in
            // ProcessSelfUpdate only runs from a copy located elsewhere. When no updater is
            // registered, the check is skipped.
            if (updaterApp != null &&  string.Compare(updaterApp.InstallPath, localDirectory, true,
                CultureInfo.InvariantCulture) == 0)
            {
                Logger.Error("Attempting to run selfupdate against install path");
                return CommandResult.ReturnError;
            }

            // argv[0] : name of command
            // argv[1] : path
            // argv[2] : launch options (optional)
            int numberArguments = index + 2;
            // numberArguments counts entries up to and including the package path. For args
            // [selfupdate, pkg], index is 0, so at least 2 entries are needed, and any entries
            // from position 2 on are launch arguments.
            if (args.Length < numberArguments)
            {
                Logger.Error("Invalid number of parameters for self update");
                Console.Write("Usage : DalnoNo ");
                Console.WriteLine(Help());
                return CommandResult.ReturnError;
            }

            string packageFile = Tools.StripQuotes(args[index + 1]);
            Logger.Info("Processing Self Update Package:" + packageFile);
            if (!File.Exists(packageFile))
            {
                Logger.Error("Missing TaldarenUpdate Package");
                return CommandResult.ReturnError;
            }

            // Get registered location for DalnoNo
            TaldarenApplicationRegistry registry = TaldarenApplicationRegistry.Instance;

            string executingPackageDirectory = TaldarenUpdateEngine.ApplicationName;

            string appName;
            int majorVersion, minorVersion;
            // Only the major version parsed from the package file name is used below. A name that
            // cannot be parsed rejects the package before any registry lookup.
            if (!Tools.GetAppInfoFromPackageName(Path.GetFileName(packageFile),
                out appName, out majorVersion, out minorVersion))
            {
                Logger.Error("Invalid Update Package:" + packageFile);
                return CommandResult.ReturnError;
            }

            // The lookup pairs the updater's own application name with the package's major
            // version. A package for a major version with no registered updater entry is therefore
            // rejected.
            TaldarenRegisteredApplication registeredApp = registry.GetApplication(executingPackageDirectory, majorVersion);

            if (registeredApp == null)
            {
                Logger.Error(TaldarenUpdateEngine.ApplicationName + " Not Properly Registered");
                return CommandResult.ReturnError;
            }

            string updaterInstallLocation = registeredApp.InstallPath;

            // get launch arguments
            string[] updatedLaunchArgs;
            // Everything after the package path is copied out as launch arguments; when there are
            // none, null is passed on.
            if (args.Length > numberArguments)
            {
                updatedLaunchArgs = new string[args.Length - numberArguments];
                Array.Copy(args, numberArguments, updatedLaunchArgs, 0, args.Length - numberArguments);
                Logger.Info("Adding original arguments to updated DalnoNo");
            }
            else
            {
                updatedLaunchArgs = null;
            }

            // Self start updater
            CommandResult engineResult = TaldarenUpdateEngine.Instance.ProcessSelfUpdate(updatedLaunchArgs, packageFile, updaterInstallLocation);
            return engineResult;
        }

        public override string Help()
        {
            return string.Format(CultureInfo.InvariantCulture,
                "{0} [name] [package path] [launch arguments]", CommandName);
        }

        public override void Remove()
        {
            List<String> newArgs = new List<String>();
            bool found = false;

            // go through nonupdate args, and remove the ones that relate to this command
            for (int i = 0; i < CommandLineArgs.Length; i++)
            {
                // Only the first occurrence of the command name is removed, together with the
                // argument right after it, which the extra i++ skips. For [selfupdate, pkg, a] the
                // result is [a]. Later occurrences are kept as ordinary arguments.
                if (!found && CommandLineArgs[i] == CommandName)
                {
                    found = true;
                    i++;
                }
                else
                {
                    newArgs.Add(CommandLineArgs[i]);
                }
            }

            CommandLineArgs = newArgs.ToArray();
        }
    }
}
