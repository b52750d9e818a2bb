using System.Collections.Generic;

namespace Telbeno.Lmo.ClientProxy
{
    // The answer of the firm's local search service (JSON: "props" and "collections" at each level)

    /// <summary>
    /// The firm's documents found for a search: counts, rows, pages and the filters that narrow them
    /// </summary>
    public class LocalLSASearchDocumentResponse
    {
        public SearchProps props { get; set; }

        public SearchCollections collections { get; set; }
    }

    public class SearchProps
    {
        public int resultcount { get; set; }

        public string searchterms { get; set; }
    }

    public class SearchCollections
    {
        public ResultsSection results { get; set; }

        public PostFiltersSection postfilters { get; set; }
    }

    public class ResultsSection
    {
        public ResultsCollections collections { get; set; }
    }

    public class ResultsCollections
    {
        public List<Row> rows { get; set; }

        public List<Pagination> pagination { get; set; }
    }

    public class PostFiltersSection
    {
        public PostFilterCollections collections { get; set; }
    }

    public class PostFilterCollections
    {
        public List<Pod> pods { get; set; }
    }

    /// <summary>
    /// A document found
    /// </summary>
    public class Row
    {
        public RowProps props { get; set; }
    }

    public class RowProps
    {
        public int num { get; set; }

        public RowTitle title { get; set; }

        public string teaser { get; set; }

        public string client { get; set; }

        public string matter { get; set; }

        public string type { get; set; }

        public string author { get; set; }

        public string date { get; set; }

        /// <summary>
        /// The query that finds the documents of the same client (and so on for the matter, type and author)
        /// </summary>
        public string clientQuery { get; set; }

        public string matterQuery { get; set; }

        public string typeQuery { get; set; }

        public string authorQuery { get; set; }
    }

    public class RowTitle
    {
        public string titletext { get; set; }

        public string docid { get; set; }

        /// <summary>
        /// The address of the document itself
        /// </summary>
        public string vinaurl { get; set; }

        /// <summary>
        /// The address of the document as HTML
        /// </summary>
        public string htmlurl { get; set; }
    }

    /// <summary>
    /// The page of the results shown, and the pages around it
    /// </summary>
    public class Pagination
    {
        public PaginationProps props { get; set; }
    }

    public class PaginationProps
    {
        public string display { get; set; }

        public int currentpage { get; set; }

        public bool prevenabled { get; set; }

        public bool nextenabled { get; set; }

        public List<int> pages { get; set; }
    }

    /// <summary>
    /// A filter of the results (client, matter, type, author), with the values found
    /// </summary>
    public class Pod
    {
        public PodProps props { get; set; }

        public PodCollections collections { get; set; }
    }

    public class PodProps
    {
        public string title { get; set; }

        public string value { get; set; }
    }

    public class PodCollections
    {
        public List<Poditem> poditems { get; set; }
    }

    public class Poditem
    {
        public PoditemProps props { get; set; }

        /// <summary>
        /// Whether the user chose it
        /// </summary>
        public bool IsSelected { get; set; }
    }

    public class PoditemProps
    {
        public string display { get; set; }

        public string value { get; set; }
    }
}
