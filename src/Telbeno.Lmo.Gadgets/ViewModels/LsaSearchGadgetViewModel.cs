using Telbeno.Lmo.ClientProxy;
using Telbeno.Lmo.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace Telbeno.Lmo.Gadgets.ViewModels
{
    /// <summary>
    /// The search gadget's state: result rows, postfilters, pagination and citation scorecards.
    /// These are filled in order by GetSearchResults, then BuildPagination and
    /// GetSearchResultsWithScoreCard.
    /// </summary>
    public class LsaSearchGadgetViewModel : BaseViewModel
    {
        /// <summary>
        /// designer flag
        /// </summary>
        private static bool _isInDesignMode;

        /// <summary>
        /// And postfilter list
        /// </summary>
        private ObservableCollection<AndPostFilters> _andPostFiltersList = new ObservableCollection<AndPostFilters>();

        /// <summary>
        /// Selected postfilter
        /// </summary>
        private Pod _selectedPod = new Pod();

        /// <summary>
        /// Selected postfilter filters
        /// </summary>
        private ObservableCollection<Poditem> _selectedpoditems = new ObservableCollection<Poditem>();

        /// <summary>
        /// Observable collection lsa search items
        /// </summary>
        private ObservableCollection<LsaSearchViewModel> _lsaSearchList = new ObservableCollection<LsaSearchViewModel>();

        /// <summary>
        /// Observable collection lsa pagination
        /// </summary>
        private ObservableCollection<PaginationItems> _paginationlist = new ObservableCollection<PaginationItems>();

        /// <summary>
        /// Doc id collections
        /// </summary>
        private Collection<string> _docIds = new Collection<string>();

        /// <summary>
        /// Selected citation name
        /// </summary>
        private string _selectedcitename = string.Empty;

        /// <summary>
        /// Selected citation title
        /// </summary>
        private string _selectedTitle = string.Empty;

        /// <summary>
        /// Selected citation image
        /// </summary>
        private string _selectedciteimage = string.Empty;

        /// <summary>
        /// Selected query
        /// </summary>
        private string _selectedquery = string.Empty;

        /// <summary>
        /// Sort by
        /// </summary>
        private string _sortby = "relevance:d";

        /// <summary>
        /// Sort by text
        /// </summary>
        private string _sortbytext = "Relevance";

        /// <summary>
        /// Pagination List to be displayed
        /// </summary>
        private List<Pagination> _searchPagination = new List<Pagination>();

        /// <summary>
        /// List of postfilters
        /// </summary>
        private List<Pod> _lsaPostfilters = new List<Pod>();

        /// <summary>
        /// Sesarch result count label
        /// </summary>
        private string _searchresultcount = string.Empty;

        /// <summary>
        /// Serach Terms
        /// </summary>
        private string _searchterm = string.Empty;

        /// <summary>
        /// Number of search items per page
        /// </summary>
        private int _itemsperpage = 10;

        /// <summary>
        /// Page 1 of 60 
        /// </summary>
        private string _pageDisplay = string.Empty;

        /// <summary>
        /// Initializes static members of the <see cref="LsaSearchGadgetViewModel"/> class.
        /// </summary>
        static LsaSearchGadgetViewModel()
        {
            _isInDesignMode = IsInDesignMode();
        }

        /// <summary>
        /// Gets or sets And Postfilter 
        /// </summary>
        public ObservableCollection<AndPostFilters> AndPostFiltersList
        {
            get { return this._andPostFiltersList; }
            set
            {
                this._andPostFiltersList = value;
                this.OnPropertyChanged("AndPostFiltersList");
            }
        }

        /// <summary>
        /// Gets or sets Selected Postfiter
        /// </summary>
        public Pod SelectedPod
        {
            get { return _selectedPod; }
            set
            {
                _selectedPod = value;
                OnPropertyChanged("SelectedPod");
            }
        }

        /// <summary>
        /// Gets Selected Postfiters
        /// </summary>
        public ObservableCollection<Poditem> Selectedpoditems
        {
            get { return this._selectedpoditems; }
        }

        /// <summary>
        /// Gets or sets LSA search collection
        /// </summary>
        public ObservableCollection<LsaSearchViewModel> LsaSearchList
        {
            get { return this._lsaSearchList; }
            set
            {
                this._lsaSearchList = value;
                this.OnPropertyChanged("LsaSearchList");
            }
        }

        /// <summary>
        /// Gets or sets pagination list
        /// </summary>
        public ObservableCollection<PaginationItems> PaginationList
        {
            get { return this._paginationlist; }
            set
            {
                this._paginationlist = value;
                this.OnPropertyChanged("PaginationList");
            }
        }

        /// <summary>
        /// Gets or sets Doc id collections
        /// </summary>
        public Collection<string> DocIds
        {
            // The setter does not notify; the search methods only clear and refill this
            // collection, keeping the same instance.
            get { return _docIds; }
            set { _docIds = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether show narrow by
        /// </summary>
        private bool _showNarrowBy;
        public bool ShowNarrowBy
        {
            get { return _showNarrowBy; }
            set
            {
                _showNarrowBy = value;
                OnPropertyChanged("ShowNarrowBy");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Or filter Selected
        /// </summary>
        private bool _OrFilterSelected;
        public bool OrFilterSelected
        {
            get { return this._OrFilterSelected; }
            set
            {
                this._OrFilterSelected = value;
                this.OnPropertyChanged("OrFilterSelected");
            }
        }

        /// <summary>
        /// Gets or sets the selected citation 
        /// </summary>
        private LsaCiteScorecard _selectedCitation;
        public LsaCiteScorecard SelectedCitation
        {
            get { return this._selectedCitation; }
            set
            {
                _selectedCitation = value;
                OnPropertyChanged("SelectedCitation");
            }
        }

        /// <summary>
        /// Gets or sets the selected citation name
        /// </summary>
        public string SelectedCitationName
        {
            get { return this._selectedcitename; }
            set
            {
                _selectedcitename = value;
                this.OnPropertyChanged("SelectedCitationName");
            }
        }

        /// <summary>
        /// Gets or sets the selected title
        /// </summary>
        public string SelectedTitle
        {
            get { return _selectedTitle; }
            set
            {
                _selectedTitle = value;
                OnPropertyChanged("SelectedTitle");
            }
        }

        /// <summary>
        /// Gets or sets the selected citation image
        /// </summary>
        public string SelectedCitationImage
        {
            get { return this._selectedciteimage; }
            set
            {
                _selectedciteimage = value;
                this.OnPropertyChanged("SelectedCitationImage");
            }
        }

        /// <summary>
        /// Gets or sets the selected query
        /// </summary>
        public string SelectedQuery
        {
            get { return this._selectedquery; }
            set
            {
                _selectedquery = value;
                this.OnPropertyChanged("SelectedQuery");
            }
        }

        /// <summary>
        /// Gets or sets sort by
        /// </summary>
        public string SortBy
        {
            get { return this._sortby; }
            set
            {
                _sortby = value;
                OnPropertyChanged("SortBy");
            }
        }

        /// <summary>
        ///  Gets or sets sort by
        /// </summary>
        public string SortByText
        {
            get { return this._sortbytext; }
            set
            {
                _sortbytext = value;
                OnPropertyChanged("SortByText");
            }
        }

        /// <summary>
        /// Gets or sets  Pagination list
        /// </summary>
        public List<Pagination> LSAsearchPagination
        {
            get { return this._searchPagination; }
            set
            {
                this._searchPagination = value;
                OnPropertyChanged("LSAsearchPagination");
            }
        }

        /// <summary>
        /// Gets or sets Postfilters list
        /// </summary>
        public List<Pod> LSAPostfiltersList
        {
            get { return this._lsaPostfilters; }
            set
            {
                this._lsaPostfilters = value;
                OnPropertyChanged("LSAPostfiltersList");
            }
        }

        /// <summary>
        /// Gets or sets doc total count
        /// </summary>
        private int _doctotalcount;
        public int DocTotalCount
        {
            get { return this._doctotalcount; }
            set
            {
                this._doctotalcount = value;
                this.OnPropertyChanged("DocTotalCount");
            }
        }

        /// <summary>
        /// Gets or sets search result count
        /// </summary>
        public string SearchresultCount
        {
            get { return this._searchresultcount; }
            set
            {
                _searchresultcount = value;
                OnPropertyChanged("SearchresultCount");
            }
        }

        /// <summary>
        /// Gets or sets the serch term
        /// </summary>
        public string SearchTerm
        {
            get { return this._searchterm; }
            set
            {
                _searchterm = value;
                OnPropertyChanged("SearchTerm");
            }
        }

        /// <summary>
        /// The total pages.
        /// </summary>
        private int _totalPages;

        /// <summary>
        /// Gets or sets total pages 
        /// </summary>
        public int TotalPages
        {
            // TotalPages, CurrentPage and ItemsPerPage do not notify the screen; they feed the
            // paging calculation.
            get
            {
                return this._totalPages;
            }

            set
            {
                this._totalPages = value;
            }
        }

        /// <summary>
        /// The current page.
        /// </summary>
        private int _currentPages;

        /// <summary>
        /// Gets or sets current pages 
        /// </summary>
        public int CurrentPage
        {
            get
            {
                return this._currentPages;
            }

            set
            {
                this._currentPages = value;
            }
        }

        /// <summary>
        /// Gets or sets items per Page
        /// </summary>
        public int ItemsPerPage
        {
            get
            {
                return this._itemsperpage;
            }

            // Used as a divisor in GetSearchResults, so it must stay above zero.
            set
            {
                this._itemsperpage = value;
            }
        }

        /// <summary>
        /// The start no.
        /// </summary>
        private int _startPage;

        /// <summary>
        /// Gets or sets start page number
        /// </summary>
        public int StartNumber
        {
            get
            {
                return this._startPage;
            }

            set
            {
                this._startPage = value;
                OnPropertyChanged("StartNumber");
            }
        }

        /// <summary>
        /// The prev enabled.
        /// </summary>
        private bool _prevenabled;

        /// <summary>
        /// Gets or sets a value indicating whether prev enabled
        /// </summary>
        public bool PrevEnabled
        {
            get
            {
                return this._prevenabled;
            }

            set
            {
                this._prevenabled = value;
                OnPropertyChanged("PrevEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether next enabled
        /// </summary>
        private bool _nextenabled;

        public bool NextEnabled
        {
            get
            {
                return this._nextenabled;
            }

            set
            {
                this._nextenabled = value;
                OnPropertyChanged("NextEnabled");
            }
        }

        /// <summary>
        /// Gets or sets page display
        /// </summary>
        public string PageDisplay
        {
            get
            {
                return _pageDisplay;
            }
            set
            {
                _pageDisplay = value;
                OnPropertyChanged("PageDisplay");
            }
        }

        /// <summary>
        /// Get search results
        /// </summary>
        /// <param name="lsaSearchResult">Search Results list</param>
        public void GetSearchResults(LocalLSASearchDocumentResponse lsaSearchResult)
        {
            // A new list is assigned, and its setter notifies, so the screen rebinds to the new
            // rows. DocIds is cleared in place.
            this.LsaSearchList = new ObservableCollection<LsaSearchViewModel>();

            _docIds.Clear();

            // For a null response the rows and DocIds end up empty, while count, term, pages and
            // postfilters keep the previous search's values.
            if (lsaSearchResult != null)
            {
                // Example: results name "Results" and 42 hits give "Results (42)".
                this.SearchresultCount = Lmo.Helper.Preferences.Current.ResultsName + " " + "(" + lsaSearchResult.props.resultcount + ")";

                this.DocTotalCount = lsaSearchResult.props.resultcount;

                this.SearchTerm = lsaSearchResult.props.searchterms;

                // Rounds up to whole pages. 42 hits at 10 per page: total is 4.2 and tpages is 4,
                // so there are 5 pages. 40 hits give exactly 4, and 0 hits give 0.
                double total = Convert.ToDouble(_doctotalcount) / _itemsperpage;

                int tpages = this._doctotalcount / _itemsperpage;

                if (total % 1 != 0)
                {
                    TotalPages = tpages + 1;
                }
                else
                {
                    TotalPages = tpages;
                }

                // Pagination and postfilters are taken as the server sent them; BuildPagination
                // reads them, so it must run after this.
                this.LSAsearchPagination = lsaSearchResult.collections.results.collections.pagination;

                this.LSAPostfiltersList = lsaSearchResult.collections.postfilters.collections.pods;

                for (int i = 0; i < lsaSearchResult.collections.results.collections.rows.Count; i++)
                {
                    Row search = lsaSearchResult.collections.results.collections.rows[i];

                    // the row stays in the bound list: it is not disposed here
                    LsaSearchViewModel lSASearch = new LsaSearchViewModel();
                    {
                        lSASearch.RecordNum = search.props.num;
                        lSASearch.Title = search.props.title.titletext;
                        // The teaser arrives HTML-encoded; "&amp;" becomes "&". A blank teaser
                        // leaves DocTeaser unset.
                        if (!string.IsNullOrWhiteSpace(search.props.teaser))
                        {
                            lSASearch.DocTeaser = System.Web.HttpUtility.HtmlDecode(search.props.teaser);
                        }
                        // Slashes become line breaks, so each level shows on its own line. Client,
                        // matter and type are used unchecked; an empty author is left unset.
                        lSASearch.Client = search.props.client.Replace("/", "\n");
                        lSASearch.Matter = search.props.matter.Replace("/", "\n");
                        lSASearch.Type = search.props.type.Replace("/", "\n");

                        if (!String.IsNullOrEmpty(search.props.author))
                        {
                            lSASearch.Author = search.props.author.Replace("/", "\n");
                        }

                        if (!string.IsNullOrWhiteSpace(search.props.date))
                        {
                            // Parsed with the current culture and shown with English month names
                            // whatever the user's locale. An unparsable date throws and ends the
                            // loop.
                            DateTime date = Convert.ToDateTime(search.props.date);
                            lSASearch.DocDate = date.ToString("MMM dd, yyyy", CultureInfo.InvariantCulture);

                        }
                        lSASearch.ClientQuery = search.props.clientQuery;
                        lSASearch.MatterQuery = search.props.matterQuery;
                        lSASearch.TypeQuery = search.props.typeQuery;
                        lSASearch.AuthorQuery = search.props.authorQuery;
                        lSASearch.DocUrl = search.props.title.vinaurl;
                        lSASearch.HtmlUrl = search.props.title.htmlurl;
                        lSASearch.DocId = search.props.title.docid;
                        // DocIds holds the same ids as the rows, in the same order.
                        _docIds.Add(search.props.title.docid);
                        this.LsaSearchList.Add(lSASearch);
                    }
                }
            }
        }

        /// <summary>
        /// Build Pagination
        /// </summary>
        public void BuildPagination()
        {
            // A new list each call, so stale page buttons never remain. Only the first pagination
            // entry is read.
            this.PaginationList = new ObservableCollection<PaginationItems>();
            if (this.LSAsearchPagination != null && this.LSAsearchPagination.Count > 0)
            {
                this.PageDisplay = this.LSAsearchPagination[0].props.display;
                this.CurrentPage = this.LSAsearchPagination[0].props.currentpage;

                this.PrevEnabled = this.LSAsearchPagination[0].props.prevenabled;
                this.NextEnabled = this.LSAsearchPagination[0].props.nextenabled;

                // The server sends a window of page numbers. The first page is added before it and
                // the last page after it when the window leaves them out, flagged as separated
                // when pages lie between. Example: window 4 to 8 of 20 pages gives 1, 4 separated,
                // 5, 6, 7, 8, then 20 separated.
                List<int> pageNumber = LSAsearchPagination[0].props.pages;

                for (int i = 0; i < pageNumber.Count; i++)
                {
                    PaginationItems pageItem = new PaginationItems();
                    pageItem.PageNo = pageNumber[i];
                    // Only window pages can be marked current; the added first and last entries
                    // never are.
                    pageItem.IsCurrentPage = (pageItem.PageNo == this.CurrentPage) ? true : false;

                    // Checked only for the first window entry, so page 1 is added at most once. An
                    // empty window adds nothing.
                    if (i == 0 && pageItem.PageNo > 1)
                    {
                        PaginationItems firstpageItem = new PaginationItems();
                        firstpageItem.PageNo = 1;
                        this.PaginationList.Add(firstpageItem);
                    }

                    // A window starting at 2 follows page 1 directly, so it gets no separator.
                    if (i == 0 && pageItem.PageNo > 2)
                    {
                        pageItem.IsSeparated = true;
                    }

                    this.PaginationList.Add(pageItem);

                    // Uses TotalPages from GetSearchResults, so pagination must be built after the
                    // results.
                    if (i == (pageNumber.Count - 1) && pageItem.PageNo < this.TotalPages)
                    {
                        PaginationItems lastpageitem = new PaginationItems();
                        lastpageitem.PageNo = this.TotalPages;

                        // Example: last window page 15 of 20 is below 16, so page 20 is separated;
                        // a window ending at 16 or later is not.
                        if (pageItem.PageNo < this.TotalPages - 4)
                        {
                            lastpageitem.IsSeparated = true;
                        }

                        this.PaginationList.Add(lastpageitem);
                    }
                }
            }
        }

        /// <summary>
        /// Get search results with score card
        /// </summary>
        /// <param name="lsaCiteScorecard">Citation totals</param>
        public void GetSearchResultsWithScoreCard(LocalLSACiteScorecardList lsaCiteScorecard)
        {
            // Merges the scorecard into the rows already listed, matching by DocId. A null
            // scorecard leaves every row unchanged. Entries are appended without clearing, so each
            // call adds them again.
            foreach (LsaSearchViewModel lsaSearch in this.LsaSearchList)
            {
                if (lsaSearch != null)
                {
                    dynamic documentCiteTotals = null;

                    if (lsaCiteScorecard != null)
                    {
                        documentCiteTotals = lsaCiteScorecard.CiteScoreList.Where(citeScore => citeScore.DocId == lsaSearch.DocId);
                    }

                    if (documentCiteTotals != null)
                    {
                        foreach (var item in documentCiteTotals)
                        {
                            if (item != null)
                            {
                                // When several score entries share a DocId, the last one's total
                                // wins, while the citations of all of them are appended.
                                lsaSearch.CitationTotalCount = item.CitationTotalCount;

                                if (item.CitationsList != null)
                                {
                                    foreach (var cite in item.CitationsList)
                                    {
                                        LsaCiteScorecard sCiteScorecard = new LsaCiteScorecard();
                                        sCiteScorecard.DocId = cite.DocId;
                                        // Title case of the current culture: "positive treatment"
                                        // becomes "Positive Treatment". Words already in capitals
                                        // are kept.
                                        sCiteScorecard.Name = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(cite.Name);
                                        sCiteScorecard.CitationCount = cite.CitationCount;
                                        // The image name follows the title-cased name, so "Cited"
                                        // needs the resource Images/lsaCited.png; a name with
                                        // spaces keeps them in the path.
                                        sCiteScorecard.CitationImage = "/Telbeno.Lmo.Gadgets;component/Images/lsa" + sCiteScorecard.Name + ".png";
                                        sCiteScorecard.LsaCitationList = cite.LsaCitationList;
                                        lsaSearch.CitationList.Add(sCiteScorecard);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
