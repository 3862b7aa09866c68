/*
 * The options block as a managed object: SecurityDeviceList has the device list built again
 * through it (BBPages' Program.GetBBOptions gives it). It is Module1's options block and its
 * GET_DEVICE_LIST under the names that page uses.
 */
namespace MelroTix
{
	public class OptionsControl
	{
		/// <summary>
		/// Lists the devices and their drive letters into the options block (all of them again with
		/// bBuildList) and returns the number of backup devices.
		/// </summary>
		public unsafe int RefreshBackupDevicesList(bool bBuildList, int nLangID)
		{
			CBBOptions* options = Module1.GetBBOptions();
			Module1.GET_DEVICE_LIST(options, bBuildList ? 1 : 0, nLangID);
			return options->nBackupDevCount;
		}
	}
}
