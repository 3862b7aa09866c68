/*
 * Handles the update console command by checking its arguments and printing usage help when too
 * few are given.
 */
using System;
using System.Linq;
using System.Text;

namespace MeltaZo.DalnoNo.Commands
{
    public class CommandUpdateApplication : Command
    {
        public const string CommandTag = "update";

        static CommandUpdateApplication _instance;
        /// <summary>
        /// Created on first access and reused after that, though the public constructor still lets
        /// callers build separate instances.
        /// </summary>
        public static Command Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CommandUpdateApplication();
                }
                return _instance;
            }
        }

        public CommandUpdateApplication() : base(CommandTag) { }

        public override CommandResult Process(string[] args)
        {
            if (!Match(args))
            {
                return CommandResult.ReturnError;
            }

            // Only counts the whole array; where the tag sits is checked below.
            if (args.Length < 2)
            {
                Console.WriteLine("Invalid number of parameters for check for update");
                Console.Write("Usage : DalnoNo ");
                Console.WriteLine(Help());

                return CommandResult.ReturnError;
            }

            int index = GetCommandIndex(args);
            // A -1 index is rejected; otherwise at least one argument must follow the tag, so with
            // the tag at index 1, args needs three or more entries.
            if (index == -1 || args.Length < index + 2)
            {
                Console.WriteLine("Invalid number of parameters for update");
                Console.Write("Usage : DalnoNo ");
                Console.WriteLine(Help());

                return CommandResult.ReturnError;
            }


            return CommandResult.ReturnSuccess;
        }

        /// <summary>
        /// Returns only CommandName, so the usage line is the fixed program prefix followed by that
        /// name.
        /// </summary>
        public override string Help()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(CommandName);

            return sb.ToString();
        }
    }
}
