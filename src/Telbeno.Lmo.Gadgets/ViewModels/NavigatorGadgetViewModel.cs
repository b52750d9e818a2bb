using Telbeno.Lmo.Common;
using System.Windows;

namespace Telbeno.Lmo.Gadgets.ViewModels
{
    /// <summary>
    /// Class Container for Lsa Search Gadget Set of properties required
    /// </summary>
    public class LsaSearchViewModel : BaseViewModel
    {
        #region Private Variables
        /// <summary>
        /// Fields start as 0, empty strings and an empty collection, so a record whose values were
        /// never set prints blanks. The setters still accept null.
        /// </summary>
        private int _recordnum = 0;
        private int _citationtotalcount = 0;
        private string _docid = string.Empty;
        private string _doctitle = string.Empty;
        private string _docTeaser = string.Empty;
        private string _client = string.Empty;
        private string _docMatter = string.Empty;
        private string _docType = string.Empty;
        private string _docAuthor = string.Empty;
        private string _docDate = string.Empty;
        private string _docUrl = string.Empty;
        private string _htmlUrl = string.Empty;
        /// <summary>
        /// CitationList starts non-null so the report loop can enumerate it before any assignment.
        /// Assigning null through the setter would make that loop throw.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<Telbeno.Lmo.ClientProxy.LsaCiteScorecard> _citationList = new System.Collections.ObjectModel.ObservableCollection<Telbeno.Lmo.ClientProxy.LsaCiteScorecard>();
        private string _clientQuery = string.Empty;
        private string _matterQuery = string.Empty;
        private string _typeQuery = string.Empty;
        private string _authorQuery = string.Empty;
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the record number.
        /// </summary>
        /// <value>
        /// The record number.
        /// </value>
        public int RecordNum
        {
            get
            {
                return _recordnum;
            }
            set
            {
                _recordnum = value;
                // Each setter raises change notification with a string literal that must match the
                // property name exactly. It raises it even when the value is unchanged.
                OnPropertyChanged("RecordNum");
            }
        }
        /// <summary>
        /// Gets or sets the doc identifier.
        /// </summary>
        /// <value>
        /// The doc identifier.
        /// </value>
        public string DocId
        {
            get
            {
                return _docid;
            }
            set
            {
                _docid = value;
                OnPropertyChanged("DocId");
            }
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title
        {
            get
            {
                return _doctitle;
            }
            set
            {
                _doctitle = value;
                OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// Gets or sets the document teaser.
        /// </summary>
        /// <value>
        /// The document teaser.
        /// </value>
        public string DocTeaser
        {
            get
            {
                return _docTeaser;
            }
            set
            {
                _docTeaser = value;
                OnPropertyChanged("DocTeaser");
            }
        }

        /// <summary>
        /// Gets or sets the client.
        /// </summary>
        /// <value>
        /// The client.
        /// </value>
        public string Client
        {
            get
            {
                return _client;
            }
            set
            {
                _client = value;
                OnPropertyChanged("Client");
            }
        }

        /// <summary>
        /// Gets or sets the matter.
        /// </summary>
        /// <value>
        /// The matter.
        /// </value>
        public string Matter
        {
            get
            {
                return _docMatter;
            }
            set
            {
                _docMatter = value;
                OnPropertyChanged("Matter");
            }
        }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public string Type
        {
            get
            {
                return _docType;
            }
            set
            {
                _docType = value;
                OnPropertyChanged("Type");
            }
        }

        /// <summary>
        /// Gets or sets the author.
        /// </summary>
        /// <value>
        /// The author.
        /// </value>
        public string Author
        {
            get
            {
                return _docAuthor;
            }
            set
            {
                _docAuthor = value;
                OnPropertyChanged("Author");
            }
        }

        /// <summary>
        /// Gets or sets the date.
        /// </summary>
        /// <value>
        /// The date.
        /// </value>
        public string DocDate
        {
            get
            {
                return _docDate;
            }
            set
            {
                _docDate = value;
                OnPropertyChanged("DocDate");
            }
        }

        /// <summary>
        /// Gets or sets the document URL.
        /// </summary>
        /// <value>
        /// The document URL.
        /// </value>
        public string DocUrl
        {
            get
            {
                return _docUrl;
            }
            set
            {
                _docUrl = value;
                OnPropertyChanged("DocUrl");
            }
        }

        /// <summary>
        /// Gets or sets the HTML URL.
        /// </summary>
        /// <value>
        /// The HTML URL.
        /// </value>
        public string HtmlUrl
        {
            get
            {
                return _htmlUrl;
            }
            set
            {
                _htmlUrl = value;
                OnPropertyChanged("HtmlUrl");
            }
        }

        /// <summary>
        /// Gets or sets the citation list.
        /// </summary>
        /// <value>
        /// The citation list.
        /// </value>
        public System.Collections.ObjectModel.ObservableCollection<Telbeno.Lmo.ClientProxy.LsaCiteScorecard> CitationList
        {
            get
            {
                return _citationList;
            }
            set
            {
                _citationList = value;
                // Replacing the collection notifies bindings through this property. Adding to the
                // existing collection notifies only through the collection's own events.
                OnPropertyChanged("CitationList");
            }
        }
        /// <summary>
        /// Gets or sets the citation total count.
        /// </summary>
        /// <value>
        /// The citation total count.
        /// </value>
        public int CitationTotalCount
        {
            get
            {
                return _citationtotalcount;
            }
            set
            {
                _citationtotalcount = value;
                // This count is kept apart from CitationList and is not updated when the list
                // changes. The report prints this value, not the list length.
                OnPropertyChanged("CitationTotalCount");
            }
        }
        /// <summary>
        /// Gets or sets the client query.
        /// </summary>
        /// <value>
        /// The client query.
        /// </value>
        public string ClientQuery
        {
            get
            {
                return _clientQuery;
            }
            set
            {
                _clientQuery = value;
                OnPropertyChanged("ClientQuery");
            }
        }
        /// <summary>
        /// Gets or sets the matter query.
        /// </summary>
        /// <value>
        /// The matter query.
        /// </value>
        public string MatterQuery
        {
            get
            {
                return _matterQuery;
            }
            set
            {
                _matterQuery = value;
                OnPropertyChanged("MatterQuery");
            }
        }
        /// <summary>
        /// Gets or sets the type query.
        /// </summary>
        /// <value>
        /// The type query.
        /// </value>
        public string TypeQuery
        {
            get
            {
                return _typeQuery;
            }
            set
            {
                _typeQuery = value;
                OnPropertyChanged("TypeQuery");
            }
        }
        /// <summary>
        /// Gets or sets the author query.
        /// </summary>
        /// <value>
        /// The author query.
        /// </value>
        public string AuthorQuery
        {
            get
            {
                return _authorQuery;
            }
            set
            {
                _authorQuery = value;
                OnPropertyChanged("AuthorQuery");
            }
        }
        #endregion
    }

    /// <summary>
    /// Class to display the pagination items
    /// </summary>
    public class PaginationItems
    {
        #region Private fields

        /// <summary>
        /// This class does not derive from BaseViewModel and raises no change notification.
        /// Bindings see later changes to these properties only if the item is bound again.
        /// </summary>
        private int _pageno;
        private bool _iscurrentpage;
        private bool _isseparated;

        #endregion

        #region Public properties

        public int PageNo
        {
            get
            {
                return _pageno;
            }

            set
            {
                _pageno = value;
            }
        }
        public bool IsCurrentPage
        {
            get
            {
                return _iscurrentpage;
            }

            set
            {
                _iscurrentpage = value;
            }
        }
        public bool IsSeparated
        {
            get
            {
                return _isseparated;
            }

            set
            {
                _isseparated = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// Class Container for Navigator Gadget Set of properties required
    /// </summary>
    internal class NavigatorGadgetViewModel: BaseViewModel
    {
        #region Private Variables
        /// <summary>
        /// default(Visibility) is Visible, so Other Jurisdictions show unless StatutesOrLegislation
        /// has been read under UK or NZ.
        /// </summary>
        private Visibility _otherVisibility;
        #endregion

        public NavigatorGadgetViewModel()
        {
        }

        public string StatutesOrLegislation
        {
            get
            {
                // Reading this label has a side effect: under UK or NZ it collapses
                // OtherVisibility every time. Other adaptations never set it back to Visible.
                if(TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.TelbenoUK || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.TelbenoNZ)
                {
                    OtherVisibility = Visibility.Collapsed;
                    return "Legislation";
                }
                // "Statutes" is used for every adaptation other than UK and NZ, and
                // OtherVisibility is left as it was.
                return "Statutes";
            }
        }

        /// <summary>
        /// Defines visibility of Other Jurisdictions
        /// </summary>
        public Visibility OtherVisibility
        {
            get
            {
                return _otherVisibility;
            }

            set
            {
                _otherVisibility = value;
                OnPropertyChanged("OtherVisibility");
            }
        }
    }
}
