/*
 * Runs one piece of work on a background thread while a modal progress form blocks its caller.
 * StartThread_DoWork prepares the thread and enters ShowDialog, and the Shown handler starts the
 * thread, so the work begins only once the form has the window handle that BeginInvoke needs. The
 * delegate receives the form, can read ProcessData and reports through SetProgress. When the
 * delegate returns or throws, DoWork stores the result, marks the work done and marshals Close to
 * the UI thread. The Closing handler uses that flag and AllowAbort to decide whether a close is
 * refused.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace Zallevia.FCT.PlugInImplementation.SBOX_M.Base
{
    // The work that a ProgressWindow runs; its return value becomes ProcessResult.
    public delegate object DelegateProgressWindowThread(ProgressWindow oProgressWindow);

    // ----------------------------------------------------------------------
    // Summary:
    //     Shows progress while a worker thread runs
    //
    // Description:
    //     StartThread_DoWork shows the window modally, runs the delegate on a
    //     thread of its own and closes the window when it returns. ProcessResult
    //     holds the delegate's return value, null when it threw.
    // ----------------------------------------------------------------------
    public class ProgressWindow : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label m_oLblInfo;
        private System.Windows.Forms.ProgressBar m_oProgressBar;
        private Form m_oOwner;
        private bool m_bAllowAbort = true;
        /// <summary>
        /// Written by the worker thread and read by the Closing handler on the UI thread.
        /// </summary>
        private bool m_bWorkDone = false;
        private Object m_oProcessData = null;
        private Object m_oProcessResult = null;
        private DelegateProgressWindowThread m_dlgWork;
        private Thread m_oThread;

        public ProgressWindow(Form oOwner, String strInfo)
        {
            m_oOwner = oOwner;
            InitializeComponent();
            if (strInfo != null)
            {
                m_oLblInfo.Text = strInfo;
            }
        }

        private void InitializeComponent()
        {
            this.m_oLblInfo = new System.Windows.Forms.Label();
            this.m_oProgressBar = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // m_oLblInfo
            // 
            this.m_oLblInfo.Location = new System.Drawing.Point(12, 12);
            this.m_oLblInfo.Name = "m_oLblInfo";
            this.m_oLblInfo.Size = new System.Drawing.Size(360, 20);
            this.m_oLblInfo.TabIndex = 0;
            // 
            // m_oProgressBar
            // 
            this.m_oProgressBar.Location = new System.Drawing.Point(12, 40);
            this.m_oProgressBar.Name = "m_oProgressBar";
            this.m_oProgressBar.Size = new System.Drawing.Size(360, 20);
            this.m_oProgressBar.TabIndex = 1;
            // 
            // ProgressWindow
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(384, 72);
            this.Controls.Add(this.m_oProgressBar);
            this.Controls.Add(this.m_oLblInfo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressWindow";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Shown += new System.EventHandler(this.ProgressWindow_Shown);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ProgressWindow_Closing);
            this.ResumeLayout(false);
        }

        // The user may close the window before the work is done only when this is true.
        public bool AllowAbort
        {
            get { return m_bAllowAbort; }
            // Hiding the control box also removes the title-bar close button while aborting is not
            // allowed.
            set { m_bAllowAbort = value; this.ControlBox = value; }
        }

        public Object ProcessData
        {
            get { return m_oProcessData; }
            // Only stored here; the delegate reads it through the ProgressWindow it receives.
            set { m_oProcessData = value; }
        }

        public Object ProcessResult
        {
            get { return m_oProcessResult; }
        }

        // Called from the worker thread with 0..100.
        public void SetProgress(int iPercent)
        {
            // Calls made before the handle exists are dropped; values are clamped on the UI
            // thread, so 150 shows 100 and -5 shows 0.
            if (IsHandleCreated)
            {
                BeginInvoke(new MethodInvoker(delegate { m_oProgressBar.Value = Math.Max(0, Math.Min(100, iPercent)); }));
            }
        }

        public void StartThread_DoWork(DelegateProgressWindowThread dlgWork, ThreadPriority ePriority, String strThreadName)
        {
            m_dlgWork = dlgWork;
            m_oProcessResult = null;
            m_bWorkDone = false;
            m_oThread = new Thread(new ThreadStart(DoWork));
            m_oThread.Priority = ePriority;
            m_oThread.Name = strThreadName;
            // A background thread does not keep the process alive if the program ends while the
            // work still runs.
            m_oThread.IsBackground = true;
            // Blocks until the form closes, so after a normal finish ProcessResult is set when
            // this returns.
            ShowDialog(m_oOwner);
        }

        private void ProgressWindow_Shown(object sender, EventArgs e)
        {
            m_oThread.Start();
        }

        private void DoWork()
        {
            Object oResult = null;
            try
            {
                oResult = m_dlgWork(this);
            }
            catch (Exception ex)
            {
                // The exception is only traced; ProcessResult stays null, so a throw looks to the
                // caller like a null return.
                Trace.WriteLine(ex.ToString());
            }
            m_oProcessResult = oResult;
            // Set before Close is queued, so the Closing handler lets this close through.
            m_bWorkDone = true;
            BeginInvoke(new MethodInvoker(Close));
        }

        private void ProgressWindow_Closing(object sender, CancelEventArgs e)
        {
            // Refuses a close only while the work runs and aborting is off; after a user close the
            // thread still runs to its end.
            e.Cancel = !m_bWorkDone && !m_bAllowAbort;
        }
    }
}
