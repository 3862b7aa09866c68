/*
 * Carries any command name with an argument array as a test hook. TestHook.OutputGeneric creates
 * it and writes it immediately.
 */
using System.Xml.Serialization;

namespace MeltaZo.DalnoNo.TestOutput
{
	public class GenericCopyHook : TestHook
	{
		private string _command;
		private object[] _args;

		public static void Output(string command,
			object[] args)
		{
            GenericCopyHook hook = new GenericCopyHook(command, args);
			hook.Serialize();
		}

		/// <summary>
		/// Holds the command. HookName stays fixed as "GenericCopyHook".
		/// </summary>
		[XmlAttribute]
		public string Name
		{
			get
			{
				return _command;
			}
			set
			{
				_command = value;
			}
		}

		/// <summary>
		/// Having no XmlAttribute, the array serializes as a child element.
		/// </summary>
		public object[] Args
		{
			get
			{
				return _args;
			}
			set
			{
				_args = value;
			}
		}

        /// <summary>
        /// For serialization
        /// </summary>
        public GenericCopyHook()
            : base("GenericCopyHook")
        {
        }

        public GenericCopyHook (string command,
			object[] args)
			: this()
		{
			_command = command;
			_args = args;
		}
	}
}
