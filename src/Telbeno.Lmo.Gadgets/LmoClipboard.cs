using System.Collections.Generic;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// How text copied from a research page goes into the document
    /// </summary>
    public enum LmoClipboardCopyType
    {
        /// <summary>
        /// The quote followed by its citation
        /// </summary>
        TEXT_PLUS_CITATION = 0,

        /// <summary>
        /// As the user set no other: the quote followed by its citation
        /// </summary>
        Default = TEXT_PLUS_CITATION,

        TEXT_ONLY = 1,

        CITATION_ONLY = 2,

        /// <summary>
        /// The quote in quotation marks, followed by its citation
        /// </summary>
        TEXT_CITATION_IN_QUOTATION = 3
    }

    /// <summary>
    /// A quote copied or dragged from a research page, with the citation of its document
    /// </summary>
    public class LmoClipboardObject
    {
        public string CitrusQuote { get; set; }

        public string CitrusCite { get; set; }

        public string SelectedText { get; set; }

        public LmoClipboardCopyType CopyType { get; set; }
    }

    /// <summary>
    /// The quotes last copied or dragged from the research pages, until they are put into the document
    /// </summary>
    public static class LmoClipboardManager
    {
        public static List<LmoClipboardObject> LmoClipboardObjects { get; set; } = new List<LmoClipboardObject>();
    }
}
