using System;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.CommunicationModel;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// The pane's side of the add-in: the calls of the add-in become events that the page container handles,
    /// and the pane's calls go back to the add-in
    /// </summary>
    public interface IRightPaneNotifier
    {
        string AppId { get; set; }

        /// <summary>
        /// What the add-in knows of the document: its citations
        /// </summary>
        Context Context { get; set; }

        Microsoft.Office.Interop.Word.Document Document { get; set; }

        IntPtr WpfHandle { get; set; }

        /// <summary>
        /// The window of the Office custom task pane the pane is shown in
        /// </summary>
        IntPtr CustomPaneHandle { get; set; }

        DocumentProperties DocProperties { get; }

        IPaneManager PaneManager { get; }

        ILmoAPI LmoApi { get; }

        int ZoomValue { get; set; }

        /// <summary>
        /// The operation of the search source chosen ("Search", "PracticeAdvice", ...)
        /// </summary>
        string Operation { get; set; }

        /// <summary>
        /// Whether the cited documents of the document are shown
        /// </summary>
        bool GcdOperation { get; set; }

        PreferenceCallerType CallerType { get; }

        /// <summary>
        /// The citations shown in the cited cases view
        /// </summary>
        Collection<ICitation> LsaCitation { get; }

        /// <summary>
        /// The citations in context, as HTML
        /// </summary>
        string CitationContext { get; }

        event Action<object> OnOpenWorkFoldersEventHandler;

        event Action<object, NavigatorReturnDtoEventArgs> OnShowCitedCasesEventHandler;

        event Action<object> OnCloseAllTabsEventHandler;

        event Action<object> OnZoomChangeEventHandler;

        event Action<object, BrowserGadgetEventArgs, string> OnSearchEventHandler;

        event Action<object, BrowserGadgetEventArgs, bool> OnOpenRhp;

        event Action<object> OnClosingRhp;

        event Action<object, BrowserGadgetEventArgs, string> OnEntityClickHandler;

        event Action<object, PrecedentSearchCriteria, BrowserGadgetEventArgs> OnShowPrecedentsEventHandler;

        event Func<object, bool> OnGetCurrentTabGoBackEventHandler;

        event Func<object, bool> OnGetCurrentTabGoForwardEventHandler;

        event Action<object> OnUndoShowCitedCasesEventHandler;

        event Action<object, BrowserGadgetEventArgs> OnShowShepardReportEventHandler;

        event Action<object, BrowserGadgetEventArgs> OnShowGenericUrlEventHandler;

        event Func<object, string> OnGetCurrentTabUrlEventHandler;

        event Func<object, string> OnGetFaviconUrlEventHandler;

        event Func<object, string> OnGetCurrentTabTitleEventHandler;

        event Action<object, BrowserGadgetEventArgs, EntityType> OnShowEntityEventHandler;

        event Action<object> OnShowSharepointSiteEventHandler;

        event Action<object, BrowserGadgetEventArgs> OnOpenLinkEventHandler;

        XDocument ReadConfigNodes(string searchText, string pageId);

        XDocument ReadConfigNodes(string searchText, string pageId, string additionalParameters);

        XDocument RefreshGadget(string queryString);

        void ExecuteSearch(string selectedText, string selectedItem, string operation);

        void ExecuteSetDocumentProperties(DocumentProperties properties);

        void GetValidationView(NavigatorReturnDtoEventArgs dtoNavigator, bool clearSelectedCitation);

        void HighlightClickedCitation(int citeStoryType, int citeStart, int signalId, int narrowbyIndex, int isAlphabetical);

        void ExecuteInsertCitation();

        void PerformCopy(int type, string text, string cite, string selectedText);

        void OnTabCountChanged(int tabCount);

        void TabChanged(string url, Guid tabId);

        void UrlChanged(string url, Guid tabId);

        void UpdateZoomValue(int zoomValue);

        void CloseCustomTaskPane();

        void ValidationTabClosed();

        void CloseProgressBarForGcd();

        void OnSendMailOptionChanged(string sendEmailOption);

        void OnPinnedItemCountChanged(int change);

        void EmbedPinnedItems(Guid documentId, string sendEmailOption);
    }
}
