namespace BBPages
{
    public partial class HomePage
    {
        /// <summary>
        /// Edits the selected set in the backup set editor under the page's SetContext: OK writes
        /// the sets to the registry, Cancel puts the set back as it was. Picking another set in the
        /// editor's list ends it with Retry and that set's index, which is then edited.
        /// </summary>
        private unsafe void EditBackupSet()
        {
            if (pnlHomeList.SelectedIndices.Count == 0)
            {
                return;
            }
            SetContext context = SetContext.GetCurrentAs();
            MelroTix.CBackup backup = MelroTix.CMainClass.GetInstance().pBackup;
            int nSetIndex = GetBackupSetFromIndex(pnlHomeList.SelectedIndices[0]);
            int nSetToEdit;
            int nResult;
            do
            {
                nSetToEdit = -1;
                context.BackupSetData = backup[nSetIndex];
                context.BeginEdit();
                nResult = context.EditBackupItems(this, nSetIndex, &nSetToEdit);
                m_nSelectedItem = nSetIndex;
                nSetIndex = nSetToEdit;
            }
            while (nResult == (int)System.Windows.Forms.DialogResult.Retry && nSetIndex >= 0 && nSetIndex < backup.BackupSetCount);
            LoadListView();
        }

        /// <summary>
        /// Removes the selected set: it is marked Removed, its items leave the system set's
        /// exclusions, and the flush drops it and writes the others again as Set 1, Set 2, ...
        /// </summary>
        private void RemoveBackupSet()
        {
            if (pnlHomeList.SelectedIndices.Count == 0)
            {
                return;
            }
            MelroTix.CMainClass mainClass = MelroTix.CMainClass.GetInstance();
            mainClass.pBackup[GetBackupSetFromIndex(pnlHomeList.SelectedIndices[0])].Removed = true;
            mainClass.pBackup.UpdateExclusionListInSystemSet();
            try
            {
                mainClass.pBackup.FlushRegisteredBackupSets(mainClass.nAppLevel);
                mainClass.pBackup.FlushRegisteredBackupSets(mainClass.nAppLevel, true);
            }
            catch (GalmeNia.stRegError e)
            {
                CyvaTix.WizardApp.GetApp().GetHost().HandleError(e);
            }
            m_nSelectedItem = 0;
            LoadListView();
        }
    }
}
