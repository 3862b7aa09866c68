/*
 * Module1's native helpers whose C++ bodies were lost, written in C# from their callers: the
 * options block that holds the device list (GetBBOptions, mh, ju), the device list that the DevClass
 * library builds into it (GET_DEVICE_LIST, kj) and what is read from it (CopyDeviceList, mj, mm),
 * with each device's password status from BBSec (CHECK_PASSWORD), and the one-button call (im).
 */
using System.Runtime.CompilerServices;
using MelroTix;

// The programs that call Module1 directly (exit, FindWindow, SendMessage, ju, im).
[assembly: InternalsVisibleTo("BBBackup")]
[assembly: InternalsVisibleTo("BBControlCenter")]
[assembly: InternalsVisibleTo("BBPages")]

namespace MelroTix
{
	// CRegistration's name for the Windows imports that Module1 declares.
	internal class NativeMethods : Module1
	{
	}
}

internal partial class Module1
{
	// The options block that GetBBOptions makes on first use and ju releases.
	internal unsafe static CBBOptions* g_bbOptions;

	// CBBOptions's constructor: no devices listed yet.
	internal unsafe static CBBOptions* mh(CBBOptions* b)
	{
		*b = default(CBBOptions);
		return b;
	}

	// Element i of the 32-bit build's device vector (four bytes each).
	internal unsafe static void* ko(std.af* v, uint i)
	{
		return (void*)(*(uint*)((nint)v + 4) + i * 4);
	}

	// Lists the devices and their drive letters into the options block (004 calls it gq).
	internal unsafe static void GET_DEVICE_LIST(CBBOptions* b, int nBuildList, int nLangID)
	{
		IS_ABS_PRESENT(b, nBuildList, 0, 0);
		GET_ABS_DRIVELETTERS(b);
	}

	internal unsafe static void kj(CBBOptions* b, int nBuildList, int nLangID)
	{
		GET_DEVICE_LIST(b, nBuildList, nLangID);
	}

	// Whether a device has a user password (1), none (0) or cannot say (-1).
	[System.Runtime.InteropServices.DllImport("BBSec", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	internal static extern int CHECK_PASSWORD(string p0, int p1);

	// Copies the options block's device list into the managed list that CMainClass keeps.
	internal unsafe static void CopyDeviceList(CBBOptions* b, CDeviceList pmngList)
	{
		pmngList.RemoveAllDevices();
		pmngList.nDeviceCount = b->nDeviceCount;
		pmngList.nBackupDevCount = b->nBackupDevCount;
		pmngList.nHDDCount = b->nHDDCount;
		pmngList.nNewDevice = b->nNewDevice;
		pmngList.bOneButtonDevice = b->bOneButtonDevice;
		pmngList.bSecurityEnabled = b->bSecurityEnabled;
		pmngList.nRescueTransfer = b->nRescueTransfer;
		for (int i = 0; i < b->nDeviceCount; i++)
		{
			BACKUP_DEVICE* d = b->pDevices + i;
			CDevice dev = new CDevice();
			dev.nConnectStatus = d->nConnectStatus;
			dev.nDriveNumber = d->nDriveNumber;
			dev.nDeviceType = d->nDeviceType;
			dev.nDeviceSigniture = d->nDeviceSigniture;
			dev.szDriveLetters = new string(d->szDriveLetters);
			dev.szDeviceModel = new string(d->szDeviceModel);
			dev.szFirmwareRevision = new string(d->szFirmwareRevision);
			dev.szCapacity = new string(d->szCapacity);
			dev.pAccessString = new string(d->szAccessString);
			dev.n64DriveCapacity = new ulong[8];
			dev.n64DriveFreeSpace = new ulong[8];
			for (int n = 0; n < 8; n++)
			{
				dev.n64DriveCapacity[n] = d->n64DriveCapacity[n];
				dev.n64DriveFreeSpace[n] = d->n64DriveFreeSpace[n];
			}
			// Not installed, selected or the restore source until the caller says so. A device that
			// takes a password is protected (status 1) when BBSec finds its user password set.
			dev.btInstalledDevice = new byte[1];
			dev.btSelectedDevice = new byte[1];
			dev.btSourceDevice = new byte[1];
			dev.btPasswordStatus = new byte[1];
			if ((dev.nDeviceType & (int)DeviceType.DEVTYPE_PASSWORD) != 0 && CHECK_PASSWORD(dev.pAccessString, dev.nDeviceType) > 0)
				dev.btPasswordStatus[0] = 1;
			dev.pMediaInfo = new CDevice.MEDIA_INFO();
			pmngList.AddDevice(dev);
		}
	}

	// The device that holds the system volume (the drive of the Windows folder), or null.
	private unsafe static BACKUP_DEVICE* BootDevice(CBBOptions* b, bool bBuildList)
	{
		System.Text.StringBuilder windir = new System.Text.StringBuilder(300);
		if (bBuildList || b->pDevices == null)
			GET_DEVICE_LIST(b, 1, 0);
		if (GetSystemWindowsDirectory(windir, 300) == 0)
			return null;
		for (int i = 0; i < b->nDeviceCount; i++)
		{
			if (new string(b->pDevices[i].szDriveLetters).IndexOf(windir[0]) >= 0)
				return b->pDevices + i;
		}
		return null;
	}

	// IsBootedDeviceUSB: whether the system volume is on a USB device.
	internal unsafe static bool mj(CBBOptions* b)
	{
		BACKUP_DEVICE* d = BootDevice(b, false);
		return d != null && (d->nDeviceType & (int)DeviceType.DEVTYPE_USB) != 0;
	}

	// The drive letters of the device that the system booted from ("" when none is listed).
	internal unsafe static string mm(CBBOptions* b, bool bBuildList)
	{
		BACKUP_DEVICE* d = BootDevice(b, bBuildList);
		return d != null ? new string(d->szDriveLetters) : "";
	}

	// Turns the one-button device's button on or off (001 at exit, for one-button devices).
	internal unsafe static void im(CBBOptions* b, bool bLedOn)
	{
		ISSUE_ONE_BUTTON(b, bLedOn ? 1 : 0);
	}

	// Releases the options block when the backup is done (001 CloseBackup); GetBBOptions makes a new one.
	internal unsafe static void ju()
	{
		CBBOptions* b = g_bbOptions;
		if (b != null)
		{
			g_bbOptions = null;
			ClearDeviceLists(b);
			delete(b->pDevices);
			delete(b);
		}
	}
}
