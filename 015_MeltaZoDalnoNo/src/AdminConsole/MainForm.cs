using System;
using System.Windows.Forms;

namespace MeltaZo.DalnoNo.AdminConsole
{
    /// <summary>
    /// The updater's window. Program keeps one hidden for the application model; the "check"
    /// command shows one that lists the registered applications with a newer version in the
    /// catalog (TaldarenUpdateEngine.ApplicationUpdateList).
    /// </summary>
    public class MainForm : Form
    {
        private bool _inConsoleMode;
        private Label lblPrompt;
        private ListView lvUpdates;
        private ColumnHeader colName;
        private ColumnHeader colInstalled;
        private ColumnHeader colAvailable;
        private Button btnClose;

        /// <summary>
        /// True when the user works with the updater's window: the updater then asks before it
        /// updates (self-update prompt, FormPromptForUpdate) and Program shows this window.
        /// </summary>
        public bool InConsoleMode
        {
            get { return _inConsoleMode; }
            set { _inConsoleMode = value; }
        }

        public MainForm()
        {
            InitializeComponent();
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            lvUpdates.Items.Clear();
            foreach (TaldarenApplication app in TaldarenUpdateEngine.Instance.ApplicationUpdateList)
            {
                ListViewItem item = new ListViewItem(app.Name);
                item.SubItems.Add(app.InstalledVersion.ToString());
                item.SubItems.Add(app.ServerVersion.ToString());
                lvUpdates.Items.Add(item);
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.lblPrompt = new Label();
            this.lvUpdates = new ListView();
            this.colName = new ColumnHeader();
            this.colInstalled = new ColumnHeader();
            this.colAvailable = new ColumnHeader();
            this.btnClose = new Button();
            this.SuspendLayout();
            // 
            // lblPrompt
            // 
            resources.ApplyResources(this.lblPrompt, "lblPrompt");
            this.lblPrompt.Name = "lblPrompt";
            // 
            // lvUpdates
            // 
            this.lvUpdates.Columns.AddRange(new ColumnHeader[] { this.colName, this.colInstalled, this.colAvailable });
            this.lvUpdates.View = View.Details;
            this.lvUpdates.FullRowSelect = true;
            resources.ApplyResources(this.lvUpdates, "lvUpdates");
            this.lvUpdates.Name = "lvUpdates";
            resources.ApplyResources(this.colName, "colName");
            resources.ApplyResources(this.colInstalled, "colInstalled");
            resources.ApplyResources(this.colAvailable, "colAvailable");
            // 
            // btnClose
            // 
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.Name = "btnClose";
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.btnClose;
            this.Controls.Add(this.lblPrompt);
            this.Controls.Add(this.lvUpdates);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.Load += new EventHandler(this.MainForm_Load);
            this.ResumeLayout(false);
        }
    }
}
