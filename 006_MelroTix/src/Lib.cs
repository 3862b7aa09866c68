/*
 * Declares the advapi32 RegLoadKey and RegUnLoadKey calls that LoadHive and UnLoadHive use to
 * mount and remove a hive file under a root key; both return a Win32 error code, 0 meaning
 * success.
 */
using System;
using System.Runtime.InteropServices;

namespace MelroTix
{
	internal static class Lib
	{
		// HIVE ==============================================================================
		[DllImport( "advapi32.dll" )]
		extern public static Int32 RegLoadKey(Int32 nTargetKey, string pszKey, String pszHivePath);
		// ===================================================================================
		[DllImport( "advapi32.dll" )]
		extern public static Int32 RegUnLoadKey(Int32 nTargetKey, string pszKey);
		// ===================================================================================
	}
}
