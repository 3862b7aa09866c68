/*
 * Gives a host two static entry points, Initialize and Terminate, that call
 * Module.__crt_dll_initialize and Module.__crt_dll_terminate. Each returns 0 when the call
 * completes. If the call throws, it writes the exception to the console and returns 1, so no
 * exception reaches the caller. Module declares four static extern methods with no managed body.
 */
using System;
using System.Runtime.InteropServices;

namespace TALDARENControls
{
	/// <summary>
	/// Each method returns a status code rather than throwing, so callers must check for 1 to
	/// detect a failed call.
	/// </summary>
	public class ManagedWrapper
	{
		//
		// This is called when the DLL is loaded.
		//
		public static int Initialize()
		{
			int result = 0;
			try
			{
				Module.__crt_dll_initialize();
			}
			catch( Exception e ) {
				Console.WriteLine(e);
				result = 1;
			}
			return result;
		}
		
		//
		// This is called when the DLL is being unloaded.
		//
		public static int Terminate()
		{
			int result = 0;
			try 
			{
				Module.__crt_dll_terminate();
			}
			catch( Exception e ) 
			{
				Console.WriteLine(e);
				result = 1;
			}
			return result;
		}
	}
}

/// <summary>
/// Each method is marked MethodImplOptions.Unmanaged with PreserveSig, so its signature is used
/// exactly as declared. SuppressUnmanagedCodeSecurity skips the code-access security stack walk on
/// each call.
/// </summary>
internal unsafe class Module
{
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged|System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Security.SuppressUnmanagedCodeSecurity]
	public static extern int _DllMainCRTStartup( void* p0, uint p1, void* p2 );
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged|System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void Sleep( uint p0 );
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged|System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Security.SuppressUnmanagedCodeSecurity]
	public static extern int InterlockedExchange( int* p0, int p1 );
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged|System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Security.SuppressUnmanagedCodeSecurity]
	public static extern uint GetCurrentThreadId();
}
