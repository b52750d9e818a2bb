/*
 * Reads pane URLs out of a finished page and stores them on the document view model before the
 * base completion handling runs. When the first form in the page carries a data-pagename of
 * FullDocView, the content of three meta tags becomes TocUrl, SupportUrl and LegalAnalyticsUrl.
 * ViewModel must be assigned before a page completes, because the handler writes to it without a
 * null check.
 */
using Telbeno.Lmo.Common;
using System;
using System.Linq;
using Telbeno.Lmo.Gadgets.ViewModels;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// Browser content for the main document pane, which adds meta-tag reading on top of the base
    /// browser behaviour.
    /// </summary>
    public class DocumentBrowserContent : BrowserContent
    {
        #region Private Data Members
        private DocumentGadgetViewModel _viewModel;
        #endregion

        #region public variables
        /// <summary>
        /// The document view model
        /// </summary>
        public DocumentGadgetViewModel ViewModel
        {
            get { return _viewModel; }
            set { _viewModel = value; }
        }
        #endregion

        #region abstract methods
        /// <summary>
        /// Overridden to navigate the url 
        /// </summary>
        /// <param name="browseUrl">the url to be navigated</param>
        public override void InvokeBrowser(Uri browseUrl, string headers)
        {
            base.InvokeBrowser(browseUrl, headers);
        }

        /// <summary>
        /// Base handling runs only when the browser has a document; with a null Document this
        /// override does nothing at all.
        /// </summary>
        internal override void OnDocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            if (BrowserControl.Document != null)
            {
                string pageName = string.Empty;
                string tocUrlValue = string.Empty;
                string supportUrlValue = string.Empty;
                var form = from metaelement in BrowserControl.Document.GetElementsByTagName("form").Cast<System.Windows.Forms.HtmlElement>() select metaelement;
                // Only the first form element is consulted; with no form, pageName stays empty and
                // no meta tags are read.
                if (form.Count() > 0)
                {
                    pageName = form.First().GetAttribute("data-pagename");
                }
                // Case-sensitive match; any other page name skips the meta scan but still reaches
                // the base handler below.
                if (pageName == "FullDocView")
                {
                    // The TOC meta is found by its name attribute and the other two by id, each
                    // compared ignoring case; only the first match is used.
                    var tocMetaElements = from metaelement in BrowserControl.Document.GetElementsByTagName("meta").Cast<System.Windows.Forms.HtmlElement>() where !string.IsNullOrEmpty(metaelement.Name) && metaelement.Name.Equals("tocUri", StringComparison.CurrentCultureIgnoreCase) select metaelement;
                    if (tocMetaElements.Count() > 0)
                    {
                        tocUrlValue = tocMetaElements.First().GetAttribute("CONTENT");
                        // Empty content clears the URL to null, while a missing meta leaves the
                        // previous value in place; non-empty content must be an absolute URI,
                        // since new Uri throws otherwise and nothing here catches it.
                        _viewModel.TocUrl = !string.IsNullOrEmpty(tocUrlValue) ? new Uri(tocUrlValue) : null;
                    }

                    // Same lookup as above, matched on the id aboutthisdocumentUriId instead of a
                    // name.
                    var supportMetaElements = from metaelement in BrowserControl.Document.GetElementsByTagName("meta").Cast<System.Windows.Forms.HtmlElement>() where !string.IsNullOrEmpty(metaelement.Id) && metaelement.Id.Equals("aboutthisdocumentUriId", StringComparison.CurrentCultureIgnoreCase) select metaelement;
                    if (supportMetaElements.Count() > 0)
                    {
                        supportUrlValue = supportMetaElements.First().GetAttribute("content");
                        _viewModel.SupportUrl = !string.IsNullOrEmpty(supportUrlValue) ? new Uri(supportUrlValue) : null;
                    }

                    var laMetaElements = from metaelement in BrowserControl.Document.GetElementsByTagName("meta").Cast<System.Windows.Forms.HtmlElement>() where !string.IsNullOrEmpty(metaelement.Id) && metaelement.Id.Equals("legalanalyticsUriId", StringComparison.CurrentCultureIgnoreCase) select metaelement;
                    if (laMetaElements.Count() > 0)
                    {
                        string laUrlValue = laMetaElements.First().GetAttribute("content");
                        _viewModel.LegalAnalyticsUrl = !string.IsNullOrEmpty(laUrlValue) ? new Uri(laUrlValue) : null;
                    }
                }
                // Runs after the view model URLs are set, so anything the base triggers already
                // sees the new values.
                base.OnDocumentCompleted(sender, e);
            }
        }
        #endregion
    }
}
