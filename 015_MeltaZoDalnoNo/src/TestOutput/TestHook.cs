using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using MeltaZo.DalnoNo.General;

namespace MeltaZo.DalnoNo.TestOutput
{
    public abstract class TestHook
    {
        /// <summary>
        /// Deserializes a hook line to a Hook line object as defined by
        /// the hook format:
        /// HookName:Serialized object representation
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">Thrown if reader is null.</exception>
        public static TestHook Deserialize(TextReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            return Deserialize(reader.ReadLine());
        }

		#region Private Fields
		private string _hookName;
		#endregion

		#region Public Properties
		[XmlIgnore]
		public string HookName
		{
			get
			{
				return _hookName;
			}
		} 
		#endregion

		#region Public Members
        public static void OutputGeneric(string command,
			params object[] args)
		{
            GenericCopyHook.Output(command, args);
		}

        /// <summary>
        /// Deserializes a hook line to a Hook line object as defined by
        /// the hook format:
        /// HookName:Serialized object representation
        /// </summary>
        /// <param name="hookLine"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">Thrown if the hookLine is null or empty.</exception>
        public static TestHook Deserialize(string hookLine)
        {
            if (string.IsNullOrEmpty(hookLine))
            {
                throw new ArgumentNullException("hookLine");
            }
            // find the colon
            int index = hookLine.IndexOf(':');
            if (index < 0)
            {
                return null;
            }
            string hookName = hookLine.Substring(0, index);
            string objectData = hookLine.Substring(index + 1);
            Type type = GetType(hookName);
            if (type == null)
            {
                return null;
            }
            return (TestHook)XmlSerialize.DeserializeString(objectData, type);
        }

        /// <summary>
        /// Protected ctor to allow inheritance in a controlled manner.
        /// </summary>
        /// <param name="hookName"></param>
        protected TestHook(string hookName)
		{
            _hookName = hookName;
		} 

		public virtual void Serialize()
		{
			string objectData = XmlSerialize.Serialize(this, null, true);
			int index = objectData.IndexOf("?>");
			if (index > -1)
			{
				objectData = objectData.Substring(index + 2);
			}

			StringBuilder builder = new StringBuilder();
			builder.AppendFormat("{0}:", _hookName);
			builder.Append(objectData);
			builder.Append(Environment.NewLine);
			Trace.WriteLine(builder.ToString());
			Console.WriteLine(builder.ToString());
		}
		/// <summary>
		/// Returns a type based on the hook name.
		/// </summary>
		/// <param name="hookName"></param>
		/// <returns></returns>
		private static Type GetType(string hookName)
		{
			switch (hookName)
			{
                case "ExecuteTransitionCopyHook":
                    return typeof(ExecuteTransitionCopyHook);
                case "ShutdownHook":
                    return typeof(ShutdownHook);
                case "CheckForUpdatesHook":
                    return typeof(CheckForUpdatesHook);
                case "DownloadSelfUpdateHook":
                    return typeof(DownloadSelfUpdateHook);
                case "TransitionCopyHook":
                    return typeof(TransitionCopyHook);
                case "GenericCopyHook":
                    return typeof(GenericCopyHook);
			}
            return null;
		}	
		#endregion
	}
}
