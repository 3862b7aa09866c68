using System;
using System.Windows.Forms;

namespace MeltaZo.DalnoNo.AdminConsole
{
    /// <summary>
    /// Shows the self-update's steps (TaldarenUpdateEngine.SelfUpdateProgress) and the download's
    /// progress.
    /// </summary>
    public class SelfUpdateProgressForm : Form
    {
        private Label lblStep;
        private ProgressBar pbDownload;

        public SelfUpdateProgressForm()
        {
            InitializeComponent();
            TaldarenUpdateEngine.Instance.SelfUpdateProgress += Engine_SelfUpdateProgress;
        }

        private void Engine_SelfUpdateProgress(object sender, SelfUpdateProgressEventArgs e)
        {
            switch (e.Step)
            {
                case SelfUpdateStep.Preparing:
                    lblStep.Text = "Preparing the update...";
                    break;
                case SelfUpdateStep.PackageDownloadUpdate:
                    lblStep.Text = "Downloading the update...";
                    if (e.TotalBytes > 0)
                    {
                        pbDownload.Value = (int)(Math.Min(e.CurrentBytes, e.TotalBytes) * 100 / e.TotalBytes);
                    }
                    break;
                case SelfUpdateStep.Extracting:
                    lblStep.Text = "Installing the update...";
                    break;
                case SelfUpdateStep.Restarting:
                    lblStep.Text = "Restarting the updater...";
                    break;
            }
            Application.DoEvents();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            TaldarenUpdateEngine.Instance.SelfUpdateProgress -= Engine_SelfUpdateProgress;
            base.OnFormClosed(e);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelfUpdateProgressForm));
            this.lblStep = new Label();
            this.pbDownload = new ProgressBar();
            this.SuspendLayout();
            // 
            // lblStep
            // 
            resources.ApplyResources(this.lblStep, "lblStep");
            this.lblStep.Name = "lblStep";
            // 
            // pbDownload
            // 
            resources.ApplyResources(this.pbDownload, "pbDownload");
            this.pbDownload.Name = "pbDownload";
            // 
            // SelfUpdateProgressForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.lblStep);
            this.Controls.Add(this.pbDownload);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ControlBox = false;
            this.Name = "SelfUpdateProgressForm";
            this.ResumeLayout(false);
        }
    }
}
