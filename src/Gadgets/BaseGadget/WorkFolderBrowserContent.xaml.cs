/*
 * A browser content control that loads its XAML markup when built and hands both navigation
 * requests and document-completed notifications to the base BrowserContent unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Telbeno.Lmo.Gadgets
{
    public class WorkFolderBrowserContent : BrowserContent
    {
        #region "Constructor"
        public WorkFolderBrowserContent()
        {
            InitializeComponent();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Passes the target address and the raw header block to the base implementation as they
        /// arrive.
        /// </summary>
        public override void InvokeBrowser(Uri browseUrl, string headers)
        {
            base.InvokeBrowser(browseUrl, headers);
        }
        #endregion

        #region Internal Protected Methods

        internal override void OnDocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            base.OnDocumentCompleted(sender, e);
        }

        #endregion
    }

}
