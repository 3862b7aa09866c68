/*
 * Records source and transition directories around a copy as a test hook, and lets a test check
 * both the copy phase and the directory contents. The one-argument form marks the state before the
 * copy, the two-argument form the state after.
 */
using System.Xml.Serialization;
using MeltaZo.DalnoNo;
using MeltaZo.DalnoNo.General;

namespace MeltaZo.DalnoNo.TestOutput
{
    public class TransitionCopyHook : TestHook
    {
        private bool _beforeCopy;
        private string _sourceDirectory;
        private string _transitionDirectory;

        public static void Output(string sourceDirectory)
        {
            TransitionCopyHook hook = new TransitionCopyHook(sourceDirectory);
            hook.Serialize();
        }
        public static void Output(string sourceDirectory, string transitionDirectory)
        {
            TransitionCopyHook hook = new TransitionCopyHook(sourceDirectory, transitionDirectory);
            hook.Serialize();
        }

        [XmlAttribute]
        public bool BeforeCopy
        {
            get { return _beforeCopy; }
            set { _beforeCopy = value; }
        }
        
        [XmlAttribute]
        public string SourceDirectory
        {
            get { return _sourceDirectory; }
            set { _sourceDirectory = value; }
        }

        [XmlAttribute]
        public string TransitionDirectory
        {
            get { return _transitionDirectory; }
            set { _transitionDirectory = value; }
        }

        public TransitionCopyHook()
            : base(typeof(TransitionCopyHook).Name)
        { }

        public TransitionCopyHook(string sourceDirectory, string transitionDirectory)
            : this()
        {
            _beforeCopy = false;
            _sourceDirectory = sourceDirectory;
            _transitionDirectory = transitionDirectory;
        }
        /// <summary>
        /// TransitionDirectory is left null here and is later passed to CompareDirectories as it
        /// stands.
        /// </summary>
        public TransitionCopyHook(string sourceDirectory)
            : this()
        {
            _beforeCopy = true;
            _sourceDirectory = sourceDirectory;
        }

        /// <summary>
        /// True matches hooks made by the one-argument constructor or read back with BeforeCopy
        /// set.
        /// </summary>
        internal bool Validate(bool beforeCopy)
        {
            bool result = _beforeCopy == beforeCopy;
            // Runs only when the phase matches, because && short-circuits; directory equality is
            // decided entirely by FileUtilities.CompareDirectories.
            result = result && General.FileUtilities.CompareDirectories(SourceDirectory, TransitionDirectory);
            return result;
        }
    }
}
