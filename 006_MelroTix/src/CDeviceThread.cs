/*
 * The constructor stores the options pointer and disconnect flag in static fields; ThreadProc
 * checks the connection with them and sets m_bDeviceOK.
 */
namespace MelroTix
{
public unsafe class CDeviceThread
{

	public static void*	m_pPinBBOpts;
	public static bool	m_bDisconnect;
	public static bool	m_bDeviceOK = false;

	public unsafe CDeviceThread(void* pPinBBOpts , bool	bDisconnect)
	{
		m_pPinBBOpts = pPinBBOpts;
		m_bDisconnect	= bDisconnect;
	}

	public static void ThreadProc()
	{
		m_bDeviceOK = Module1.CHECK_DEVICE_CONNECTION(m_pPinBBOpts , m_bDisconnect);
	}
}

}
