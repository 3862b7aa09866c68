using System;

namespace MelroTix
{
	/// <summary>
	/// ManagedWrapper for starting and stopping the DLL's native runtime.
	/// </summary>
	public class ManagedWrapper
	{
        /// <summary>
        /// Initialize the C runtime of the DLL.
        /// </summary>
        public static int Initialize()
        {
            int retval = 0; // Assume success

            try
            {
                Module.__crt_dll_initialize();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                retval = 1;
            }
            return retval;
        }

        /// <summary>
        /// Terminate the C runtime of the DLL.
        /// </summary>
        public static int Terminate()
        {
            int retval = 0; // Assume success

            try
            {
                Module.__crt_dll_terminate();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                retval = 1;
            }
            return retval;
        }
	}
}
