using System.Collections.Generic;

namespace Telbeno.Lmo.ClientProxy
{
    /// <summary>
    /// The citations of the firm's documents, counted by kind
    /// </summary>
    public class LocalLSACiteScorecardList
    {
        public List<DocumentCiteScorecard> CiteScoreList { get; set; }
    }

    /// <summary>
    /// The citations of one document
    /// </summary>
    public class DocumentCiteScorecard
    {
        public string DocId { get; set; }

        public int CitationTotalCount { get; set; }

        public List<LsaCiteScorecard> CitationsList { get; set; }
    }

    /// <summary>
    /// The citations of one kind (cases, statutes...) in a document
    /// </summary>
    public class LsaCiteScorecard
    {
        public string DocId { get; set; }

        public string Name { get; set; }

        public int CitationCount { get; set; }

        public string CitationImage { get; set; }

        public List<string> LsaCitationList { get; set; }
    }
}
