/*
 * Keeps the ordered list of backup sets and works out how they relate to each other and to the
 * registry. The system set is found by scanning the list, and the paths of compressed or encrypted
 * sets are moved into or out of its items and exclusions. The IT methods compare each set with its
 * copy under registry keys "Set N", found by local ID, and write full, delta or delete records
 * into the client log XML. ITReadIDFromRegistry and ITWriteIDToRegistry copy IDs by list position,
 * so IDs given out while logging reach the registry only through ITWriteIDToRegistry.
 */
using System;
using System.Collections;

namespace MelroTix
{
	public partial class CBackup
	{
		/// <summary>
		/// Bit flags tested against nAppLevel by the client-log methods. When neither
		/// APP_FEATURE_SYSTEM_SET nor APP_FEATURE_SQL_SET is set, the version, synchronize and
		/// system options are logged. APP_FEATURE_DECOMPRESS turns on the compression and
		/// encryption options. For example, nAppLevel 0x8001 skips the version group but includes
		/// compression.
		/// </summary>
		private const int APP_FEATURE_SYSTEM_SET	= 1;
		private const int APP_FEATURE_SQL_SET		= 2;
		private const int APP_FEATURE_DECOMPRESS	= 0x8000;

		/// <summary>
		/// Starts with an empty set list and reads the IT-enable setting from the CUtil singleton
		/// into m_bITEnable once, when the object is built.
		/// </summary>
		public CBackup()
		{
			alSetList	= new ArrayList();
			CUtil util	= CUtil.GetInstance();
			m_bITEnable	= util.ISITEnable();
		}

		// ================================================================

		private ArrayList alSetList;
		/// <summary>
		/// Appends with no duplicate or null check, so the same CBackupSet can appear twice.
		/// Positions are 0-based in insertion order. The IT methods take a 1-based nSetIndex for
		/// the same list, so the first set added is nSetIndex 1 and maps to registry "Set 1" in
		/// ITReadIDFromRegistry and ITWriteIDToRegistry.
		/// </summary>
		public void AddSet(CBackupSet pSet)
		{
			alSetList.Add((object)pSet);
		}

		// ================================================================
		public void RemoveSet(int nItemIndex)
		{
			// Drops the set at once, unlike the Removed flag that PurgeSets and
			// UpdateExclusionListInSystemSet act on. Later sets shift down by one, and
			// ArrayList.RemoveAt throws ArgumentOutOfRangeException for an index outside
			// 0..Count-1.
			alSetList.RemoveAt(nItemIndex);
		}

		// ================================================================
		public void Reset()
		{
			// Empties the list, so positions restart at 0 and the next set added maps again to
			// registry "Set 1" in the ID reader and writer.
			alSetList.Clear();
		}

		// ================================================================

		private int nBackgroundCount;

		public int BackgroundCount
		{
			get
			{
				return nBackgroundCount;
			}
		}

		// ================================================================

		public unsafe void PurgeSets()
		{
			// Walks from the last index down so that RemoveAt only shifts elements already
			// visited; a forward loop would skip the set after each removed one. For example, with
			// Removed flags [F,T,T] at 0..2, n=2 and then n=1 are removed and index 0 stays.
			for(int n=alSetList.Count-1;n>=0;n--)
			{
				if( (alSetList[n] as CBackupSet).Removed )
				alSetList.RemoveAt(n);
			}
		}

