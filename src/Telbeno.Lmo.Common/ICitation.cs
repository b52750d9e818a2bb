using System.Collections.Generic;

namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// A citation found in a document by the citation service
    /// </summary>
    public interface ICitation
    {
        /// <summary>
        /// The position of the citation in the document's list, from 1
        /// </summary>
        int Start { get; }

        string Display { get; }

        string CaseNameForDelivery { get; }

        string DocumentId { get; }

        string ContentComponentId { get; }

        string ShepardId { get; }

        /// <summary>
        /// The Shepard's signal of the cited case (see <see cref="SignalList"/>)
        /// </summary>
        int Signal { get; }

        List<SignalListData> MultiSignalList { get; }

        /// <summary>
        /// The kind of the cited document: "cases", "legislation", "statutes"...
        /// </summary>
        string HrefMulti { get; }

        string CiteUrl { get; }

        string ShepardReportUrl { get; }

        string Link { get; }

        string CustomFilter { get; }

        string GetCitedDocsFullText { get; }

        /// <summary>
        /// Where the citation stands in the document's stories
        /// </summary>
        List<CitationOffset> Offsets { get; }
    }
}
