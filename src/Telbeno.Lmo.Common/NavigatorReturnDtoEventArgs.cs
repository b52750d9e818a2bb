/*
 * Holds the state of one page of a document's citation list for a navigator: the page URL or HTML,
 * the range Start to End out of TotalNumber, the signal and story filters, the chosen analysis and
 * narrow-by positions, the sort order, and labels for instrumentation.
 */
using System;
using System.Collections.ObjectModel;

namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// The page of a document's citations to show, and how
    /// </summary>
    public class NavigatorReturnDtoEventArgs : EventArgs
    {
        public string Url { get; set; }

        public string HtmlData { get; set; }

        public string SearchText { get; set; }

        public int Start { get; set; }

        public int End { get; set; }

        public int TotalNumber { get; set; }

        public int SignalId { get; set; }

        public int StoryType { get; set; }

        public int CurrentAnalysisIndex { get; set; }

        public int CurrentNarrowByIndex { get; set; }

        public CitationViewType CurrentCitationView { get; set; }

        /// <summary>
        /// Starts as an empty collection, so readers can enumerate it without a null check unless a
        /// caller replaces it.
        /// </summary>
        public Collection<CitationAnalysis> NavigationView { get; set; } = new Collection<CitationAnalysis>();

        public bool isAlphabetical { get; set; }

        public string InstrumentationCategory { get; set; }

        public string InstrumentationFunctionality { get; set; }

        public bool IsInstrumentDataSet { get; set; }
    }
}
