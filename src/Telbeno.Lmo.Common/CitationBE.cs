/*
 * Holds one citation from the citation service behind the read-only ICitation interface, with
 * public setters. The constructor starts both lists empty, so they are null only if a caller
 * assigns null.
 */
using System.Collections.Generic;

namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// A citation of a document, as the citation service returns it
    /// </summary>
    public class CitationBE : ICitation
    {
        public CitationBE()
        {
            MultiSignalList = new List<SignalListData>();
            Offsets = new List<CitationOffset>();
        }

        /// <summary>
        /// HtmlConverter uses Start as the row id and marks as selected each row whose Start equals
        /// the current citation's, so two equal values would mark both rows.
        /// </summary>
        public int Start { get; set; }

        public string Display { get; set; }

        public string CaseNameForDelivery { get; set; }

        public string DocumentId { get; set; }

        public string ContentComponentId { get; set; }

        public string ShepardId { get; set; }

        public int Signal { get; set; }

        public List<SignalListData> MultiSignalList { get; set; }

        public string HrefMulti { get; set; }

        public string CiteUrl { get; set; }

        public string ShepardReportUrl { get; set; }

        public string Link { get; set; }

        public string CustomFilter { get; set; }

        public string GetCitedDocsFullText { get; set; }

        public List<CitationOffset> Offsets { get; set; }
    }
}
