/*
 * Carries what a browser gadget is asked to show, as settable properties on top of
 * GadgetEventArgs. Nothing here computes or checks a value, so unset strings stay null, flags stay
 * false, and BrowserDataType and ViewerType start at None.
 */
namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// What a browser gadget is asked to show, and where the request came from
    /// </summary>
    public class BrowserGadgetEventArgs : GadgetEventArgs
    {
        /// <summary>
        /// LocalFile has the same value as URL, and HtmlData the same as HTMLDataUrl, so code
        /// reading this property cannot tell the two names of either pair apart.
        /// </summary>
        public BrowserUrlType BrowserDataType { get; set; }

        public string TabLink { get; set; }

        public string HtmlData { get; set; }

        public string HtmlStream { get; set; }

        public string Operation { get; set; }

        public string DocumentId { get; set; }

        public string EntityType { get; set; }

        public string GadgetName { get; set; }

        public OfficeAppType AppType { get; set; }

        public ApplicationType ViewerType { get; set; }

        public bool IsDuplicateAUEntity { get; set; }

        public bool IsOpenedFromGadgetView { get; set; }

        public bool ShowOpenFromLabel { get; set; }

        public string OpenFromDocument { get; set; }

        public string OpenedFromOperation { get; set; }

        public string LsaQueryText { get; set; }

        public bool LsaSearchInNewTab { get; set; }
    }
}
