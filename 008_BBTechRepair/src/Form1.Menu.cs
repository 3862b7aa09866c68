/*
 * The menu handlers that Form1 wires but no file held: Help > Register opens the product's
 * registration dialog; File > Change disk and File > Check source disk look at the disks again and
 * say which one the product has as its backup disk and as the source disk (the "Device" keys'
 * SelectedDevice and SourceDrive marks, as MelroTix's CMainClass reads them).
 */
using System;
using System.Windows.Forms;
using GalmeNia;
using MelroTix;

namespace BBTechRepair
{
	public partial class Form1
	{
		/// <summary>
		/// The registration dialog, where the product key is entered (its other button opens
		/// CRegistration's web page for buying one).
		/// </summary>
		private void menuItemRegister_Click(object sender, System.EventArgs e)
		{
			Activation ActivationBox;

			ActivationBox = new Activation();
			ActivationBox.ShowDialog();
		}

		/// <summary>
		/// After the backup disk has been changed: the devices are listed again and the one marked
		/// as the backup disk (pCurrentDevice) is named, or the technician is told none is there.
		/// </summary>
		private void m_UpdateTranslationButton_Click(object sender, System.EventArgs e)
		{
			CMainClass pMain = CMainClass.GetInstance();

			new CBackupProcess(this, 0).BASE_CheckDeviceConnection(false);
			pMain.GetDeviceOptions();
			ShowDisk(pMain.pCurrentDevice, "BBTR0015", "BBTR0016");
		}

		/// <summary>
		/// Whether the source disk recorded at installation (pSourceDevice) is connected: it is named,
		/// or the technician is told that it is missing or that none is recorded.
		/// </summary>
		private void m_CheckSourceDiskButton_Click(object sender, System.EventArgs e)
		{
			ResourceLoader CMSRM = ResourceLoader.GetInstance();
			CMainClass pMain = CMainClass.GetInstance();
			string szDeviceString = null;

			new CBackupProcess(this, 0).BASE_GetDeviceList(1, 0);
			pMain.GetDeviceOptions();
			if (pMain.pSourceDevice == null && !CUtil.GetInstance().GetDeviceStringFromRegistry(false, ref szDeviceString))
			{
				MessageBox.Show(CMSRM.LoadString("BBTR0019"), CMSRM.LoadUntranslatedString("BAPP0001"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			ShowDisk(pMain.pSourceDevice, "BBTR0017", "BBTR0018");
		}

		/// <summary>
		/// Names a disk, its model (^1) and drive letters (^2), with the string szFound, or says
		/// with szMissing that it is not connected.
		/// </summary>
		private void ShowDisk(CDevice pDevice, string szFound, string szMissing)
		{
			ResourceLoader CMSRM = ResourceLoader.GetInstance();

			if (pDevice != null)
			{
				MessageBox.Show(CMSRM.LoadString(szFound).Replace("^1", pDevice.szDeviceModel.Trim()).Replace("^2", pDevice.szDriveLetters),
					CMSRM.LoadUntranslatedString("BAPP0001"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			else
			{
				MessageBox.Show(CMSRM.LoadString(szMissing), CMSRM.LoadUntranslatedString("BAPP0001"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}
	}
}
