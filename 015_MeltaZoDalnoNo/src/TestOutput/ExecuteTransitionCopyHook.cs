/*
 * Records the path and argument line of a copied engine as a test hook, and checks them against
 * expected values. Output builds and serialises it in one call.
 */
using System;
using System.Xml.Serialization;

namespace MeltaZo.DalnoNo.TestOutput
{
    public class ExecuteTransitionCopyHook : TestHook
    {
        private string _temporaryPath;
        private string _argLine;

        public static void Output(string temporaryPath, string argLine)
        {
            ExecuteTransitionCopyHook hook = new ExecuteTransitionCopyHook(temporaryPath, argLine);
            hook.Serialize();
        }

        [XmlAttribute]
        public string TemporaryPath
        {
            get { return _temporaryPath; }
            set { _temporaryPath = value; }
        }
    
        public string Args
        {
            get { return _argLine; }
            set { _argLine = value; }
        }

        public ExecuteTransitionCopyHook()
            : base(typeof(ExecuteTransitionCopyHook).Name)
        { }

        public ExecuteTransitionCopyHook(string temporaryPath, string argLine)
            : this()
        {
            _temporaryPath = temporaryPath;
            _argLine = argLine;
        }

        /// <summary>
        /// Matches only if the directory and file name of TemporaryPath equal the expected ones,
        /// ignoring case, and the argument line splits into exactly the expected arguments.
        /// </summary>
        internal bool Validate(string transitionDir, string engineFileName, params string[] args)
        {
            string hookPath = System.IO.Path.GetDirectoryName(TemporaryPath);
            string hookFile = System.IO.Path.GetFileName(TemporaryPath);
            if (string.Compare(transitionDir, hookPath, true, System.Threading.Thread.CurrentThread.CurrentUICulture) != 0 ||
                string.Compare(engineFileName, hookFile, true, System.Threading.Thread.CurrentThread.CurrentUICulture) != 0)
            {
                return false;
            }
            
            if (args.Length > 0 && string.IsNullOrEmpty(Args))
            {
                return false;
            }
            // Splits only at the first space: "run C:\a b" gives "run" and "C:\a b", so args must
            // hold the first word and then the whole rest as one item.
            string[] argswithOnlyArgs = Args.Split(new char[] { ' ' }, 2);
            if (args.Length != argswithOnlyArgs.Length)
            {
                return false;
            }

            for(int i = 0; i < argswithOnlyArgs.Length; ++i)
            {
                // Each part is trimmed on both sides and compared case-sensitively under the
                // current culture.
                if (string.Compare(argswithOnlyArgs[i].Trim(), args[i].Trim(), StringComparison.CurrentCulture) != 0)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
