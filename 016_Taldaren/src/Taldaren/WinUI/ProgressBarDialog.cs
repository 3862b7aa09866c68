/*
 * Progress window that background work drives through IProgressContext while the form itself runs
 * on the UI thread. The worker calls Start, which blocks until OnLoad signals that the form is up.
 * The worker then changes range, text and value through methods that use Invoke to run each change
 * on the UI thread. Closing is refused until End finishes the work or the user confirms a cancel.
 * Either way the abort event is set, which the worker can poll through IsAborting, and a confirmed
 * cancel also raises CancelEvent.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;
using GalmeNia;

namespace Taldaren.WinUI
{
    public class ProgressBarDialog : Form, IProgressContext
    {
        public delegate void SetMessageDelegate(String message);
        public delegate void SetRangeDelegate(int minimum, int maximum);
        public delegate void SetStepDelegate(int step);
        public delegate void SetTitleDelegate(String title);
        public delegate void SetValueDelegate(int value);

        public delegate void SetActionTextDelegate(String actionText);

        /// <summary>
        /// OnClosing reads these two flags to decide whether the window may close.
        /// </summary>
        private bool m_cancelled = false;
        private bool m_done      = false;
        /// <summary>
        /// Set once in OnLoad. Start waits on it so the worker never calls Invoke before the form
        /// has loaded.
        /// </summary>
        private ManualResetEvent m_initEvent  = new ManualResetEvent(false);
        /// <summary>
        /// A manual-reset event, so once set it stays set and IsAborting keeps returning true.
        /// </summary>
        private ManualResetEvent m_abortEvent = new ManualResetEvent(false);
        /// <summary>
        /// Holds the title without the percentage, so UpdateDisplay can rebuild the caption instead
        /// of appending to it each time.
        /// </summary>
        private string m_baseTitle = string.Empty;

        private event CancelEventHandler CancelEventHandler;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label lblActionText;

        public ProgressBarDialog()
        {
            InitializeComponent();
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);

            m_initEvent.Set();
        }

        /// <summary>
        /// Every close request passes through here. Until End or a confirmed cancel, it sets
        /// e.Cancel and the window stays open. After either, it sets the abort event; a user cancel
        /// also raises CancelEvent with these same args, so a handler that sets e.Cancel keeps the
        /// form open.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (m_done || m_cancelled)
            {
                m_abortEvent.Set();

                // If user has aborted manually, we need to call the cancel handler here
                if (m_cancelled && this.CancelEventHandler != null)
                    this.CancelEventHandler(this, e);

                base.OnClosing(e);
            }
            else
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Both accessors are marked Synchronized, which locks on this instance, so adds and
        /// removes from different threads do not interleave.
        /// </summary>
        public event CancelEventHandler CancelEvent
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { this.CancelEventHandler += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { this.CancelEventHandler -= value; }
        }

        /// <summary>
        /// Blocks until OnLoad has run. Called on the UI thread before the form is shown, it would
        /// wait forever.
        /// </summary>
        public void Start()
        {
            m_initEvent.WaitOne();
        }

        public void Start(int minimum, int maximum)
        {
            m_initEvent.WaitOne();

            SetRange(minimum, maximum);
        }

        /// <summary>
        /// Invoke runs the change on the UI thread and waits for it, so the update has taken effect
        /// when the call returns.
        /// </summary>
        public void SetRange(int minimum, int maximum)
        {
            this.Invoke(new SetRangeDelegate(this.DoSetRange), new object[] {minimum, maximum});
        }

        public void SetTitle(String title)
        {
            this.Invoke(new SetTitleDelegate(this.DoSetTitle), new object[] {title});
        }

        public void SetMessage(String message)
        {
            this.Invoke(new SetMessageDelegate(this.DoSetMessage), new object[] {message});
        }

        public void SetActionText(String actionText)
        {
            this.Invoke(new SetActionTextDelegate(this.DoSetActionText), new object[] {actionText});
        }

        public void SetStep(int step)
        {
            this.Invoke(new SetStepDelegate(this.DoSetStep), new object[] {step});
        }

        public void SetValue(int value)
        {
            this.Invoke(new SetValueDelegate(this.DoSetValue), new object[] { value });
        }

        public void PerformStep()
        {
            this.Invoke(new MethodInvoker(this.DoPerformStep));
        }

        /// <summary>
        /// Does nothing after a confirmed cancel. Otherwise it marks the work done and closes the
        /// form on the UI thread.
        /// </summary>
        public void End()
        {
            if (!m_cancelled)
                this.Invoke(new MethodInvoker(this.DoEnd));

        }

        /// <summary>
        /// Polls with a zero timeout and never blocks. It returns true after a confirmed cancel or
        /// once OnClosing has accepted a close.
        /// </summary>
        public bool IsAborting
        {
            get { return m_abortEvent.WaitOne(0, false); }
        }

        /// <summary>
        /// Writes the controls directly rather than through Invoke, so it must be set from the UI
        /// thread; ShowProgressBar below is the same.
        /// </summary>
        public bool Cancelable
        {
            set 
            { 
                btnCancel.Visible = value;
                btnCancel.Enabled = value;
            }
        }

        public bool ShowProgressBar
        {
            set
            {
                progressBar.Visible = value;
                progressBar.Enabled = value;
            }
        }

        /// <summary>
        /// Clears both flags, which makes OnClosing refuse closes again.
        /// </summary>
        private void DoStart()
        {
            m_done      = false;
            m_cancelled = false;
        }

        private void DoStart(int minimum, int maximum)
        {
            DoSetRange(minimum, maximum);
        }

        private void DoSetTitle(String title)
        {
            m_baseTitle = title;

            this.Text = title;
        }

        private void DoSetMessage(String message)
        {
            lblMessage.Text = message;
        }

        private void DoSetActionText(String actionText)
        {
            lblActionText.Text = actionText;
        }

        private void DoSetStep(int step)
        {
            progressBar.Step = step;
        }

        private void DoSetValue(int value)
        {
            progressBar.Value = value;
            UpdateDisplay();
        }

        private void DoSetRange(int minimum, int maximum)
        {
            // Each new range also restarts the bar at its minimum.
            progressBar.Minimum = minimum;
            progressBar.Maximum = maximum;
            progressBar.Value   = minimum;
        }

        private void DoPerformStep()
        {
            progressBar.PerformStep();
            UpdateDisplay();
        }

        private void UpdateDisplay()
        {
            // Example: with range 0 to 200 and value 50, 50*100/200 = 25, shown as "Title - 25%".
            // Integer division rounds down. The value is measured from Minimum, and an empty range
            // shows 100%.
            int range = progressBar.Maximum - progressBar.Minimum;
            int percent = range > 0 ? ((progressBar.Value - progressBar.Minimum) * 100) / range : 100;

            this.Text = string.Format("{0} - {1}%", m_baseTitle, percent);
        }

        private void DoEnd()
        {
            // Set before Close so that OnClosing lets this close go through.
            m_done = true;

            this.Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never creates components, so it stays null here and only the
            // base disposal does any work.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblMessage = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.lblActionText = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new System.Drawing.Point(15, 15);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(438, 23);
            this.lblMessage.TabIndex = 0;
            this.lblMessage.Text = "Message";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(378, 95);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(18, 59);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(435, 23);
            this.progressBar.TabIndex = 2;
            // 
            // lblActionText
            // 
            this.lblActionText.Location = new System.Drawing.Point(18, 42);
            this.lblActionText.Name = "lblActionText";
            this.lblActionText.Size = new System.Drawing.Size(435, 15);
            this.lblActionText.TabIndex = 3;
            this.lblActionText.Text = "Action text";
            // 
            // ProgressDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(469, 124);
            this.ControlBox = false;
            this.Controls.Add(this.lblActionText);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ProgressDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ModalProgressDialog";
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Runs for clicks and also for the Escape key, because this button is the form's
        /// CancelButton. It shows a Yes/No prompt whose text ResourceLoader loads by key. Yes marks
        /// the run cancelled and sets the abort event, so a following close is allowed. No clears
        /// the flag, so OnClosing refuses the close that the button's DialogResult may start.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            if (MessageBox.Show(ResourceLoader.GetInstance().LoadString("MISC0058"), "", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                m_cancelled = true;
                m_abortEvent.Set();
                // Closes now: under Mono the close that the button's DialogResult started was
                // refused while the question was open.
                this.DialogResult = DialogResult.Cancel;
            }
            else
                m_cancelled = false;
        }
    }
}
