/*
 * Holds an optional unmanaged parameter and a success flag as static fields; the constructor
 * stores the parameter.
 */
using System.Windows.Forms;

namespace MelroTix
{
    public class CBackupRegistryThread
    {
        // optional param
        unsafe public static void *	m_pParam				= null;

        public static bool m_bOK = false;

        unsafe public CBackupRegistryThread(void * pP)
        {
            m_pParam = pP;
        }
    }	// class
}
