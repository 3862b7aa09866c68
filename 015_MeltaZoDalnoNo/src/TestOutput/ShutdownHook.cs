/*
 * Records a shutdown command result as a test hook, written as an XML attribute; Output builds and
 * serialises it in one call, and the parameterless constructor lets XmlSerializer recreate it.
 */
using System.Xml.Serialization;

namespace MeltaZo.DalnoNo.TestOutput
{
    public class ShutdownHook : TestHook
    {
        private Commands.CommandResult _result;

        public static void Output(Commands.CommandResult result)
        {
            ShutdownHook hook = new ShutdownHook(result);
            hook.Serialize();    
        }


        [XmlAttribute]
        public Commands.CommandResult Result
        {
            get { return _result; }
            set { _result = value; }
        }
        
        public ShutdownHook() 
            : base(typeof(ShutdownHook).Name) 
        { }

        public ShutdownHook(Commands.CommandResult result)
            : this()
        {
            _result = result;
        }
    }
}
