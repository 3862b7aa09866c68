/*
 * Passes a test output command and its arguments straight on to TestHook.OutputGeneric.
 */
namespace MeltaZo.DalnoNo.TestOutput
{
    static class TestHooks
    {
        public static void Output(string command, params object[] args)
        {
            TestHook.OutputGeneric(command, args);
        }
    }
}
