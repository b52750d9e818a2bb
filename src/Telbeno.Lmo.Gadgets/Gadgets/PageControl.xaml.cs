/*
 * Hosts a page of gadgets inside a tab item and drives its life cycle. The five-argument
 * InitPageControl hands off to the three-argument one. That builds a scroller holding the page
 * grid and a View grid holding the scroller, shows wait content in the tab, then calls Load. Load
 * lays the child gadgets out in rows, wires events between known gadgets, and raises AddPages and
 * GadgetsLoaded. SetProgressImage(Success) later swaps the tab content to View. InvokeGadget fills
 * the tab header and tooltip from gadget attributes and the search text, and Reload pushes a new
 * section definition down to child gadgets.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Diagnostics.Service;
using Telbeno.Lmo.Gadgets.Common;
using Telbeno.Lmo.Helper;
using Telbeno.Lmo.Logger;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Xml.Linq;

#endregion

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// Interaction logic for PageControl.xaml
    /// </summary>
    public partial class PageControl : BaseGadget
    {
        #region Variables

        /// <summary>
        /// For holding page grid
        /// </summary>
        private Grid m_pageGrid = new Grid();
        /// <summary>
        /// Holds m_pageGrid as its content and sits in row 0 of View, so the whole page scrolls as
        /// one unit; vertical scrolling is disabled during initialization.
        /// </summary>
        private ScrollViewer m_svrPageScroller = new ScrollViewer();
        /// <summary>
        /// Scroller for the full page control
        /// </summary>
        public ScrollViewer SvrPageScroller
        {
            get { return m_svrPageScroller; }
        }
        /// <summary>
        /// For Holding the telbeno tab item
        /// </summary>
        private TelbenoTabItem m_pageTab;

        /// <summary>
        /// For holding header image
        /// </summary>
        private Image m_headerImage = new Image();

        /// <summary>
        /// For holding header icon link
        /// </summary>
        private string m_headerIcon = "";

        /// <summary>
        /// When true, Load skips LayoutPage and SetProgressImage(Success) leaves the tab content
        /// unchanged instead of switching it to View.
        /// </summary>
        public bool IsEventViewerPage { get; set; }
        /// <summary>
        /// For holding searchText
        /// </summary>
        private string m_searchText = "";

        /// <summary>
        /// For holding the waitcontrol
        /// </summary>
        public WaitControl WaitControl { get; set; }

        /// <summary>
        /// Grid for the page
        /// </summary>
        public Grid View { get; set; }

        /// <summary>
        /// Becomes the tab content at the end of InitPageControl, replacing the WaitControl that
        /// SetProgressImage put there a few lines earlier.
        /// </summary>
        public System.Windows.Forms. Integration.WindowsFormsHost ProgressImage { get; set; }
        #endregion

        #region Properties

        public string HeaderText
        {
            get
            {
                // A tab with no header reads as an empty string, which lets InvokeGadget test
                // HeaderText.Length without a null check.
                if (m_pageTab.Header == null)
                    return string.Empty;

                return m_pageTab.Header.ToString();
            }
            set
            {
                m_pageTab.Header = value;
            }
        }

        public string HeaderIcon
        {
            get { return m_headerIcon; }
            // Pushes the icon to the tab at once, so m_pageTab must already exist when this is
            // assigned.
            set
            {
                m_headerIcon = value;
                SetTabHeaderIcon(m_headerIcon);
            }
        }

        public string SearchText
        {
            get { return m_searchText; }
            set
            {
                m_searchText = value;
            }
        }

        public string HeaderToolTip
        {
            get
            {
                if (m_pageTab.ToolTip == null)
                    return string.Empty;

                return m_pageTab.ToolTip.ToString();
            }
            set
            {
                m_pageTab.ToolTip = value;
            }
        }
        /// <summary>
        /// Returns the same instance as PageTab; both are null after UnloadControl.
        /// </summary>
        public TelbenoTabItem TelbenoTabItem
        {
            get { return m_pageTab; }
        }

        /// <summary>
        /// For holding xmlNode
        /// </summary>
        private XElement m_GadgetNode;

        /// <summary>
        /// Starts true and becomes false only when InitPageControl finds m_pageGrid null, which
        /// happens after UnloadControl. A page initialized again after an unload therefore raises
        /// GadgetsLoaded but not AddPages.
        /// </summary>
        bool _refreshGadget = true;

        public Guid DocumentOrEmailId { get; set; }

        public Guid ParentDocumentId { get; set; }

        public string Operation { get; set; }

        /// <summary>
        /// Stores the gadget XML and passes the container and page to InitControl before building
        /// the page. Any exception is logged rather than rethrown, so callers get no failure
        /// signal.
        /// </summary>
        public void InitPageControl(bool closeable, XElement gadgetNode, object parameters, PageContainer gadgetContainer, PageControl gadgetPage)
        {
            try
            {
                m_GadgetNode = gadgetNode;
                this.InitControl(gadgetContainer, gadgetContainer, gadgetPage);
                this.InitPageControl(closeable, gadgetNode, parameters);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Constructor
        /// </summary>
        public PageControl()
        {
        }

        /// <summary>
        /// A new Guid is generated each time InitPageControl runs, so a page that is initialized
        /// again gets a different ID.
        /// </summary>
        public Guid PageID
        {
            get { return m_pageTab.TabId; }
        }

        public string PageUrl
        {
            get { return m_pageTab.TabUrl; }
            set { m_pageTab.TabUrl = value; }
        }

        public bool ToolTipVisible
        {
            get { return m_pageTab.ToolTipVisible; }
            set { m_pageTab.ToolTipVisible = value; }
        }
        /// <summary>
        /// Order matters. The tab must exist before SetProgressImage, which returns early with no
        /// tab. View must be built before Load so that a later SetProgressImage(Success) has
        /// something to show.
        /// </summary>
        public void InitPageControl(bool closeable, XElement gadgetNode, object parameters)
        {
            try
            {
                GadgetPage = this;

                // Vertical scrolling is disabled on the page scroller.
                m_svrPageScroller.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;

                // m_pageGrid is only null here if UnloadControl ran earlier; that case also turns
                // off the AddPages call in Load.
                if (this.m_pageGrid == null)
                {
                    _refreshGadget = false;
                    this.m_pageGrid = new Grid();
                }
                m_svrPageScroller.Content = this.m_pageGrid;

                // Every initialization replaces the tab item, so header, tooltip, icon and URL set
                // on an earlier tab are not carried over.
                this.m_pageTab = new TelbenoTabItem();
                this.m_pageTab.TabId = Guid.NewGuid();
                this.SetProgressImage(ProgressStatus.InProgress);
                this.View = new Grid();

                RowDefinition rowPageGrid = new RowDefinition();
                rowPageGrid.Height = new GridLength(1, GridUnitType.Star);
                this.View.RowDefinitions.Add(rowPageGrid);          

                Grid.SetRow(m_svrPageScroller, 0);
                this.View.Children.Add(this.m_svrPageScroller);
                this.m_pageTab.Content = this.ProgressImage;

                // Load runs on this control's own node, which also fills GadgetElement and the
                // child gadgets that LayoutPage and the wiring methods read.
                Load(gadgetNode, parameters);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Detaches everything from View, the grid and the tab, then drops the grid and tab
        /// references. Afterwards, the tab-backed properties fail on the null tab, SetProgressImage
        /// returns early, and a new InitPageControl rebuilds both objects.
        /// </summary>
        public override void UnloadControl()
        {
            try
            {
                this.View.Children.Clear();
                m_pageGrid.Children.Clear();
                this.m_pageTab.Header = null;
                this.m_pageTab.Content = null;
                this.m_pageGrid = null;
                this.m_pageTab = null;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }

        }
        /// <summary>
        /// Builds the tab caption from the gadget element and the event arguments, selects the tab,
        /// then lets the base class continue. Only the three listed argument types supply search
        /// text; any other type keeps the previous SearchText.
        /// </summary>
        public override void InvokeGadget(object sender, object parameters)
        {
            try
            {
                // An Image attribute is applied through HeaderIcon, which forwards it straight to
                // the tab.
                if (GadgetElement.Attribute("Image") != null)
                    HeaderIcon = GadgetElement.Attribute("Image").Value;
          
                if (parameters is BrowserGadgetEventArgs)
                {
                    // A browser invocation also renames the gadget from its Id attribute, or to an
                    // empty string when the attribute is absent.
                    GadgetName = GadgetElement.Attribute("Id") == null ? string.Empty : GadgetElement.Attribute("Id").Value;
                    SearchText = ((BrowserGadgetEventArgs)parameters).SearchText;
                }
                else if (parameters is SearchGadgetEventArgs)
                {
                    SearchText = ((SearchGadgetEventArgs)parameters).SearchText;
                }
                else if (parameters is NavigatorReturnDtoEventArgs)
                {
                    SearchText = ((NavigatorReturnDtoEventArgs)parameters).SearchText;
                }

                if (!string.IsNullOrEmpty(SearchText))
                {
                    // Each line break becomes one space before trimming; for example, "tax\r\nlaw"
                    // becomes "tax  law" with two spaces.
                    SearchText = SearchText.Replace("\r", " ").Replace("\n", " ").Trim();
                }
                // Decoding runs after the line-break cleanup, so encoded text such as "a%20b" or
                // "a+b" becomes "a b".
                SearchText = System.Web.HttpUtility.UrlDecode(SearchText);
                
                if (GadgetElement.Attribute("Title") != null)
                {
                    HeaderText = System.Web.HttpUtility.UrlDecode(GadgetElement.Attribute("Title").Value);
                }

                if (GadgetElement.Attribute("ToolTip") != null)
                {
                    HeaderToolTip = System.Web.HttpUtility.UrlDecode(GadgetElement.Attribute("ToolTip").Value);
                }

                // The placeholder is filled with the cleaned, decoded search text. For example,
                // Title "Results%20for%20{SearchText}" with search "tax" gives "Results for tax".
                if (!string.IsNullOrWhiteSpace(HeaderText) && HeaderText.IndexOf("{SearchText}") != -1)
                {
                    HeaderText = HeaderText.Replace("{SearchText}", SearchText);
                }

                if (!string.IsNullOrWhiteSpace(HeaderToolTip) && HeaderToolTip.IndexOf("{SearchText}") != -1)
                {
                    HeaderToolTip = HeaderToolTip.Replace("{SearchText}", SearchText);
                }

                // With no Title attribute and no earlier header, the caption falls back to the
                // search text, or to "_blank" when there is none.
                if (HeaderText.Length == 0)
                {
                    HeaderText = string.IsNullOrEmpty(SearchText) ? "_blank" : SearchText;
                }
                if (HeaderToolTip.Length == 0)
                {
                    HeaderToolTip = string.IsNullOrEmpty(SearchText) ? "_blank" : SearchText;
                }

                // Selecting the tab brings the page to the front whenever it is invoked.
                this.PageTab.IsSelected = true;

                base.InvokeGadget(sender, parameters);               
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Sets the parent document, runs the base load, lays out and wires the gadgets, then
        /// raises AddPages and GadgetsLoaded. An exception at any step is logged and ends the
        /// sequence, so the loaded events are not raised.
        /// </summary>
        public override void Load(XElement gadgetNodes, object parameters)
        {
            try
            {
                var browserParameters = parameters as BrowserGadgetEventArgs;
                if (browserParameters != null)
                {
                    // A DocumentId that is not a valid Guid string makes the constructor throw,
                    // and the rest of Load is skipped.
                    if (!String.IsNullOrEmpty(browserParameters.DocumentId))
                        this.ParentDocumentId = new Guid(browserParameters.DocumentId);
                    else
                        this.ParentDocumentId = Guid.Empty;
                }

                base.Load(gadgetNodes, parameters);
                //Layout the page for display
                if(!IsEventViewerPage)
                    LayoutPage(gadgetNodes);

                //Wire all the events
                GadgetsEventsWireup(gadgetNodes);

                //Fire off the loaded event
                if (GadgetsLoaded != null)
                {
                    // The load timing is logged only when something has subscribed to
                    // GadgetsLoaded.
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PreparePerformanceInstrumentationData("GadgetLoadingTimeLog", String.Empty, GadgetContainer.Notifier.DocProperties.AppType.ToString(), InstrumentationHelper.startTime, DateTime.Now));
                    // AddPages is raised before GadgetsLoaded, and only while _refreshGadget is
                    // still true.
                    if (_refreshGadget)
                    {
                        AddPages(this, new EventArgs());
                    }
                    GadgetsLoaded(this, new EventArgs());
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// For Invoking Gadget
        /// </summary>
        /// <param name="parameters"></param>
        public void InvokeGadget(object parameters)
        {
            try
            {
                // Convenience overload that passes this page as the sender.
                InvokeGadget(this, parameters);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        public TelbenoTabItem PageTab
        {
            get { return m_pageTab; }
        }

        /// <summary>
        /// For setting the progress image
        /// </summary>
        [CLSCompliant(false)]
        public void SetProgressImage(ProgressStatus status)
        {
            try
            {
                // Without a tab there is nowhere to show progress, for example after
                // UnloadControl.
                if (m_pageTab == null)
                    return;

                // Success shows the page (unless it is an event viewer page) and disposes the wait
                // control. Every other status is treated as in progress.
                if (status == ProgressStatus.Success)
                {
                    if (!IsEventViewerPage)
                    {
                        this.m_pageTab.Content = this.View;
                    }
                    if (this.WaitControl != null)
                    {
                        this.WaitControl.Cleanup();
                        this.WaitControl = null;
                    }

                }
                else
                {
                    // Each non-success call creates a fresh WaitControl without cleaning up one
                    // that may already be held.
                    this.WaitControl = new WaitControl();
                    this.WaitControl.InitializeControl();
                    this.m_pageTab.Content = this.WaitControl;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        public void SetTabHeaderIcon(string icon)
        {
            try
            {
                // A null icon leaves the tab's current icon unchanged.
                if (icon != null)
                {
                    m_pageTab.SetTabHeaderIcon(icon);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }

        }

        /// <summary>
        /// Wires all the handlers of the gadgets to the parent gadgets
        /// </summary>
        /// <param name="gadgetNodes">The Xml for all the gadgets on the page</param>
        private void GadgetsEventsWireup(XElement gadgetNodes)
        {
            try
            {
                //Search Gadget handlers
                if (gadgetNodes != null)
                {
                    // Search, navigator and jurisdiction wiring run in that order; each method
                    // catches and logs its own exceptions, so a failure in one does not stop the
                    // next.
                    WireUpHandlersForSearchGadget(gadgetNodes);

                    //Navigator Gadget handlers
                    WireUpHandlersForNavigatorGadget(gadgetNodes);

                    //Jurisdiction handlers
                    WireUpHandlersForJurisdictionGadget(gadgetNodes);
                }
            }
            catch (Exception ex)
            {
                // Load's handler catches this wrapped exception and logs it, so GadgetsLoaded and
                // AddPages are not raised.
                throw new Exception("Exception occurred during event wireup", ex);
            }
        }

        /// <summary>
        /// Hooks the Jurisdiction Browser handlers for update handling
        /// </summary>
        /// <param name="gadgetNodes">The Xml for all the gadgets on the page</param>
        private void WireUpHandlersForJurisdictionGadget(XElement gadgetNodes)
        {
            try
            {
                if (gadgetNodes != null)
                {
                    // Every Section under the page must carry a Type attribute here; a missing one
                    // throws, and the exception is logged, ending this wiring.
                    var contentTypeSections = from node in gadgetNodes.Descendants("Section")
                                       where node.Attribute("Type").Value == "ContentType"
                                       select node;

                    foreach (var cntNode in contentTypeSections)
                    {
                        // The content-type gadget is looked up by the Id of its Section; only
                        // Browser sections nested under it are paired with it.
                        IGadget containerGadget = this.FindGadget(cntNode.Attribute("Id").Value);

                        var jurBrowser = from node in cntNode.Descendants("Section")
                                         where node.Attribute("Type").Value == "Browser"
                                         select node;

                        foreach (var brwNode in jurBrowser)
                        {
                            IGadget jurisdictionGadget = this.FindGadget(brwNode.Attribute("Id").Value);

                            if (jurisdictionGadget != null && containerGadget != null)
                            {
                                // Removing the handler before adding it keeps exactly one
                                // subscription, even when Load runs again on the same gadgets.
                                // Removing a handler that was never added has no effect.
                                containerGadget.OnGadgetEventHandler -= new System.Action<object, EventArgs>(jurisdictionGadget.InvokeGadget);
                                containerGadget.OnGadgetEventHandler += new System.Action<object, EventArgs>(jurisdictionGadget.InvokeGadget);

                                // The pairing assumes these sections create a BrowserGadget and a
                                // ContentTypeGadget; any other type makes the cast throw, and the
                                // exception is logged.
                                BrowserGadget currentJurGadget = (BrowserGadget)jurisdictionGadget;
                                ContentTypeGadget currentContentTypeGadget = (ContentTypeGadget)containerGadget;

                                // Browser history changes feed the jurisdiction back to the
                                // content-type gadget, completing a two-way link with the handler
                                // above.
                                currentJurGadget.OnBrowserHistoryChange -= new Action<BrowserHistoryEventArgs>(currentContentTypeGadget.SetJurisdictionID);
                                currentJurGadget.OnBrowserHistoryChange += new Action<BrowserHistoryEventArgs>(currentContentTypeGadget.SetJurisdictionID);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }

        }

        /// <summary>
        /// Hooks the Navigator Gadget handlers for update handling
        /// </summary>
        /// <param name="gadgetNodes">The Xml for all the gadgets on the page</param>
        private void WireUpHandlersForNavigatorGadget(XElement gadgetNodes)
        {
            //Navigator Handlers
            try
            {
                // These gadgets are found by fixed Ids rather than by reading gadgetNodes; links
                // are made only for the pairs that exist on this page.
                IGadget ngValidationGadget = this.FindGadget("ngValidation");
                IGadget brwNewNavigator = this.FindGadget("brwNavigator");
                IGadget brwHeader = this.FindGadget("brwHeader");
                if (ngValidationGadget != null && brwNewNavigator != null)
                {
                    ngValidationGadget.OnGadgetEventHandler -= new System.Action<object, EventArgs>(brwNewNavigator.InvokeGadget);
                    ngValidationGadget.OnGadgetEventHandler += new System.Action<object, EventArgs>(brwNewNavigator.InvokeGadget);

                    // ngValidation and brwNavigator invoke each other, while brwHeader only
                    // receives from ngValidation.
                    brwNewNavigator.OnGadgetEventHandler -= new System.Action<object, EventArgs>(ngValidationGadget.InvokeGadget);
                    brwNewNavigator.OnGadgetEventHandler += new System.Action<object, EventArgs>(ngValidationGadget.InvokeGadget);
                }
                if (ngValidationGadget != null && brwHeader != null)
                {
                    ngValidationGadget.OnGadgetEventHandler -= new System.Action<object, EventArgs>(brwHeader.InvokeGadget);
                    ngValidationGadget.OnGadgetEventHandler += new System.Action<object, EventArgs>(brwHeader.InvokeGadget);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Hooks the Search Gadget handlers to the page control
        /// </summary>
        /// <param name="gadgetNodes">The Xml for all the gadgets on the page</param>
        private void WireUpHandlersForSearchGadget(XElement gadgetNodes)
        {
            //Search Box Handlers
            try
            {
                // SearchBox events go to the page itself, because InitPageControl sets GadgetPage
                // to this; each search therefore runs this class's InvokeGadget and updates the
                // caption.
                IGadget searchBoxGadget = this.FindGadget("SearchBox");
                IGadget tabControlGadget = this.GadgetPage;
                if (searchBoxGadget != null && tabControlGadget != null)
                {
                    searchBoxGadget.OnGadgetEventHandler -= new System.Action<object, EventArgs>(tabControlGadget.InvokeGadget);
                    searchBoxGadget.OnGadgetEventHandler += new System.Action<object, EventArgs>(tabControlGadget.InvokeGadget);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Lays out the page in a grid
        /// </summary>
        /// <param name="gadgetNodes">The Xml for all the gadgets on the page</param>
        private void LayoutPage(XElement gadgetNodes)
        {
            try
            {
                // Rows, columns and children are cleared first, so a repeated layout does not
                // stack duplicates.
                m_pageGrid.Children.Clear();
                m_pageGrid.RowDefinitions.Clear();
                m_pageGrid.ColumnDefinitions.Clear();

                // A resource reference keeps the background tied to the resource key, so a later
                // change to that resource is picked up.
                m_pageGrid.SetResourceReference(Control.BackgroundProperty, "LmoGadgets:GadgetResourceKeys.WhiteBrush");

                ColumnDefinition colPageGrid = new ColumnDefinition();
                colPageGrid.Width = new GridLength(1, GridUnitType.Star);
                m_pageGrid.ColumnDefinitions.Add(colPageGrid);


                RowDefinition prevRowDefinition = null;

                UserControl PrevUserControl = null;

                // Each child gadget gets its own Auto-height row, in ChildGadgets order, within
                // the single star-width column.
                foreach (IGadget gadget in ChildGadgets)
                {
                    RowDefinition rowPageGrid = new RowDefinition();

                    rowPageGrid.Height = new GridLength(1, GridUnitType.Auto);
                    m_pageGrid.RowDefinitions.Add(rowPageGrid);
                    prevRowDefinition = rowPageGrid;

                    // Each child must be a UserControl; otherwise the cast throws, and the
                    // exception is logged, leaving a partial layout.
                    UIElement gadgetElement = (UIElement)gadget;
                    Grid.SetColumn(gadgetElement, 0);
                    Grid.SetRow(gadgetElement, m_pageGrid.RowDefinitions.Count - 1);
                    m_pageGrid.Children.Add(gadgetElement);
                    PrevUserControl = (UserControl)gadgetElement;

                    ((UserControl)gadgetElement).VerticalAlignment = VerticalAlignment.Top;
                }

                // For example, three gadgets give rows Auto, Auto and Star. The third fills the
                // remaining height, stretched, unless it is an ExpanderGadget, which stays
                // top-aligned.
                if (PrevUserControl != null)
                {
                    if (PrevUserControl as ExpanderGadget != null)
                    {
                        PrevUserControl.VerticalAlignment = VerticalAlignment.Top;
                    }
                    else
                    {
                        PrevUserControl.VerticalAlignment = VerticalAlignment.Stretch;
                    }
                    prevRowDefinition.Height = new GridLength(1, GridUnitType.Star);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Load when double-click on document result
        /// </summary>
        /// <param name="newNode"></param>
        public override void Reload(XElement newNode)
        {
            try
            {
                base.Reload(newNode);

                //load updated tags with new 'Id'
                Dictionary<string, XElement> dictionary = new Dictionary<string, XElement>();
                // Indexes the new definition's sections by Id, or by Type when there is no Id. For
                // a repeated key only the first section is kept; sections with neither attribute
                // are ignored.
                foreach (XElement node in newNode.Descendants("Section"))
                {
                    if (node.Attribute("Id") != null)
                    {
                        Boolean foundValue = dictionary.ContainsKey(node.Attribute("Id").Value);
                        if (!foundValue)
                        {
                            dictionary.Add(node.Attribute("Id").Value, node);
                        }
                    }
                    else if (node.Attribute("Type") != null)
                    {
                        Boolean foundValue = dictionary.ContainsKey(node.Attribute("Type").Value);
                        if (!foundValue)
                        {
                            dictionary.Add(node.Attribute("Type").Value, node);
                        }
                    }
                }

                if (GadgetElement != null)
                {
                    foreach (XElement node in GadgetElement.Descendants("Section"))
                    {
                        // The current sections use the same key rule as the dictionary, but a
                        // section with neither Id nor Type throws here, and the exception is
                        // logged.
                        string matchValue = node.Attribute("Id") != null ? node.Attribute("Id").Value : node.Attribute("Type").Value;
                        if (!dictionary.ContainsKey(matchValue))
                        {
                            // the new definition leaves this section as it was
                            continue;
                        }
                        // The match key doubles as the gadget Id for FindGadget, so a section
                        // keyed by Type is found only if a gadget carries that value as its Id.
                        IGadget childGadget = this.FindGadget(matchValue);
                        if (childGadget == null)
                        {
                            // a section whose link is not opened yet takes the new values, and loads with them when it is opened
                            TakeValues(node, dictionary[matchValue]);
                            continue;
                        }
                        ((BaseGadget)childGadget).Reload(dictionary[matchValue]);
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }

        }
        #endregion

        #region Events

        /// <summary>
        /// Raised at the end of Load when wiring succeeds; its presence also gates the timing log
        /// and AddPages.
        /// </summary>
        public event EventHandler GadgetsLoaded;
        /// <summary>
        /// Raised just before GadgetsLoaded, and only when _refreshGadget is true and GadgetsLoaded
        /// has a subscriber.
        /// </summary>
        public event EventHandler AddPages;

        #endregion

    }
}
