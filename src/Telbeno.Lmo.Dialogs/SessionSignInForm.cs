using System;
using System.Windows.Forms;

namespace Telbeno.Lmo.Dialogs
{
    /// <summary>
    /// Loads the research service's sign-in page, which sets the session's cookies, and closes once it is loaded
    /// </summary>
    public class SessionSignInForm : Form
    {
        private readonly WebBrowser m_browser = new WebBrowser { Dock = DockStyle.Fill, ScriptErrorsSuppressed = true };

        public SessionSignInForm()
        {
            Controls.Add(m_browser);
            m_browser.DocumentCompleted += (sender, e) => Close();
            Shown += (sender, e) => m_browser.Navigate(NavigateUri);
        }

        /// <summary>
        /// The sign-in page
        /// </summary>
        public Uri NavigateUri { get; set; }
    }
}
