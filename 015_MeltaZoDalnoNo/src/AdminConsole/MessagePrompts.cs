/*
 * Shows the self-update user interface with Windows Forms. PromptForSelfUpdate asks an OK/Cancel
 * question that lists the current and new versions. DisplaySelfUpdateProgress opens a modeless
 * progress window. The one static field holds the progress window, so each call replaces the
 * window left by the call before it.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace MeltaZo.DalnoNo.AdminConsole
{
    internal static class MessagePrompts
    {
        public static bool PromptForSelfUpdate(Version currentVersion, Version newVersion)
        {
            if(currentVersion == null)
            {
                throw new ArgumentNullException("currentVersion");
            }
            if(newVersion == null)
            {
                throw new ArgumentNullException("newVersion");
            }
            StringBuilder builder = new StringBuilder("A new version of TALDAREN Application Updater© exists.  Click 'OK' to update.");
            builder.AppendFormat("{0}{0}Current Version: {1}{0}New Version: {2}", Environment.NewLine, currentVersion.ToString(2), newVersion.ToString(2));

            DialogResult result = MessageBox.Show(
                builder.ToString(),
                "TALDAREN Application Updater",
                MessageBoxButtons.OKCancel,
                MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button1);
            // Only OK counts as consent. Cancel, or closing the box, returns false.
            return (result == DialogResult.OK);
        }

        private static SelfUpdateProgressForm _selfUpdateForm;

        public static void DisplaySelfUpdateProgress()
        {
            // An earlier progress form is closed and disposed before a new one is made, so
            // repeated calls leave one window open.
            if (_selfUpdateForm != null)
            {
                _selfUpdateForm.Close();
                _selfUpdateForm.Dispose();
                _selfUpdateForm = null;
            }
            _selfUpdateForm = new SelfUpdateProgressForm();
            _selfUpdateForm.StartPosition = FormStartPosition.CenterScreen;
            _selfUpdateForm.Visible = true;
            // Show does not block, so this method returns while the form stays open.
            _selfUpdateForm.Show();
        }
    }
}
