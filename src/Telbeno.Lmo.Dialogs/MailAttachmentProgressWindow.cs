using System;
using System.Threading;
using System.Windows.Forms;

namespace Telbeno.Lmo.Dialogs
{
    /// <summary>
    /// Shows how many documents of the pinned items are attached to a mail; Cancel stops the attaching
    /// </summary>
    public class MailAttachmentProgressWindow : MessageForm
    {
        private readonly CancellationTokenSource m_tokenSource;

        /// <param name="tokenSource">what stops the attaching</param>
        public MailAttachmentProgressWindow(CancellationTokenSource tokenSource)
            : base("Attaching the documents of the pinned items...", null, "Cancel")
        {
            m_tokenSource = tokenSource;
            FormClosing += (sender, e) =>
            {
                if (DialogResult == DialogResult.Cancel)
                {
                    CancelOperation = true;
                    CancelTask();
                }
            };
        }

        /// <summary>
        /// Whether the user stopped the attaching
        /// </summary>
        public bool CancelOperation { get; set; }

        public void CancelTask()
        {
            m_tokenSource.Cancel();
        }

        public void UpdateFilesAttached(int attached, int total)
        {
            Action update = () => Message = "Attached " + attached + " of " + total + " documents of the pinned items...";
            if (InvokeRequired)
            {
                BeginInvoke(update);
            }
            else
            {
                update();
            }
        }
    }
}
