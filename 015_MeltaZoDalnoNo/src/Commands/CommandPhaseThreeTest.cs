/*
 * Implements the phaseThree command as a singleton. Process succeeds only when the tag appears in
 * the given arguments. Remove can take the first copy of that tag out of the shared
 * Command.CommandLineArgs and leaves the remaining arguments in their order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MeltaZo.DalnoNo.Commands
{
    public class CommandPhaseThreeTest : Command
    {
        public const String CommandTag = "phaseThree";

        /// <summary>
        /// This single instance is created on first use of the type and is reached only through
        /// Instance.
        /// </summary>
        private static CommandPhaseThreeTest _instance = new CommandPhaseThreeTest();

        public static CommandPhaseThreeTest Instance
        {
            get { return CommandPhaseThreeTest._instance; }
        }

        private CommandPhaseThreeTest() : base(CommandPhaseThreeTest.CommandTag) 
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
        /// Copies every argument except the first match of the tag; {"a","phaseThree","phaseThree"}
        /// becomes {"a","phaseThree"}. CommandLineArgs must already be set.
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
