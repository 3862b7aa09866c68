namespace BBPages
{
    /// <summary>
    /// Our context for backup-related wizards.
    /// </summary>
    public class BackupContext : CyvaTix.WizardContext
    {
        private bool m_showingScanProgress;

        /// <summary>
        /// Constructor
        /// </summary>
        public BackupContext() :
            base()
        {
            m_showingScanProgress = false;
        }

        /// <summary>
        /// Our wizard's ID
        /// </summary>
        public override int GetWizardID(){
            return 1;
        }
        /// <summary>
        /// Our wizard's name.
        /// </summary>
        public override string GetWizardName(){
            return "BackupWizard";
        }

        /// <summary>
        /// Whether the scan progress is currently being shown
        /// </summary>
        public bool ShowingScanProgress
        {
            get
            {
                return m_showingScanProgress;
            }
            set
            {
                m_showingScanProgress = value;
            }
        }

    }
}
