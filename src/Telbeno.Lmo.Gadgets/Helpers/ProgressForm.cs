/*
 * Runs a caller's work on a BackgroundWorker behind a small marquee dialog. The caller sets
 * Argument and subscribes DoWork and WorkCompleted before showing the form, and OnShown then
 * starts the worker with Argument. When the work ends, WorkCompleted is raised and the form closes
 * itself. Closing the form while the worker is busy cancels CancelToken, and the work must check
 * that token to stop, while SetProgress may be called from the work's thread.
 */
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Telbeno.Lmo.Common;

namespace Telbeno.Lmo.Gadgets.Helpers
{
    /// <summary>
    /// A dialog that runs a work in the background (DoWork) and closes when it is done (WorkCompleted);
    /// the user may cancel it when it allows
    /// </summary>
    public class ProgressForm : Form
    {
        private readonly BackgroundWorker m_worker = new BackgroundWorker();
        private readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
        private readonly Label m_status = new Label { Dock = DockStyle.Top, Height = 24, TextAlign = ContentAlignment.MiddleLeft };

        /// <param name="operation">the work done, shown until it reports its progress</param>
        /// <param name="cancelable">whether the user may cancel it</param>
        public ProgressForm(DocumentOperation operation, bool cancelable)
        {
            Text = CommonFunctions.GetFromResource("TelbenoNexisCaption");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            // Hides the title bar's control box, including its close button, when the work may not
            // be cancelled.
            ControlBox = cancelable;
            ShowInTaskbar = false;
            ClientSize = new Size(300, 52);
            // This text stays until the work's first SetProgress call replaces it.
            m_status.Text = operation.ToString();
            Controls.Add(new ProgressBar { Style = ProgressBarStyle.Marquee, Dock = DockStyle.Bottom, Height = 20 });
            Controls.Add(m_status);
            m_worker.DoWork += (s, e) =>
            {
                // The handler is copied first, so a handler removed between the check and the call
                // cannot leave it null.
                var handler = DoWork;
                if (handler != null)
                {
                    handler(this, e);
                }
            };
            m_worker.RunWorkerCompleted += (s, e) =>
            {
                var handler = WorkCompleted;
                if (handler != null)
                {
                    handler(this, e);
                }
                // Close is skipped if the form has already been disposed by this point, for
                // instance by a WorkCompleted handler.
                if (!IsDisposed)
                {
                    Close();
                }
            };
        }

        public event DoWorkEventHandler DoWork;

        public event RunWorkerCompletedEventHandler WorkCompleted;

        /// <summary>
        /// What the work is given
        /// </summary>
        public object Argument { get; set; }

        public CancellationToken CancelToken
        {
            get { return m_cancel.Token; }
        }

        /// <summary>
        /// Shows the step the work is at
        /// </summary>
        public void SetProgress(string status)
        {
            // BeginInvoke posts the change to the UI thread without waiting, so the work is not
            // held up by the dialog.
            if (InvokeRequired)
            {
                BeginInvoke(new System.Action(() => m_status.Text = status));
            }
            else
            {
                m_status.Text = status;
            }
        }

        protected override void OnShown(System.EventArgs e)
        {
            base.OnShown(e);
            // The worker starts here, not in the constructor, so that Argument and the handlers
            // set before the form is shown are already in place.
            m_worker.RunWorkerAsync(Argument);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (m_worker.IsBusy)
            {
                // This only signals the token, and the form goes on closing while DoWork keeps
                // running until it checks the token.
                m_cancel.Cancel();
            }
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_worker.Dispose();
                m_cancel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
