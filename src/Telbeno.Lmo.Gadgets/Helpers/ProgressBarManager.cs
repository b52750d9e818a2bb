/*
 * Keeps at most one busy window at a time, held in the one form field. ShowProgressControl builds
 * and shows a small topmost form with a marquee progress bar unless one is already visible.
 * ClearProgressControl closes, disposes and forgets that form, so the next call builds a new one.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Logger;

namespace Telbeno.Lmo.Gadgets.Helpers
{
    /// <summary>
    /// Shows that the pane is busy: a small window with a running progress bar, closed when the work ends
    /// </summary>
    public class ProgressBarManager
    {
        private Form m_progress;

        /// <summary>
        /// Reads as open only while the form exists and is visible; a form the user closed through
        /// its box reads as not open, so the next ShowProgressControl builds a fresh one.
        /// </summary>
        public bool isProgressBarOpen
        {
            get { return m_progress != null && m_progress.Visible; }
        }

        /// <param name="cancelable">whether the user may close it</param>
        public void ShowProgressControl(bool cancelable)
        {
            try
            {
                if (isProgressBarOpen)
                {
                    return;
                }
                m_progress = new Form
                {
                    Text = CommonFunctions.GetFromResource("TelbenoNexisCaption"),
                    FormBorderStyle = FormBorderStyle.FixedDialog,
                    ControlBox = cancelable,
                    ShowInTaskbar = false,
                    TopMost = true,
                    StartPosition = FormStartPosition.CenterScreen,
                    ClientSize = new Size(260, 40)
                };
                // The marquee style moves without a value, as the length of the work is not known.
                m_progress.Controls.Add(new ProgressBar { Style = ProgressBarStyle.Marquee, Dock = DockStyle.Fill });
                m_progress.Show();
            }
            catch (Exception ex)
            {
                // A failure to show is only logged, and the caller goes on without the window.
                AddInTrace.WriteException(ex);
            }
        }

        public void ClearProgressControl()
        {
            if (m_progress != null)
            {
                m_progress.Close();
                m_progress.Dispose();
                // Clearing the field lets isProgressBarOpen read false and a later
                // ClearProgressControl do nothing.
                m_progress = null;
            }
        }
    }
}
