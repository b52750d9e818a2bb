using System;

namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// The citation of the document a browser shows, read from the page
    /// </summary>
    public class LmoCitation
    {
        public string CitationUniqueText { get; set; }

        public string CitationDisplayText { get; set; }

        public Uri CitationPublicUrl { get; set; }

        public Uri CitationPermaUrl { get; set; }

        public Uri CitationDeliveryUrl { get; set; }

        public Uri CitationShepUrl { get; set; }

        public CitingDecisionSignalMapping Signal { get; set; }

        public bool IsShepardReport { get; set; }
    }
}