		// ================================================================
		public int BackupSetCount
		{
			get
			{
				return alSetList.Count;
			}
		}
		// ================================================================
		[System.Runtime.CompilerServices.IndexerName("BackupSet")]
		public CBackupSet this[int nSetIndex]
		{
			get
			{
				// Only the upper bound is checked here. A negative index reaches ArrayList and
				// throws ArgumentOutOfRangeException instead of this Exception. The as cast gives
				// null if the element is not a CBackupSet.
				if( nSetIndex < alSetList.Count )
				return (alSetList[nSetIndex] as CBackupSet);
				throw( new Exception("Out of Bounds") );				
			}
		}
		/// <summary>
		/// Write-only indexer. The set is the key and the assigned value is the position, so
		/// this[pSet] = 2 replaces the set at position 2 with pSet. RemoveAt runs before Insert, so
		/// a position equal to Count fails in RemoveAt even though Insert would accept it. A null
		/// set throws before the list is touched.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("BackupSet")]
		public int this[CBackupSet pSet]
		{
			set
			{
				if( pSet != null )
				{
					alSetList.RemoveAt(value);
					alSetList.Insert(value, (object)pSet);							
				}
				else
				{
					throw( new Exception("Out of Bounds") );				
				}
			}
		}
		// ================================================================
		public char UnScribbleChar(char value)
		{
			// Every step is masked to a byte, so only the low 8 bits of value count. Traced
			// example: 0x90 gives nLow 0, nMixed 0x80, nSwap 0x48, nHigh 0x10 and nRest 0x08, and
			// the result is 0x12. That is the input ScribbleChar turns into 0x90.
			int nLow	= value & 0x0F;
			int nMixed	= ((nLow << 2) & 0x30) + (value & 0xC0);
			int nSwap	= (((((value >> 2) & 0x0C) + (nLow & 0x03)) << 4) & 0xF0) | ((nMixed & 0xF0) >> 4);
			int nHigh	= nSwap & 0xF0;
			nHigh		= ((nHigh & 0xC0) >> 2) | ((nHigh << 2) & 0xC0);
			int nRest	= nSwap & 0x0F;
			return (char)(((nRest & 0x0C) >> 2) | ((nRest << 2) & 0x0C) | nHigh);
		}
		// ================================================================
		public char ScribbleChar(char value)
		{
			// Rearranges 2-bit groups of the low byte. The first step swaps bits 7-6 with bits 5-4
			// of the high nibble, and the low nibble is moved up through nMixed and nTop. Only the
			// low 8 bits survive. Traced example: 0x12 gives nHigh 0x40, nLow 0x08, nMixed 0x84,
			// nRest 0x04 and nTop 0x90, and the result is 0x90.
			int nHigh	= value & 0xF0;
			nHigh		= ((nHigh & 0xC0) >> 2) | ((nHigh << 2) & 0xC0);
			int nLow	= (value & 0x0F) * 4;
			int nMixed	= ((nLow << 4) & 0xC0) | (nLow & 0x30) | (nHigh >> 4);
			int nRest	= nMixed & 0x0F;
			int nTop	= ((nRest << 2) & 0x30) + (nMixed & 0xC0);
			return (char)(((((nMixed >> 2) & ~3) + (nRest & 3)) & 0x0F) | (nTop & 0xF0));
		}
		// ================================================================
		public unsafe int GetSystemSetIndex()
		{	
			// Scanning backward means that when several sets have SystemBackup true, the one with
			// the highest index is returned. -1 means there is none, and every caller in this
			// class checks for -1 before using the result.
			int nSet 			= -1;		
			for(int n=alSetList.Count-1;n>=0;n--)
			{
				if( (alSetList[n] as CBackupSet).SystemBackup )
				{
					nSet 		= n;
					break;
				}
			}
			return nSet;
		}
		// ================================================================
		public unsafe void UpdateExclusionListInSystemSet()
		{
			// Only sets with nonzero Encryption or Compressed are handled. A set flagged Removed
			// has its source paths taken back out of the system set's exclusions; any other set
			// has them added. Call this before PurgeSets, because purging drops the Removed sets
			// and their paths would then stay excluded.
			int nSet		= GetSystemSetIndex();
			if( nSet != -1 )
			{		
				for(int n=alSetList.Count-1;n>=0;n--)
				{
					// The system set is skipped so that it is never matched against its own items.
					if( nSet != n )	
					{
						// A plain set, neither encrypted nor compressed, is left out entirely, so
						// its paths stay covered by the system set.
						if( (alSetList[n] as CBackupSet).Encryption != 0 ||
							this[n].Compressed != 0 )
						{								
							if( (alSetList[n] as CBackupSet).Removed )
							RemoveItemOfTheSetFromExcludeListOfSystemSet(nSet, n);
							else
							AddItemOfTheSetToExcludeListOfSystemSet(nSet, n);
						}
					}
				}
			}
		}
		// ================================================================
		public unsafe void RemoveEncryptionSetFromExclusionListInSystemSet()
		{
			// Takes the source paths of every other encrypted or compressed set back out of the
			// system set's exclude list, whether or not the set is flagged Removed. Unlike
			// UpdateExclusionListInSystemSet it never adds. Does nothing when there is no system
			// set.
			int nSet		= GetSystemSetIndex();
			if( nSet != -1 )
			{		
				for(int n=alSetList.Count-1;n>=0;n--)
				{
					if( nSet != n )	
					{
						if( (alSetList[n] as CBackupSet).Encryption != 0 ||
							this[n].Compressed != 0 )
							RemoveItemOfTheSetFromExcludeListOfSystemSet(nSet, n);
					}
				}
			}
		}
		// ================================================================
		public unsafe void RemoveItemOfTheSetFromExcludeListOfSystemSet(int nSystem, int nSet)
		{	
			// Only the upper bounds are checked; negative indexes fail inside ArrayList instead.
			if( nSystem >= alSetList.Count || nSet >= alSetList.Count )
				throw( new Exception("Out of Bounds") );

			CBackupSet pSystemSet	= alSetList[nSystem] as CBackupSet;		
			CBackupSet pSet			= alSetList[nSet] as CBackupSet;
			
			// Each source path of the set is looked up in the system set's exclusions with
			// HasExcludeItem, and the match at the returned index is removed. A path that is not
			// excluded returns a negative index and is skipped. System items that the add step
			// deleted on an exact match are not put back.
			for(int n=pSet.BackupItemCount-1;n>=0;n--)
			{
				int ExIndex;
				string SourcePath 	= pSet.get_SourcePath(n);			

				ExIndex				= pSystemSet.HasExcludeItem(SourcePath);
				if( ExIndex >= 0 )
				pSystemSet.pExcludeList.RemoveExclusion(ExIndex);
			}
		}
		// ================================================================
		public unsafe void AddItemOfTheSetToExcludeListOfSystemSet(int nSystem, int nSet)
		{	
			// For each source path of the set, the system set's items are searched from last to
			// first, and the first hit ends the search. An exact match removes that item from the
			// system set. A match on the volume part only adds the path as a system exclusion,
			// unless HasExcludeItem already finds it.
			CUtil pUtility		= CUtil.GetInstance();
			CBackupSet pSet		= null;

			// nSet is checked once here, but nSystem is checked inside the loop, so a bad nSystem
			// throws only when the set has at least one item.
			if( nSet >= alSetList.Count )
				throw( new Exception("Out of Bounds") );
				
			pSet = (alSetList[nSet] as CBackupSet);
				
			for(int n=pSet.BackupItemCount-1;n>=0;n--)
			{					
				string SourcePath 				= pSet.get_SourcePath(n);
				if( nSystem >= alSetList.Count )
					throw( new Exception("Out of Bounds") );
				CBackupSet pSystemSet			= (alSetList[nSystem] as CBackupSet);
				
				for(int n1=pSystemSet.BackupItemCount-1;n1>=0;n1--) 
				{
					string SystemSourcePath 	= pSystemSet.get_SourcePath(n1);
					
						
					// The third argument true makes this comparison ignore case, so C:\Data and
					// c:\data count as the same item.
					if( string.Compare(SourcePath, SystemSourcePath, true) == 0 )
					{
						// Remove the copy that is in the system set
						pSystemSet.RemoveBackupItem(n1);							
						break;
					} 
					else 
					if( string.Compare(
											SourcePath, 
											0, 
											SystemSourcePath, 
											0, 
											pUtility.GetLengthOfDriveLetterOrServerAndVolume(SystemSourcePath)
										) == 0)
					{	
						// Reached when the first N characters match, where N is what
						// GetLengthOfDriveLetterOrServerAndVolume returns for the system path;
						// this overload compares case-sensitively. For example, if it returns 2
						// for a system item C:\, a source C:\Data matches on "C:" and becomes an
						// exclusion. Because the loop runs backward, a volume match on a later
						// item stops the search before an exact match on an earlier item is seen.
						if( pSystemSet.HasExcludeItem(SourcePath) < 0 )
						pSystemSet.pExcludeList.AddExclusion(SourcePath);			
						break;
					}
				}		
			}

		}
		// ================================================================
		public unsafe bool DoesSetOverlapSystemSet(CBackupSet pBackupSet)
		{
			// Returns true as soon as some source path of pBackupSet shares the volume prefix of
			// some system item and is not already in the system set's exclusions. Returns false
			// when there is no system set, when pBackupSet has no items, or when every overlapping
			// path is already excluded. A path equal to a system item also matches on the prefix,
			// so it needs no separate test.
			CUtil pUtility			= CUtil.GetInstance();
			int nSystemSetIndex		= GetSystemSetIndex();
			if( nSystemSetIndex != -1 )
			{
				CBackupSet pSystemSet = this[nSystemSetIndex];
				for(int n=0;n<pBackupSet.BackupItemCount;n++)
				{					
					string SourcePath 			= pBackupSet.get_SourcePath(n);
					for(int n1=0;n1<pSystemSet.BackupItemCount;n1++) 
					{
						int ExIndex				= -1;
						string SystemSourcePath	= pSystemSet.get_SourcePath(n1);					
						if( string.Compare(SourcePath, 
											0, 
											SystemSourcePath, 
											0, 
										pUtility.GetLengthOfDriveLetterOrServerAndVolume(SystemSourcePath)) == 0 )
						{														
							ExIndex = pSystemSet.HasExcludeItem(SourcePath);

							if( ExIndex == -1 )
							return(true);
						}
					}
				}
			}
			return(false);

		}
		// ================================================================
		bool m_bITEnable;
		// ================================================================
		public unsafe void ITAddBackupSetToClientLog(int nAppLevel)
		{
			// Two passes feed the client log. The first visits each set with a 1-based Index and
			// queues delete and add records. The second walks registry keys Set 1, Set 2 ... and
			// queues deletes for stored sets whose local ID no longer appears in the list. If
			// anything was queued, the "Send Flags - Dirty" flag is set to 1.
			int			nSetIndex,Index;
			bool		bDataSetAdded = false;

			if( alSetList.Count >= 1 )
			{
				nSetIndex		= 0;
				do
				{
					// Three cases by database ID. A set with a non-empty database ID is rewritten
					// only when ITIsDataOfThisDataSetChanged reports a difference. A set whose
					// database ID is empty or null is rewritten every time.
					if( (alSetList[nSetIndex] as CBackupSet).pszDatabaseID != null )
					{
						if( (alSetList[nSetIndex] as CBackupSet).pszDatabaseID.Length != 0 )
						{
							Index	= nSetIndex +1;
							if( ITIsDataOfThisDataSetChanged(nAppLevel,Index) )
							{
								// The old entry is removed and a delete record for the same local
								// ID is queued before the full record is added again.
								// bDataSetAdded is set here even if ITAddNewDataSet later returns
								// false.
								if( this[nSetIndex].pszLocalID != null )
								{
									// Delete it from the client log
									ITDeleteDataSet(this[nSetIndex].pszLocalID);
									ITAddDeleteDataSet(this[nSetIndex].pszLocalID);
									bDataSetAdded = true;
								}
								if( ITAddNewDataSet(nAppLevel, Index) )
								{
									bDataSetAdded = true;
								}
							}
						}
						else
						{
							// For an empty database ID, the previous entry is removed directly
							// from the file when the file exists, a delete record is queued, and
							// then a fresh record is added. The inline block does the same work as
							// ITDeleteDataSet.
							if( (alSetList[nSetIndex] as CBackupSet).pszLocalID != null )
							{
								string			szLogFileName;
								szLogFileName	= CUtil.GetInstance().ITGetClientLogFileName();
								if(		(szLogFileName != null)
									&&	(System.IO.File.Exists(szLogFileName)) )
								{
									ELVOFEN.XML		XmlObj = new ELVOFEN.XML();
									string		pszLocalID = (alSetList[nSetIndex] as CBackupSet).pszLocalID;
								
									XmlObj.CreateClient(szLogFileName);
									XmlObj.DeleteDataSet(pszLocalID);
				
									XmlObj.SaveToFile(szLogFileName);
								}
								ITAddDeleteDataSet((alSetList[nSetIndex] as CBackupSet).pszLocalID);

								bDataSetAdded = true;
							}
							Index	= nSetIndex +1;
							if( ITAddNewDataSet(nAppLevel, Index) )
							bDataSetAdded = true;
						}
					}
					else						
					{
						// Same handling as the empty-database-ID branch, for a set whose database
						// ID is null.
						if( (alSetList[nSetIndex] as CBackupSet).pszLocalID != null )
						{
							string CLFileName = this[nSetIndex].pszLocalID;
							string CLocalIDFile = CUtil.GetInstance().ITGetClientLogFileName();
							if(		(CLocalIDFile != null)
								&&	(System.IO.File.Exists(CLocalIDFile)) )
							{
								ELVOFEN.XML		XmlObjLocalID = new ELVOFEN.XML();
							
								XmlObjLocalID.CreateClient(CLocalIDFile);
								XmlObjLocalID.DeleteDataSet(CLFileName);
				
								XmlObjLocalID.SaveToFile(CLocalIDFile);
							}

							CBackupSet pSet = this[nSetIndex];
							ITAddDeleteDataSet(pSet.pszLocalID);
							bDataSetAdded = true;
						}
						Index	= nSetIndex +1;
						if( ITAddNewDataSet(nAppLevel, Index) )
						bDataSetAdded = true;
					}

					// By this point Index is always nSetIndex+1, so advancing to it and looping
					// while it is below Count visits positions 0..Count-1 once each. For Count 3
					// the body runs with nSetIndex 0, 1 and 2, and stops when nSetIndex becomes 3.
					nSetIndex	= Index;
				}while( nSetIndex+1 <= alSetList.Count );
			}

			int nIndex = 1;

			GalmeNia.CRegistryAccess reg = GalmeNia.CRegistryAccess.GetInstance();
			// Registry sets are probed from Set 1 upward, and the walk stops at the first key
			// without a "Local ID". A gap in the numbering therefore hides every stored set after
			// it.
			string szKeyName =String.Format("Set {0}",1);
			
			object DatabasepszLocalID =reg.GetAppValue(szKeyName,"Local ID",false);

			if(DatabasepszLocalID!=null)
			{
				do
				{
					string DBPszLocalID = DatabasepszLocalID.ToString();

					// IsThisDataSetDeleted is true when no set in the list still carries this
					// local ID. Both branches queue a delete record; a set without a stored
					// database ID is also removed from the log file first, when the file exists.
					if(IsThisDataSetDeleted(DBPszLocalID))
					{

						object objDatabasepszDBID =reg.GetAppValue(szKeyName,"Database ID",false);
						string	strDatabaseID = objDatabasepszDBID as string;
						if((strDatabaseID!=null) && (strDatabaseID.Length > 0))
						{
							ITAddDeleteDataSet(DBPszLocalID);
							bDataSetAdded = true;
						}
						else
						{
							// Remove set from the client log
							string szLogFileName;
							szLogFileName	= CUtil.GetInstance().ITGetClientLogFileName();
							if(		(szLogFileName != null)
								&&	(System.IO.File.Exists(szLogFileName)) )
							{
								ELVOFEN.XML		XmlObj = new ELVOFEN.XML();
								
								XmlObj.CreateClient(szLogFileName);
								XmlObj.DeleteDataSet(DBPszLocalID);
				
								XmlObj.SaveToFile(szLogFileName);
							}
							ITAddDeleteDataSet(DBPszLocalID);
							bDataSetAdded = true;
						}
					}

					nIndex++;
					szKeyName  = String.Format("Set {0}",nIndex);
					DatabasepszLocalID =reg.GetAppValue(szKeyName,"Local ID",false);

				}while(DatabasepszLocalID != null);

			}

			// Raised only if at least one delete or add was queued in either pass; nothing in this
			// method clears it.
			if(bDataSetAdded == true)
			CUtil.GetInstance().ITSetFlag("Send Flags - Dirty", 1);
		}
		// ================================================================
		public unsafe bool ITAddNewDataSet(int nAppLevel,int nSetIndex)
		{
			// Builds a full record for the set at 1-based nSetIndex and appends it to the client
			// log. Returns true once saved, and false when the log name is missing or the file
			// cannot be opened. Along the way it creates any missing IDs and stores them on the
			// set itself. The set ID becomes the decimal text of BackupSetID; the options,
			// schedule, exclusion and item IDs come from GetUniqueLocalID.
			int			nExclusion,nItem;
			string szLogFileName;
			CUtil pUtility		= CUtil.GetInstance();
				
			szLogFileName		= pUtility.ITGetClientLogFileName();
			if( szLogFileName == null )
			return(false);

			ELVOFEN.XML		XmlObj = new ELVOFEN.XML();
			if(pUtility.ITOpenClientLogFile(szLogFileName,XmlObj)==false)
			{
				return(false);
			}

			ELVOFEN.BBDataSet dataSet	= new ELVOFEN.BBDataSet();

			// For example, a set with BackupSetID 42 and no local ID gets the local ID "42".
			if( (this[nSetIndex-1].pszLocalID == null) 
			|| (this[nSetIndex-1].pszLocalID.Length == 0) )
			this[nSetIndex-1].pszLocalID	= "" + this[nSetIndex-1].BackupSetID;
				
			dataSet.DSInfo.LocalID			= this[nSetIndex-1].pszLocalID;
			dataSet.DSInfo.Name				= this[nSetIndex-1].Name;			
			// Opts.bFlag true marks the whole options block as present. Integer options count
			// nonzero as true, bool options are used as they are, and both are written as the
			// strings "true" or "false".
			dataSet.DSInfo.Opts.bFlag		= true;
			if( (this[nSetIndex-1].pszOptsLocalID == null) ||
				(this[nSetIndex-1].pszOptsLocalID.Length == 0) )
			this[nSetIndex-1].pszOptsLocalID= pUtility.GetUniqueLocalID();
			dataSet.DSInfo.Opts.LocalID		= this[nSetIndex-1].pszOptsLocalID;
			dataSet.DSInfo.Opts.ItemCount	= this[nSetIndex-1].BackupItemCount.ToString();
			if( this[nSetIndex-1].EnableSet != 0 )
			dataSet.DSInfo.Opts.Enable		= "true";
			else
			dataSet.DSInfo.Opts.Enable		= "false";
			if( this[nSetIndex-1].Verify != 0 )
			dataSet.DSInfo.Opts.Verify		= "true";
			else
			dataSet.DSInfo.Opts.Verify		= "false";
			if( this[nSetIndex-1].Unattended != 0 )
			dataSet.DSInfo.Opts.Unattended	= "true";
			else
			dataSet.DSInfo.Opts.Unattended	= "false";
			if( this[nSetIndex-1].Shutdown != 0 )
			dataSet.DSInfo.Opts.ShutDown	= "true";
			else
			dataSet.DSInfo.Opts.ShutDown	= "false";
			if( this[nSetIndex-1].Background == true )
			dataSet.DSInfo.Opts.Background	= "true";
			else
			dataSet.DSInfo.Opts.Background	= "false";
				
			if( ((nAppLevel & APP_FEATURE_SYSTEM_SET) == 0)
			&&	((nAppLevel & APP_FEATURE_SQL_SET) == 0) )
			{	
				if( this[nSetIndex-1].Versioned == true )
				dataSet.DSInfo.Opts.Version		= "true";
				else
				dataSet.DSInfo.Opts.Version		= "false";
				if( this[nSetIndex-1].Synchronize == true )
				dataSet.DSInfo.Opts.Synchro		= "true";
				else
				dataSet.DSInfo.Opts.Synchro		= "false";
				if( this[nSetIndex-1].SystemBackup == true )
				dataSet.DSInfo.Opts.System		= "true";
				else
				dataSet.DSInfo.Opts.System		= "false";
			}
			if( (nAppLevel & APP_FEATURE_DECOMPRESS) != 0 )
			{
				if( this[nSetIndex-1].Compressed != 0 )
				dataSet.DSInfo.Opts.Compress	= "true";
				else
				dataSet.DSInfo.Opts.Compress	= "false";
				if( this[nSetIndex-1].Encryption != 0 )
				dataSet.DSInfo.Opts.Encryption	= "true";
				else
				dataSet.DSInfo.Opts.Encryption	= "false";
				// Level and type are written only for compressed sets, so an uncompressed set's
				// record leaves them unset.
				if( this[nSetIndex-1].Compressed != 0 )
				{
					dataSet.DSInfo.Opts.CompressLevel	= this[nSetIndex-1].CompressionLevel.ToString();
					dataSet.DSInfo.Opts.CompressType	= this[nSetIndex-1].CompressionType.ToString();
				}
			}
			dataSet.DSInfo.Schedule.bFlag			= true;
			// The schedule gets a local ID if it has none. Type is sent as its integer text, and
			// Data is built by ITGetScheduleDataString.
			if( (this[nSetIndex-1].pSchedule.LocalID == null) ||
				(this[nSetIndex-1].pSchedule.LocalID.Length == 0) )
			this[nSetIndex-1].pSchedule.LocalID		= pUtility.GetUniqueLocalID();
			dataSet.DSInfo.Schedule.LocalID			= this[nSetIndex-1].pSchedule.LocalID;
			dataSet.DSInfo.Schedule.Type			= this[nSetIndex-1].pSchedule.Type.ToString();
			dataSet.DSInfo.Schedule.Data			= ITGetScheduleDataString(this[nSetIndex-1].pSchedule);
			// Every exclusion is sent, and each one gets a local ID first if it has none.
			if( this[nSetIndex-1].pExcludeList.ExclusionCount >= 1 )
			{
				for(nExclusion = 0; 
					nExclusion+1 <= this[nSetIndex-1].pExcludeList.ExclusionCount; 
					nExclusion++ )
				{
					ELVOFEN.DataSetExclusion	exclude;
					exclude					= new ELVOFEN.DataSetExclusion();
					exclude.bFlag			= true;
					if( (this[nSetIndex-1].pExcludeList.get_ExclusionLocalID(nExclusion) == null) ||
						(this[nSetIndex-1].pExcludeList.get_ExclusionLocalID(nExclusion).Length == 0) )
					this[nSetIndex-1].pExcludeList.set_ExclusionLocalID(nExclusion, pUtility.GetUniqueLocalID());
					exclude.LocalID			= this[nSetIndex-1].pExcludeList.get_ExclusionLocalID(nExclusion);
					exclude.Paths			= this[nSetIndex-1].pExcludeList.get_ExcludePath(nExclusion);
					dataSet.DSInfo.Exclusions.Add(exclude);
				}
			}

			int nItemIndex = nSetIndex-1;
			if( nItemIndex < alSetList.Count )
			{
				// Items are added from 0 while nItem+1 <= BackupItemCount. Once the count is
				// reached, the else branch finishes the record and returns, which is the only
				// normal way out of this loop. For 2 items, nItem 0 and 1 add items and nItem 2
				// saves.
				for(nItem = 0; ; nItem++)
				{
					CBackupSet pSet			= alSetList[nItemIndex] as CBackupSet;			
					if( nItem+1 <= pSet.BackupItemCount )
					{					
						ELVOFEN.DataSetItem item;
						item					= new ELVOFEN.DataSetItem();
						item.bFlag				= true;
						if( nSetIndex-1 < alSetList.Count )
						{
							if( (alSetList[nSetIndex-1] as CBackupSet).get_ItemLocalID(nItem) == null ||
									this[nSetIndex-1].get_ItemLocalID(nItem).Length == 0)
							this[nSetIndex-1].set_ItemLocalID(nItem, pUtility.GetUniqueLocalID());
							if( nSetIndex-1 < alSetList.Count )
							{
								CBackupSet pSetV = alSetList[nSetIndex-1] as CBackupSet;
								item.LocalID			= pSetV.get_ItemLocalID(nItem);
								int nI = nSetIndex-1;
								if( nI < alSetList.Count )
								{
									CBackupSet pSetII = alSetList[nI] as CBackupSet;
									item.Source				= pSetII.get_SourcePath(nItem);
									item.Target				= this[nSetIndex-1].get_BackupPath(nItem);
									dataSet.DSInfo.Items.Add(item);
								}
								else
									throw( new Exception("Out of Bounds") );				
							}
							else
								throw( new Exception("Out of Bounds") );	
						}
						else
							throw( new Exception("Out of Bounds") );	
					}
					else
					{
						int nBackupLocalIDs = nSetIndex-1;
						if( nBackupLocalIDs < alSetList.Count )
						{
							CBackupSet pSetIV			=		alSetList[nBackupLocalIDs] as CBackupSet;
							// The registry number is looked up by local ID and is 0 for a set that
							// no Set N key carries. History is added only when
							// IsLastBackupDateChanged sees a stored value that differs; then the
							// record is appended and the file saved in one step.
							int nRegDSNumber	=		GetTheDataSetRegistryNumberByLocalID(pSetIV.pszLocalID);
							ITUpdateHistoryofThisDataSet(nSetIndex, nRegDSNumber, dataSet);
							XmlObj.AddNewDataSet(dataSet);						
							XmlObj.SaveToFile(szLogFileName);
							return(true);
						}
						else
							throw( new Exception("Out of Bounds") );	
					}
				}
			}

			throw( new Exception("Out of Bounds") );
		}
		// ================================================================
		public unsafe void ITUpdateTheChangeForThisDataSet(int nAppLevel, int nSetIndex, bool* pbDataChanged)
		{
			// Builds a delta record that holds only what differs from the values stored under the
			// set's registry key, found by local ID, and merges it into the client log with
			// UpdateDataSetData. *pbDataChanged is only ever set to true, never cleared, so the
			// caller must start it at false. A set without a local ID is skipped; otherwise the
			// file is saved even when nothing changed.
			CUtil pUtility			= CUtil.GetInstance();
			string pszLogFileName;			
			pszLogFileName			= pUtility.ITGetClientLogFileName();
			// If we don't get a log file name we can't set the data
			if( pszLogFileName		== null )
			return;
			ELVOFEN.XML		XmlObj		= new ELVOFEN.XML();
			// If we can't open the log file we can't set the data
			if(pUtility.ITOpenClientLogFile(pszLogFileName,XmlObj)==false)
			{
				return;
			}
			ELVOFEN.BBDataSet 	dataSet;
			CBackupSet		pSet;
			string			szKeyName;


			dataSet					= new ELVOFEN.BBDataSet();
			// pSet is a scratch set that only holds values read back from the registry for
			// comparison; it is never added to the list.
			pSet					= new CBackupSet();
			if( this[nSetIndex-1].pszLocalID != null &&
				this[nSetIndex-1].pszLocalID.Length > 0 )
			{
				dataSet.DSInfo.LocalID	= this[nSetIndex-1].pszLocalID;
				if( (this[nSetIndex-1].pszDatabaseID != null) && 
					(this[nSetIndex-1].pszDatabaseID.Length > 0) )
				dataSet.DSInfo.databaseID = this[nSetIndex-1].pszDatabaseID;
				GalmeNia.CRegistryAccess pReg	= GalmeNia.CRegistryAccess.GetInstance();
				

				// Get Previous Values
				int nDSOurIndex;				
				// Returns 0 if no "Set N" key carries this local ID, and the key name then becomes
				// "Set 0".
				nDSOurIndex = GetTheDataSetRegistryNumberByLocalID(this[nSetIndex-1].pszLocalID);
				int nDSRegIndex = nDSOurIndex;			
				szKeyName = String.Format("Set {0}",nDSRegIndex);
				pSet.Name				= pReg.GetAppValue(szKeyName,"SetName",true) as string;
				// Compare Values
				if( (pSet.Name != null) && ( string.Compare(pSet.Name,this[nSetIndex-1].Name) != 0 ) )
				{
					// A name change is flagged only when a stored name exists and differs under a
					// case-sensitive compare; a missing stored name never counts as a change.
					dataSet.DSInfo.bFlag = true;
					dataSet.DSInfo.Name	= this[nSetIndex-1].Name;
				}
				// Option changes are checked only when the set already has an options local ID.
				// Each option goes through IsChanged, so only a stored "YES" or "NO" can show a
				// change. The first difference raises Opts.bFlag, and only the changed fields are
				// filled in.
				if( (this[nSetIndex-1].pszOptsLocalID != null) &&
					(this[nSetIndex-1].pszOptsLocalID.Length > 0) )
				{
					dataSet.DSInfo.Opts.LocalID			= this[nSetIndex-1].pszOptsLocalID;
					if( (this[nSetIndex-1].pszOptsDatabaseID != null) && 
						(this[nSetIndex-1].pszOptsDatabaseID.Length > 0) )
					dataSet.DSInfo.Opts.databaseID	= this[nSetIndex-1].pszOptsDatabaseID;					
					// Get Previous Values
					object	objEnable				= pReg.GetAppValue(szKeyName,"Enable",false); 
					if( ( objEnable != null ) && 
						( IsChanged(objEnable,this[nSetIndex-1].EnableSet) ) )
					{
						dataSet.DSInfo.Opts.bFlag	= true;
						if( this[nSetIndex-1].EnableSet != 0 )
						dataSet.DSInfo.Opts.Enable	= "true";
						else
						dataSet.DSInfo.Opts.Enable	= "false";
					}
					object	objVerify				= pReg.GetAppValue(szKeyName,"Verify",false); 
					if( ( objVerify != null ) && 
						( IsChanged(objVerify,this[nSetIndex-1].Verify) ) )
					{
						dataSet.DSInfo.Opts.bFlag	= true;
						if( this[nSetIndex-1].Verify != 0 )
						dataSet.DSInfo.Opts.Verify	= "true";
						else
						dataSet.DSInfo.Opts.Verify	= "false";
					}
					object	objUnattended			= pReg.GetAppValue(szKeyName,"Unattended",false); 
					if( ( objUnattended != null ) && 
						( IsChanged(objUnattended,this[nSetIndex-1].Unattended) ) )
					{
						dataSet.DSInfo.Opts.bFlag	= true;
						if( this[nSetIndex-1].Unattended != 0 )
						dataSet.DSInfo.Opts.Unattended	= "true";
						else
						dataSet.DSInfo.Opts.Unattended	= "false";
					}
					object	objShutdown				= pReg.GetAppValue(szKeyName,"Shutdown",false); 
					if( ( objShutdown != null ) && 
						( IsChanged(objShutdown,this[nSetIndex-1].Shutdown) ) )
					{
						dataSet.DSInfo.Opts.bFlag	= true;
						if( this[nSetIndex-1].Shutdown != 0 )
						dataSet.DSInfo.Opts.ShutDown	= "true";
						else
						dataSet.DSInfo.Opts.ShutDown	= "false";
					}
					// Bool options are turned into 1 or 0 so they can go through the same
					// IsChanged test as the integer options.
					object	objSystemBackup			= pReg.GetAppValue(szKeyName,"SystemBackup",false); 
					if( 	( objSystemBackup != null ) && 
							( IsChanged(objSystemBackup,
									((this[nSetIndex-1].SystemBackup)?1:0)) ) )
					{
						dataSet.DSInfo.Opts.bFlag	= true;
						if( this[nSetIndex-1].SystemBackup)
						dataSet.DSInfo.Opts.System	= "true";
						else
						dataSet.DSInfo.Opts.System	= "false";
					}
					object	objBackgroundBackup		= pReg.GetAppValue(szKeyName,"BackgroundBackup",false); 
					if( ( objBackgroundBackup != null ) && 
						( IsChanged(objBackgroundBackup,
								((this[nSetIndex-1].Background)?1:0)) ) )
					{
						dataSet.DSInfo.Opts.bFlag	= true;
						if( this[nSetIndex-1].Background == true )
						dataSet.DSInfo.Opts.Background	= "true";
						else
						dataSet.DSInfo.Opts.Background	= "false";
					}

					if( ((nAppLevel & APP_FEATURE_SYSTEM_SET) == 0)
					&&	((nAppLevel & APP_FEATURE_SQL_SET) == 0) )
					{
						// Get Previous Values
						object	objVersions			= pReg.GetAppValue(szKeyName,"Versions",false); 
						if( ( objVersions != null ) && 
							( IsChanged(objVersions,
									((this[nSetIndex-1].Versioned)?1:0)) ) )
						{
							dataSet.DSInfo.Opts.bFlag	= true;
							if( this[nSetIndex-1].Versioned )
							dataSet.DSInfo.Opts.Version	= "true";
							else
							dataSet.DSInfo.Opts.Version	= "false";
						}
						object	objSynchro				= pReg.GetAppValue(szKeyName,"Synchro",false); 
						if( ( objSynchro != null ) && 
							( IsChanged(objSynchro,
									((this[nSetIndex-1].Synchronize)?1:0)) ) )
						{
							dataSet.DSInfo.Opts.bFlag	= true;
							if( this[nSetIndex-1].Synchronize == true )
							dataSet.DSInfo.Opts.Synchro	= "true";
							else
							dataSet.DSInfo.Opts.Synchro	= "false";
						}
					}
					if( (nAppLevel & APP_FEATURE_DECOMPRESS) != 0 )
					{
						object objCompressed				= pReg.GetAppValue(szKeyName,"Compress",false);

						if( ( objCompressed != null ) && 
							( IsChanged(objCompressed,this[nSetIndex-1].Compressed) ) )
						{
							dataSet.DSInfo.Opts.bFlag	= true;
							if( this[nSetIndex-1].Compressed != 0 )
							dataSet.DSInfo.Opts.Compress	= "true";
							else
							dataSet.DSInfo.Opts.Compress	= "false";
						}

						object objEncryption				= pReg.GetAppValue(szKeyName,"Encryption",false);

						if( ( objEncryption != null ) && 
							( IsChanged(objEncryption,this[nSetIndex-1].Encryption) ) )
						{
							dataSet.DSInfo.Opts.bFlag	= true;
							if( this[nSetIndex-1].Encryption != 0 )
							dataSet.DSInfo.Opts.Encryption	= "true";
							else
							dataSet.DSInfo.Opts.Encryption	= "false";
						}
					
						if( this[nSetIndex-1].Compressed != 0 )
						{						
							object	CmprLvl			= pReg.GetAppValue(szKeyName,"CompressionLevel",false);
							if( CmprLvl != null )
							{	
								// The (int) unboxing throws InvalidCastException if the stored
								// CompressionLevel is not a 32-bit integer; the same holds for
								// CompressionType below.
								pSet.CompressionLevel			= (int)CmprLvl;
								if( pSet.CompressionLevel != this[nSetIndex-1].CompressionLevel )
								{
									dataSet.DSInfo.Opts.bFlag		= true;
									dataSet.DSInfo.Opts.CompressLevel	
										= this[nSetIndex-1].CompressionLevel.ToString();
								}								
							}				
							object	CmprTyp			= pReg.GetAppValue(szKeyName,"CompressionType",false);
							if( CmprTyp != null )
							{								
								pSet.CompressionType			= (int)CmprTyp;					
								if( pSet.CompressionType != this[nSetIndex-1].CompressionType )
								{
									dataSet.DSInfo.Opts.bFlag		= true;							
									dataSet.DSInfo.Opts.CompressType	
										= this[nSetIndex-1].CompressionType.ToString();
								}
							}			
						}
					}
				}

				// Check if Schedule Changed
				if( IsScheduleChanged(nSetIndex,nDSRegIndex) )
				{				
					// Schedule fields are sent only when the set has a schedule local ID;
					// otherwise the block is flagged but carries no ID or data.
					dataSet.DSInfo.Schedule.bFlag		= true;
					if( (this[nSetIndex-1].pSchedule.LocalID != null) &&					
						(this[nSetIndex-1].pSchedule.LocalID.Length > 0) )
					{
						dataSet.DSInfo.Schedule.LocalID		= this[nSetIndex-1].pSchedule.LocalID;
						dataSet.DSInfo.Schedule.Type		= this[nSetIndex-1].pSchedule.Type.ToString();
						dataSet.DSInfo.Schedule.Data		= ITGetScheduleDataString(this[nSetIndex-1].pSchedule);
					}
				}
				// Check if Last Backup Time Changed
				ITUpdateHistoryofThisDataSet(nSetIndex,nDSRegIndex,dataSet);
				// Check if Exclusions Changed
				ITUpdateExclusionsofThisDataSet(nSetIndex,nDSRegIndex,dataSet,XmlObj);
				// Check if Items Changed
				ITUpdateItemsofThisDataSet(nSetIndex,nDSRegIndex,dataSet,XmlObj);   

				// If Something Has Changed
				if( ITIsDataSetChanged(dataSet) == true )
				(*pbDataChanged)	= true;

				// The exclusion and item helpers may already have removed entries from XmlObj.
				// This save writes those removals together with the merged delta.
				XmlObj.UpdateDataSetData(dataSet);
				XmlObj.SaveToFile(pszLogFileName);
			}
		}
		// ================================================================
		public unsafe bool IsThisDataSetDeleted(string localID)
		{
			// Returns true when no set in the list has this local ID, and also on an empty list.
			// string.Compare treats two nulls as equal, so a null localID matches a set whose
			// pszLocalID is null.
			bool bFound	= true;
			for(int n=0; n+1 <= alSetList.Count; n++ )
			{
				CBackupSet pSet = alSetList[n] as CBackupSet;
				if( string.Compare(localID,pSet.pszLocalID) == 0)
				{
					bFound		= false;
					break;
				}
			}
			return(bFound);
		}
		// ================================================================
		public int GetTheDataSetRegistryNumberByLocalID(string localID)
		{
			// Probes Set 1, Set 2 ... and returns the first number whose "Local ID" equals localID
			// under a case-sensitive compare. Returns 0 when the walk reaches a key without one.
			// For example, with Set 1 holding "7" and Set 2 holding "9", looking up "9" returns 2
			// and "5" returns 0.
			int nIndex = 0;
			int nDSRegIndex = 1;	
			GalmeNia.CRegistryAccess pReg	= GalmeNia.CRegistryAccess.GetInstance();

			string szKeyName = String.Format("Set {0}",1);
			object objLocalID =  pReg.GetAppValue(szKeyName,"Local ID",false);
			if( objLocalID != null )
			{
				do
				{
					string strLocalID	= objLocalID.ToString();
					if( string.Compare(localID,strLocalID) == 0 )
					{
						nIndex = nDSRegIndex;								
						break;
					}
					nDSRegIndex++;
					szKeyName = String.Format("Set {0}",nDSRegIndex);
					objLocalID =  pReg.GetAppValue(szKeyName,"Local ID",false);
				}while( objLocalID != null );
			}		
			return( nIndex );
		}
		// ================================================================
		public bool IsChanged(object previousValue, int newValue)
		{
			// Only the stored strings "YES" and "NO" can signal a change: "YES" with newValue 0,
			// or "NO" with any nonzero newValue. The match is exact, so "yes", an integer stored
			// value or any other string reads as unchanged. For example, ("YES", 1) gives false
			// and ("NO", 3) gives true.
			bool bDataChanged = false;

			if( previousValue != null )
			{
				if( (previousValue.Equals("YES") == true) && ( newValue == 0 ) )
				bDataChanged = true;
				else if( ( previousValue.Equals("NO") == true) && ( newValue != 0) )
				bDataChanged = true;
			}
		
			return(bDataChanged);
		}
		// ================================================================
		public unsafe void ITAddDeleteDataSet(string id)	
		{				
			// Replaces any existing entry for id with a record that has deleteFlag "true" and only
			// the local ID, then saves. Does nothing, without reporting it, if the log name is
			// missing or the file cannot be opened.
			ELVOFEN.XML		XmlObj = new ELVOFEN.XML();			
			string		szLogFileName;
			CUtil		pUtility = CUtil.GetInstance();
			// If we don't get a log file name we can't set the data
			szLogFileName		= pUtility.ITGetClientLogFileName();
			if( szLogFileName == null )
			return;
			// If we can't open the log file we can't set the data
			if( pUtility.ITOpenClientLogFile(
							szLogFileName,
							XmlObj			) == false )
			{
				return;
			}

			XmlObj.DeleteDataSet(id);
			
			ELVOFEN.BBDataSet	dataSet	= new ELVOFEN.BBDataSet();
			
			dataSet.DSInfo.deleteFlag = "true";
			dataSet.DSInfo.LocalID	= id;
			
			XmlObj.AddNewDataSet(dataSet);
			XmlObj.SaveToFile(szLogFileName);
		}
		// ================================================================
		public unsafe void ITDeleteDataSet(string id)
		{
			string szLogFileName;
			// Only removes the entry for id, loading the file with CreateClient rather than
			// ITOpenClientLogFile. Does nothing when the file does not exist yet.
			szLogFileName	= CUtil.GetInstance().ITGetClientLogFileName();
			if(		(szLogFileName != null)
				&&	(System.IO.File.Exists(szLogFileName)) )
			{
				ELVOFEN.XML		XmlObj = new ELVOFEN.XML();
			
				XmlObj.CreateClient(szLogFileName);
				XmlObj.DeleteDataSet(id);
				
				XmlObj.SaveToFile(szLogFileName);
			}
		}
		// ================================================================
		public unsafe void ITUpdateItemsofThisDataSet(int nSetIndex, int nRegDSNumber, ELVOFEN.BBDataSet dataSet, ELVOFEN.XML XmlObj)
		{
			// Works in two phases for the set at 1-based nSetIndex. First, each current item goes
			// into the delta record. Then the stored items under "Set nRegDSNumber\Item k" are
			// walked to find those that no longer exist. The loop exits only through the break
			// after the second phase.
			int nIndex	= 0;	
			if( nSetIndex-1 < alSetList.Count )
			{
				do
				{	
					CBackupSet pSet	= alSetList[nSetIndex-1] as CBackupSet;
					if( (nIndex+1 <= pSet.BackupItemCount) )  
					{   
						if( nSetIndex-1 < alSetList.Count )
						{
							// The set's indexer value is the item's database ID, the value
							// ITWriteIDToRegistry stores as "Database ID", not its local ID. An
							// item with a database ID is compared against the registry; any other
							// item is sent in full as new.
							string itemLocalID	= (alSetList[nSetIndex-1] as CBackupSet)[nIndex];
							if( (itemLocalID != null) && ( itemLocalID.Length > 0 ) )
								ITUpdateTheChangeForThisItem(nSetIndex, nRegDSNumber, nIndex, dataSet);
							else
								ITAddNewItem(nSetIndex,nIndex,dataSet);
						}
						else
							throw( new Exception("Out of Bounds") );	
						nIndex++;					
					}
					else
					{				
						int		nDSItems;
			
						nDSItems			= 1;
			
						GalmeNia.CRegistryAccess pReg	= GalmeNia.CRegistryAccess.GetInstance();

						// Check if any deleted
						string szKeyName = String.Format("Set {0}\\Item {1}",nRegDSNumber,nDSItems);
						object objLocalID = pReg.GetAppValue(szKeyName,"Local ID",false);
						if( objLocalID != null )
						{
							do
							{
								string strLocalID	= objLocalID.ToString();
								// A stored item counts as deleted when its local ID matches no
								// current item. The removals from XmlObj are not saved here; the
								// caller saves the file.
								if( IsThisItemDeleted(nSetIndex,nRegDSNumber,strLocalID) == true )
								{
									// See if this item has a database id in central
									object objDatabasepszDBID =pReg.GetAppValue(szKeyName,"Database ID",false);						
									string	strDatabaseID = objDatabasepszDBID as string;
									if( (strDatabaseID != null) && (strDatabaseID.Length > 0))
									{
										// This is to remove the pending delete record if it exists
										ITDeleteItem(nRegDSNumber,nDSItems,XmlObj);
										// Add The Delete record
										ITAddDeleteItem(nRegDSNumber,nDSItems,dataSet);
									}
									else
									{
										// Remove it from the log file to make sure that it doesn't go to central
										ITDeleteItem(nRegDSNumber,nDSItems,XmlObj);
									}
								}
								// Stored items are numbered from 1, and the walk ends at the first
								// Item key without a Local ID.
								nDSItems++;
								szKeyName = String.Format("Set {0}\\Item {1}",nRegDSNumber,nDSItems);
								objLocalID = pReg.GetAppValue(szKeyName,"Local ID",false);
							}while( objLocalID != null );
						}
						break;
					}
				}while( true );
			}
			else
				throw( new Exception("Out of Bounds") );
		}
		// ================================================================
		public unsafe void ITAddNewItem(int nSetIndex, int nItemIndex, ELVOFEN.BBDataSet dataSet)
		{
			// Sends the item in full. A local ID is created and stored on the set if missing, and
			// the database ID, source and target are copied from the set.
			ELVOFEN.DataSetItem item;
			
			item					= new ELVOFEN.DataSetItem();

			item.bFlag				= true;
			if( (this[nSetIndex-1].get_ItemLocalID(nItemIndex) == null) ||
					this[nSetIndex-1].get_ItemLocalID(nItemIndex).Length == 0)
			{
				CUtil pUtility		= CUtil.GetInstance();
				this[nSetIndex-1].set_ItemLocalID(nItemIndex, pUtility.GetUniqueLocalID());			
			}
			item.LocalID			= this[nSetIndex-1].get_ItemLocalID(nItemIndex);				
			item.databaseID			= this[nSetIndex-1][nItemIndex];
			item.Source				= this[nSetIndex-1].get_SourcePath(nItemIndex);
			int n = nSetIndex-1;
			if( n < alSetList.Count )
			{
				CBackupSet pUU = ((alSetList[n] as CBackupSet));
				item.Target			= pUU.get_BackupPath(nItemIndex);
				dataSet.DSInfo.Items.Add(item);						
			}
			else
				throw( new Exception("Out of Bounds") );	
		}
		// ================================================================
		public void ITUpdateTheChangeForThisItem(int nSetIndex, int nRegDSNumber, int nItemIndex, ELVOFEN.BBDataSet dataSet)
		{
			// Finds the stored item by local ID and compares its PathName and BackupPath with the
			// current source and backup paths, case-sensitively. If either differs, the record
			// carries both IDs and only the changed path or paths, and is added. When nothing
			// differs, nothing is added.
			ELVOFEN.DataSetItem item;
			
			item					= new ELVOFEN.DataSetItem();

			item.bFlag				= false;

			string pszItemLocalID	= this[nSetIndex-1].get_ItemLocalID(nItemIndex);

			// GetTheRegItemNumberByLocalID returns 0 when no stored item carries this local ID,
			// and the key then names "Item 0".
			int nRegItemNo			= GetTheRegItemNumberByLocalID(nRegDSNumber,pszItemLocalID);
			int nDSRegIndex			= nRegDSNumber;						
			string szKeyName		= String.Format("Set {0}\\Item {1}",nDSRegIndex,nRegItemNo);
			
			GalmeNia.CRegistryAccess pReg	= GalmeNia.CRegistryAccess.GetInstance();
				
			object objSrcPath		= pReg.GetAppValue(szKeyName,"PathName",true);
			string	strSrcPath		= objSrcPath as string;
			// string.Compare gives non-zero for a null stored path against a non-null current
			// path, so a missing PathName counts as changed; the same holds for BackupPath below.
			if( string.Compare(strSrcPath,this[nSetIndex-1].get_SourcePath(nItemIndex)) != 0 )
			{
				item.bFlag			= true;
				item.Source			= this[nSetIndex-1].get_SourcePath(nItemIndex);				
				item.databaseID		= this[nSetIndex-1][nItemIndex];
				item.LocalID		= pszItemLocalID;
			}
			
			object objTarPath		= pReg.GetAppValue(szKeyName,"BackupPath",true);
			string	strTarPath		= objTarPath as string;
			if( string.Compare(strTarPath,this[nSetIndex-1].get_BackupPath(nItemIndex)) != 0 )
			{
				item.bFlag			= true;
				item.Target			= this[nSetIndex-1].get_BackupPath(nItemIndex);
				item.databaseID		= this[nSetIndex-1][nItemIndex];
				item.LocalID		= pszItemLocalID;
			}
			
			if( item.bFlag == true )
			dataSet.DSInfo.Items.Add(item);
		}
		// ================================================================
		public unsafe bool IsThisItemDeleted(int nSetIndex, int nRegDSNumber, string pszItemLocalID)
		{
			// True when none of the set's items has this local ID, including for a set with no
			// items. Throws if nSetIndex points past the list.
			bool bFound = true;
			if( nSetIndex-1 < alSetList.Count )
			{
				for(int n=0; n+1 <= (alSetList[nSetIndex-1] as CBackupSet).BackupItemCount; n++ )
				{
					if( nSetIndex-1 < alSetList.Count )
					{
						CBackupSet pSetV = alSetList[nSetIndex-1] as CBackupSet;
						if( string.Compare(pszItemLocalID, pSetV.get_ItemLocalID(n)) == 0 )
						{
							bFound		= false;
							break;
						}
					}
					else
						throw( new Exception("Out of Bounds") );	
				}
			}
			else
				throw( new Exception("Out of Bounds") );	
			return(bFound);
		}
		// ================================================================
		public void ITAddDeleteItem(int nRegDSNumber, int nItemIndex, ELVOFEN.BBDataSet dataSet)
		{
			// Builds a delete record from the IDs stored under "Set nRegDSNumber\Item nItemIndex",
			// where nItemIndex is the 1-based registry item number. A missing stored value leaves
			// the matching field null.
			GalmeNia.CRegistryAccess pReg		= GalmeNia.CRegistryAccess.GetInstance();

			int nDSRegIndex							= nRegDSNumber;
			string szKeyName						= String.Format("Set {0}\\Item {1}",nDSRegIndex,nItemIndex);

			ELVOFEN.DataSetItem item					= new ELVOFEN.DataSetItem();	
			item.bFlag								= true;
			item.deleteFlag							= "true";
			item.LocalID							= pReg.GetAppValue(szKeyName,"Local ID",false) as string;
			item.databaseID							= pReg.GetAppValue(szKeyName,"Database ID",false) as string;

			for(int n=0; n < dataSet.DSInfo.Items.Count ; n++ )
			{
				ELVOFEN.DataSetItem aDataSetItem = dataSet.DSInfo.Items[n] as ELVOFEN.DataSetItem;
				// We may have an update pending for this same local id. We must remove the update and replace
				// it with a delete.
				if( string.Equals(aDataSetItem.LocalID, item.LocalID) )
				{
					dataSet.DSInfo.Items.RemoveAt(n);
				}
			}
			dataSet.DSInfo.Items.Add(item);			
		}
		// ================================================================
		public unsafe void ITDeleteItem(int nRegDSNumber, int nItemIndex, ELVOFEN.XML XmlObj)
		{
			// Reads the set and item local IDs from the registry by number and removes that item
			// from the in-memory XmlObj. The change is written only when the caller saves. A null
			// XmlObj does nothing.
			if( XmlObj != null )
			{
				GalmeNia.CRegistryAccess pReg		= GalmeNia.CRegistryAccess.GetInstance();

				string	pszItemLocalID;
				int nRegItemNo;
				string szKeyName;			
				int nDSRegIndex			= nRegDSNumber;						
				szKeyName				= String.Format("Set {0}",nDSRegIndex);
				string pszSetLocalID = pReg.GetAppValue(szKeyName,"Local ID",false) as string; 
				nRegItemNo				= nItemIndex;						
				nDSRegIndex				= nRegDSNumber;						
				szKeyName				= String.Format("Set {0}\\Item {1}",nDSRegIndex,nRegItemNo);
				pszItemLocalID			= pReg.GetAppValue(szKeyName,"Local ID",false) as string;
				XmlObj.DeleteItem(pszSetLocalID, pszItemLocalID);
			}
		}
		// ================================================================
		public int GetTheRegItemNumberByLocalID(int nRegDSNumber, string pszLocalID)
		{
			// Walks "Set nRegDSNumber\Item 1", "Item 2" ... in the same way as
			// GetTheDataSetRegistryNumberByLocalID. Returns the first item number whose Local ID
			// equals pszLocalID, or 0 if the walk ends first; nDSRegIndex here counts items, not
			// sets.
			int nIndex = 0;
			int nDSRegIndex	= 1;
			
			GalmeNia.CRegistryAccess pReg	= GalmeNia.CRegistryAccess.GetInstance();

			int nRegDSIndex = nRegDSNumber;
			string szKeyName = String.Format("Set {0}\\Item {1}",nRegDSIndex,1);
			object objLocalID =  pReg.GetAppValue(szKeyName,"Local ID",false);
			if( objLocalID != null)
			{
				do
				{
					string strLocalID	= objLocalID.ToString();
					if( string.Compare(pszLocalID,strLocalID) == 0 )
					{
						nIndex = nDSRegIndex;								
						break;
					}
					nDSRegIndex++;
					int nRegDSIndexA = nRegDSNumber;
					szKeyName = String.Format("Set {0}\\Item {1}",nRegDSIndexA,nDSRegIndex);
					objLocalID =  pReg.GetAppValue(szKeyName,"Local ID",false);
				}while( objLocalID != null );
			}		
			return( nIndex );
		}
		// ================================================================
		public unsafe void ITReadIDFromRegistry()
		{
			// Fills in blank IDs on every set from the registry, matching by position rather than
			// by local ID: list entry 0 reads "Set 1", entry 1 reads "Set 2", and so on. The set,
			// options, schedule, last-backup, exclusion and item IDs are each read only when the
			// in-memory value is null or empty, so IDs already on a set are kept.
			GalmeNia.CRegistryAccess pReg	= GalmeNia.CRegistryAccess.GetInstance();

			int nDSRegIndex;
			string szKeyName;
			string szBuffer;

			nDSRegIndex	= 1;
			if( alSetList.Count >= 1 )
			{
				for(int nDsIndex = 0; ; nDsIndex++)
				{
					szKeyName	= String.Format("Set {0}",(nDSRegIndex));
					
					if( (nDsIndex < alSetList.Count) &&
						(
						( (alSetList[nDsIndex] as CBackupSet).pszDatabaseID == null ) 
					||	((  (alSetList[nDsIndex] as CBackupSet).pszDatabaseID.Length) == 0  )
						)
						)
					{
		// Get Database ID		Common
						object objNum			= pReg.GetAppValue(szKeyName,"Database ID",false);
						// Equals("") on the stored object is true only for an empty string, so a
						// stored empty value never overwrites. A value of any other type is
						// converted with ToString.
						if( (objNum != null) && (objNum.Equals("") == false) )
						this[nDsIndex].pszDatabaseID	= objNum.ToString();
					}
					if( (nDsIndex < alSetList.Count) && 
						(
						( (alSetList[nDsIndex] as CBackupSet).pszLocalID == null ) 
					||	( ( (alSetList[nDsIndex] as CBackupSet).pszLocalID.Length) == 0 )
						)
						)
					{
		// Get Local ID			Common
						object objNum			= pReg.GetAppValue(szKeyName,"Local ID",false);
						if( (objNum != null) && (objNum.Equals("") == false) )
						this[nDsIndex].pszLocalID		= objNum.ToString();
					}
					
					if( (nDsIndex < alSetList.Count) && 
						(
						( (alSetList[nDsIndex] as CBackupSet).pszOptsDatabaseID == null ) 
					||	( ( (alSetList[nDsIndex] as CBackupSet).pszOptsDatabaseID.Length) == 0 )
						)
						)
					{
		// Get Option Database ID	Common
						object objNum			= pReg.GetAppValue(szKeyName,"Option Database ID",false);
						if( (objNum != null) && (objNum.Equals("") == false) )
						this[nDsIndex].pszOptsDatabaseID	= objNum.ToString();
					}

					if( (this[nDsIndex].pszOptsLocalID == null) || 
						(this[nDsIndex].pszOptsLocalID.Length == 0) )
					{
		// Get Option LocalID		Common
						object objNum			= pReg.GetAppValue(szKeyName,"Option Local ID",false);
						if( (objNum != null) && (objNum.Equals("") == false) )
						this[nDsIndex].pszOptsLocalID	= objNum.ToString();
					}

		// Get Schedule Infomation
					int nRegDSIndex	= nDSRegIndex;
					// Schedule IDs live in a "Schedule" subkey, and the last-backup database ID in
					// a "LastBackup" subkey, of the same numbered set.
					szKeyName		= String.Format("Set {0}\\Schedule",nRegDSIndex);
				
					if( (this[nDsIndex].pSchedule.DatabaseID == null) || 
						(this[nDsIndex].pSchedule.DatabaseID.Length == 0) )
					{					
		// Get Schedule Database ID	Common
						object objNum			= pReg.GetAppValue(szKeyName,"Database ID",false);
						if( (objNum != null) && (objNum.Equals("") == false) )
						this[nDsIndex].pSchedule.DatabaseID	= objNum.ToString();
					}
					if( (this[nDsIndex].pSchedule.LocalID == null) || 
						(this[nDsIndex].pSchedule.LocalID.Length == 0) )
					{
		// Get Schedule LocalID		Common
						object objNum			= pReg.GetAppValue(szKeyName,"Local ID",false);
						if( (objNum != null) && (objNum.Equals("") == false) )
						this[nDsIndex].pSchedule.LocalID	= objNum.ToString();
					}

					if( (this[nDsIndex].pSchedule.LastBackupDatabaseID == null) 
					|| (this[nDsIndex].pSchedule.LastBackupDatabaseID.Length == 0) )
					{					
		// Get Last Backup Database ID	Common
						int nRegDSIndexII = nDSRegIndex;
						szKeyName		= String.Format("Set {0}\\LastBackup",nRegDSIndexII);				
						object objNum			= pReg.GetAppValue(szKeyName,"Database ID",false);
						if( (objNum != null) && (objNum.Equals("") == false) )
							this[nDsIndex].pSchedule.LastBackupDatabaseID	= objNum.ToString();
					}
					
					int nBackupIndex = 0;

					// Bounded by the set's own exclusion count, so stored exclusions beyond it are
					// not read.
					while ( nDsIndex < alSetList.Count && ((alSetList[nDsIndex] as CBackupSet).pExcludeList.ExclusionCount) >= (nBackupIndex+1) ) 
					{
						
						int nRegDSIndexIV = nDSRegIndex;
						szKeyName	= String.Format("Set {0}\\Exclude Files",nRegDSIndexIV);

						// Exclusion IDs are flat values in the "Exclude Files" subkey, numbered
						// from 1, so exclusion 0 reads "Local ID1" and "Database ID1".
						szBuffer	= String.Format("Local ID{0}",nBackupIndex+1);

						if(
							(this[nDsIndex].pExcludeList.get_ExclusionLocalID(nBackupIndex)==null) || 
							(this[nDsIndex].pExcludeList.get_ExclusionLocalID(nBackupIndex).Length == 0) 
							)
						{
							object objNum			= pReg.GetAppValue(szKeyName,szBuffer,false);
							if( (objNum != null) && (objNum.Equals("") == false) )
							this[nDsIndex].pExcludeList.set_ExclusionLocalID(nBackupIndex,objNum.ToString());
						}

						szBuffer	= String.Format("Database ID{0}",nBackupIndex+1);

						// pExcludeList's indexer holds the exclusion's database ID, which is read
						// from "Database ID{k}".
						if(
							(this[nDsIndex].pExcludeList[nBackupIndex] == null) || 
							(this[nDsIndex].pExcludeList[nBackupIndex].Length == 0) 
							)
						{						
							object objNum			= pReg.GetAppValue(szKeyName,szBuffer,false);
							if( (objNum != null) && (objNum.Equals("") == false) )
							this[nDsIndex].pExcludeList[nBackupIndex] = objNum.ToString();
						}
		
						nBackupIndex++;
					}

					// Sets with no items skip the do-while, which would otherwise run once with
					// index 0.
					if( this[nDsIndex].BackupItemCount >= 1 )
					{
						int nIndex	= 0;
						do
						{
							int nRegDSIndexIII = nDSRegIndex;
							// Item k, counted from 0, reads the subkey "Item k+1".
							szKeyName	= String.Format("Set {0}\\Item {1}",nRegDSIndexIII,nIndex+1);
							if(
								( (this[nDsIndex][nIndex] == null) || ( (this[nDsIndex][nIndex].Length) == 0) )									 
								)
							{
								object objNum	= pReg.GetAppValue(szKeyName,"Database ID",false);
								if( (objNum != null) && (objNum.Equals("") == false) )
								this[nDsIndex][nIndex]	= objNum.ToString();
							}
							if( 
								( (this[nDsIndex].get_ItemLocalID(nIndex) == null) || ( (this[nDsIndex].get_ItemLocalID(nIndex).Length) == 0) )
								)
							{
								object objNum	= pReg.GetAppValue(szKeyName,"Local ID",false);
								if( (objNum != null) && (objNum.Equals("") == false) )
								this[nDsIndex].set_ItemLocalID(nIndex,objNum.ToString());
							
							}
							nIndex++;
						}while( nIndex+1 <= this[nDsIndex].BackupItemCount );
					}
					// nDSRegIndex is always nDsIndex+1, so the loop stops after Count sets; for
					// Count 2 it reads Set 1 and Set 2.
					nDSRegIndex++;
					if( nDSRegIndex > alSetList.Count )
					break;
				}			
			}
		}
		// ================================================================
		public unsafe void ITWriteIDToRegistry()
		{
			// Mirrors ITReadIDFromRegistry: list entry i writes to "Set i+1" and its Schedule,
			// LastBackup, Exclude Files and Item subkeys, and only non-empty IDs are written. It
			// only calls SetAppValue, so values for sets or items that no longer exist stay in the
			// registry. Because the mapping is by position, removing a set moves later sets to
			// lower numbers.
			GalmeNia.CRegistryAccess	pReg		= GalmeNia.CRegistryAccess.GetInstance();

			int			nDSRegIndex;
			string		szKeyName;
			string		szBuffer;
			CBackupSet	pSet;
			int			nDsIndex;

			nDSRegIndex		= 1;
			if( alSetList.Count >= 1 )
			{
				for(nDsIndex = 0; ; nDsIndex++)
				{
					int nRegDSIndex	= nDSRegIndex;				
					szKeyName		= String.Format("Set {0}",nRegDSIndex);
					if( nDsIndex < alSetList.Count )
					{
						if( ( (alSetList[nDsIndex] as CBackupSet).pszDatabaseID != null ) 
						&&	( ( (alSetList[nDsIndex] as CBackupSet).pszDatabaseID.Length) > 0 )
						)
						{
			// Set Database ID			Common
							if( nDsIndex < alSetList.Count )
							{
								pSet	= alSetList[nDsIndex] as CBackupSet;
							
								pReg.SetAppValue(szKeyName,"Database ID",pSet.pszDatabaseID);
							}
							else
								throw( new Exception("Out of Bounds") );	
						}
					}
					if( nDsIndex < alSetList.Count )
					{
						if( ( (alSetList[nDsIndex] as CBackupSet).pszLocalID != null ) 
						&&	( ( (alSetList[nDsIndex] as CBackupSet).pszLocalID.Length) > 0 )
						)
						{
			// Set Local ID				Common
							if( nDsIndex < alSetList.Count )
							{
								pSet	= alSetList[nDsIndex] as CBackupSet;
								pReg.SetAppValue(szKeyName,"Local ID",pSet.pszLocalID);
							}
							else
								throw( new Exception("Out of Bounds") );	
						}

					}
					
					if( nDsIndex < alSetList.Count )
					{
						if( ( (alSetList[nDsIndex] as CBackupSet).pszOptsDatabaseID != null ) 
						&&	( ( (alSetList[nDsIndex] as CBackupSet).pszOptsDatabaseID.Length) > 0 )
						)
						{
			// Set Option Database ID	Common
							pReg.SetAppValue(szKeyName,"Option Database ID",this[nDsIndex].pszOptsDatabaseID);
						}
					}
					if( nDsIndex < alSetList.Count )
					{
						if( ( (alSetList[nDsIndex] as CBackupSet).pszOptsLocalID != null ) 
						&&	( ( (alSetList[nDsIndex] as CBackupSet).pszOptsLocalID.Length) > 0 )
						)
						{
			// Set Option LocalID		Common
							pReg.SetAppValue(szKeyName,"Option Local ID",this[nDsIndex].pszOptsLocalID);
						}
					}
					
		// Set Schedule Infomation
					szKeyName		= String.Format("Set {0}\\Schedule",nDSRegIndex);
									
					if(
						(this[nDsIndex].pSchedule.DatabaseID != null) && 
						(this[nDsIndex].pSchedule.DatabaseID.Length > 0) 
						)
					{					
			// Set Schedule Database ID	Common
						pReg.SetAppValue(szKeyName,"Database ID",this[nDsIndex].pSchedule.DatabaseID);
					}
					if( (this[nDsIndex].pSchedule.LocalID != null) && (this[nDsIndex].pSchedule.LocalID.Length > 0) )
					{
		// Set Schedule LocalID		Common
						pReg.SetAppValue(szKeyName,"Local ID",this[nDsIndex].pSchedule.LocalID);
					}

					if( (this[nDsIndex].pSchedule.LastBackupDatabaseID != null) 
					&&	(this[nDsIndex].pSchedule.LastBackupDatabaseID.Length > 0) )
					{					
		// Set Last Backup Database ID	Common
						int nRegDSIndexII = nDSRegIndex;
						szKeyName		= String.Format("Set {0}\\LastBackup",nRegDSIndexII);
						pReg.SetAppValue(szKeyName,"Database ID",this[nDsIndex].pSchedule.LastBackupDatabaseID);				
					}

					if( nDsIndex < alSetList.Count )
					{
						int nBackupIndex = 0;
						// Exclusion IDs go to "Local ID{k}" and "Database ID{k}" with k counted
						// from 1, the names the read and the change scans use.
						while( (nDsIndex < alSetList.Count) &&
							((alSetList[nDsIndex] as CBackupSet).pExcludeList.ExclusionCount) >= (nBackupIndex+1) )
						{
							
							int nRegDSIndexIV = nDSRegIndex;
							szKeyName	= String.Format("Set {0}\\Exclude Files",nRegDSIndexIV);

							szBuffer	= String.Format("Local ID{0}",nBackupIndex+1);
							if(
								( this[nDsIndex].pExcludeList.get_ExclusionLocalID(nBackupIndex) != null ) && 
								( this[nDsIndex].pExcludeList.get_ExclusionLocalID(nBackupIndex).Length > 0 ) 
								)
							{
								pReg.SetAppValue(szKeyName,szBuffer,this[nDsIndex].pExcludeList.get_ExclusionLocalID(nBackupIndex));
							}

							szBuffer	= String.Format("Database ID{0}",nBackupIndex+1);

							if(
								( this[nDsIndex].pExcludeList[nBackupIndex] != null ) 
								&& ( this[nDsIndex].pExcludeList[nBackupIndex].Length > 0 ) 
								)
							{						
								pReg.SetAppValue(szKeyName,szBuffer,this[nDsIndex].pExcludeList[nBackupIndex]);
		
							}
											
							nBackupIndex++;
						}
					}
					if( nDsIndex < alSetList.Count )
					{
						int nIndex	= 0;
						if( this[nDsIndex].BackupItemCount >= 1 )
						{
							do
							{
								int nRegDSIndexIII = nDSRegIndex;
								// Item IDs go to "Set n\Item k+1" under the values "Database ID"
								// and "Local ID", matching the names ITReadIDFromRegistry and the
								// change scans read.
								szKeyName	= String.Format("Set {0}\\Item {1}",nRegDSIndexIII,nIndex+1);
																
								if(
										(this[nDsIndex][nIndex] != null) 
										&& 
										(this[nDsIndex][nIndex].Length > 0) 
									)
								{
									pReg.SetAppValue(szKeyName,"Database ID",this[nDsIndex][nIndex]);
								}
								if(
										(this[nDsIndex].get_ItemLocalID(nIndex) != null) && (this[nDsIndex].get_ItemLocalID(nIndex).Length > 0) 
									)
								{
									pReg.SetAppValue(szKeyName,"Local ID",this[nDsIndex].get_ItemLocalID(nIndex));							
								}
								nIndex++;
							}while( nIndex+1 <= this[nDsIndex].BackupItemCount );
												
						}
					}
					nDSRegIndex++;
					if( nDSRegIndex > alSetList.Count )
					break;
				}			
			}
		}
		// ================================================================
		public bool IsScheduleChanged(int nSetIndex, int nRegDSNumber)
		{
			// Compares the stored schedule fields in the order ScheduleType, Day, DayOfMonth,
			// DayOfWeek, Hour, Minute, Month, Year, and stops at the first difference. A field
			// missing from the registry is skipped rather than counted as a change. The (int)
			// unboxing throws InvalidCastException if a stored value is not a 32-bit integer.
			bool bDataChanged = false;

			object objVal;			
			int nRegDSIndex		= nRegDSNumber;
			string szKeyName;			
			szKeyName			= String.Format("Set {0}\\Schedule",nRegDSIndex);
			GalmeNia.CRegistryAccess pReg	= GalmeNia.CRegistryAccess.GetInstance();
			objVal				= pReg.GetAppValue(szKeyName,"ScheduleType",false);
			if( objVal != null && ( (int)objVal ) != this[nSetIndex-1].pSchedule.Type )
				bDataChanged	= true;
			else
			{
				objVal = pReg.GetAppValue(szKeyName,"Day",false);
				if( objVal != null && ( (int)objVal ) != this[nSetIndex-1].pSchedule.Day )
					bDataChanged	= true;
				else
				{				
					objVal = pReg.GetAppValue(szKeyName,"DayOfMonth",false);
					if( objVal != null && ( (int)objVal ) != this[nSetIndex-1].pSchedule.DayOfMonth )
						bDataChanged	= true;
					else
					{
						objVal = pReg.GetAppValue(szKeyName,"DayOfWeek",false);
						if( objVal != null && ( (int)objVal ) != this[nSetIndex-1].pSchedule.DayOfWeek )
							bDataChanged	= true;
						else
						{		
							objVal = pReg.GetAppValue(szKeyName,"Hour",false);
							if( objVal != null && ( (int)objVal ) != this[nSetIndex-1].pSchedule.Hour )
								bDataChanged	= true;
							else
							{
								objVal = pReg.GetAppValue(szKeyName,"Minute",false);
								if( objVal != null && ( (int)objVal ) != this[nSetIndex-1].pSchedule.Minute )
									bDataChanged	= true;
								else
								{
									objVal = pReg.GetAppValue(szKeyName,"Month",false);
									if( objVal != null && ( (int)objVal ) != this[nSetIndex-1].pSchedule.Month )
										bDataChanged	= true;
									else
									{
										objVal = pReg.GetAppValue(szKeyName,"Year",false);
										if( objVal != null && ( (int)objVal ) != this[nSetIndex-1].pSchedule.Year )
											bDataChanged	= true;
									}
								}
							}
						}
					}				
				}
			}
		
			return( bDataChanged );
		}
		// ================================================================
		public unsafe void ITUpdateExclusionsofThisDataSet(int nSetIndex, int nRegDSNumber, ELVOFEN.BBDataSet dataSet, ELVOFEN.XML XmlObj)
		{
			// Runs the same two phases as ITUpdateItemsofThisDataSet, for exclusions. Each current
			// exclusion with a database ID is compared against the registry and the others are
			// sent as new; then the stored exclusions are walked to find deleted ones.
			int nIndex	= 0;	
			
			if( nSetIndex-1 < alSetList.Count )
			{
				do
				{
					CBackupSet pSet = alSetList[nSetIndex-1] as CBackupSet;
					if( nIndex+1 <= pSet.pExcludeList.ExclusionCount )
					{
						if( nSetIndex-1 < alSetList.Count )
						{
							CBackupSet pSetIII = alSetList[nSetIndex-1] as CBackupSet;
							// pExcludeList's indexer gives the database ID, so only exclusions
							// that already have one are compared against the registry.
							string exclusionLocalID	= pSetIII.pExcludeList[nIndex];
							if( exclusionLocalID != null && exclusionLocalID.Length > 0 )
								ITUpdateTheChangeForThisExclusion(nSetIndex, nRegDSNumber, nIndex, dataSet);
							else
								ITAddNewExclusion(nSetIndex,nIndex,dataSet);
						}else
							throw( new Exception("Out of Bounds") );	
						nIndex++;
						
					}
					else
					{
						GalmeNia.CRegistryAccess pReg	= GalmeNia.CRegistryAccess.GetInstance();
						int nExclusionNumber;
			
						int nRegDSIndex = nRegDSNumber;

						string szKeyName;
						szKeyName				= String.Format("Set {0}\\Exclude Files",nRegDSIndex);
						nExclusionNumber		= 1;
						
						string strBuffer;

						object objNum = null;
			
						// Stored exclusions are values named "1", "2" ... in "Exclude Files", each
						// holding a path; the walk ends at the first number with no string value.
						if( (objNum = pReg.GetAppValue(szKeyName,(nExclusionNumber).ToString(),false) as string) != null )
						{
							do
							{
								strBuffer	= String.Format("Local ID{0}",nExclusionNumber);
								string strExLocalID = pReg.GetAppValue(szKeyName,strBuffer,false) as string;
								if( IsThisExclusionDeleted(nSetIndex,nRegDSNumber,strExLocalID)==true )
								{
									object objDatabaseID =  pReg.GetAppValue(szKeyName,"Database ID"+nExclusionNumber,false);						
									string	strDatabaseID	= objDatabaseID as string;
									if( (strDatabaseID != null) && ( strDatabaseID.Length > 0 ) )
									{
										// A deleted exclusion with a stored database ID has its
										// pending entry removed and a delete record queued; one
										// without a database ID is only removed from XmlObj.
										ITDeleteExclusion(nRegDSNumber,nExclusionNumber,XmlObj);
										ITAddDeleteExclusion(nRegDSNumber,nExclusionNumber,dataSet);
									}
									else
									{
										ITDeleteExclusion(nRegDSNumber,nExclusionNumber,XmlObj);
									}
								}
								nExclusionNumber++;
							}
							while( (objNum = pReg.GetAppValue(szKeyName,(nExclusionNumber).ToString(),false) as string) != null );
						}
						break;
					}
				}while( true );
			}
			else
				throw( new Exception("Out of Bounds") );
		}
		// ================================================================
		public unsafe void ITAddNewExclusion(int nSetIndex, int nExclusionIndex, ELVOFEN.BBDataSet dataSet)
		{
			// Sends the exclusion in full with its path, creating and storing a local ID on the
			// exclusion list first if it has none. Unlike ITAddNewItem, it copies no database ID.
			ELVOFEN.DataSetExclusion exclude;			

			exclude						= new ELVOFEN.DataSetExclusion();

			exclude.bFlag				= true;
			if( (this[nSetIndex-1].pExcludeList.get_ExclusionLocalID(nExclusionIndex) == null) ||
				(this[nSetIndex-1].pExcludeList.get_ExclusionLocalID(nExclusionIndex).Length == 0) )
			{
				CUtil pUtility			= CUtil.GetInstance();
				this[nSetIndex-1].pExcludeList.set_ExclusionLocalID(nExclusionIndex, pUtility.GetUniqueLocalID());
			}
			exclude.LocalID				= this[nSetIndex-1].pExcludeList.get_ExclusionLocalID(nExclusionIndex);
			int n = nSetIndex-1;
			if( n < alSetList.Count )
			{
				CBackupSet pUY = alSetList[n] as CBackupSet;
				exclude.Paths				= pUY.pExcludeList.get_ExcludePath(nExclusionIndex);
				dataSet.DSInfo.Exclusions.Add(exclude);
			}
			else
				throw( new Exception("Out of Bounds") );	
		}
		// ================================================================
		public void ITUpdateTheChangeForThisExclusion(int nSetIndex, int nRegDSNumber, int nExclusionIndex, ELVOFEN.BBDataSet dataSet)
		{
			// Finds the stored exclusion number by local ID and compares the stored path value
			// with the current path, case-sensitively. Only a differing path adds a record,
			// carrying the new path and both IDs. A number of 0 reads the value named "0".
			ELVOFEN.DataSetExclusion exclude	= new ELVOFEN.DataSetExclusion();
			exclude.bFlag					= false;

			string pszExLocalID				= this[nSetIndex-1].pExcludeList.get_ExclusionLocalID(nExclusionIndex);
			int nRegExNo					= GetTheRegExclusionNumberByLocalID(nRegDSNumber,pszExLocalID);
			int nRegDSIndex = nRegDSNumber;
			string szKeyName;
			szKeyName						= String.Format("Set {0}\\Exclude Files",nRegDSIndex);
			
			GalmeNia.CRegistryAccess pReg	= GalmeNia.CRegistryAccess.GetInstance();
			
			object objPathName	=  pReg.GetAppValue(szKeyName,(nRegExNo).ToString(),false);
			string	strPathName	= objPathName as string;
			if( string.Compare(strPathName,this[nSetIndex-1].pExcludeList.get_ExcludePath(nExclusionIndex)) != 0 )
			{
				exclude.bFlag	= true;
				exclude.Paths	= this[nSetIndex-1].pExcludeList.get_ExcludePath(nExclusionIndex);
				exclude.databaseID = this[nSetIndex-1].pExcludeList[nExclusionIndex];
				exclude.LocalID	= pszExLocalID;
			}
			
			if( exclude.bFlag == true )
			dataSet.DSInfo.Exclusions.Add(exclude);
		}
		// ================================================================
		public unsafe bool IsThisExclusionDeleted(int nSetIndex, int nRegDSNumber, string pszLocalID)
		{
			// True when no current exclusion has this local ID. A null pszLocalID matches an
			// exclusion whose local ID is null.
			bool bFound = true;
			if( nSetIndex-1 < alSetList.Count )
			{
				for(int n=0; n+1 <= (alSetList[nSetIndex-1] as CBackupSet).pExcludeList.ExclusionCount; n++ )
				{
					if( nSetIndex-1 < alSetList.Count )
					{
						CBackupSet pSetII = alSetList[nSetIndex-1] as CBackupSet;
						if( string.Compare(pszLocalID, pSetII.pExcludeList.get_ExclusionLocalID(n)) == 0 )
						{
							bFound		= false;
							break;
						}
					}
					else
						throw( new Exception("Out of Bounds") );	
				}
			}
			else
				throw( new Exception("Out of Bounds") );	
			return(bFound);
		}
		// ================================================================
		public void ITAddDeleteExclusion(int nRegDSNumber, int nExclusionIndex, ELVOFEN.BBDataSet dataSet)
		{
			// Builds a delete record from the IDs stored as "Local ID{k}" and "Database ID{k}" for
			// the 1-based stored exclusion k. Queued exclusion records with the same local ID are
			// dropped first, so the exclusion is not sent as both changed and deleted.
			GalmeNia.CRegistryAccess pReg	= GalmeNia.CRegistryAccess.GetInstance();
			string szKeyName;
			int nRegDSIndex						= nRegDSNumber;
			szKeyName							= String.Format("Set {0}\\Exclude Files",nRegDSIndex);

			ELVOFEN.DataSetExclusion	exclude		= new ELVOFEN.DataSetExclusion();	
			exclude.bFlag						= true;
			exclude.deleteFlag					= "true";

			string strBuffer;
			strBuffer							= String.Format("Local ID{0}",nExclusionIndex);
			exclude.LocalID						= pReg.GetAppValue(szKeyName,strBuffer,false) as string;
			strBuffer							= String.Format("Database ID{0}",nExclusionIndex);
			exclude.databaseID					= pReg.GetAppValue(szKeyName,strBuffer,false) as string;

			for(int n=0; n < dataSet.DSInfo.Exclusions.Count ; n++ )
			{
				ELVOFEN.DataSetExclusion anExclusion = dataSet.DSInfo.Exclusions[n] as ELVOFEN.DataSetExclusion;
				if( string.Equals(anExclusion.LocalID, exclude.LocalID) )
				{
					dataSet.DSInfo.Exclusions.RemoveAt(n);
				}
			}
			dataSet.DSInfo.Exclusions.Add(exclude);
		}
		// ================================================================
		public unsafe void ITDeleteExclusion(int nRegDSNumber, int nExclusionIndex, ELVOFEN.XML XmlObj)
		{
			// Reads the set's local ID from "Set n" and the exclusion's from "Local ID{k}", then
			// removes that exclusion from XmlObj in memory; nothing is saved here.
			if( XmlObj != null )
			{
				GalmeNia.CRegistryAccess pReg	= GalmeNia.CRegistryAccess.GetInstance();
				string szKeyName;
				string szBuffer;
				string	pszEx, pszSet;
				szKeyName							= String.Format("Set {0}",nRegDSNumber);
				pszSet								= pReg.GetAppValue(szKeyName,"Local ID",false) as string;
			
				szKeyName							= String.Format("Set {0}\\Exclude Files",nRegDSNumber);
				szBuffer							= String.Format("Local ID{0}",nExclusionIndex);
				pszEx								= pReg.GetAppValue(szKeyName,szBuffer,false) as string;
				XmlObj.DeleteExclusion(pszSet,pszEx);
			}
		}
		// ================================================================
		public int GetTheRegExclusionNumberByLocalID(int nRegDSNumber, string pszLocalID)
		{
			// Walks the numbered path values "1", "2" ... of "Exclude Files" while each is a
			// string, and returns the first number whose "Local ID{k}" equals pszLocalID, or 0.
			// For example, if "Local ID2" holds the ID, it returns 2.
			int nIndex = 0;
			int nExclusionNum;
			GalmeNia.CRegistryAccess pReg	= GalmeNia.CRegistryAccess.GetInstance();
			
			string szKeyName;
			string szBuffer;

			int nRegDSIndex						= nRegDSNumber;
			szKeyName							= String.Format("Set {0}\\Exclude Files",nRegDSIndex);
			nExclusionNum						= 1;

			object objDrive;

			if( (objDrive = pReg.GetAppValue(szKeyName,(nExclusionNum).ToString(),false) as string) != null )
			{
				do
				{
					szBuffer						= String.Format("Local ID{0}",nExclusionNum);
					if( string.Compare(pszLocalID, pReg.GetAppValue(szKeyName,szBuffer,false) as string) == 0 )
					{
						nIndex = nExclusionNum;
						break;
					}
					nExclusionNum++;
				}
				while( (objDrive = pReg.GetAppValue(szKeyName,(nExclusionNum).ToString(),false) as string) != null );
			}
			return( nIndex );
		}
		// ================================================================
		public void ITUpdateHistoryofThisDataSet(int nSetIndex, int nRegDSNumber, ELVOFEN.BBDataSet dataSet)
		{
			// Adds one history entry, only when the stored last-backup time differs from the
			// set's. The entry carries the set's last-backup database ID, the time from
			// ITGetHistoryDateFormat and status "0".
			if( IsLastBackupDateChanged(nSetIndex,nRegDSNumber) == true )
			{
				ELVOFEN.DataSetHistory history	= new ELVOFEN.DataSetHistory();
								
				history.bFlag				= true;

				history.databaseID			= this[nSetIndex-1].pSchedule.LastBackupDatabaseID;

				history.Date				= ITGetHistoryDateFormat(nSetIndex);
				history.Status				= "0";
				
				dataSet.DSInfo.Historys.Add(history);
			}
		}
		// ================================================================
		public bool IsLastBackupDateChanged(int nSetIndex, int nRegDSNumber)
		{
			// Runs the same first-difference scan as IsScheduleChanged over the "LastBackup"
			// subkey, in the order Day, DayOfWeek, Hour, Minute, Month, Year; missing values are
			// skipped.
			bool bDataChanged = false;

			object objVal;			
			int nRegSetNum = nRegDSNumber;
			string szKeyName = String.Format("Set {0}\\LastBackup",nRegSetNum);
			GalmeNia.CRegistryAccess pReg	= GalmeNia.CRegistryAccess.GetInstance();

			objVal	= pReg.GetAppValue(szKeyName,"Day",false);
			if( objVal != null && ( (int)objVal ) != this[nSetIndex-1].pSchedule.LastBackupDay )
				bDataChanged	= true;
			else
			{
				objVal	= pReg.GetAppValue(szKeyName,"DayOfWeek",false);
				if( objVal != null && ( (int)objVal ) != this[nSetIndex-1].pSchedule.LastBackupDayOfWeek )
					bDataChanged	= true;
				else
				{
					objVal	= pReg.GetAppValue(szKeyName,"Hour",false);
					if( objVal != null && ( (int)objVal ) != this[nSetIndex-1].pSchedule.LastBackupHour )
						bDataChanged	= true;
					else
					{
						objVal	= pReg.GetAppValue(szKeyName,"Minute",false);
						if( objVal != null && ( (int)objVal ) != this[nSetIndex-1].pSchedule.LastBackupMinute )
							bDataChanged	= true;
						else
						{
							objVal	= pReg.GetAppValue(szKeyName,"Month",false);
							if( objVal != null && ( (int)objVal ) != this[nSetIndex-1].pSchedule.LastBackupMonth )
								bDataChanged	= true;
							else
							{
								objVal	= pReg.GetAppValue(szKeyName,"Year",false);
								if( objVal != null && ( (int)objVal ) != this[nSetIndex-1].pSchedule.LastBackupYear )
									bDataChanged	= true;
							}
						}
					}
				}
			}
			return( bDataChanged );
		}
		// ================================================================
		public unsafe string ITGetHistoryDateFormat(int nSetIndex)
		{
			// Formats the set's last-backup fields as "yyyy-MM-dd HH:mm:00" with zero padding: the
			// year to at least 4 digits, the other fields to 2, and seconds always 00. For
			// example, month 3, day 9, hour 4 and minute 5 appear as "03", "09", "04" and "05".
			// The date part ends with a space, so the two halves join with one space.
			string pszHistory,pszTemp;

			int nIndex = nSetIndex-1;
			if( nIndex < alSetList.Count )
			{
				CBackupSet pSet	= alSetList[nIndex] as CBackupSet;
				int nDay		= pSet.pSchedule.LastBackupDay;
				int nMonth		= pSet.pSchedule.LastBackupMonth;
				int nYear		= pSet.pSchedule.LastBackupYear;
				pszTemp			= string.Format("{0}-{1}-{2} ",nYear.ToString("0000"),nMonth.ToString("00"),nDay.ToString("00"));
				int nMinute		= pSet.pSchedule.LastBackupMinute;
				int nHour		= pSet.pSchedule.LastBackupHour;
				pszHistory		= string.Format("{0}:{1}:00",nHour.ToString("00"),nMinute.ToString("00"));						
				return(pszTemp + pszHistory);
			}
			throw( new Exception("Out of Bounds") );	
		}
		// ================================================================
		public bool ITIsDataSetChanged(ELVOFEN.BBDataSet dataSet)
		{
			// True if any part of the delta record is flagged or non-empty: info, options,
			// schedule, or any exclusion, item or history entry.
			if( dataSet.DSInfo.bFlag != false )
			return(true);
			if( dataSet.DSInfo.Opts.bFlag != false )
			return(true);
			if( dataSet.DSInfo.Schedule.bFlag != false )
			return(true);
			if( dataSet.DSInfo.Exclusions.Count != 0 )
			return(true);
			if( dataSet.DSInfo.Items.Count != 0 )
			return(true);
			if( dataSet.DSInfo.Historys.Count != 0 )
			return(true);
			return(false);
		}
		// ================================================================
		public unsafe void AssignLocalIDToBackupSetsAndItems()
		{
			// Gives every set without a local ID the decimal text of its BackupSetID, as
			// ITAddNewDataSet does, and gives items without a local ID one from GetUniqueLocalID.
			// Existing IDs are kept. The new IDs stay in memory until ITWriteIDToRegistry stores
			// them.
			CUtil pUtility = CUtil.GetInstance();
			for(int nSet = 0; nSet < alSetList.Count; nSet++)
			{
				if( nSet < alSetList.Count )
				{
					if( (alSetList[nSet] as CBackupSet).pszLocalID == null ||
					(alSetList[nSet] as CBackupSet).pszLocalID.Length == 0)
					{
						if( nSet < alSetList.Count )
						{
							CBackupSet pSet	= alSetList[nSet] as CBackupSet;
							if( nSet < alSetList.Count )
							(alSetList[nSet] as CBackupSet).pszLocalID	= "" + pSet.BackupSetID;
							else
								throw( new Exception("Out of Bounds") );	
						}
						else
							throw( new Exception("Out of Bounds") );	
					}
					for(int nSetItem = 0; ; nSetItem++)
					{
						if( nSetItem >= (alSetList[nSet] as CBackupSet).BackupItemCount )
						break;
						if( nSet < alSetList.Count )
						{
							if( (alSetList[nSet] as CBackupSet).get_ItemLocalID(nSetItem) == null ||
									(alSetList[nSet] as CBackupSet).get_ItemLocalID(nSetItem).Length == 0 )
							{
								if( nSet < alSetList.Count )
								(alSetList[nSet] as CBackupSet).set_ItemLocalID(nSetItem, pUtility.GetUniqueLocalID());
								else
									throw( new Exception("Out of Bounds") );	
							}
						}
						else
							throw( new Exception("Out of Bounds") );	
					}
				}
				else
					throw( new Exception("Out of Bounds") );	
			}
		}
		// ================================================================
		// This function compares the current settings of the set against the values in the registry
		// in order to determine items for the client log.
		public bool ITIsDataOfThisDataSetChanged(int nAppLevel, int nSetIndex)
		{
			// A set with no database ID is always treated as changed. Otherwise this runs the same
			// comparisons as ITUpdateTheChangeForThisDataSet but returns true at the first
			// difference, checking in order the name, the options (only if an options local ID
			// exists), schedule, last backup, exclusions and items. It only reads and writes
			// nothing.
			if( this[nSetIndex-1].pszDatabaseID ==null || this[nSetIndex-1].pszDatabaseID.Length==0 )
			{
				return true;
			}

			string szKeyName;
			
			GalmeNia.CRegistryAccess pReg	= GalmeNia.CRegistryAccess.GetInstance();
			// pSet is a scratch set for values read back from the registry; it is never added to
			// the list.
			CBackupSet			pSet			= new CBackupSet();

			int nDSRegIndex	= GetTheDataSetRegistryNumberByLocalID(this[nSetIndex-1].pszLocalID);
			szKeyName		= String.Format("Set {0}",nDSRegIndex);
			pSet.Name		= pReg.GetAppValue(szKeyName,"SetName",true) as string;
			if( (pSet.Name != null) && ( string.Compare(pSet.Name,this[nSetIndex-1].Name) != 0 ) )
				return true;
			// Get Previous Values
			if( (this[nSetIndex-1].pszOptsLocalID != null) 
					&& (this[nSetIndex-1].pszOptsLocalID.Length > 0) )
			{
				object	objEnable			= pReg.GetAppValue(szKeyName,"Enable",false); 
				if( ( objEnable != null ) && ( IsChanged(objEnable,this[nSetIndex-1].EnableSet) ) )
					return true;

				object	objVerify			= pReg.GetAppValue(szKeyName,"Verify",false); 
				if( ( objVerify != null ) && ( IsChanged(objVerify,this[nSetIndex-1].Verify) ) )
					return true;

				object	objUnattended		= pReg.GetAppValue(szKeyName,"Unattended",false); 
				if( ( objUnattended != null ) && ( IsChanged(objUnattended,this[nSetIndex-1].Unattended) ) )
					return true;

				object	objShutdown			= pReg.GetAppValue(szKeyName,"Shutdown",false); 
				if( ( objShutdown != null ) && ( IsChanged(objShutdown,this[nSetIndex-1].Shutdown) ) )
					return true;

				object	objSystemBackup		= pReg.GetAppValue(szKeyName,"SystemBackup",false); 
				if( ( objSystemBackup != null ) && ( IsChanged(objSystemBackup,(this[nSetIndex-1].SystemBackup?1:0)) ) )
					return true;

				object	objBackgroundBackup	= pReg.GetAppValue(szKeyName,"BackgroundBackup",false); 
				if( ( objBackgroundBackup != null ) && ( IsChanged(objBackgroundBackup,(this[nSetIndex-1].Background?1:0)) ) )
					return true;
				
				if( ((nAppLevel & APP_FEATURE_SYSTEM_SET) == 0)
				&&	((nAppLevel & APP_FEATURE_SQL_SET) == 0) )
				{
					object	objVersions			= pReg.GetAppValue(szKeyName,"Versions",false); 
					if( ( objVersions != null ) && ( IsChanged(objVersions,(this[nSetIndex-1].Versioned?1:0)) ) )
						return true;
				
					object	objSynchro			= pReg.GetAppValue(szKeyName,"Synchro",false); 
					if( ( objSynchro != null ) && ( IsChanged(objSynchro,(this[nSetIndex-1].Synchronize?1:0)) ) )
						return true;
				}
				if( (nAppLevel & APP_FEATURE_DECOMPRESS) != 0 )
				{
					object objCompressed		= pReg.GetAppValue(szKeyName,"Compress",false);						
									
					if( ( objCompressed != null ) && ( IsChanged(objCompressed,this[nSetIndex-1].Compressed) ) )
						return true;
				
					object objEncryption		= pReg.GetAppValue(szKeyName,"Encryption",false);						
					if( ( objEncryption != null ) && ( IsChanged(objEncryption,this[nSetIndex-1].Encryption) ) )
						return true;

					if( pSet.Compressed != 0 )
					{						
						object	CmprLvl			= pReg.GetAppValue(szKeyName,"CompressionLevel",false);
						if( CmprLvl != null )
						{	
							pSet.CompressionLevel			= (int)CmprLvl;
							if( pSet.CompressionLevel != this[nSetIndex-1].CompressionLevel )
								return true;
						}				
						object	CmprTyp			= pReg.GetAppValue(szKeyName,"CompressionType",false);
						if( CmprTyp != null )
						{								
							pSet.CompressionType			= (int)CmprTyp;					
							if( pSet.CompressionType != this[nSetIndex-1].CompressionType )
								return true;
						}			
					}
				}
			}
			// These checks run even when the options block was skipped for lack of an options
			// local ID.
			if( IsScheduleChanged(nSetIndex,nDSRegIndex) )
				return true;
			if( IsLastBackupDateChanged(nSetIndex,nDSRegIndex) )
				return true;
			if( ITIsExclusionsDataOfThisDataSetChanged(nSetIndex,nDSRegIndex) )
				return true;
			if( ITIsItemDataOfThisDataSetChanged(nSetIndex,nDSRegIndex) )
				return true;
			return false;
		}
		// ================================================================
		public unsafe bool ITIsExclusionsDataOfThisDataSetChanged(int nSetIndex, int nRegDSNumber)
		{
			// True when any current exclusion lacks a database ID, when a stored path differs from
			// the current one, or when a stored exclusion's local ID matches no current exclusion;
			// stops at the first hit and otherwise returns false.
			int		nIndex	= 0;	
			int		nExclusionRegNumber;
			string	szKeyName;

			if( nSetIndex-1 < alSetList.Count )
			{
				do
				{
					CBackupSet pSet = alSetList[nSetIndex-1] as CBackupSet;
					if( nIndex+1 <= pSet.pExcludeList.ExclusionCount )
					{
						if( nSetIndex-1 < alSetList.Count )
						{
							CBackupSet pSetIV = alSetList[nSetIndex-1] as CBackupSet;
							if( pSetIV.pExcludeList[nIndex] ==null || pSetIV.pExcludeList[nIndex].Length==0 )
								return(true);

							string pszExLocalID	= this[nSetIndex-1].pExcludeList.get_ExclusionLocalID(nIndex);
							int nRegExNo		= GetTheRegExclusionNumberByLocalID(nRegDSNumber,pszExLocalID);
							szKeyName			= String.Format("Set {0}\\Exclude Files",nRegDSNumber);
							GalmeNia.CRegistryAccess pRegEx	= GalmeNia.CRegistryAccess.GetInstance();
							if( string.Compare(	pRegEx.GetAppValue(szKeyName,(nRegExNo).ToString(),false) as string,
												this[nSetIndex-1].pExcludeList.get_ExcludePath(nIndex) ) != 0 )
								return(true);

						}else
							throw( new Exception("Out of Bounds") );	
						nIndex++;
					}
					else
					{
						GalmeNia.CRegistryAccess pReg	= GalmeNia.CRegistryAccess.GetInstance();
						nExclusionRegNumber = 1;

						int nIndexRegNumber	= nRegDSNumber;
						string strBuffer;

						szKeyName	= String.Format("Set {0}\\Exclude Files",nIndexRegNumber);
						// The walk continues while the value named by the next number is a string;
						// a missing value or one of another type ends it.
						if( pReg.GetAppValue(szKeyName,(nExclusionRegNumber).ToString(),false) is string )
						{					
							do
							{

								strBuffer	= String.Format("Local ID{0}",nExclusionRegNumber);
								string strExLocalID = pReg.GetAppValue(szKeyName,strBuffer,false) as string;
								if( IsThisExclusionDeleted(nSetIndex,nRegDSNumber,strExLocalID) == true )
								{
									return(true);
								}
								nExclusionRegNumber++;
								
							}while( pReg.GetAppValue(szKeyName,(nExclusionRegNumber).ToString(),false) is string );
						}
						break;
					}
				}while( true );
			}
			else
				throw( new Exception("Out of Bounds") );
			return(false);
		}
		// ================================================================
		public unsafe bool ITIsItemDataOfThisDataSetChanged(int nSetIndex, int nRegDSNumber)
		{	
			// True at the first item without a database ID, the first stored PathName or
			// BackupPath that differs case-sensitively, or the first stored item whose local ID no
			// current item has. False when none of these occur.
			int nIndex	= 0;
			if( nSetIndex-1 < alSetList.Count )
			{
				do
				{					
					CBackupSet pSet	= alSetList[nSetIndex-1] as CBackupSet;
					if( (nIndex+1 <= pSet.BackupItemCount) )  
					{   
						GalmeNia.CRegistryAccess pReg	= GalmeNia.CRegistryAccess.GetInstance();
						int nItemIndex;
						string szKeyName;						
						if( nSetIndex-1 < alSetList.Count )
						{
							if( (alSetList[nSetIndex-1] as CBackupSet)[nIndex] ==null || 
								(alSetList[nSetIndex-1] as CBackupSet)[nIndex].Length ==0 )
							{
								return true;
							}
							else
							{
								// The item number is found by local ID and is 0 when no stored
								// item carries it.
								nItemIndex				= GetTheRegItemNumberByLocalID(nRegDSNumber,this[nSetIndex-1].get_ItemLocalID(nIndex));
								szKeyName				= String.Format("Set {0}\\Item {1}",nRegDSNumber,nItemIndex);
								
								object objSrcPath		= pReg.GetAppValue(szKeyName,"PathName",true);
								string	strSrcPath		= objSrcPath as string;
								if( string.Compare(strSrcPath,this[nSetIndex-1].get_SourcePath(nIndex)) != 0 )
									return(true);
					
								object objBacPath		= pReg.GetAppValue(szKeyName,"BackupPath",true);
								string	strBacPath		= objBacPath as string;
								if( string.Compare(strBacPath,this[nSetIndex-1].get_BackupPath(nIndex)) != 0 )
									return(true);
							}
						}
						else
							throw( new Exception("Out of Bounds") );	
						nIndex++;
						
					}
					else
					{
						int nDSItems;
						
						nDSItems	= 1;
						GalmeNia.CRegistryAccess pReg	= GalmeNia.CRegistryAccess.GetInstance();

						string szKeyName = String.Format("Set {0}\\Item {1}",nRegDSNumber,nDSItems);
						object objLocalID = pReg.GetAppValue(szKeyName,"Local ID",false);						
						if( objLocalID != null )
						{
							do
							{
								string strLocalID	= objLocalID.ToString();
								if( IsThisItemDeleted(nSetIndex,nRegDSNumber,strLocalID) == true )
								{
									return(true);
								}
								nDSItems++;
								szKeyName = String.Format("Set {0}\\Item {1}",nRegDSNumber,nDSItems);
								objLocalID = pReg.GetAppValue(szKeyName,"Local ID",false);
							}while( objLocalID != null );
						}
						break;
					}
				}while( true );
			}
			else
				throw( new Exception("Out of Bounds") );
			return(false);
		}
		// ================================================================
		public unsafe bool LoadHive()		
		{
			// Mounts the Software hive file from the Windows folder on the drive
			// GetAppInstallDriveLetterInBackupDevice returns, under the name BACKUP_HIVE. Only the
			// first character of that string is used, so "E" and "E:\" both give
			// "E:\Windows\system32\config\Software", while an empty string makes Substring throw.
			// Returns true only when the file exists and the load succeeds; a true result should
			// be paired with UnLoadHive.
			string		szDriveLetter;
			string		pszBuffer;
			bool		bHiveLoaded = false;
			
			szDriveLetter = CUtil.GetInstance().GetAppInstallDriveLetterInBackupDevice();
			pszBuffer = String.Format("{0}:\\Windows\\system32\\config\\Software",szDriveLetter.Substring(0,1));
			System.IO.FileInfo	fileInfo	= new System.IO.FileInfo(pszBuffer);
			if( fileInfo.Exists == true )
			{
				// RegLoadKey returns 0 on success. On any other result an unload of BACKUP_HIVE is
				// issued and the method reports false.
				if( Lib.RegLoadKey(unchecked((int)0x80000002), "BACKUP_HIVE", pszBuffer) != 0 )
				{
					Lib.RegUnLoadKey(unchecked((int)0x80000002), "BACKUP_HIVE");
				}
				else
				{
					bHiveLoaded	= true;
				}
			}
			return(bHiveLoaded);
		}
		// ================================================================
		public void UnLoadHive()
		{
			// Unloads BACKUP_HIVE under the same root key LoadHive used. The return code is
			// ignored, so a failed unload is not reported.
			Lib.RegUnLoadKey(unchecked((int)0x80000002), "BACKUP_HIVE");
		}
		// ================================================================
		public unsafe int GetVersionNumber()
		{
			// Returns the smallest positive number that no set uses as VersionNumber, testing 1,
			// 2, 3 ... in turn. For example, with versions 1, 2 and 4 in use it returns 3, and an
			// empty list gives 1. Each candidate rescans the whole list, so the cost grows with
			// the square of the set count.
			int nVersion = 0;
			bool bUsed;

			do
			{
				nVersion++;
				bUsed = false;
				for(int n1=0;n1+1<=alSetList.Count;n1++)
				{
					if( (alSetList[n1] as CBackupSet).VersionNumber == nVersion )
					{
						bUsed = true;
						break;
					}
				}
			}while( bUsed );

			return nVersion;
		}
		// ================================================================
		// The sets are kept under the product key: SetCount, BackgroundCount (the number of
		// background sets) and one key "Set N" per set, numbered from 1 in list order. "Set N"
		// holds SetName, SetID, ItemCount, the options as "YES" or "NO" (Enable, Verify,
		// Unattended, Shutdown, SystemBackup, BackgroundBackup, Versions, Synchro, Compress,
		// Encryption, Scheduled) and as numbers (CompressionLevel, CompressionType, ScanComplete,
		// VersionNumber, VersionLimit, Options, Type, Backups), and the subkeys "Schedule"
		// (ScheduleType, Day, DayOfMonth, DayOfWeek, Hour, Minute, Month, Year), "LastBackup"
		// (Day, DayOfWeek, Hour, Minute, Month, Year), "Exclude Files" (the paths as the values
		// "1", "2" ...) and "Item M" (PathName, BackupPath). The client-log IDs beside these are
		// read and written by ITReadIDFromRegistry and ITWriteIDToRegistry.
		// ================================================================
		public void ReadRegisteredBackupSets(int nAppLevel)
		{
			// Appends the registered sets to the list, so callers Reset first. The sets are read
			// by number from "Set 1" to "Set SetCount"; a missing value reads as 0, "NO" or null.
			GalmeNia.CRegistryAccess pReg	= GalmeNia.CRegistryAccess.GetInstance();

			int nSetCount		= RegInt(pReg.GetAppValue("","SetCount",false));
			for(int nSet=1;nSet<=nSetCount;nSet++)
			{
				string szKeyName	= String.Format("Set {0}",nSet);
				CBackupSet pSet		= new CBackupSet();

				pSet.Name			= pReg.GetAppValue(szKeyName,"SetName",false) as string;
				object objSetID		= pReg.GetAppValue(szKeyName,"SetID",false);
				if( objSetID != null )
				pSet.BackupSetID	= objSetID.ToString();

				pSet.EnableSet		= RegYes(pReg.GetAppValue(szKeyName,"Enable",false))?1:0;
				pSet.Verify			= RegYes(pReg.GetAppValue(szKeyName,"Verify",false))?1:0;
				pSet.Unattended		= RegYes(pReg.GetAppValue(szKeyName,"Unattended",false))?1:0;
				pSet.Shutdown		= RegYes(pReg.GetAppValue(szKeyName,"Shutdown",false))?1:0;
				pSet.SystemBackup	= RegYes(pReg.GetAppValue(szKeyName,"SystemBackup",false));
				pSet.Background		= RegYes(pReg.GetAppValue(szKeyName,"BackgroundBackup",false));
				pSet.Versioned		= RegYes(pReg.GetAppValue(szKeyName,"Versions",false));
				pSet.Synchronize	= RegYes(pReg.GetAppValue(szKeyName,"Synchro",false));
				pSet.Compressed		= RegYes(pReg.GetAppValue(szKeyName,"Compress",false))?1:0;
				pSet.Encryption		= RegYes(pReg.GetAppValue(szKeyName,"Encryption",false))?1:0;
				pSet.Scheduled		= RegYes(pReg.GetAppValue(szKeyName,"Scheduled",false));

				pSet.CompressionLevel	= RegInt(pReg.GetAppValue(szKeyName,"CompressionLevel",false));
				pSet.CompressionType	= RegInt(pReg.GetAppValue(szKeyName,"CompressionType",false));
				pSet.Scanned			= RegInt(pReg.GetAppValue(szKeyName,"ScanComplete",false));
				pSet.VersionNumber		= RegInt(pReg.GetAppValue(szKeyName,"VersionNumber",false));
				pSet.VersionLimit		= RegInt(pReg.GetAppValue(szKeyName,"VersionLimit",false));
				pSet.Options			= RegInt(pReg.GetAppValue(szKeyName,"Options",false));
				pSet.Type				= RegInt(pReg.GetAppValue(szKeyName,"Type",false));
				pSet.Backups			= RegInt(pReg.GetAppValue(szKeyName,"Backups",false));

				string szScheduleKey	= String.Format("Set {0}\\Schedule",nSet);
				pSet.pSchedule.Type			= RegInt(pReg.GetAppValue(szScheduleKey,"ScheduleType",false));
				pSet.pSchedule.Day			= RegInt(pReg.GetAppValue(szScheduleKey,"Day",false));
				pSet.pSchedule.DayOfMonth	= RegInt(pReg.GetAppValue(szScheduleKey,"DayOfMonth",false));
				pSet.pSchedule.DayOfWeek	= RegInt(pReg.GetAppValue(szScheduleKey,"DayOfWeek",false));
				pSet.pSchedule.Hour			= RegInt(pReg.GetAppValue(szScheduleKey,"Hour",false));
				pSet.pSchedule.Minute		= RegInt(pReg.GetAppValue(szScheduleKey,"Minute",false));
				pSet.pSchedule.Month		= RegInt(pReg.GetAppValue(szScheduleKey,"Month",false));
				pSet.pSchedule.Year			= RegInt(pReg.GetAppValue(szScheduleKey,"Year",false));

				string szLastKey		= String.Format("Set {0}\\LastBackup",nSet);
				pSet.pSchedule.LastBackupDay		= RegInt(pReg.GetAppValue(szLastKey,"Day",false));
				pSet.pSchedule.LastBackupDayOfWeek	= RegInt(pReg.GetAppValue(szLastKey,"DayOfWeek",false));
				pSet.pSchedule.LastBackupHour		= RegInt(pReg.GetAppValue(szLastKey,"Hour",false));
				pSet.pSchedule.LastBackupMinute		= RegInt(pReg.GetAppValue(szLastKey,"Minute",false));
				pSet.pSchedule.LastBackupMonth		= RegInt(pReg.GetAppValue(szLastKey,"Month",false));
				pSet.pSchedule.LastBackupYear		= RegInt(pReg.GetAppValue(szLastKey,"Year",false));

				// Exclusions are read while the next number has a path, as the change scans do.
				string szExcludeKey		= String.Format("Set {0}\\Exclude Files",nSet);
				string szExclude;
				for(int nExclusion=1;
					(szExclude = pReg.GetAppValue(szExcludeKey,nExclusion.ToString(),false) as string) != null;
					nExclusion++)
				pSet.pExcludeList.AddExclusion(szExclude);

				int nItemCount		= RegInt(pReg.GetAppValue(szKeyName,"ItemCount",false));
				for(int nItem=1;nItem<=nItemCount;nItem++)
				{
					string szItemKey	= String.Format("Set {0}\\Item {1}",nSet,nItem);
					string szSource		= pReg.GetAppValue(szItemKey,"PathName",false) as string;
					if( szSource != null )
					pSet.AddBackupItem(szSource, pReg.GetAppValue(szItemKey,"BackupPath",false) as string);
				}

				AddSet(pSet);
			}

			nBackgroundCount = CountBackgroundSets();
			ITReadIDFromRegistry();
		}
		// ================================================================
		public void FlushRegisteredBackupSets(int nAppLevel)
		{
			FlushRegisteredBackupSets(nAppLevel, false);
		}
		// ================================================================
		public void FlushRegisteredBackupSets(int nAppLevel, bool bClearOld)
		{
			// Sets flagged Removed are dropped first (PurgeSets), so the rest are written as
			// "Set 1" to "Set Count" in list order and the keys of higher numbers are deleted;
			// within a set, items above its count are deleted and the exclusions rewritten. With
			// bClearOld every set's own subkeys and IDs are removed before it is written, so that
			// nothing stays from a set that had its number before; keys other parts keep under
			// "Set N" (Exclude Extensions) are left. The client log, when IT is on, compares the
			// sets with the registry before the registry changes. A new set is given a SetID and
			// a versioned set without one a VersionNumber.
			GalmeNia.CRegistryAccess pReg	= GalmeNia.CRegistryAccess.GetInstance();
			CUtil pUtility					= CUtil.GetInstance();

			PurgeSets();

			if( m_bITEnable )
			ITAddBackupSetToClientLog(nAppLevel);

			for(int n=0;n<alSetList.Count;n++)
			{
				CBackupSet pSet		= alSetList[n] as CBackupSet;
				string szKeyName	= String.Format("Set {0}",n+1);

				if( bClearOld )
				{
					DeleteRegKeys(szKeyName, "", 0);
					pReg.DeleteAppValue(szKeyName,"Local ID");
					pReg.DeleteAppValue(szKeyName,"Database ID");
					pReg.DeleteAppValue(szKeyName,"Option Local ID");
					pReg.DeleteAppValue(szKeyName,"Option Database ID");
				}

				if( (pSet.BackupSetID == null) || (pSet.BackupSetID.Length == 0) )
				pSet.BackupSetID	= pUtility.GetUniqueLocalID();
				if( pSet.Versioned && pSet.VersionNumber == 0 )
				pSet.VersionNumber	= GetVersionNumber();

				pReg.SetAppValue(szKeyName,"SetName",(pSet.Name != null) ? pSet.Name : "");
				pReg.SetAppValue(szKeyName,"SetID",pSet.BackupSetID);
				pReg.SetAppValue(szKeyName,"ItemCount",pSet.BackupItemCount);

				pReg.SetAppOption(szKeyName,"Enable",pSet.EnableSet);
				pReg.SetAppOption(szKeyName,"Verify",pSet.Verify);
				pReg.SetAppOption(szKeyName,"Unattended",pSet.Unattended);
				pReg.SetAppOption(szKeyName,"Shutdown",pSet.Shutdown);
				pReg.SetAppOption(szKeyName,"SystemBackup",pSet.SystemBackup?1:0);
				pReg.SetAppOption(szKeyName,"BackgroundBackup",pSet.Background?1:0);
				pReg.SetAppOption(szKeyName,"Versions",pSet.Versioned?1:0);
				pReg.SetAppOption(szKeyName,"Synchro",pSet.Synchronize?1:0);
				pReg.SetAppOption(szKeyName,"Compress",pSet.Compressed);
				pReg.SetAppOption(szKeyName,"Encryption",pSet.Encryption);
				pReg.SetAppOption(szKeyName,"Scheduled",pSet.Scheduled?1:0);

				pReg.SetAppValue(szKeyName,"CompressionLevel",pSet.CompressionLevel);
				pReg.SetAppValue(szKeyName,"CompressionType",pSet.CompressionType);
				pReg.SetAppValue(szKeyName,"ScanComplete",pSet.Scanned);
				pReg.SetAppValue(szKeyName,"VersionNumber",pSet.VersionNumber);
				pReg.SetAppValue(szKeyName,"VersionLimit",pSet.VersionLimit);
				pReg.SetAppValue(szKeyName,"Options",pSet.Options);
				pReg.SetAppValue(szKeyName,"Type",pSet.Type);
				pReg.SetAppValue(szKeyName,"Backups",pSet.Backups);

				string szScheduleKey	= String.Format("Set {0}\\Schedule",n+1);
				pReg.SetAppValue(szScheduleKey,"ScheduleType",pSet.pSchedule.Type);
				pReg.SetAppValue(szScheduleKey,"Day",pSet.pSchedule.Day);
				pReg.SetAppValue(szScheduleKey,"DayOfMonth",pSet.pSchedule.DayOfMonth);
				pReg.SetAppValue(szScheduleKey,"DayOfWeek",pSet.pSchedule.DayOfWeek);
				pReg.SetAppValue(szScheduleKey,"Hour",pSet.pSchedule.Hour);
				pReg.SetAppValue(szScheduleKey,"Minute",pSet.pSchedule.Minute);
				pReg.SetAppValue(szScheduleKey,"Month",pSet.pSchedule.Month);
				pReg.SetAppValue(szScheduleKey,"Year",pSet.pSchedule.Year);

				string szLastKey		= String.Format("Set {0}\\LastBackup",n+1);
				pReg.SetAppValue(szLastKey,"Day",pSet.pSchedule.LastBackupDay);
				pReg.SetAppValue(szLastKey,"DayOfWeek",pSet.pSchedule.LastBackupDayOfWeek);
				pReg.SetAppValue(szLastKey,"Hour",pSet.pSchedule.LastBackupHour);
				pReg.SetAppValue(szLastKey,"Minute",pSet.pSchedule.LastBackupMinute);
				pReg.SetAppValue(szLastKey,"Month",pSet.pSchedule.LastBackupMonth);
				pReg.SetAppValue(szLastKey,"Year",pSet.pSchedule.LastBackupYear);

				// The exclusion key is written anew; its IDs come back with ITWriteIDToRegistry.
				string szExcludeKey		= String.Format("Set {0}\\Exclude Files",n+1);
				pReg.DeleteAppKey(szExcludeKey);
				for(int nExclusion=0;nExclusion<pSet.pExcludeList.ExclusionCount;nExclusion++)
				pReg.SetAppValue(szExcludeKey,(nExclusion+1).ToString(),pSet.pExcludeList.get_ExcludePath(nExclusion));

				for(int nItem=0;nItem<pSet.BackupItemCount;nItem++)
				{
					string szItemKey	= String.Format("Set {0}\\Item {1}",n+1,nItem+1);
					pReg.SetAppValue(szItemKey,"PathName",pSet.get_SourcePath(nItem));
					pReg.SetAppValue(szItemKey,"BackupPath",(pSet.get_BackupPath(nItem) != null) ? pSet.get_BackupPath(nItem) : "");
				}
				DeleteRegKeys(szKeyName, "Item ", pSet.BackupItemCount);
			}

			nBackgroundCount = CountBackgroundSets();
			pReg.SetAppValue("","SetCount",alSetList.Count);
			pReg.SetAppValue("","BackgroundCount",nBackgroundCount);
			DeleteRegKeys(null, "Set ", alSetList.Count);

			ITWriteIDToRegistry();
		}
		// ================================================================
		private void DeleteRegKeys(string szAppPath, string szPrefix, int nKeep)
		{
			// Deletes the subkeys of szAppPath named szPrefix and a number above nKeep, or, with
			// an empty prefix, the subkeys a set owns (Schedule, LastBackup, Exclude Files and
			// every Item). Mono answers key names in lower case, so names are matched without
			// regard to case.
			GalmeNia.CRegistryAccess pReg	= GalmeNia.CRegistryAccess.GetInstance();
			string[] szKeys					= pReg.EnumerateAllRegKeys(szAppPath, true);
			if( szKeys == null )
			return;
			foreach(string szKey in szKeys)
			{
				bool bDelete;
				int nNumber;
				if( szPrefix.Length == 0 )
				bDelete	= szKey.StartsWith("Item ", StringComparison.OrdinalIgnoreCase)
						||	string.Compare(szKey, "Schedule", true) == 0
						||	string.Compare(szKey, "LastBackup", true) == 0
						||	string.Compare(szKey, "Exclude Files", true) == 0;
				else
				bDelete	= szKey.StartsWith(szPrefix, StringComparison.OrdinalIgnoreCase)
						&&	int.TryParse(szKey.Substring(szPrefix.Length), out nNumber)
						&&	nNumber > nKeep;
				if( bDelete )
				pReg.DeleteAppKey((szAppPath != null) ? szAppPath + "\\" + szKey : szKey);
			}
		}
		// ================================================================
		private int CountBackgroundSets()
		{
			int nCount = 0;
			for(int n=0;n<alSetList.Count;n++)
			{
				if( (alSetList[n] as CBackupSet).Background )
				nCount++;
			}
			return nCount;
		}
		// ================================================================
		private static int RegInt(object objValue)
		{
			// Numbers are stored as DWORDs; a missing value counts as 0.
			return (objValue != null) ? Convert.ToInt32(objValue) : 0;
		}
		// ================================================================
		private static bool RegYes(object objValue)
		{
			return (objValue != null) && objValue.Equals("YES");
		}
		// ================================================================
		public string ITGetScheduleDataString(CSetSchedule pSchedule)
		{
			// The schedule's fields for the client log, which carries the type on its own: day,
			// day of month, day of week (bit 0 Sunday to bit 6 Saturday), hour, minute, month and
			// year, in the order IsScheduleChanged compares them, joined by commas. For example,
			// a weekly schedule on Monday and Friday at 23:30 gives "0,0,34,23,30,0,0".
			return String.Format("{0},{1},{2},{3},{4},{5},{6}",
								pSchedule.Day,
								pSchedule.DayOfMonth,
								pSchedule.DayOfWeek,
								pSchedule.Hour,
								pSchedule.Minute,
								pSchedule.Month,
								pSchedule.Year);
		}
	}
}
