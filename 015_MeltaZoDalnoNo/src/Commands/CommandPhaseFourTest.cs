/*
 * Implements the phaseFour command as a singleton. It matches when its tag appears anywhere in the
 * argument array, and Process succeeds on that match alone. Remove can strip the tag out of the
 * shared Command.CommandLineArgs and keeps the other arguments in their order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MeltaZo.DalnoNo.Commands
{
    public class CommandPhaseFourTest : Command
    {
        public const String CommandTag = "phaseFour";

        /// <summary>
        /// The single instance is created when the type is first used; the private constructor
        /// means no other instance can exist.
        /// </summary>
        private static CommandPhaseFourTest _instance = new CommandPhaseFourTest();

        public static CommandPhaseFourTest Instance
        {
            get { return CommandPhaseFourTest._instance; }
        }

        private CommandPhaseFourTest() : base(CommandPhaseFourTest.CommandTag) 
        {
        }

        public override CommandResult Process(String[] args)
        {
            if (!Match(args))
            {
                return CommandResult.ReturnError;
            }
            return CommandResult.ReturnSuccess;
        }

        public override string Help()
        {
            return CommandName;
        }

        /// <summary>
        /// Rebuilds the shared array without the first occurrence of the tag and keeps any later
        /// duplicates: {"phaseFour","x","phaseFour"} becomes {"x","phaseFour"}. CommandLineArgs
        /// must be set before this is called.
        /// </summary>
        public override void Remove()
        {
            List<String> argList = new List<string>();
            Boolean found = false;
            for (int index = 0; index < Command.CommandLineArgs.Length; index++)
            {
                if (!found && Command.CommandLineArgs[index] == CommandName)
                {
                    found = true;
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
