/*
 * The pages' name for MelroTix's options block as a managed object (SecurityDeviceList's
 * RefreshList), as BBGlobals (Defines.cs) is for the native one.
 */
namespace BBPages
{
	internal static class Program
	{
		public static MelroTix.OptionsControl GetBBOptions()
		{
			return new MelroTix.OptionsControl();
		}
	}
}
