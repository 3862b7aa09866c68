/*
 * Holds the options wizard's settings as plain read-write properties, copied from the CMainClass
 * singleton when the context is constructed. Pages reach the active instance through GetCurrentAs,
 * which asks PageManager for its current WizardContext and casts it. Setting a property changes
 * only this object's field.
 */
using System.Linq;

using CyvaTix;

using MelroTix;

namespace BBPages
{
	public class OptionsContext : WizardContext
    {
        bool m_wantRedundantBackups;
        bool m_wantCompareList;
        int m_reminderDays;
        int m_screenResolution;
        int m_registryBackupTime;
		/// <summary>
		/// Each value is copied once here, so later changes to CMainClass are not seen by an
		/// existing context.
		/// </summary>
		public OptionsContext()
		{
            //get from the MainClass:
            CMainClass oMC = CMainClass.GetInstance();
            m_wantRedundantBackups = oMC.RedundantBackups;
            m_wantCompareList = oMC.CompareList;
            m_reminderDays = oMC.ReminderDays;
            m_screenResolution = oMC.ScreenResolution;
            m_registryBackupTime = oMC.RegistryBackupTime;
        }
        //------------------------------------------------------------------------------
		public static OptionsContext GetCurrentAs()
		{
			// Stays null when PageManager has no current context, so callers must check the
			// result.
			OptionsContext ctxt = null;
			PageManager pages = PageManager.GetInstance();
			WizardContext cur = pages.GetCurrentContext();
			// The direct cast throws InvalidCastException if the current context belongs to a
			// different wizard.
			if (cur != null)
				ctxt = (OptionsContext)cur;
			return ctxt;
		}
        //------------------------------------------------------------------------------
		public override int GetWizardID()
		{
			return 5;
		}
        //------------------------------------------------------------------------------
		public override string GetWizardName()
		{
			return "OptionsWizard";
		}
        //------------------------------------------------------------------------------
        public bool WantRedundantBackups
        {
            get { return m_wantRedundantBackups; }
            set { m_wantRedundantBackups = value; }
        }
        //------------------------------------------------------------------------------
        public bool WantCompareList
        {
            get { return m_wantCompareList; }
            set { m_wantCompareList = value; }
        }
        //------------------------------------------------------------------------------
        public int ReminderDays
        {
            get { return m_reminderDays; }
            set { m_reminderDays = value; }
        }
        //------------------------------------------------------------------------------
        public int ScreenResolution
        {
            get { return m_screenResolution; }
            set { m_screenResolution = value; }
        }
        //------------------------------------------------------------------------------
        public int RegistryBackupTime
        {
            get { return m_registryBackupTime; }
            set { m_registryBackupTime = value; }
        }
    }
}
