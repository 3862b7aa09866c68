using System;
using System.IO;

namespace Taldaren.BounceBack.AutoRestore
{
	public class RestoreManager
	{
		private BBAppSettings				m_bbSettings = null;
		private MelroTix.CBackupList		m_encryptedItemList = null;
		bool								m_bPwNeeded = false;
		int									m_nWinMajor = 5;
		int									m_nLangID = 1033;

		public RestoreManager()
		{
			m_bbSettings = new BBAppSettings();
		}

		public void CreateEncryptedItemList()
		{
			TaldarenRegistry		bbRegistry = m_bbSettings.BBRegistry;

			if( bbRegistry != null )
			{
				m_encryptedItemList = new MelroTix.CBackupList();

				int		nCount = 0;
				bbRegistry.GetValueInt( "SetCount", ref nCount, 0 );

				MelroTix.CMainClass		pMainClass = MelroTix.CMainClass.GetInstance();

				pMainClass.ReadRegisteredEncryptionInfo();
				m_nWinMajor = pMainClass.nMajor;
				m_nLangID = pMainClass.nLangID;

				MelroTix.CSetSchedule	pSetSchedule = new MelroTix.CSetSchedule();

				for( uint i=0; i<nCount; i++ )
				{
					bool	bEncrypted = false;

					string		strSub = string.Format( "Set {0}", i + 1 );
					TaldarenRegistry	subKey = bbRegistry.OpenSubKey( strSub, false );
					string		strValue = string.Empty;

					if( subKey != null )
					{
						subKey.GetValueString( "SystemBackup", ref strValue, string.Empty );

						if( strValue != "NO" )
						{
							continue;
						}

						subKey.GetValueString( "Compress", ref strValue, string.Empty );

						if( strValue == "NO" )
						{
							continue;
						}

						subKey.GetValueString( "Encryption", ref strValue, string.Empty );

						if( strValue == "YES" )
						{
							bEncrypted = true;
							m_bPwNeeded = true;
						}

						string		szSetName = string.Empty;
						subKey.GetValueString( "SetName", ref szSetName, string.Empty );
						string		szSetID = string.Empty;
						subKey.GetValueString( "SetID", ref szSetID, string.Empty );
						int			nCompLevel = 0;
						subKey.GetValueInt( "CompressionLevel", ref nCompLevel, 0 );
						int			nCompType = 0;
						subKey.GetValueInt( "CompressionType", ref nCompType, 0 );
						
						subKey.GetValueString( "Verify", ref strValue, string.Empty );

						if( strValue == "YES" )
						{
							m_encryptedItemList.nBackupProcess |= 4;
						}

						int			nItemCount = 0;
						subKey.GetValueInt( "ItemCount", ref nItemCount, 0 );

						for( uint j=0; j<nItemCount; j++ )
						{
							string		strItem = string.Format( "Item {0}", j + 1 );
							TaldarenRegistry	itemKey = subKey.OpenSubKey( strItem, false );

							if( itemKey != null )
							{
								MelroTix.CBackupList.BackupItem		bkItem = new MelroTix.CBackupList.BackupItem();

								bkItem.nSetNumber = i + 1;
								bkItem.nItemNumber = j + 1;
								bkItem.szSetID = szSetID;
								bkItem.szSetName = szSetName;
								itemKey.GetValueString( "PathName", ref bkItem.szSourcePath, string.Empty );
								itemKey.GetValueString( "BackupPath", ref bkItem.szBackupPath, string.Empty );
								bkItem.nCompressionLevel = (uint) nCompLevel;
								bkItem.nCompressionType = (uint) nCompType;

								if( bEncrypted == true )
								{
									bkItem.nSetType = 448;
								}
								else
								{
									bkItem.nSetType = 320;
								}

								bkItem.pSetSchedule = pSetSchedule;
								bkItem.nEncryptionLevel = (uint) pMainClass.pEncryption.Level;
								bkItem.nEncryptionType = (uint) pMainClass.pEncryption.Type;
								bkItem.EncryptionKey = pMainClass.pEncryptionUser.Key;

								if( IsRestorable( bkItem, szSetName, szSetID, 
									ref bkItem.szSourcePath, 
									ref bkItem.szBackupPath,
									bEncrypted ) == true )
								{
									m_encryptedItemList.AddBackupListItem( bkItem );
								}
							}
						}
					}
				}

				m_encryptedItemList.nDirectionFlag = -1;
			}
		}

		public void Restore()
		{
			if( m_encryptedItemList.BackupItemCount > 0 )
			{
				try
				{
					MelroTix.CLog			pLog = new MelroTix.CLog();
					MelroTix.CBBEngine		pEngine = new MelroTix.CBBEngine( m_nWinMajor, m_nLangID, true );

					pEngine.ScanBackup( m_encryptedItemList );

					m_encryptedItemList.bOkayToDecrypt = true;
					m_encryptedItemList.bDeleteAfterRestore = true;

					pEngine.ExecuteBackup( m_encryptedItemList, pLog );

				}
				catch(Exception)
				{
				}
			}
		}

		private bool IsRestorable( MelroTix.CBackupList.BackupItem bkItem, 
			string setName, 
			string setID,
			ref string sourcePath,
			ref string backupPath,
			bool	bIsEncryptionSet )
		{
			//	Simple check first
			string		szSPRoot = Path.GetPathRoot( sourcePath );
			string		szBPRoot = Path.GetPathRoot( backupPath );

			string		szSetFilePath = string.Format( "{0}{1} - {2}.BB", backupPath.Replace( szBPRoot, szSPRoot), setName, setID );

			bool		bRestorable = File.Exists( szSetFilePath );

			if( bRestorable == true )
			{
				backupPath = Path.Combine( backupPath.Replace( szBPRoot, szSPRoot),  
											sourcePath.Replace( szSPRoot, string.Empty ) );

				if( backupPath.EndsWith( @"\*.*" ) == true )
				{
					backupPath = backupPath.Replace( @"\*.*", @"\" );
				}
				else if( backupPath.EndsWith( "\\" ) == false )
				{
					// File
					if( bIsEncryptionSet == true )
					{
						backupPath = backupPath + "._@BE";
					}
					else
					{
						backupPath = backupPath + "._@BC";
					}

					bkItem.nSetType |= 32768;
				}
			}

			return bRestorable;
		}

		public MelroTix.CBackupList BackupList
		{
			get
			{
				return m_encryptedItemList;
			}
		}

		public bool PasswordNeeded
		{
			get
			{
				return m_bPwNeeded;
			}
		}
	}
}
