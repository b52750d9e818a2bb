using System;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// Passes navigation and completion straight to BrowserContent. Unlike DocumentBrowserContent,
    /// it reads no meta elements into a view model.
    /// </summary>
    public class ExpanderBrowserContent : BrowserContent
    {
        #region abstract methods
        /// <summary>
        /// Overridden to navigate the url 
        /// </summary>
        /// <param name="browseUrl">the url to be navigated</param>
        public override void InvokeBrowser(Uri browseUrl, string headers)
        {
            base.InvokeBrowser(browseUrl, headers);
        }

        internal override void OnDocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            base.OnDocumentCompleted(sender, e);
        }

        #endregion
    }
}
