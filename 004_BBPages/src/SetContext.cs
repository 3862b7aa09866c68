/*
 * Holds the state that the backup-set wizards and the backup set editor share, and runs the checks
 * and saves around them. The constructors and InitContext reset the phrase, question and answer
 * fields and pick MyDocsDest from the device list. ConfigureContext then creates or picks the
 * CBackupSet for the chosen activity. Pages reach the live instance through PageManager's current
 * context, via GetCurrentAs or a cast, and many methods here read that context rather than this
 * one. An edit is bracketed by BeginEdit and then either CancelEdit or SaveBackupSet, which calls
 * CompleteEdit; EditBackupItems runs the editor dialog and takes one of those two paths. A
 * MyFolders bit mask, with a shared cursor, feeds the folder-name and path enumerators.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.IO;
using System.Text;

using CyvaTix;
using TALDARENControls;
using GalmeNia;
using MelroTix;

namespace BBPages {
	/// <summary>
	/// SetContext.  Builds on the CyvaTix's WizardContext base class, providing setup wizard specific
	/// information.
	/// </summary>
	public class SetContext : CyvaTix.WizardContext {
		/*
		// Describes the state of the context.  Are we creating, editing, or installing a backup set?
		*/
		public enum ActivityEnum {
			kInstalling = 4,
			kEditing = 3,
			kCreating = 2,
			kNoActivity = 1
		}
		/// <summary>
		/// Chosen by ConfigureContext and by the BackupSetData setter. kMyFolders is the only value
		/// whose sources come from the m_myFolders bits.
		/// </summary>
		public enum BackupTypeEnum {
			kLetMeChoose = 4,
			kMyFolders = 3,
			kMyDocuments = 2,
			kSystem = 1,
			kInvalid = -1
		}
		/// <summary>
		/// Follows the set's pSchedule.Type: 0 gives kManual and any other value gives kScheduled.
		/// InitContext starts every context at kManual.
		/// </summary>
		public enum LaunchMethodEnum {
			kScheduled = 2,
			kManual = 1,
			kInvalid = 0
		}
		/// <summary>
		/// Only kAddingEncrypted and kDisableDR get their own branches in ConfigureContext;
		/// kForcingDR and kNoConfig share the default branch there.
		/// </summary>
		public enum InstallConfigEnum {
			kDisableDR = 3,
			kForcingDR = 2,
			kAddingEncrypted = 1,
			kNoConfig = -1
		}
		/// <summary>
		/// When creating a set, only kNovice changes the outcome (My Documents); kExpert and
		/// kNotSelected both start a system set.
		/// </summary>
		public enum SkillLevelEnum {
			kExpert = 3,
			kNovice = 2,
			kNotSelected = 1
		}
		/// <summary>
		/// InitContext starts this at kNone; in this class it is only stored and returned.
		/// </summary>
		public enum CustodianLevelEnum {
			kCustodian1And2 = 3,
			kCustodian1 = 2,
			kNone = 1,
			kInvalid = 0
		};
		// MyFolders
		public const int kNoFolder = 0;
		/// <summary>
		/// Each folder constant is a separate bit, so they combine in m_myFolders; kAllFolders is
		/// 1|2|4 = 7. HaveMultipleMyFolders, HaveAnyMyFolders and GetNextMyFolderName walk the
		/// masks 1, 2, 4 and stop past kMyVideos, so a higher bit would be skipped by them.
		/// </summary>
		public const int kMyPictures = 1;
		public const int kMyMusic = 2;
		public const int kMyVideos = 4;
		public static int kAllFolders = kMyPictures | kMyMusic | kMyVideos;

		/*
		// Member functions.
		*/
		// Constructor and interface with wizard framework.
		public SetContext(ActivityEnum activity, SkillLevelEnum skillLevel, InstallConfigEnum installConfig) {
			// Every constructor funnels into the three-argument InitContext, with kNotSelected and
			// kNoConfig standing in for omitted arguments.
			InitContext(activity, skillLevel, installConfig);
		}
		public SetContext(ActivityEnum activity, InstallConfigEnum installConfig) {
			InitContext(activity, SkillLevelEnum.kNotSelected, installConfig);
		}
		public SetContext(ActivityEnum activity, SkillLevelEnum skillLevel) {
			InitContext(activity, skillLevel, InstallConfigEnum.kNoConfig);
		}
		public SetContext(ActivityEnum activity) {
			InitContext(activity, SkillLevelEnum.kNotSelected, InstallConfigEnum.kNoConfig);
		}
		public SetContext() {
			InitContext(ActivityEnum.kNoActivity, SkillLevelEnum.kNotSelected, InstallConfigEnum.kNoConfig);
		}
		/// <summary>
		/// Resets the per-wizard answers, then lets ConfigureContext pick the backup set.
		/// m_myFolders and m_mask are not touched here, so a re-init keeps the folder selection.
		/// </summary>
		public void InitContext(ActivityEnum activity, SkillLevelEnum skillLevel, InstallConfigEnum installConfig) {
			m_activity = activity;
			m_skillLevel = skillLevel;
			m_installConfig = installConfig;
			m_launchMethod = LaunchMethodEnum.kManual;
			m_wantExclusions = false;
			// -1 is the starting value for the last selected item index.
			m_lastSelectedItem = -1;

			m_usrPhrase = "";
			// The first question index starts at 0 while the second and third start at -1; the two
			// custodian blocks below follow the same pattern.
			m_usrQuestion1Index = 0;
			m_usrQuestion2Index = -1;
			m_usrQuestion3Index = -1;
			m_usrAnswer1 = "";
			m_usrAnswer2 = "";
			m_usrAnswer3 = "";

			m_cust1Phrase = "";
			m_cust1Question1Index = 0;
			m_cust1Question2Index = -1;
			m_cust1Question3Index = -1;
			m_cust1Answer1 = "";
			m_cust1Answer2 = "";
			m_cust1Answer3 = "";

			m_cust2Phrase = "";
			m_cust2Question1Index = 0;
			m_cust2Question2Index = -1;
			m_cust2Question3Index = -1;
			m_cust2Answer1 = "";
			m_cust2Answer2 = "";
			m_cust2Answer3 = "";

			m_custodianLevel = CustodianLevelEnum.kNone;

			// MyDocsDest stays null unless a device root is found; with one present it becomes,
			// for example, "E:\".
			m_myDocsDest = null;
			string taldarenDevice = GetTALDARENDevice(false);
			if (taldarenDevice != null) {
				m_myDocsDest = taldarenDevice;
			}

			// Must come last. ConfigureContext writes activity, skill and config again, and when
			// editing it overwrites the launch method and exclusion flag set above from the
			// registered set.
			ConfigureContext(activity, skillLevel, installConfig);
		}
		public void InitContext(ActivityEnum activity, InstallConfigEnum installConfig) {
			InitContext(activity, SkillLevelEnum.kNotSelected, installConfig);
		}
		public void InitContext(ActivityEnum activity, SkillLevelEnum skillLevel) {
			InitContext(activity, skillLevel, InstallConfigEnum.kNoConfig);
		}
		public void InitContext(ActivityEnum activity) {
			InitContext(activity, SkillLevelEnum.kNotSelected, InstallConfigEnum.kNoConfig);
		}
		/*
		// The root ("E:\") of the first TALDAREN device in the device list as last read: one that is
		// not the restore source nor a DVD and has io.taldaren on its first drive (as DeviceList
		// counts them); null when there is none.  Callers pass false: the list is not built again.
		*/
		public string GetTALDARENDevice(bool bBuildList) {
			// The loop re-tests devices for null on every pass, so a missing device list simply
			// yields null.
			CDeviceList devices = CMainClass.GetInstance().pDevice;
			for (int i = 0; devices != null && i < devices.nDeviceCount; i++) {
				CDevice device = devices[i];
				// A device qualifies only when its first source-device byte is 0, the 0x2000000
				// type bit is clear and it has at least one drive letter.
				if (device.btSourceDevice[0] == 0 && (device.nDeviceType & 0x2000000) == 0 &&
						device.szDriveLetters.Length != 0) {
					string root = device.szDriveLetters[0] + ":\\";
					if (File.Exists(root + "io.taldaren")) {
						return root;
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Runs the checks in a fixed order and stops at the first failure, so the user sees at
		/// most one failing dialog. Only CheckVersionedDestination may rewrite the destination, and
		/// it runs last, after the source checks passed. An empty collection fails at the first
		/// check.
		/// </summary>
		public bool ValidateBackupItems(StringCollection sources, ref string pDestinationInOut) {
			if (!CheckAtLeastOneItem(sources)) {
				return false;
			}
			if (!CheckNoSourceEqualsDest(sources, pDestinationInOut)) {
				return false;
			}
			if (!CheckEncryptEntireDrive(sources)) {
				return false;
			}
			if (!CheckOKToBackupFromRoot(sources)) {
				return false;
			}
			if (!CheckVersionedDestination(ref pDestinationInOut)) {
				return false;
			}

			return true;
		}
		/// <summary>
		/// Works on the current context's set from PageManager, not on this instance, and may
		/// change that set by removing items or rewriting backup paths. Returns true when the set
		/// may be kept, or false when the user declined or a system item had to be removed.
		/// </summary>
		public bool ValidateBackupItems() {
			CBackupSet backupSet;
			SetContext context;
			string pathroot;
			string sourcePathRoot = null;	// avoid VS Compiler warning
			ResourceLoader resLoader;
			int s;
			int itemGood;
			bool keepGoing = true;

			context = (SetContext)PageManager.GetInstance().GetCurrentContext();
			backupSet = context.BackupSetData;
			resLoader = ResourceLoader.GetInstance();

			// An empty set passes with no dialogs.
			if (backupSet.BackupItemCount == 0) return true;

			if (context.Activity == ActivityEnum.kInstalling && context.InstallConfig == InstallConfigEnum.kAddingEncrypted) {
				//looking for the root system directory
				int sysItem = GetSystemItem();
				// GetSystemItem returns the last matching index, so with several
				// whole-system-drive sources only that one is removed before the method stops with
				// false.
				if (sysItem >= 0) {
					//found the system source remove it and inform the user
					backupSet.RemoveBackupItem(sysItem);
					System.Windows.Forms.MessageBox.Show(resLoader.LoadString("CCSW0020"),
															resLoader.LoadString("BAPP0002"),
															MessageBoxButtons.OK, MessageBoxIcon.Stop);
					return false;
				}
			}

			// sets that work on whole drives must not take the Windows root without consent
			if (backupSet.Synchronize || backupSet.Background || backupSet.Versioned ||
						backupSet.Compressed != 0) {
				// Uses the current set's own source paths; answering No ends validation before any
				// path is rewritten.
				if (CheckForWindowsRoot() &&
						MessageBox.Show(resLoader.LoadString("DUPB0044"),
										resLoader.LoadString("BAPP0002"),
										MessageBoxButtons.YesNo, MessageBoxIcon.Hand)
						== DialogResult.No) {
					return false;
				}
			}

			/*
			// see if user acknoweldges destination version roots cannot be used...
			*/
			if (backupSet.Versioned == true) {
				// Each question is asked at most once per pass. Example with backup paths "F:\B1"
				// then "G:\B2": item 0 asks, becomes "F:\" and fixes sourcePathRoot to "F:\". Item
				// 1 becomes "G:\" silently, then differs from "F:\", asks the second question and
				// becomes "F:\".
				bool hadQuestion = false;
				bool isRootDir = false;

				itemGood = 0;
				if (0 < backupSet.BackupItemCount) {
					do {
						string sourceText = backupSet.get_BackupPath(itemGood);
						// Despite the names, sourceText holds the item's backup path, so pathroot
						// and sourcePathRoot are roots of destinations.
						pathroot = Path.GetPathRoot(sourceText);

						// cache the source path root of the first item for later work
						if (itemGood == 0) sourcePathRoot = Path.GetPathRoot(sourceText);

						if (System.String.Compare(sourceText, pathroot, true) != 0) {
							if (hadQuestion == false) {
								hadQuestion = true;
								if (MessageBox.Show(resLoader.LoadString("DUPB0045"),
												resLoader.LoadString("BAPP0002"),
												MessageBoxButtons.YesNo, MessageBoxIcon.Hand)
										== DialogResult.No) {
									// A No leaves earlier items already rewritten and also skips
									// the duplicate pass below, since its loop tests keepGoing.
									keepGoing = false;
									break;
								}
							}
							backupSet.set_BackupPath(itemGood, pathroot);
							// MyDocsDest follows the last root written here.
							context.MyDocsDest = pathroot;
						}

						// every item has to end up on the root of the first item's drive
						if (System.String.Compare(backupSet.get_BackupPath(itemGood),
															sourcePathRoot, true) != 0) {
							if (isRootDir == false) {
								isRootDir = true;
								if (MessageBox.Show(resLoader.LoadString("DUPB0046"),
												resLoader.LoadString("BAPP0002"),
												MessageBoxButtons.YesNo, MessageBoxIcon.Hand)
										== DialogResult.No) {
									keepGoing = false;
									break;
								}
							}
							backupSet.set_BackupPath(itemGood, sourcePathRoot);
						}
						++itemGood;
					} while (itemGood < backupSet.BackupItemCount);
				}
			}

			/*
			// check for same source/destination pairs, which can never work -- these might appear as a result
			// of the root directory check above.
			*/
			bool hadDupQuestion = false;

			// Removes later items whose source and backup path both equal item itemGood's,
			// compared case-insensitively. Scanning from the last index down means a removal never
			// shifts an index still to be checked.
			itemGood = 0;
			if (0 < backupSet.BackupItemCount) {
				while (keepGoing && (itemGood < backupSet.BackupItemCount)) {

					string aSource, bSource, bDest;
					string aDest = backupSet.get_SourcePath(itemGood);
					bDest = backupSet.get_BackupPath(itemGood);
					// lay off the last index through the slot after itemGood's
					int test = backupSet.BackupItemCount - 1;
					if (test > itemGood) {
						for (s = test; s > itemGood; --s) {
							bSource = backupSet.get_SourcePath(s);
							aSource = backupSet.get_BackupPath(s);
							// aDest holds itemGood's source path and aSource holds item s's backup
							// path; the test is source against source and backup against backup.
							if (System.String.Compare(aDest, bSource, true) == 0 &&
										System.String.Compare(bDest, aSource, true) == 0) {
								/////for multiple items ask just once if user still
								/////wants to back anything up
								if (hadDupQuestion == false) {
									hadDupQuestion = true;
									if (System.Windows.Forms.MessageBox.Show(
											resLoader.LoadString("CCBW0010"),
											resLoader.LoadString("BAPP0002"),
											MessageBoxButtons.YesNo, MessageBoxIcon.Stop)
											== DialogResult.No) {
										keepGoing = false;
										// Leaves only the inner for loop; keepGoing false then
										// stops the outer while, and the method returns false.
										break;
									}
								}
								// otherwise, ok to remove this as a duplicate backup item
								backupSet.RemoveBackupItem(s);
							}
						}
					}
					++itemGood;
				}
			}
			// Returns true even when duplicates were removed, as long as the user said Yes.
			return keepGoing;
		}
		/// <summary>
		/// True when any source is the whole-drive wildcard for the system drive's root. For
		/// example, with SystemDirectory "C:\Windows\system32" the root is "C:\"; "C:\*.*" matches,
		/// while "C:\Data\*.*" does not, since its directory is "C:\Data". The test is
		/// case-insensitive and stops at the first hit.
		/// </summary>
		public bool CheckForWindowsRoot(StringCollection sources) {
			CyvaTix.PageManager wizPageMngr = CyvaTix.PageManager.GetInstance();
			SetContext context = (SetContext)wizPageMngr.GetCurrentContext();

			StringEnumerator ieSet = sources.GetEnumerator();
			bool windRoot = false;
			// When SystemDirectory is empty, "/" is used as the path to take the root of.
			string windRootPath = System.IO.Path.GetPathRoot(
									System.Environment.SystemDirectory.Length != 0 ? System.Environment.SystemDirectory : "/");
			while(ieSet.MoveNext() && windRoot == false) {
				if (System.String.Compare(System.IO.Path.GetDirectoryName(
					ieSet.Current), windRootPath, true) == 0 &&
					System.String.Compare(System.IO.Path.GetFileName(ieSet.Current),
					"*.*", true) == 0) {
					windRoot = true;
				}
			}
			return windRoot;
		}
		/// <summary>
		/// Same test as the overload above, but over the source paths of the current context's
		/// backup set. An empty set returns false.
		/// </summary>
		public bool CheckForWindowsRoot() {
			CyvaTix.PageManager wizPageMngr = CyvaTix.PageManager.GetInstance();
			SetContext context = (SetContext)wizPageMngr.GetCurrentContext();

			int specIndex;
			string strPath;
			CBackupSet backupSet = context.BackupSetData;
			if (backupSet.BackupItemCount == 0)
				return false;
			string windRootPath = System.IO.Path.GetPathRoot(
									System.Environment.SystemDirectory.Length != 0 ? System.Environment.SystemDirectory : "/");
			for (specIndex = 0; specIndex < backupSet.BackupItemCount; ++specIndex) {
				strPath = backupSet.get_SourcePath(specIndex);
				if (System.String.Compare(System.IO.Path.GetDirectoryName(strPath),
					windRootPath, true) == 0 &&
					System.String.Compare(System.IO.Path.GetFileName(strPath), "*.*",true) == 0) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Same system-root test, but it keeps scanning and returns the last matching index, or -1
		/// for none or for an empty set.
		/// </summary>
		public int GetSystemItem() {
			SetContext context = GetCurrentAs();

			int specIndex;
			int idx = -1;
			string strPath;
			CBackupSet backupSet = context.BackupSetData;
			if (backupSet.BackupItemCount == 0)
				return idx;
			string windRootPath = System.IO.Path.GetPathRoot(
					System.Environment.SystemDirectory.Length != 0 ? System.Environment.SystemDirectory : "/");
			for (specIndex = 0; specIndex < backupSet.BackupItemCount; ++specIndex) {
				strPath = backupSet.get_SourcePath(specIndex);
				if (System.String.Compare(System.IO.Path.GetDirectoryName(strPath),
					windRootPath, true) == 0 &&
					System.String.Compare(System.IO.Path.GetFileName(strPath), "*.*",true) == 0) {
					idx = specIndex;
				}
			}
			return idx;
		}
		/// <summary>
		/// Sets the activity, skill and config fields, then chooses the backup set and backup type.
		/// kCreating and kInstalling start a new enabled CBackupSet. kEditing takes the registered
		/// set and derives launch method, exclusions and type from it. kNoActivity, or editing with
		/// no registered sets, leaves the set null and the type kLetMeChoose.
		/// </summary>
		public void ConfigureContext(ActivityEnum activity, SkillLevelEnum skillLevel, InstallConfigEnum installConfig) {
			ResourceLoader resourceLoader = ResourceLoader.GetInstance();
			CMainClass mainClass = CMainClass.GetInstance();
			m_activity = activity;
			m_skillLevel = skillLevel;
			m_installConfig = installConfig;

			switch (activity) {
				case ActivityEnum.kNoActivity:
					m_backupSetData = null;
					m_backupType = BackupTypeEnum.kLetMeChoose;
					break;
				case ActivityEnum.kCreating:
					if (skillLevel == SkillLevelEnum.kNovice) {
						m_backupSetData = new CBackupSet();
						m_backupSetData.EnableSet = 1;
						m_backupType = BackupTypeEnum.kMyDocuments;
					} else {
						m_backupSetData = new CBackupSet();
						m_backupSetData.EnableSet = 1;
						m_backupType = BackupTypeEnum.kSystem;
					}
					break;
				case ActivityEnum.kEditing:
					// edit the first registered backup set
					if (mainClass.pBackup.BackupSetCount > 0) {
						// The field is assigned directly rather than through BackupSetData, so the
						// same derivations as that setter are repeated here.
						m_backupSetData = mainClass.pBackup[0];
						// Schedule type 0 means kManual; any other value means kScheduled.
						if (m_backupSetData.pSchedule.Type == 0) {
							m_launchMethod = LaunchMethodEnum.kManual;
						} else {
							m_launchMethod = LaunchMethodEnum.kScheduled;
						}
						if (m_backupSetData.pExcludeList.ExclusionCount > 0) {
							m_wantExclusions = true;
						} else {
							m_wantExclusions = false;
						}
						if (m_backupSetData.SystemBackup == true) {
							m_backupType = BackupTypeEnum.kSystem;
						} else {
							m_backupType = BackupTypeEnum.kLetMeChoose;
						}
					} else {
						m_backupSetData = null;
						m_backupType = BackupTypeEnum.kLetMeChoose;
					}
					break;
				case ActivityEnum.kInstalling:
					m_backupSetData = new CBackupSet();
					m_backupSetData.EnableSet = 1;
					switch (installConfig) {
						case InstallConfigEnum.kAddingEncrypted:
							m_backupType = BackupTypeEnum.kLetMeChoose;
							// An encrypted install starts compressed as well as encrypted, and its
							// type is kLetMeChoose.
							m_backupSetData.Compressed = 1;
							m_backupSetData.Encryption = 1;
							break;
						case InstallConfigEnum.kDisableDR:
							m_backupSetData.Name = resourceLoader.LoadString("CCBW0005");
							m_backupType = BackupTypeEnum.kMyDocuments;
							break;
						default:
							// The name resource depends on bit 0 of nAppLevel; kForcingDR and
							// kNoConfig both land here and start a system set.
							if ((mainClass.nAppLevel & 1) != 0) {
								m_backupSetData.Name = resourceLoader.LoadString("CCBW0029");
							} else {
								m_backupSetData.Name = resourceLoader.LoadString("CCBW0006");
							}
							m_backupType = BackupTypeEnum.kSystem;
							break;
					}
					break;
			}
		}
		public void ConfigureContext(ActivityEnum activity, InstallConfigEnum installConfig) {
			ConfigureContext(activity, SkillLevelEnum.kNotSelected, installConfig);
		}
		public void ConfigureContext(ActivityEnum activity, SkillLevelEnum skillLevel) {
			ConfigureContext(activity, skillLevel, InstallConfigEnum.kNoConfig);
		}
		public void ConfigureContext(ActivityEnum activity) {
			ConfigureContext(activity, SkillLevelEnum.kNotSelected, InstallConfigEnum.kNoConfig);
		}
		/// <summary>
		/// Returns null when PageManager has no current context. If the current context is some
		/// other WizardContext type, the cast throws InvalidCastException.
		/// </summary>
		public static SetContext GetCurrentAs() {
			SetContext ctx = null;
			CyvaTix.WizardContext wizardCtx = 
				CyvaTix.PageManager.GetInstance().GetCurrentContext();
			if (wizardCtx != null)
				ctx = (SetContext)wizardCtx;
			return ctx;
		}
		/// <summary>
		/// Takes the second-to-last segment of the Desktop path and appends a resource string. For
		/// example, "C:\Users\A\Desktop" is cut at its last backslash to "C:\Users\A", and the text
		/// after the next backslash, "A", becomes machineName.
		/// </summary>
		public static string GetChooseName() {
			string sDocsFolder = System.Environment.GetFolderPath(
										System.Environment.SpecialFolder.Desktop);
			string machineName;
			int index;

			ResourceLoader resLoader = ResourceLoader.GetInstance();

			index = sDocsFolder.LastIndexOf('\\');
			machineName = sDocsFolder.Remove(index, sDocsFolder.Length - index);
			index = machineName.LastIndexOf('\\');
			machineName = machineName.Substring(index+1);
			return machineName + resLoader.LoadString("CCBW0007");
		}
		/// <summary>
		/// Only kCreating gives 3; editing, installing and no activity all give 4. GetWizardName
		/// splits the same way.
		/// </summary>
		public override int GetWizardID() {
			if (m_activity == ActivityEnum.kCreating) {
				return 3;
			} else {
				return 4;
			}
		}
		public override string GetWizardName() {
			if (m_activity == ActivityEnum.kCreating) {
				return "SecurityWizard";
			} else {
				return "SettingsWizard";
			}
		}
		/// <summary>
		/// Throws away the in-memory sets and reads the registered ones again, so cancelled changes
		/// are not kept. A registry error goes to the host's error handler instead of propagating.
		/// </summary>
		public override void OnWizardCanceled() {
			CMainClass mainClass = CMainClass.GetInstance();
			mainClass.pBackup.Reset();
			try {
				mainClass.pBackup.ReadRegisteredBackupSets(mainClass.nAppLevel);
			} catch (GalmeNia.stRegError e) {
				WizardApp.GetApp().GetHost().HandleError(e);
			}
		}
		/*
		// When the wizard is entered, call BeginEdit on the SetContext to make a duplicate copy of
		// whatever we're editing. If the user cancels make sure they CancelEdit, elsewise if they complete
		// just let it die.
		*/
		public void BeginEdit() {
			// Only the first BeginEdit takes a snapshot; later calls keep it until CancelEdit or
			// CompleteEdit clears it.
			if (m_savedSetData == null) {
				m_savedSetData = new CBackupSet();
				m_savedSetData.CreateDuplicateSet(m_backupSetData);
			}
		}
		public void CancelEdit() {
			// Without an earlier BeginEdit this does nothing. Otherwise it passes the snapshot to
			// CreateDuplicateSet on the current set, then clears it so the next BeginEdit
			// snapshots again.
			CBackupSet savingSetData = m_savedSetData;
			if (savingSetData != null) {
				m_backupSetData.CreateDuplicateSet(savingSetData);
				m_savedSetData = null;
			}
		}
		public void CompleteEdit() {
			// Drops the snapshot, so a later CancelEdit no longer restores anything.
			if (m_savedSetData != null) {
				m_savedSetData = null;
			}
		}
		/// <summary>
		/// folder may hold several bits. For example, AddMyFolder(kMyPictures | kMyVideos, true)
		/// sets mask 5, and passing false clears exactly those bits.
		/// </summary>
		public void AddMyFolder(int folder, bool add) {
			if (add == true) {
				m_myFolders |= folder;
			} else {
				m_myFolders &= ~folder;
			}
		}
		public void ClearAllMyFolders() {
			AddMyFolder(kAllFolders, false);
		}
		public bool IsMyFolderIncluded(int folder) {
			// True when any bit of folder is set, so a combined mask such as kAllFolders asks
			// whether any of its folders is included.
			bool res = ((m_myFolders & folder) == 0) ? false : true;
			return res;
		}
		public bool HaveMultipleMyFolders() {
			int mask;
			int bits = 0;

			// Counts the set bits among 1, 2 and 4; mask 5 gives 2, so the result is true.
			for (mask = 1; mask <= kMyVideos; mask <<= 1) {
				if ((m_myFolders & mask) != 0) {
					++bits;
				}
			}
			return (bits > 1);
		}
		public bool HaveAnyMyFolders() {
			int mask;
			int bits = 0;

			// Counts the set bits among 1, 2 and 4 and returns true for one or more; bits above
			// kMyVideos are ignored.
			for (mask = 1; mask <= kMyVideos; mask <<= 1) {
				if ((m_myFolders & mask) != 0) {
					++bits;
				}
			}
			return (bits > 0);
		}
		/// <summary>
		/// Gives the Personal folder as a wildcard source, for example "C:\Docs" becomes
		/// "C:\Docs\*.*".
		/// </summary>
		public string GetMyDocumentsPath() {
			string myDocsPath = System.Environment.GetFolderPath(
						System.Environment.SpecialFolder.Personal).ToString() + "\\*.*";
			return myDocsPath;
		}
		/// <summary>
		/// kMyDocuments gives the My Documents wildcard path. kMyFolders with several folders gives
		/// a display list of quoted names, like "\"A\", \"B\"". kMyFolders with one folder gives
		/// its wildcard path under Personal. Other backup types give null. This moves the shared
		/// m_mask cursor.
		/// </summary>
		public string GetMySourceText() {
			string sourceText = null;
			if (BackupType == SetContext.BackupTypeEnum.kMyDocuments)
			{
				sourceText = GetMyDocumentsPath();
			} else if (BackupType == SetContext.BackupTypeEnum.kMyFolders) {
				string subFolderName;
				if (HaveMultipleMyFolders() == true) {
					// The do-while appends ", " only when another name follows, so there is no
					// trailing separator.
					StringBuilder listBackUpFolders = new StringBuilder("");
					subFolderName = GetFirstMyFolderName();
					if (subFolderName != null) {
						do {
							listBackUpFolders.AppendFormat("\"{0}\"", subFolderName);
							subFolderName = GetNextMyFolderName();
							if (subFolderName != null) {
								listBackUpFolders.Append(", ");
							}
						} while (subFolderName != null);
					}
					sourceText = listBackUpFolders.ToString();
				} else {
					string piclogPath = System.Environment.GetFolderPath(
								System.Environment.SpecialFolder.Personal).ToString();
					// With exactly one bit set, the first name is the only name.
					subFolderName = GetFirstMyFolderName();
					string subPath = String.Format("\\{0}\\*.*", subFolderName);
					sourceText = piclogPath + subPath;
				}
			}
			return sourceText;
		}
		public string GetFirstMyFolderName() {
			// Restarts the shared cursor at bit 1. Any caller enumerating folders is reset by
			// another enumeration, including GetMySourceText.
			m_mask = 1;
			return GetNextMyFolderName();
		}
		public string GetNextMyFolderName() {
			string ret = null;
			// Skips unset bits until one is found or the cursor passes kMyVideos. With m_myFolders
			// = 5, the first call returns the kMyPictures name and leaves m_mask at 2. The next
			// call skips 2 and returns the kMyVideos name, leaving m_mask at 8. A third call
			// returns null.
			while (ret == null) {
				int mask = m_mask;
				if (mask > kMyVideos)
					break;

				if ((m_myFolders & mask) != 0) {
					ret = GetNameFromMask(mask);
				}
				m_mask <<= 1;
			}
			return ret;
		}
		/// <summary>
		/// The parameter, not the m_mask field, picks the name. Only the single bits 1, 2 and 4 map
		/// to a name; any other value, including a combined mask, gives null.
		/// </summary>
		public string GetNameFromMask(int m_mask) {
			string name = null;

			ResourceLoader resLoader = ResourceLoader.GetInstance();

			switch (m_mask) {
				case kMyPictures:
					name = resLoader.LoadString("DUPB0333");
					break;
				case kMyMusic:
					name = resLoader.LoadString("DUPB0334");
					break;
				case kMyVideos:
					name = resLoader.LoadString("DUPB0335");
					break;
			}
			return name;
		}
		/// <summary>
		/// Pair with GetNextMyFoldersPath to walk each selected folder as a wildcard path; each
		/// call returns null when the folders run out.
		/// </summary>
		public string GetFirstMyFoldersPath() {
			string folderPath = null;
			string name = GetFirstMyFolderName();
			if (name != null) {
				folderPath = GetMyFoldersPathWithName(name);
			}
			return folderPath;
		}
		public string GetNextMyFoldersPath() {
			string folderPath = null;
			string name = GetNextMyFolderName();
			if (name != null) {
				folderPath = GetMyFoldersPathWithName(name);
			}
			return folderPath;
		}
		/// <summary>
		/// name becomes a subfolder of Personal, for example "C:\Docs" plus name "N" gives
		/// "C:\Docs\N\*.*".
		/// </summary>
		public string GetMyFoldersPathWithName(string name) {
			string myFoldersPath = System.Environment.GetFolderPath(
						System.Environment.SpecialFolder.Personal).ToString();
			string subPath = String.Format("\\{0}\\*.*", name);
			return myFoldersPath + subPath;
		}
		/*
		// Write out the current set as the editor's OK leaves it: a new set joins the sets, the
		// schedule starts from now, the sets and options go to the registry and the edit is done.
		*/
		public void SaveBackupSet() {
			CMainClass mainClass = CMainClass.GetInstance();
			CBackupSet backupSet = BackupSetData;

			// Only non-system sets have Scanned reset to 0.
			if (backupSet.SystemBackup == false) {
				backupSet.Scanned = 0;
			}

			if (backupSet.pSchedule.Type == 0) {
				LaunchMethod = LaunchMethodEnum.kManual;
			} else {
				LaunchMethod = LaunchMethodEnum.kScheduled;
				// A scheduled set's last-backup fields are stamped with the local time now, one
				// field per component.
				DateTime today = DateTime.Now;
				backupSet.pSchedule.LastBackupMinute = today.Minute;
				backupSet.pSchedule.LastBackupHour = today.Hour;
				backupSet.pSchedule.LastBackupDay = today.Day;
				backupSet.pSchedule.LastBackupMonth = today.Month;
				backupSet.pSchedule.LastBackupYear = today.Year;
			}

			// Any activity other than kEditing, including kNoActivity, adds the set. Editing
			// instead purges, since the edited set is already registered.
			if (Activity != ActivityEnum.kEditing) {
				mainClass.pBackup.AddSet(backupSet);
			} else {
				mainClass.pBackup.PurgeSets();
			}

			mainClass.pBackup.UpdateExclusionListInSystemSet();
			try {
				mainClass.pBackup.FlushRegisteredBackupSets(mainClass.nAppLevel);
				// The sets are flushed twice, the second time with the extra true argument, and
				// then the options are flushed. A registry error from any of the three is reported
				// to the host and skips whatever had not been flushed yet.
				mainClass.pBackup.FlushRegisteredBackupSets(mainClass.nAppLevel, true);
				mainClass.FlushRegisteredBackupOptions();
			} catch (GalmeNia.stRegError e) {
				WizardApp.GetApp().GetHost().HandleError(e);
			}

			// Runs even after a registry error, so the snapshot is dropped either way.
			CompleteEdit();
		}
		/*
		// Show the backup set editor for the current set.  On OK the settings are written out,
		// on cancel the set is restored.  Returns the dialog result.
		*/
		public unsafe int EditBackupItems(WizardPage owner, int nSetIndex, int *nSetToEdit) {
			// Uses the current context from GetCurrentAs, not this instance, and needs BeginEdit
			// to have been called earlier for a cancel to restore anything. nSetIndex and
			// nSetToEdit go straight to the dialog.
			CMainClass mainClass = CMainClass.GetInstance();
			int nRetVal;
			BackupSetEditor dlg;
			PageManager pageManager = PageManager.GetInstance();
			SetContext context = SetContext.GetCurrentAs();
			CBackupSet backupSet = context.BackupSetData;

			DeviceListLauncher dlLauncher;
			System.Boolean vscNotSupported = false;
			// Outside editing, vscNotSupported is true when no registered set is a system backup.
			// While editing it stays false.
			if (context.Activity != ActivityEnum.kEditing) {
				vscNotSupported = (SystemBackupExists() ? false : true);
			}

			System.Boolean bIsEditMode = 
				(context.Activity == ActivityEnum.kEditing) ? true : false;
			dlg = new BackupSetEditor(backupSet, bIsEditMode, nSetIndex, nSetToEdit, vscNotSupported);
			nRetVal = (int)dlg.ShowDialog(owner);
			if (nRetVal == (int)DialogResult.OK) {
				// The dialog is disposed only after its result was read; both branches dispose it.
				dlg.Dispose();

				context.SaveBackupSet();

				// A new set closes the transient page and unwinds the page stack to "SetsEditor".
				if (context.Activity != ActivityEnum.kEditing) {
					pageManager.HideTransientPage();
					pageManager.RewindStack("SetsEditor");
				}

				// Background takes precedence over Versioned, and a set with neither sends no
				// notice.
				if (backupSet.Background) {
					CUtil.GetInstance().NotifyLauncher(32768);
				} else if (backupSet.Versioned) {
					CUtil.GetInstance().NotifyLauncher(16384);
				}


				// A newly created system set starts a fresh kCreating/kExpert context and launches
				// the DeviceList page through the DeviceListLauncher page. The entry point
				// property is set to 3 before that launch.
				if ((backupSet.SystemBackup == true) && (context.Activity != ActivityEnum.kEditing)) {
					WizardApp.GetApp().GetHost().NotifyBackupStarted();
					WizardApp.GetApp().SetIntProperty("WizardEntryPoint", 3);
					SetContext setContext = new SetContext(SetContext.ActivityEnum.kCreating, SetContext.SkillLevelEnum.kExpert);

					dlLauncher = (DeviceListLauncher)(PageManager.GetInstance()).GetPageNamed("DeviceListLauncher");
					dlLauncher.PageToLaunch = "DeviceList";
					pageManager.LaunchWizard(dlLauncher, setContext);
				}
			}
			else {
				// Restores the set before the dialog is disposed; SaveBackupSet was not called on
				// this path.
				context.CancelEdit();
				dlg.Dispose();
			}

			return nRetVal;
		}
		/*
		// Add set: the new set in the backup set editor, owned by the page the wizard opened at.
		*/
		public unsafe int CreateBackupSet() {
			// Opens the editor with set index -1 and -1 behind the pointer, owned by the top page.
			int nSetToEdit = -1;
			return EditBackupItems(PageManager.GetInstance().Compat_GetTopPage(), -1, &nSetToEdit);
		}
		/// <summary>
		/// True as soon as any registered set is a system backup.
		/// </summary>
		public bool SystemBackupExists() {
			int specIndex;
			CBackupSet backupSet;
			CMainClass mainClass = CMainClass.GetInstance();
			for(specIndex=0; specIndex < mainClass.pBackup.BackupSetCount; ++specIndex) {
				backupSet = mainClass.pBackup[specIndex];
				if (backupSet.SystemBackup == true) {
					return true;
				}
			}
			return false;
		}
		public bool CheckAtLeastOneItem(StringCollection sources) {
			ResourceLoader resLoader;
			bool result = true;

			// check for empty source list
			if(sources.Count == 0) {
				// An empty source list shows an information box and fails.
				resLoader = ResourceLoader.GetInstance();
				MessageBox.Show(resLoader.LoadString("CCBW0008"),
							resLoader.LoadString("BAPP0002"),
							MessageBoxButtons.OK, MessageBoxIcon.Information);
				result = false;
			}
			return result;
		}
		/// <summary>
		/// Wildcard sources are reduced to their folder with a trailing separator before the
		/// comparison. For example, "D:\Data\*.*" becomes "D:\Data\", which must differ,
		/// case-insensitively, from the destination; "D:\*.*" becomes "D:\", which already ends in
		/// a separator. The loop stops at the first match, and an empty collection passes.
		/// </summary>
		public bool CheckNoSourceEqualsDest(StringCollection sources, string destination) {
			bool result = true;
			string strSource;
			StringEnumerator e = sources.GetEnumerator();
			if(e.MoveNext()) {
				while (result == true) {
					strSource = e.Current;
					if (strSource.EndsWith("*") == true) {
						strSource = System.IO.Path.GetDirectoryName(strSource).ToString();
						if (!strSource.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())) {
							strSource = strSource + System.IO.Path.DirectorySeparatorChar;
						}
					}

					if (System.String.Compare(strSource, destination, true) == 0) {
						ResourceLoader resLoader = ResourceLoader.GetInstance();
						MessageBox.Show(resLoader.LoadString("CCSW0041"),
										resLoader.LoadString("BAPP0002"),
										MessageBoxButtons.OK, MessageBoxIcon.Information);
						result = false;
					}

					if(!e.MoveNext()) {
						break;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Only an install adding an encrypted set is checked; in that mode any whole-system-drive
		/// source fails with an error box.
		/// </summary>
		public bool CheckEncryptEntireDrive(StringCollection sources) {
			CyvaTix.PageManager wizPageMngr = CyvaTix.PageManager.GetInstance();
			SetContext context = (SetContext)wizPageMngr.GetCurrentContext();

			bool result = true;

			// if the user is adding an encrypted set we should check for system backup
			// because there is a seg fault if an encrypted sync backup of an entire drive is created
			if (context.Activity == ActivityEnum.kInstalling &&
				context.InstallConfig == InstallConfigEnum.kAddingEncrypted) {
				//looking for the root system directory if the system directory is selected
				//to backup, do not allow to continue and inform the user	
				if (ContainsSystemItem(sources) == true) {
					ResourceLoader resLoader = ResourceLoader.GetInstance();
					MessageBox.Show(resLoader.LoadString("CCSW0020"),
									resLoader.LoadString("BAPP0002"),
									MessageBoxButtons.OK, MessageBoxIcon.Error);
					result = false;
				}
			}
			return result;
		}
		/// <summary>
		/// The prompt appears only for sync, background, versioned or compressed sets that include
		/// the whole system drive; No makes it fail, Yes passes.
		/// </summary>
		public bool CheckOKToBackupFromRoot(StringCollection sources) {
			CyvaTix.PageManager wizPageMngr = CyvaTix.PageManager.GetInstance();
			SetContext context = (SetContext)wizPageMngr.GetCurrentContext();

			bool result = true;

			/*
			// With these settings, verify that nobody is trying to backup
			// anything off the root of the drive without confirming it.
			*/
			CBackupSet backupSet = context.BackupSetData;

			if (backupSet.Synchronize || backupSet.Background || backupSet.Versioned ||
						backupSet.Compressed != 0) {
				if (CheckForWindowsRoot(sources) == true) {
					ResourceLoader resLoader = ResourceLoader.GetInstance();
					if(MessageBox.Show(resLoader.LoadString("DUPB0044"),
							resLoader.LoadString("BAPP0002"),
							MessageBoxButtons.YesNo, MessageBoxIcon.Hand)
							== DialogResult.No) {
						result = false;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Only versioned sets are checked. A destination that is not its own root, such as
		/// "F:\Backups", prompts the user: Yes rewrites it to "F:\" and passes, and No fails. A
		/// destination already at a root, such as "F:\", passes silently.
		/// </summary>
		public bool CheckVersionedDestination(ref string pDestinationInOut) {
			CyvaTix.PageManager wizPageMngr = CyvaTix.PageManager.GetInstance();
			SetContext context = (SetContext)wizPageMngr.GetCurrentContext();

			bool result = true;
			CBackupSet backupSet = context.BackupSetData;
			if (backupSet.Versioned == true) {
				string sourceRoot = Path.GetPathRoot(pDestinationInOut);
				if (System.String.Compare(pDestinationInOut, sourceRoot, true) != 0) {
					ResourceLoader resLoader = ResourceLoader.GetInstance();
					if (MessageBox.Show(resLoader.LoadString("DUPB0045"),
									resLoader.LoadString("BAPP0002"),
									MessageBoxButtons.YesNo, MessageBoxIcon.Hand)
							== DialogResult.Yes) {


						pDestinationInOut = sourceRoot;
					} else {
						result = false;
					}
				}
			}
			return result;
		}
		/*
		// used to check if one of the items in the sources StringCollection is the 
		// Windows root directory.  Returns True if it is, False if it is not
		*/
		public bool ContainsSystemItem(StringCollection sources) {
			StringEnumerator ieSet = sources.GetEnumerator();
			bool systemQuestionDone = false;
			string systemPath;
			string pathRoot = System.IO.Path.GetPathRoot(
									System.Environment.SystemDirectory.Length != 0 ? System.Environment.SystemDirectory : "/");
			while(ieSet.MoveNext() && systemQuestionDone == false) {
				systemPath = System.IO.Path.GetDirectoryName(ieSet.Current);
				if (System.String.Compare(systemPath, pathRoot, true) == 0 &&
					System.String.Compare(System.IO.Path.GetFileName(ieSet.Current),
					"*.*", true) == 0) {

					systemQuestionDone = true;
				}
			}
			return systemQuestionDone;
		}

		/// <summary>
		/// Setting a non-null set derives launch method, exclusions and backup type from it, so
		/// BackupType becomes kSystem or kLetMeChoose and any other choice made earlier is lost.
		/// Assign BackupType afterwards if it must differ. A null set leaves these fields as they
		/// were.
		/// </summary>
		public CBackupSet BackupSetData
		{
			get  { return m_backupSetData; }
			set {
					m_backupSetData = value;
					if (value != null) {
						if (value.pSchedule.Type == 0) {
							m_launchMethod = LaunchMethodEnum.kManual;
						} else {
							m_launchMethod = LaunchMethodEnum.kScheduled;
						}
						if (value.pExcludeList.ExclusionCount > 0) {
							m_wantExclusions = true;
						} else {
							m_wantExclusions = false;
						}
						if (value.SystemBackup == true) {
							m_backupType = BackupTypeEnum.kSystem;
						} else {
							m_backupType = BackupTypeEnum.kLetMeChoose;
						}
					}
				}
		}
		public BackupTypeEnum BackupType
		{
			get { return m_backupType; }
			set { m_backupType = value; }
		}
		public ActivityEnum Activity
		{
			get { return m_activity; }
			set { m_activity = value; }
		}
		public SkillLevelEnum SkillLevel
		{
			get { return m_skillLevel; }
			set { m_skillLevel = value; }
		}
		public LaunchMethodEnum LaunchMethod
		{
			get { return m_launchMethod; }
			set { m_launchMethod = value; }
		}
		/// <summary>
		/// InitContext sets this from the device root, and ValidateBackupItems() overwrites it with
		/// a rewritten backup root.
		/// </summary>
		public string MyDocsDest {
			set {
					m_myDocsDest = value;
				}
			get	{ return m_myDocsDest; }
		}
		public bool WantExclusions
		{
			get { return m_wantExclusions; }
			set { m_wantExclusions = value; }
		}
		public int LastSelectedItemIndex {
			get { return m_lastSelectedItem; }
			set { m_lastSelectedItem = value; }
		}
		public string UserPhrase {
			get	{ return m_usrPhrase; }
			set	{ m_usrPhrase = value; }
		}
		public int UserQuestion1Index {
			get	{ return m_usrQuestion1Index; }
			set	{ m_usrQuestion1Index = value; }
		}
		public int UserQuestion2Index {
			get	{ return m_usrQuestion2Index; }
			set	{ m_usrQuestion2Index = value; }
		}
		public int UserQuestion3Index {
			get	{ return m_usrQuestion3Index; }
			set	{ m_usrQuestion3Index = value; }
		}
		public string UserAnswer1 {
			get	{ return m_usrAnswer1; }
			set	{ m_usrAnswer1 = value; }
		}
		public string UserAnswer2 {
			get	{ return m_usrAnswer2; }
			set	{ m_usrAnswer2 = value; }
		}
		public string UserAnswer3 {
			get	{ return m_usrAnswer3; }
			set	{ m_usrAnswer3 = value; }
		}
		public string Cust1Phrase {
			get	{ return m_cust1Phrase; }
			set	{ m_cust1Phrase = value; }
		}
		public int Cust1Question1Index {
			get	{ return m_cust1Question1Index; }
			set	{ m_cust1Question1Index = value; }
		}
		public int Cust1Question2Index {
			get	{ return m_cust1Question2Index; }
			set	{ m_cust1Question2Index = value; }
		}
		public int Cust1Question3Index {
			get	{ return m_cust1Question3Index; }
			set	{ m_cust1Question3Index = value; }
		}
		public string Cust1Answer1 {
			get	{ return m_cust1Answer1; }
			set	{ m_cust1Answer1 = value; }
		}
		public string Cust1Answer2 {
			get	{ return m_cust1Answer2; }
			set	{ m_cust1Answer2 = value; }
		}
		public string Cust1Answer3 {
			get	{ return m_cust1Answer3; }
			set	{ m_cust1Answer3 = value; }
		}
		public string Cust2Phrase {
			get	{ return m_cust2Phrase; }
			set	{ m_cust2Phrase = value; }
		}
		public int Cust2Question1Index {
			get	{ return m_cust2Question1Index; }
			set	{ m_cust2Question1Index = value; }
		}
		public int Cust2Question2Index {
			get	{ return m_cust2Question2Index; }
			set	{ m_cust2Question2Index = value; }
		}
		public int Cust2Question3Index {
			get	{ return m_cust2Question3Index; }
			set	{ m_cust2Question3Index = value; }
		}
		public string Cust2Answer1 {
			get	{ return m_cust2Answer1; }
			set	{ m_cust2Answer1 = value; }
		}
		public string Cust2Answer2 {
			get	{ return m_cust2Answer2; }
			set	{ m_cust2Answer2 = value; }
		}
		public string Cust2Answer3 {
			get	{ return m_cust2Answer3; }
			set	{ m_cust2Answer3 = value; }
		}
		public CustodianLevelEnum CustodianLevel {
			get	{ return m_custodianLevel; }
			set	{ m_custodianLevel = value; }
		}

		/// <summary>
		/// Read-only; it changes only through InitContext or ConfigureContext.
		/// </summary>
		public SetContext.InstallConfigEnum InstallConfig {
			get	{ return m_installConfig; }
		}

		/* Class Attributes */
		private SetContext.BackupTypeEnum m_backupType;
		/// <summary>
		/// The set being built or edited. It can be null for kNoActivity, or for editing with no
		/// registered sets.
		/// </summary>
		private CBackupSet m_backupSetData;
		/// <summary>
		/// Snapshot taken by BeginEdit and cleared by CancelEdit or CompleteEdit; non-null means an
		/// edit is open.
		/// </summary>
		private CBackupSet m_savedSetData;

		private bool m_wantExclusions;
		private SetContext.ActivityEnum m_activity;
		private SetContext.SkillLevelEnum m_skillLevel;
		private int m_lastSelectedItem;
		private SetContext.LaunchMethodEnum m_launchMethod;


		/*
		// Validation and other generic data storage from wizards.
		*/
		string m_myDocsDest;

		SetContext.InstallConfigEnum m_installConfig;
		/*
		// Shared values between editor and wizard.
		*/
		private string m_usrPhrase;
		/// <summary>
		/// Question indexes start at 0 for the first question and -1 for the second and third, as
		/// InitContext sets them.
		/// </summary>
		private int m_usrQuestion1Index;
		private int m_usrQuestion2Index;
		private int m_usrQuestion3Index;
		private string m_usrAnswer1;
		private string m_usrAnswer2;
		private string m_usrAnswer3;

		private string m_cust1Phrase;
		private int m_cust1Question1Index;
		private int m_cust1Question2Index;
		private int m_cust1Question3Index;
		private string m_cust1Answer1;
		private string m_cust1Answer2;
		private string m_cust1Answer3;

		private string m_cust2Phrase;
		private int m_cust2Question1Index;
		private int m_cust2Question2Index;
		private int m_cust2Question3Index;
		private string m_cust2Answer1;
		private string m_cust2Answer2;
		private string m_cust2Answer3;

		private SetContext.CustodianLevelEnum m_custodianLevel;

		// MyFolders
		int m_mask;
		/// <summary>
		/// Bit set of kMyPictures, kMyMusic and kMyVideos chosen for a kMyFolders backup.
		/// </summary>
		int m_myFolders;
	}
}
