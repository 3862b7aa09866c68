/*
 * Implements the phaseTwo command as a singleton that expects its tag followed by a directory
 * path. Process finds the tag, stores the next argument as the transition directory exposed by
 * TransitionDirectory, and succeeds only if that directory exists. Remove drops both the tag and
 * its path from the shared Command.CommandLineArgs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Globalization;

namespace MeltaZo.DalnoNo.Commands
{
    public class CommandPhaseTwoTest : Command
    {
        public const String CommandTag = "phaseTwo";

        private static CommandPhaseTwoTest _instance = new CommandPhaseTwoTest();

        private String _transitionDirectory;

        public static CommandPhaseTwoTest Instance
        {
            get { return CommandPhaseTwoTest._instance; }
        }

        public string TransitionDirectory
        {
            get
            {
                return _transitionDirectory;
            }
        }

        private CommandPhaseTwoTest() : base(CommandPhaseTwoTest.CommandTag) 
        {
        }

        public override bool Match(String[] args)
        {
            return base.Match(args);
        }

        public override CommandResult Process(String[] args)
        {
            if (!Match(args))
            {
                return CommandResult.ReturnError;
            }
            // Match has already confirmed the tag is present, so this index is never -1 here.
            int tagIndex = Array.IndexOf(args, CommandName);
            // There must be at least one argument after the tag. With {"x","phaseTwo"} the index
            // is 1, and a length of 2 is below 3, so this returns an error.
            if (args.Length < tagIndex + 2)
            {
                return CommandResult.ReturnError;
            }
            // The field is set before the existence check, so after a failure it keeps the
            // rejected path.
            _transitionDirectory = args[tagIndex + 1];
            if (!Directory.Exists(_transitionDirectory))
            {
                return CommandResult.ReturnError;
            }
            return CommandResult.ReturnSuccess;
        }

        public override string Help()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} [TransitionDirectory]", CommandName);
        }

        public override void Remove()
        {
            List<String> argList = new List<string>();
            Boolean found = false;
            for (int index = 0; index < Command.CommandLineArgs.Length; index++)
            {
                if (!found && Command.CommandLineArgs[index] == CommandName)
                {
                    found = true;
                    // This skips the directory argument too: the extra increment plus the loop's
                    // own increment move past both entries. {"phaseTwo","dir","y"} becomes {"y"}.
                    index++;
                }
                else
                {
                    argList.Add(Command.CommandLineArgs[index]);
                }
            }
            Command.CommandLineArgs = argList.ToArray();
        }
    }
}
