using MelroTix;
using CyvaTix;

namespace BBPages
{
	public partial class BackupSetRecovery
	{
		/// <summary>
		/// Takes the recovered set back: it replaces the registered set of the same ID, or joins
		/// the sets; an encrypted set's encryption user and custodians, when they are not those
		/// in force, become the ones in force. The sets and the encryption settings are written
		/// to the registry, and the wizard ends (SetsEditor shows again).
		/// </summary>
		private void btnAccept_Click(object sender, System.EventArgs e)
		{
			CMainClass main = CMainClass.GetInstance();
			int nDupSetIndex = 0;

			if (IsDuplicatedSetID(ref nDupSetIndex))
				main.pBackup[m_context.m_RecoveryBackupSet] = nDupSetIndex;
			else
				main.pBackup.AddSet(m_context.m_RecoveryBackupSet);

			if (m_context.m_RecoveryBackupSet.Encryption != 0 && IsEncryptionInfoChanged())
			{
				ReplaceEncryptionDataInMain();
				main.FlushEncryptionInfo();
			}

			main.pBackup.FlushRegisteredBackupSets(main.nAppLevel);
			PageManager.GetInstance().CancelAllWizards(true);
		}

		/// <summary>
		/// Compares two encryption data buffers from the offsets given: 0 when they hold the same
		/// bytes, else not 0.
		/// </summary>
		private static unsafe int CompareEncryptionData(byte* pSrc, int nSrcLen, int nSrcOffset, byte* pDst, int nDstLen, int nDstOffset)
		{
			if (nSrcLen - nSrcOffset != nDstLen - nDstOffset)
				return 1;
			for (int i = 0; i < nSrcLen - nSrcOffset; i++)
			{
				if (pSrc[nSrcOffset + i] != pDst[nDstOffset + i])
					return 1;
			}
			return 0;
		}
	}
}
