/*
 * Sets up and starts the installation wizard, and gives its pages one shared CRegistration object
 * that lives as long as this context. LaunchInstallationSetup reads two values from the
 * application's Settings\Setup registry key through GetForceDRSetting and
 * GetControlCenterAccessAllowed. It also checks whether any backup sets exist and whether a flag
 * bit is set in the application level. From these it either opens a first wizard page with a
 * SetContext, or runs post-install work and moves straight to the backup wizard. Pages reach this
 * context through GetCurrentAs, which only works while an installation wizard is the current one.
 */
using System;

using CyvaTix;
using TALDARENControls;

using MelroTix;
using BBPages;

using GalmeNia;


namespace BBPages
{
	/// <summary>
	/// Summary description for InstallationWizard.
	/// </summary>

	public class InstallationContext : WizardContext
	{
		/// <summary>
		/// Created once per context, so every page that calls GetCurrentAs().Registration works on
		/// the same registration state.
		/// </summary>
		private CRegistration m_registration;

		public InstallationContext()
		{
            m_registration = new CRegistration();
		}

        /// <summary>
        /// Returns null when no wizard is current; if the current context is of another type, the
        /// direct cast throws InvalidCastException rather than returning null.
        /// </summary>
        public static InstallationContext GetCurrentAs()
        {
            InstallationContext oInstall = null;

            WizardContext oContext = PageManager.GetInstance().GetCurrentContext();
            if (oContext != null)
                oInstall = (InstallationContext)oContext;

            return oInstall;
        }

        public override int GetWizardID()
        {
            return (int)WIZARDS.kInstallationWizard;
        }

        public override string GetWizardName()
        {
            return "InstallationWizard";
        }

        public CRegistration Registration
        {
            get { return m_registration; }
        }

        public ForceDRSettingEnum GetForceDRSetting()
        {
            ForceDRSettingEnum eForceDR = ForceDRSettingEnum.kStandardDR;
            object appValue;

            // The third argument is passed as false; the returned value is compared as an object,
            // not parsed.
            appValue = CRegistryAccess.GetInstance().GetAppValue("Settings\\Setup", "DROption", false);
            if (appValue != null)
                eForceDR = (appValue.Equals("YES")) ? ForceDRSettingEnum.kForceDR : ForceDRSettingEnum.kDisableDR;

            return eForceDR;
        }

        public bool GetControlCenterAccessAllowed()
        {
            object appValue;
            bool bAccessAllowed = true;

            appValue = CRegistryAccess.GetInstance().GetAppValue("Settings\\Setup", "NoSettingsAccess", false);
            // Access is refused only by an exact "YES"; a missing or different value leaves it
            // allowed.
            if (appValue != null)
                if (appValue.Equals("YES")) bAccessAllowed = false;

            return bAccessAllowed;
        }

        public void LaunchInstallationSetup()
        {
			const int kLargeDataFlag = 0x4000;
            PageManager oPageManager = PageManager.GetInstance();
			WizardPage oPage = null;
			SetContext.InstallConfigEnum eInstallConfig = 0;

			oPageManager = PageManager.GetInstance();

			ForceDRSettingEnum eForceDR = GetForceDRSetting();
			CMainClass appInstance = CMainClass.GetInstance();

			bool bAccessAllowed = GetControlCenterAccessAllowed();
            bool bSetsExist = (appInstance.pBackup.BackupSetCount == 0) ? false : true;

            // Only a level with bit 0x4000 set runs the switch: 0x4001 enters it, while 0x0001
            // skips it and falls through to InstallationPrompt with configuration 0.
            if ((appInstance.nAppLevel & kLargeDataFlag) == kLargeDataFlag)
            {
				switch (eForceDR)
				{
					case ForceDRSettingEnum.kForceDR:
						// The launcher page is told which page to open next before the wizard
						// starts on it.
						oPage = oPageManager.GetPageNamed("DeviceListLauncher");
						((DeviceListLauncher)oPage).PageToLaunch = "DeviceList";
						eInstallConfig = SetContext.InstallConfigEnum.kForcingDR;
						break;

					case ForceDRSettingEnum.kDisableDR:
						// The prompt appears only when settings access is allowed and no backup
						// set exists; this case launches its own wizard and returns, so it never
						// reaches the shared launch below.
						if (bAccessAllowed && (!bSetsExist) )
						{
							oPage = oPageManager.GetPageNamed("InstallationPrompt");
							SetContext oContext = new SetContext(SetContext.ActivityEnum.kInstalling, SetContext.InstallConfigEnum.kDisableDR);
							oPageManager.LaunchWizard(oPage, oContext);
							return;
						}
						LaunchBackupAfterInstall(appInstance, oPageManager);
						return;

					case ForceDRSettingEnum.kStandardDR:
                        // Same test as the disable case, but this case breaks out to the shared
                        // launch below with kNoConfig.
                        if (bAccessAllowed && (!bSetsExist))
				        {
					        oPage = oPageManager.GetPageNamed("InstallationPrompt");
					        eInstallConfig = SetContext.InstallConfigEnum.kNoConfig;
					        break;
				        }
                        else
                        {
                            LaunchBackupAfterInstall(appInstance, oPageManager);
                            return;
				        }
			        }
            }

            // Safety valve
            if (oPage == null)
				oPage = oPageManager.GetPageNamed("InstallationPrompt");

			// Shared launch for kForceDR, kStandardDR with the prompt, and levels without the flag
			// bit.
			SetContext oSetContext = new SetContext(SetContext.ActivityEnum.kInstalling, eInstallConfig);
			oPageManager.LaunchWizard(oPage, oSetContext);
		}

        /// <summary>
        /// Order matters here: post-install runs first, then the page stack is rewound to
        /// SetsEditor, and only then does the backup wizard start with a new BackupContext. The set
        /// count is read again after PostInstall. With exactly one set and CompareList false, the
        /// already launched BackupLaunch page is told to skip itself.
        /// </summary>
        private void LaunchBackupAfterInstall(CMainClass appInstance, PageManager oPageManager)
        {
            appInstance.PostInstall(null);
            oPageManager.RewindStack("SetsEditor");

            WizardPage oBackupPage = oPageManager.GetPageNamed("BackupLaunch");
            BackupContext oBackupContext = new BackupContext();
            oPageManager.LaunchWizard(oBackupPage, oBackupContext);

            if (CMainClass.GetInstance().pBackup.BackupSetCount == 1 && (CMainClass.GetInstance().CompareList == false))
            {
                BackupLaunch oBackupLaunch = (BackupLaunch)PageManager.GetInstance().GetPageNamed("BackupLaunch");
                oBackupLaunch.SkipPage();
            }
        }

		#region Public Types
		/// <summary>
		/// The values are given explicitly and are not in declaration order; kStandardDR is what
		/// GetForceDRSetting returns when no registry value exists.
		/// </summary>
		public enum ForceDRSettingEnum
		{
			kDisableDR = 2,
			kStandardDR = 3,
			kForceDR = 1
		}
		#endregion

	}
}
