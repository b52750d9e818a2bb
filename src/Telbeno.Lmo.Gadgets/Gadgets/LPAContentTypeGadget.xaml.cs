/*
 * Builds a row of tab buttons from the gadget XML's Link elements and, when a tab is clicked,
 * fills a content panel with child gadgets created from that Link's Section elements. A Section
 * whose serialized XML contains neither "Expander" nor "Link" is created but not loaded; it is
 * stored by title in LinksDictionary and loaded on the click with jurisdiction-aware event args.
 * Load picks the first tab to click from preferences, the request operation or an IsSelected flag,
 * then connects browser child gadgets to the parent gadget's events. InvokeGadget updates the
 * header and can rebuild a reload query from the ReloadUrl template, then reload the matching
 * Section from the refreshed XML. Two stacks keep back and forward reload-query history, driven by
 * browser history events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Gadgets.Common;
using Telbeno.Lmo.Helper;
using Telbeno.Lmo.Logger;
using Telbeno.Lmo.Preferences;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using System.Text;
using System.Web;
using Telbeno.Lmo.ClientProxy;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// This gadget for searching LPA/Other stuff with all Jurisdiction (US,Federal, State) as well as single jurisdiction.
    /// </summary>
    public partial class LPAContentTypeGadget : BaseGadget
    {
        /// <summary>
        /// InitJurisdictionGadget sets this flag and the next two together, so at most one of them
        /// is true. All three are false when the default jurisdiction is a single state.
        /// </summary>
        public bool IsAllJurisdictionSelected { get; set; }

        /// <summary>
        /// When true, GetJurisdictionGadgetEventArgs and RefreshButtonElementContents use the
        /// Federal jurisdiction id. It is checked before IsStatesSelected, so it wins if both are
        /// true.
        /// </summary>
        public bool IsFederalSelected { get; set; }

        public bool IsStatesSelected { get; set; }

        /// <summary>
        /// Holds the parameters given to Load. Every section child gadget is loaded with them, and
        /// deferred sections store them as UrlParams for their later load.
        /// </summary>
        public object GadgetParameters { get; set; }

        /// <summary>
        /// Gets or sets the selected gadget.
        /// </summary>
        public IGadget SelectedGadget { get; set; }

        /// <summary>
        /// Load creates this if it is null. LoadLinkButtons adds every section gadget to it, and
        /// btnElement_Click adds a deferred gadget again when it loads that gadget.
        /// </summary>
        public Collection<IGadget> JurisdictionChildGadgets { get; set; }

        /// <summary>
        /// Gets or sets the selected jurisdiction title.
        /// </summary>
        public string ListViewSelectedItems
        {
            // With no stored value, the getter falls back to the all-jurisdiction title. Otherwise
            // it trims whitespace and then end commas, so " Federal, " becomes "Federal".
            get
            {
                if (string.IsNullOrEmpty(listViewSelectedItems))
                {
                    return JurisdictionCollection.Jurisdictions.AllJurisdiction.Title;
                }

                return listViewSelectedItems.Trim().Trim(new[] { ',' });
            }
            set
            {
                listViewSelectedItems = value;
            }
        }

        /// <summary>
        /// RefreshButtonElementContents does its work only while this event has subscribers.
        /// SetJurisdictionID detaches the handlers for a moment and then restores them unchanged.
        /// </summary>
        public override event Action<object, EventArgs> OnGadgetEventHandler;

        /// <summary>
        /// Created in InitJurisdictionGadget, so the constructor must run that method before Load
        /// fills the list. Buttons are kept in XML order, and the one at index 1 is the usual
        /// default tab.
        /// </summary>
        private List<System.Windows.Controls.Button> m_lstButtons;
        /// <summary>
        /// Load sets this just before its automatic default click, so btnElement_Click skips the
        /// tab-click instrumentation log for that click. btnElement_Click clears it after every
        /// click.
        /// </summary>
        private bool m_IsFirstLinkClickedAsDefault;
        private string listViewSelectedItems;
        /// <summary>
        /// Reload query template copied from the ReloadUrl attribute, with placeholders that
        /// RefreshGadget fills in. It is also the current entry between the back and forward
        /// stacks.
        /// </summary>
        private string _reloadQuery = "";
        /// <summary>
        /// Either "Buttons" (the default) or the gadget's Style attribute. It chooses the checked
        /// and unchecked style resources, and "Links" hides the toolbar. Any other value leaves
        /// button styles unchanged.
        /// </summary>
        private string m_gadgetStyle = "Buttons";
        /// <summary>
        /// Earlier reload queries. SetJurisdictionID pops from this stack on a back event and
        /// pushes onto it on a forward event.
        /// </summary>
        private Stack<string> reloadQueryHistory = new Stack<string>();
        /// <summary>
        /// Reload queries left by back navigation. RefreshGadget clears it whenever it builds a new
        /// query.
        /// </summary>
        private Stack<string> reloadQueryFuture = new Stack<string>();
        /// <summary>
        /// Last query that RefreshGadget built after substituting placeholders.
        /// RefreshButtonElementContents passes it on as ReloadUrl.
        /// </summary>
        private string urlToReload = string.Empty;
        /// <summary>
        /// Recomputed on each RefreshButtonElementContents call. RefreshGadget then puts it into
        /// the %RELOAD_JURISDICTION_ID% placeholder.
        /// </summary>
        private string JurisdictionIds = string.Empty;

        /// <summary>
        /// Keys are the Title attributes of deferred Sections, but btnElement_Click looks entries
        /// up by the clicked button's text. So a deferred section is only found when its Title
        /// equals the Title of its Link.
        /// </summary>
        private IDictionary<string, GadgetLink> LinksDictionary = new Dictionary<string, GadgetLink>();

        /// <summary>
        /// Everything needed to load a deferred section gadget when its tab is clicked: the gadget,
        /// its Section element and the parameters to load it with.
        /// </summary>
        private class GadgetLink
        {
            public IGadget UrlGadget { get; set; }

            public XElement UrlContent { get; set; }

            public object UrlParams { get; set; }

            /// <summary>
            /// btnElement_Click loads the stored gadget only while this is false.
            /// </summary>
            public bool SearchDone { get; set; }
        }

        /// <summary>
        /// btnElement_Click sets this to "tabclick", or to "searchall" for programmatic clicks in
        /// the CQRoll adaptation.
        /// </summary>
        public string SearchOption { get; set; }

        /// <summary>
        /// Initializes a new instance of the LPAContentTypeGadget class
        /// </summary>
        /// <param name="parentGadget">The parent of the current gadget</param>
        /// <param name="gadgetContainer">The actual container on which the gadget is displayed</param>
        /// <param name="gadgetPage">The page on which the gadget is displayed</param>
        public LPAContentTypeGadget(object parentGadget, PageContainer gadgetContainer, PageControl gadgetPage)
            : base(parentGadget, gadgetContainer, gadgetPage)
        {
            // The order matters: InitializeComponent creates the named XAML elements, and
            // InitJurisdictionGadget creates m_lstButtons, which Load needs. Failures are logged,
            // not rethrown, so the object can be left partly set up.
            try
            {
                this.InitializeComponent();
                this.InitJurisdictionGadget();
                this.VerticalAlignment = VerticalAlignment.Stretch;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// This function initialize the jurisdiction gadget.
        /// And set the state of 'US jurisdiction', 'Federal jurisdiction', 'States jurisdiction'.
        /// </summary>
        private void InitJurisdictionGadget()
        {
            try
            {
                // The button list is created in every adaptation, including CQRoll, where the
                // jurisdiction setup below is skipped.
                m_lstButtons = new List<System.Windows.Controls.Button>();
                bool isStateSelected = false;
                // In the CQRoll adaptation all jurisdiction flags stay false and
                // listViewSelectedItems stays unset, so ListViewSelectedItems reports the
                // all-jurisdiction title.
                if (!TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.CQRoll))
                {
                    //selecting default jurisdiction
                    for (int index = 0; index < Lmo.Common.JurisdictionCollection.Jurisdictions.States.Jurisdictions.Count; index++)
                    {
                        // This is a substring test. The default jurisdiction counts as a state if
                        // the value of its first attribute contains the Id of any state in the
                        // collection.
                        if (Helper.Preferences.Current.DefaultJurisdiction.JurisdictionElement.FirstAttribute.Value.Contains(Lmo.Common.JurisdictionCollection.Jurisdictions.States.Jurisdictions[index].Id))
                        {
                            isStateSelected = true;
                            break;
                        }
                    }

                    if (isStateSelected == true)
                    {
                        //selecting perticular state in the preference settings
                        this.IsAllJurisdictionSelected = false;
                        this.IsFederalSelected = false;
                        this.IsStatesSelected = false;
                        // A single state keeps the preference's own title but leaves all flags
                        // false, so the jurisdiction id lists built later come out empty.
                        this.listViewSelectedItems = Helper.Preferences.Current.DefaultJurisdiction.JurisdictionElement.Attribute("title").Value;
                    }
                    else if (Helper.Preferences.Current.DefaultJurisdiction.JurisdictionElement.Attribute("title").Value.Equals("U.S. Federal"))
                    {
                        // The preference title must equal "U.S. Federal" exactly, with a
                        // case-sensitive match, to select Federal.
                        this.listViewSelectedItems = JurisdictionCollection.Jurisdictions.Federal.Title;
                        this.IsAllJurisdictionSelected = false;
                        this.IsStatesSelected = false;
                        this.IsFederalSelected = true;
                    }
                    else if (Helper.Preferences.Current.DefaultJurisdiction.JurisdictionElement.Attribute("title").Value.Equals("States (& Territories)"))
                    {
                        this.listViewSelectedItems = JurisdictionCollection.Jurisdictions.States.Title;
                        this.IsAllJurisdictionSelected = false;
                        this.IsFederalSelected = false;
                        this.IsStatesSelected = true;
                    }
                    else
                    {
                        //By Default.
                        this.listViewSelectedItems = JurisdictionCollection.Jurisdictions.AllJurisdiction.Title;
                        this.IsAllJurisdictionSelected = true;
                        this.IsFederalSelected = false;
                        this.IsStatesSelected = false;
                    }
                }
                // Binding to itself lets the XAML bind directly to the jurisdiction properties of
                // this gadget.
                this.DataContext = this;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Loads a xml node into the LPAContentTypeGadget
        /// </summary>
        /// <param name="gadgetNode">The xml node that needs to be loaded</param>
        /// <param name="parameters">The parameter to be passed to the gadget</param>
        public override void Load(XElement gadgetNode, object parameters)
        {
            try
            {
                base.Load(gadgetNode, parameters);
                
                this.GadgetParameters = parameters;
                // Cleared on each Load, so only the default click made below can suppress
                // instrumentation.
                m_IsFirstLinkClickedAsDefault = false;

                // An existing collection is kept across repeated loads; new child gadgets are
                // appended to it.
                if (this.JurisdictionChildGadgets == null)
                {
                    this.JurisdictionChildGadgets = new Collection<IGadget>();
                }

                if (gadgetNode != null && gadgetNode.Attribute("Style") != null)
                {
                    m_gadgetStyle = gadgetNode.Attribute("Style").Value;
                }

                IEnumerable<XElement> nodes = null;
                // Descendants returns Link elements at any depth, not only direct children, in
                // document order.
                if (gadgetNode != null)
                    nodes = from elem in gadgetNode.Descendants("Link").Cast<XElement>()
                            select elem;

                if (nodes != null)
                {
                    foreach (XElement elem in nodes)
                    {
                        //Create buttons one by one from xml and add it to list
                        LinkButton btn = ButtonElement(elem);
                        // Tag first holds the Link element, which btnElement_Click reads to build
                        // the sections. LoadLinkButtons then replaces Tag with the panel
                        // collection, so the sections are built only on the first click.
                        btn.Tag = elem;
                        stkButtons.Items.Add(btn);
                        m_lstButtons.Add(btn);
                    }
                }

                // Every button starts with the unchecked style; the click below marks the chosen
                // one as checked.
                ResetButtonStyles();

                BrowserGadgetEventArgs eventParameters = parameters as BrowserGadgetEventArgs;

                //The initial tab is selected on the basis of Preferences settings.
                System.Windows.Controls.Button defaultLink = m_lstButtons.ElementAtOrDefault(1);
                System.Windows.Controls.Button defaultLinkForFormsAndAgreements = m_lstButtons.FirstOrDefault();

                // The preference-based default applies only when the grandparent gadget is named
                // "2-searchall" or "2". The casts require both the parent and the grandparent to
                // be BaseGadget.
                if (((BaseGadget)((BaseGadget)this.GadgetParent).GadgetParent).GadgetName.Equals("2-searchall") || ((BaseGadget)((BaseGadget)this.GadgetParent).GadgetParent).GadgetName.Equals("2"))
                {
                    if (Helper.Preferences.Current.SearchTab != null)
                    {
                        foreach (var item in m_lstButtons)
                        {
                            // A button matches when the preferred high-level type is "Practical
                            // Guidance" and the preferred content type equals the button's text,
                            // both compared case-insensitively.
                            if (Helper.Preferences.Current.SearchTab.ContentType != null && Helper.Preferences.Current.SearchTab.HighLevelContentType != null && Helper.Preferences.Current.SearchTab.HighLevelContentType.Equals("Practical Guidance", StringComparison.OrdinalIgnoreCase) && Helper.Preferences.Current.SearchTab.ContentType.Equals(item.Content.ToString(), StringComparison.OrdinalIgnoreCase))
                            {
                                defaultLink = item;
                                defaultLinkForFormsAndAgreements = item;
                                break;
                            }
                            else
                            {
                                // Tag still holds the Link element here because no click has
                                // replaced it yet.
                                XElement element = (XElement)item.Tag;

                                // A "MyFirm" link matches when the preferred content type is
                                // exactly "My Firm" and the button text equals the preferred
                                // category name.
                                if (element.Attribute("Id") != null && element.Attribute("Id").Value == "MyFirm" && !string.IsNullOrWhiteSpace(Helper.Preferences.Current.CategoryName))
                                {
                                    if (Helper.Preferences.Current.SearchTab.ContentType != null && Helper.Preferences.Current.SearchTab.HighLevelContentType != null && Helper.Preferences.Current.SearchTab.HighLevelContentType.Equals("Practical Guidance", StringComparison.OrdinalIgnoreCase) && Helper.Preferences.Current.SearchTab.ContentType.Equals("My Firm") && item.Content.ToString().Equals(Helper.Preferences.Current.CategoryName, StringComparison.OrdinalIgnoreCase))
                                    {
                                        defaultLink = item;
                                        defaultLinkForFormsAndAgreements = item;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // A transactional gadget, marked by the exact value "true", clicks the default
                // link whatever the operation is.
                if (gadgetNode != null && gadgetNode.Attribute("isTransactional") != null && gadgetNode.Attribute("isTransactional").Value.Equals("true"))
                {
                    if (m_lstButtons.Count > 0 && defaultLink != null)
                    {
                        // A new RoutedEventArgs has no RoutedEvent, so btnElement_Click treats
                        // this as a programmatic click and not a user "Click".
                        btnElement_Click(defaultLink, new RoutedEventArgs());
                    }
                }
                else if (eventParameters.Operation == "PracticeAdvice" || eventParameters.Operation == "Search" || eventParameters.Operation == "Background")
                {
                    //Context is from textual search
                    if (m_lstButtons.Count > 0 && defaultLink != null)
                    {
                        btnElement_Click(defaultLink, new RoutedEventArgs());                       
                    }
                }
                else if (eventParameters.Operation == "LpaFormsSearch")
                {
                    if (m_lstButtons.Count > 0 && defaultLinkForFormsAndAgreements != null)
                    {
                        btnElement_Click(defaultLinkForFormsAndAgreements, new RoutedEventArgs());                        
                    }
                }
                else
                {
                    // For the "lpasubtopic1" gadget, only direct child Link elements are searched
                    // for the one whose IsSelected attribute is "True".
                    if (gadgetNode != null && gadgetNode.Attribute("Id") != null && gadgetNode.Attribute("Id").Value.Equals("lpasubtopic1"))
                    {
                        //click that button which is seletcted/checked in xml response...
                        string activeContentType = gadgetNode.Elements("Link").Where(c => (string)c.Attribute("IsSelected") == "True").Select(c => (string)c.Attribute("Title")).FirstOrDefault();
                        // A button's string form includes its content, so this picks the first
                        // button whose text contains the selected title as a substring.
                        System.Windows.Controls.Button activeLink = m_lstButtons.FirstOrDefault(p => activeContentType != null && p.ToString().Contains(activeContentType));
                        if (activeLink != null)
                        {
                            btnElement_Click(activeLink, new RoutedEventArgs());
                        }

                        // Adding context header if any...
                        if (gadgetNode.Attribute("SubTopicTitle") != null && !string.IsNullOrEmpty(gadgetNode.Attribute("SubTopicTitle").Value))
                        {
                            lblSubtopicName.Visibility = Visibility.Visible;
                            lblSubtopicName.Content = gadgetNode.Attribute("SubTopicTitle").Value;
                        }
                    }
                    else
                    {
                        if (m_lstButtons.Count > 0 && defaultLink != null)
                        {
                            // Marks this automatic click so that btnElement_Click does not log it
                            // as a tab click.
                            m_IsFirstLinkClickedAsDefault = true;
                            btnElement_Click(defaultLink, new RoutedEventArgs());
                        }
                    }
                }

                // A wiring failure is only logged as information; the border and style setup below
                // still run.
                try
                {
                    WireUpHandlersForJurisdictionGadget(gadgetNode);
                }
                catch (Exception exception)
                {
                    AddInTrace.WriteInfo(exception.Message);
                }

                this.AddBorderAndSetContent(null);

                // In "Links" style the toolbar of buttons is hidden entirely.
                if (m_gadgetStyle == "Links")
                {
                    stkButtons.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // This changes the overflow popup position to top left of its parent toolbar.
                    stkButtons.Loaded += (s,e) => {
                        Popup overFlowPopup = stkButtons.Template.FindName("OverflowPopup", stkButtons) as Popup;
                        // The popup is placed at (target width minus popup width, target height),
                        // which aligns its right edge with the toolbar and puts it just below. For
                        // example, a 400×30 toolbar and a 150-wide popup give (250, 30).
                        overFlowPopup.CustomPopupPlacementCallback = (popupSize, targetSize, offset) => new[] { new CustomPopupPlacement(new Point(targetSize.Width - popupSize.Width, targetSize.Height), PopupPrimaryAxis.None) };
                        overFlowPopup.PlacementTarget = stkButtons;
                        overFlowPopup.Placement = PlacementMode.Custom;
                    };
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Find the button name based on content title.
        /// </summary>
        /// <param name="btnElementNode">it is a element node</param>
        /// <returns>Return Button</returns>
        private LinkButton ButtonElement(XElement btnElementNode)
        {
            // A missing Name or Title attribute becomes an empty string.
            string name = btnElementNode.Attribute("Name") == null ? String.Empty : btnElementNode.Attribute("Name").Value;
            string title = btnElementNode.Attribute("Title") == null ? String.Empty : btnElementNode.Attribute("Title").Value;

            LinkButton btn = new LinkButton();
            btn.Name = name;
            btn.Content = title;
            // Buttons are made non-focusable and show a hand cursor.
            btn.Focusable = false;
            btn.Cursor = Cursors.Hand;
            btn.VerticalContentAlignment = VerticalAlignment.Center;

            // A blank or whitespace title reuses the parent's event id. A titled button gets a
            // fresh Guid, which LoadLinkButtons passes to its child gadgets as their
            // ParentGadgetEventId.
            if (string.IsNullOrEmpty(title) || string.IsNullOrEmpty(title.Trim()))
            {
                btn.EventId = this.ParentGadgetEventId;
                btn.ParentGadgetEventId = this.ParentGadgetEventId;
            }
            else
            {
                btn.EventId = Guid.NewGuid();
                btn.ParentGadgetEventId = this.ParentGadgetEventId;
            }

            // The same handler serves real clicks and the direct calls made from Load.
            btn.Click += this.btnElement_Click;

            return btn;
        }

        /// <summary>
        /// This event handler method invoke when a link button clicked.
        /// </summary>
        /// <param name="sender">Represents that the sender is link button</param>
        /// <param name="e">It depends on the given parameter in the link button</param>
        private void btnElement_Click(object sender, RoutedEventArgs e)
        {
            // Every button is unchecked first, then only the sender gets the checked style.
            this.ResetButtonStyles();

            System.Windows.Controls.Button button = sender as System.Windows.Controls.Button;
            if (m_gadgetStyle == "Buttons")
                button.Style = (Style)PageContainer.AppResources["CheckedButtonStyle"];
            else if (m_gadgetStyle == "Links")
                button.Style = (Style)this.Resources["CheckedLinkButtonStyle"];

            // The sender must be a LinkButton, which every button built by ButtonElement is.
            LinkButton btnSender = (LinkButton)sender;

            // The panel is cleared and rebuilt on each click from the button's stored child
            // elements.
            this.JurisdictionContentPanel.Children.Clear();

            // Tag is an XElement only until sections have been built. After that, Tag holds the
            // collection and this step is skipped.
            XElement btnElementNode = btnSender.Tag as XElement;
            if (btnElementNode != null)
            {
                this.LoadLinkButtons(btnElementNode, btnSender);
            }

            Collection<UIElement> childElements = button.Tag as Collection<UIElement>;
            string tabTitle = (string)button.Content;
            // This placeholder is replaced before it is ever added to the panel.
            UIElement urlElement = new UIElement();
            if (childElements != null)
            {
                foreach (UIElement element in childElements)
                {
                    if (element != null)
                    {
                        // The check depends only on the tab title, not on the element. While the
                        // title has an entry whose SearchDone is false, each element takes this
                        // path and the stored gadget is loaded in its place.
                        if (this.LinksDictionary.ContainsKey(tabTitle))
                        {
                            if (this.LinksDictionary[tabTitle].SearchDone.Equals(false))
                            {
                                // Exact type comparison, so subclasses of BrowserGadget or
                                // LsaSearchGadget do not have IsVisited reset.
                                if (this.LinksDictionary[tabTitle].UrlGadget.GetType() == typeof(BrowserGadget))
                                {
                                    ((BrowserGadget)((UIElement)this.LinksDictionary[tabTitle].UrlGadget)).IsVisited = false;
                                }
                                else if (this.LinksDictionary[tabTitle].UrlGadget.GetType() == typeof(LsaSearchGadget))
                                {
                                    ((LsaSearchGadget)((UIElement)this.LinksDictionary[tabTitle].UrlGadget)).IsVisited = false;
                                }

                                // Direct calls from Load carry no RoutedEvent. In the CQRoll
                                // adaptation, such calls on a button with content set SearchOption
                                // to "searchall"; every other case leaves "tabclick".
                                if (sender is LinkButton)                                
                                {
                                    SearchOption = "tabclick";
                                    LinkButton clickedButton = sender as LinkButton;
                                    if (e.RoutedEvent != null && e.RoutedEvent.Name == "Click")
                                    {
                                        SearchOption = "tabclick";
                                    }
                                    else if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.CQRoll && e.RoutedEvent == null && (clickedButton.Content != null))
                                    {
                                        SearchOption = "searchall";
                                    }
                                }

                                // The deferred gadget is loaded with its stored Section and
                                // parameters, then invoked with args carrying the jurisdiction and
                                // reload URL. Those args are null when preference validation
                                // fails.
                                this.LinksDictionary[tabTitle].UrlGadget.Load(this.LinksDictionary[tabTitle].UrlContent, this.LinksDictionary[tabTitle].UrlParams);
                                // For an LsaSearchGadget the "as BrowserGadget" cast gives null,
                                // so GetReloadUrl returns an empty URL.
                                JurisdictionGadgetEventArgs eventHandlerParameters = this.GetJurisdictionGadgetEventArgs(this.LinksDictionary[tabTitle].UrlGadget as BrowserGadget, this.LinksDictionary[tabTitle].UrlParams as BrowserGadgetEventArgs);
                                this.LinksDictionary[tabTitle].UrlGadget.InvokeGadget(this, eventHandlerParameters);
                                this.ChildGadgets.Add(this.LinksDictionary[tabTitle].UrlGadget);
                                if (this.JurisdictionChildGadgets != null)
                                    this.JurisdictionChildGadgets.Add(this.LinksDictionary[tabTitle].UrlGadget);

                                urlElement = (UIElement)this.LinksDictionary[tabTitle].UrlGadget;
                                this.JurisdictionContentPanel.Children.Add(urlElement);
                                // Skips the docking below, because the stored gadget has already
                                // been added in place of this element.
                                continue;
                            }
                        }
                        // Elements without a deferred entry are docked to the top in their stored
                        // order.
                        element.SetValue(DockPanel.DockProperty, Dock.Top);
                        this.JurisdictionContentPanel.Children.Add(element);
                    }
                }
            }

            // Logs the tab click with its title, except for the default click made by Load.
            if (m_IsFirstLinkClickedAsDefault == false)
                GadgetHelper.InstrumentGadgetLog(InstrumentationFunctionality.LawCenterTabClicked.ToString(), tabTitle, this.GadgetContainer);

            m_IsFirstLinkClickedAsDefault = false;
            // Keeps the clicked button visible on the toolbar and out of the overflow menu.
            this.ResetButtonVisibility(sender);

        }

        /// <summary>
        /// Method to reset button styles
        /// </summary>
        private void ResetButtonStyles()
        {
            try
            {
                foreach (System.Windows.Controls.Button button in m_lstButtons)
                {
                    if (m_gadgetStyle == "Buttons")
                        button.Style = (Style)PageContainer.AppResources["UncheckedButtonStyle"];
                    else if (m_gadgetStyle == "Links")
                        button.Style = (Style)this.Resources["UncheckedLinkButtonStyle"];
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// method to reset visiblity of button which is clicked
        /// It actually resets the overflow mode of respectiv button
        /// and moves the button near to the overflow button
        /// </summary>
        /// <param name="sender"></param>
        private void ResetButtonVisibility(object sender)
        {
            UIElement clickedButton = sender as UIElement;
            bool resetClickedButton = false;
            // PART_ToolBarPanel holds the items that are not in overflow. It is null if the
            // toolbar template has not been applied.
            ToolBarPanel panel = stkButtons.Template.FindName("PART_ToolBarPanel", stkButtons) as ToolBarPanel;
            if (panel != null)
            {
                // Buttons are compared by their string form, which includes their text, so two
                // buttons with the same text count as the same. If the clicked button is already
                // on the panel, nothing changes. An empty panel also changes nothing.
                foreach (var item in panel.Children)
                {
                    if (item.ToString() == clickedButton.ToString())
                    {
                        resetClickedButton = false;
                        break;
                    }
                    else
                        resetClickedButton = true;
                }
                if (resetClickedButton)
                {
                    // The last visible item is forced into overflow to make room, then the clicked
                    // button is pinned to the toolbar.
                    ToolBar.SetOverflowMode(panel.Children[panel.Children.Count - 1], OverflowMode.Always);
                    ToolBar.SetOverflowMode(clickedButton, OverflowMode.Never);
                }
            }
            else
            {
                // With no template panel, the clicked button is only pinned to the toolbar.
                ToolBar.SetOverflowMode(clickedButton, OverflowMode.Never);
            }
        }

        /// <summary>
        /// Load the link buttons.
        /// </summary>
        /// <param name="btnElementNode">An xml node</param>
        /// <param name="btnElement">A button</param>
        private void LoadLinkButtons(XElement btnElementNode, LinkButton btnElement)
        {
            GadgetLink urlLink = null;

            // Only direct child Section elements of the Link are used.
            IEnumerable<XElement> innerNodes = from elem in btnElementNode.Elements("Section").Cast<XElement>()
                                               select elem;

            // Count() runs the query again here and in the array size below.
            if (innerNodes.Count() > 0)
            {
                IGadget[] gadgets = new IGadget[innerNodes.Count()];
                Collection<UIElement> gadgetPanels = new Collection<UIElement>();
                int index = 0;
                foreach (XElement elem in innerNodes)
                {
                    if (elem != null)
                    {
                        // A Section without a Type attribute throws here. LoadLinkButtons does not
                        // catch it, so the exception reaches the caller.
                        Type type = GetTypeName(elem.Attribute("Type").Value);
                        // The resolved type must have a constructor taking (parent, container,
                        // page), like this class.
                        gadgets[index] = (IGadget)Activator.CreateInstance(type, new object[] { this, this.GadgetContainer, this.GadgetPage });
                        ((BaseGadget)gadgets[index]).ParentGadgetEventId = btnElement.EventId;

                        // The text test covers the whole serialized Section, including attribute
                        // values and nested elements. For example, a Title of "Links" makes the
                        // section load at once instead of being deferred.
                        if (!elem.ToString().Contains("Expander") && !elem.ToString().Contains("Link"))
                        {
                            string title = elem.Attribute("Title") == null ? String.Empty : elem.Attribute("Title").Value;

                            urlLink = new GadgetLink();
                            urlLink.UrlGadget = gadgets[index];
                            urlLink.UrlContent = elem;
                            urlLink.UrlParams = this.GadgetParameters;
                            // A Section without a Title is stored under the empty-string key.
                            this.LinksDictionary.Add(title, urlLink);
                        }
                        else
                        {                           
                            // Immediate sections are loaded and invoked now, with the Section
                            // element passed as the sender.
                            gadgets[index].Load(elem, this.GadgetParameters);
                            gadgets[index].InvokeGadget(elem, this.GadgetParameters);
                        }


                        // Every section gadget, deferred or not, is added to ChildGadgets, to the
                        // panel collection and to JurisdictionChildGadgets.
                        this.ChildGadgets.Add(gadgets[index]);
                        gadgetPanels.Add((UIElement)gadgets[index]);
                        this.JurisdictionChildGadgets.Add(gadgets[index]);
                        index++;
                        // Tag is set to the same collection on each pass, so after the loop it
                        // holds the panels of all sections.
                        btnElement.Tag = gadgetPanels;

                        // A ShowLink value of "N" hides the button but keeps its space. Since this
                        // is set on each pass, the last Section's value wins.
                        btnElement.Visibility = (elem.Attribute("ShowLink") == null ? Visibility.Visible : ((elem.Attribute("ShowLink").Value == "N" ? Visibility.Hidden : Visibility.Visible)));
                    }
                }
            }
        }

        #region Event related to jurisdiction Handling

        /// <summary>
        /// This method handle events for getting click event buttons.
        /// </summary>
        /// <param name="gadgetNodes">An xml node</param>
        private void WireUpHandlersForJurisdictionGadget(XElement gadgetNodes)
        {
            try
            {
                // The gadget found by this node's Id is the event source. A missing Id throws, and
                // the exception is caught and logged below.
                IGadget gadget = this.FindGadget(gadgetNodes.Attribute("Id").Value);
                // Only Sections typed "Browser" are connected. A Section without a Type attribute
                // throws inside the query and ends the wiring.
                IEnumerable<XElement> nodes = from node in gadgetNodes.Descendants("Section")
                                              where node.Attribute("Type").Value == "Browser"
                                              select node;
                foreach (XElement node in nodes)
                {
                    if (node.Attribute("Id") != null)
                    {
                        IGadget jurisGadget = this.FindGadget(node.Attribute("Id").Value);
                        if (jurisGadget != null && gadget != null)
                        {
                            // Unsubscribing before subscribing keeps repeated wiring from adding
                            // duplicate handlers.
                            gadget.OnGadgetEventHandler -= jurisGadget.InvokeGadget;
                            gadget.OnGadgetEventHandler += jurisGadget.InvokeGadget;

                            // The cast requires the found gadget to be a BrowserGadget. A failure
                            // is caught outside the loop, so the remaining nodes are skipped.
                            BrowserGadget browserGadget = ((BrowserGadget)jurisGadget);
                            // Browser history changes are forwarded to the source's
                            // SetJurisdictionID only when the source is a ContentTypeGadget.
                            if (gadget is ContentTypeGadget)
                            {
                                ContentTypeGadget contGadget = (ContentTypeGadget)gadget;
                                browserGadget.OnBrowserHistoryChange -= contGadget.SetJurisdictionID;
                                browserGadget.OnBrowserHistoryChange += contGadget.SetJurisdictionID;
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
        /// This methods handle perticular gadget in browsergadget.
        /// </summary>
        /// <param name="gadget">An iGadget.</param>
        private void WireUpHandlersForJurisdictionGadget(IGadget gadget)
        {
            try
            {
                // Subscribes the given gadget to this gadget's event, and this gadget's
                // SetJurisdictionID to its history changes. Unsubscribing first avoids duplicates,
                // and a gadget that is not a BrowserGadget makes the cast fail, which is logged.
                this.OnGadgetEventHandler -= gadget.InvokeGadget;
                this.OnGadgetEventHandler += gadget.InvokeGadget;
                BrowserGadget browserGadget = ((BrowserGadget)gadget);
                browserGadget.OnBrowserHistoryChange -= SetJurisdictionID;
                browserGadget.OnBrowserHistoryChange += SetJurisdictionID;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// This event moves the reload query through the back and forward history
        /// </summary>
        /// <param name="browserEvent">The browser history event</param>
        [CLSCompliant(false)]
        public void SetJurisdictionID(BrowserHistoryEventArgs browserEvent)
        {
            try
            {
                // Only history events with FireEvent false move the query; all other events are
                // ignored.
                if (browserEvent != null && browserEvent.FireEvent == false)
                {
                    Action<object, EventArgs> onGadgetEventHandler = this.OnGadgetEventHandler;
                    this.OnGadgetEventHandler = null;
                    // Back pushes the current query onto the forward stack and pops the previous
                    // one. Forward does the reverse. For example, history [A] with current B: back
                    // gives forward [B] and current A; forward then gives history [A] and current
                    // B. An empty stack leaves the current query as it is.
                    if (browserEvent.WasBackButton)
                    {
                        this.reloadQueryFuture.Push(this._reloadQuery);
                        if (this.reloadQueryHistory.Count > 0)
                        {
                            this._reloadQuery = this.reloadQueryHistory.Pop();
                        }
                    }
                    else
                    {
                        this.reloadQueryHistory.Push(this._reloadQuery);
                        if (this.reloadQueryFuture.Count > 0)
                        {
                            this._reloadQuery = this.reloadQueryFuture.Pop();
                        }
                    }

                    this.OnGadgetEventHandler = onGadgetEventHandler;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// This method update eventargs and return jurisdiction Id.
        /// </summary>
        /// <param name="browserGadget">An browsergadget</param>
        /// <param name="browserGadgetArgs">An browsergadgetEventArgs</param>
        /// <returns>Reurn jurisdictionIds</returns>
        private JurisdictionGadgetEventArgs GetJurisdictionGadgetEventArgs(BrowserGadget browserGadget, BrowserGadgetEventArgs browserGadgetArgs)
        {
            StringBuilder jurisdictionIds = new StringBuilder();
            // In the CQRoll adaptation the jurisdiction id list stays empty.
            if (!TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.CQRoll))
            {
                // Only Federal or States adds an id. All jurisdictions and a single state both
                // leave the list empty.
                if (this.IsFederalSelected)
                {
                    jurisdictionIds.Append(JurisdictionCollection.Jurisdictions.Federal.Id);
                }
                else if (this.IsStatesSelected)
                {
                    jurisdictionIds.Append(JurisdictionCollection.Jurisdictions.States.Id);
                }
            }

            // End commas are trimmed and inner commas become "|jurisdiction:", so "a,b," becomes
            // "a|jurisdiction:b".
            string jurisdictionsIds = jurisdictionIds.ToString().Trim(new[] { ',' });
            jurisdictionsIds = jurisdictionsIds.Replace(",", @"|jurisdiction:");

            // When preference validation fails, this method returns null and the deferred gadget
            // is invoked with null.
            if (!PreferencesDialogHelper.Current.ExecuteValidateAndOpenForms(false))
                return null;

            JurisdictionGadgetEventArgs eventHandlerParameters = new JurisdictionGadgetEventArgs();
            eventHandlerParameters.SearchText = this.GadgetPage.SearchText;

            // Only gadgets with a ReloadUrl attribute get a reload URL. Their search text is
            // URL-encoded first, so "a b&c" becomes "a+b%26c".
            if (this.GadgetElement.Attribute("ReloadUrl") != null)
            {
                // URL encode the new search text to not break the query with user input.
                eventHandlerParameters.SearchText = HttpUtility.UrlEncode(eventHandlerParameters.SearchText);
                eventHandlerParameters.ReloadUrl = GetReloadUrl(eventHandlerParameters.SearchText, browserGadget, browserGadgetArgs, jurisdictionsIds);
            }
            return eventHandlerParameters;
        }

        /// <summary>
        /// This function returns the updated url of the aviailable gadget
        /// </summary>
        /// <param name="searchText">The user searched text</param>
        /// <param name="browserGadget">The current browser gadget</param>
        /// <param name="browserGadgetArgs">The arguments to be passed to the browser gadget</param>
        /// <param name="jurisdictionIds">The jurisdiction selected by the user</param>
        /// <returns>An updated URL</returns>
        private static string GetReloadUrl(string searchText, BrowserGadget browserGadget, BrowserGadgetEventArgs browserGadgetArgs, string jurisdictionIds)
        {
            try
            {
                // Returns the browser gadget's own Url attribute, or URL if Url is absent, as it
                // is. The search text, args and jurisdiction ids do not affect the result. With a
                // null browser or no such attribute the result is empty.
                string urlToReload = string.Empty;
                if (browserGadget != null)
                {
                    XElement node = browserGadget.GadgetElement;
                    if (node.Attribute("Url") != null)
                        urlToReload = node.Attribute("Url").Value;
                    else if (node.Attribute("URL") != null)
                        urlToReload = node.Attribute("URL").Value;
                }
                return urlToReload;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return string.Empty;
            }
        }

        #endregion

        /// <summary>
        /// This method handle events on reloading gadget.
        /// </summary>
        /// <param name="sender">An gadget</param>
        /// <param name="parameters">Gadget parameters</param>
        public override void InvokeGadget(object sender, object parameters)
        {
            try
            {
                // The header is updated first, then the refresh runs and invokes SelectedGadget,
                // and the base invocation runs last.
                this.UpdateGadgetHeader();
                this.RefreshButtonElementContents(parameters);
                base.InvokeGadget(sender, parameters);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// This method updates gadget header
        /// </summary>
        private void UpdateGadgetHeader()
        {
            try
            {
                // Acts only when the page's search text is "LpaSubtopic", compared
                // case-insensitively. "Contracts / Assignment / Notice" gives the header
                // "Assignment" and the tooltip "Contracts - Assignment - Notice". A title with
                // fewer than two segments throws, and the exception is logged.
                if (this.GadgetPage.SearchText.Equals("LpaSubtopic", StringComparison.OrdinalIgnoreCase))
                {
                    this.GadgetPage.HeaderText = GadgetElement.Attribute("SubTopicTitle").Value.Split(new string[] { " / " }, StringSplitOptions.RemoveEmptyEntries)[1];
                    this.GadgetPage.HeaderToolTip = GadgetElement.Attribute("SubTopicTitle").Value.Replace(" / ", " " + "-" + " ");
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// This method handle clicking event on RefreshButtonElementContents.
        /// </summary>
        /// <param name="parameters">An gadget parameters.</param>
        private void RefreshButtonElementContents(object parameters)
        {
            string selectedJurisdiction = string.Empty;
            // Cleared on every call, even when there are no subscribers and nothing else runs.
            JurisdictionIds = string.Empty;
            // Without subscribers to OnGadgetEventHandler, no jurisdiction update, refresh or
            // SelectedGadget call happens.
            if (OnGadgetEventHandler != null)
            {
                JurisdictionGadgetEventArgs eventHandlerParameters = new JurisdictionGadgetEventArgs();
                try
                {
                    if (!TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.CQRoll))
                    {
                        // When neither Federal nor States is selected, the selection is set to
                        // empty, and the ListViewSelectedItems getter then reports the
                        // all-jurisdiction title.
                        selectedJurisdiction = string.Empty; //otherwise it will add multiple-times.
                        if (this.IsFederalSelected)
                        {
                            selectedJurisdiction = JurisdictionCollection.Jurisdictions.Federal.Title;
                            JurisdictionIds = JurisdictionCollection.Jurisdictions.Federal.Id;
                        }
                        else if (this.IsStatesSelected)
                        {
                            selectedJurisdiction = JurisdictionCollection.Jurisdictions.States.Title;
                            JurisdictionIds = JurisdictionCollection.Jurisdictions.States.Id;
                        }

                        JurisdictionIds = JurisdictionIds.Trim(new[] { ',' });
                        JurisdictionIds = JurisdictionIds.Replace(",", @"|jurisdiction:");

                        this.ListViewSelectedItems = selectedJurisdiction;
                    }
                }
                catch (Exception ex)
                {
                    AddInTrace.WriteInfo(ex.Message);
                }

                SearchGadgetEventArgs searchGadgetParameters = parameters as SearchGadgetEventArgs;
                // A true bool requests a refresh. If preference validation fails, the method
                // returns before SelectedGadget is invoked. RefreshGadget uses whatever
                // _reloadQuery an earlier call or history move left behind.
                if (parameters is bool && (bool)parameters == true)
                {
                    if (!PreferencesDialogHelper.Current.ExecuteValidateAndOpenForms(false))
                        return;

                    eventHandlerParameters.SearchText = this.GadgetPage.SearchText;

                    if (this.GadgetElement.Attribute("ReloadUrl") != null)
                    {
                        // URL encode the new search text to not break the query with user input.
                        eventHandlerParameters.SearchText = HttpUtility.UrlEncode(eventHandlerParameters.SearchText);
                        this.RefreshGadget(eventHandlerParameters.SearchText);
                    }
                }
                else if (parameters is BrowserGadgetEventArgs)
                {
                    // Browser args reset the current query to the raw ReloadUrl template, or to
                    // empty if the attribute is absent.
                    this._reloadQuery = (string)this.GadgetElement.Attribute("ReloadUrl") ?? string.Empty;
                    eventHandlerParameters.SearchText = this.GadgetPage.SearchText;
                }
                else if (searchGadgetParameters != null)
                {
                    // Search args also reset the template, but take the search text from the args
                    // instead of the page.
                    this._reloadQuery = (string)this.GadgetElement.Attribute("ReloadUrl") ?? string.Empty;
                    eventHandlerParameters.SearchText = searchGadgetParameters.SearchText;
                }

                // Empty until RefreshGadget has built a query. Otherwise it is the last
                // substituted URL.
                eventHandlerParameters.ReloadUrl = this.urlToReload;
                // SelectedGadget is invoked only if something has assigned it; this class never
                // sets it.
                if (this.SelectedGadget != null)
                {
                    this.SelectedGadget.InvokeGadget(this, eventHandlerParameters);
                }
            }
        }

        /// <summary>
        /// This method reloads existing gadget by updated Jurisdiction value.
        /// </summary>
        /// <param name="searchText">An search given by user</param>
        private void RefreshGadget(string searchText)
        {
            try
            {
                // A blank or whitespace id list is replaced by an empty string.
                string jurisdictionIds = string.IsNullOrWhiteSpace(JurisdictionIds) ? String.Empty : JurisdictionIds;

                // This gadget's Id is used to find its matching Section in the refreshed XML.
                string sectionId = this.GadgetElement.Attribute("Id").Value;

                //Replace the reload query with jurisdictionIds.
                string replacedQuery = _reloadQuery.Replace("%RELOAD_JURISDICTION_ID%", jurisdictionIds);

                string contentType = string.Empty;
                string browserId = string.Empty;
                // Takes the path segment after "GetSearchResults/" up to "?", and the bid value.
                // For example, ".../GetSearchResults/forms-1?bid=ab-12" gives "forms-1" and
                // "ab-12". When a pattern is absent, its placeholder becomes empty.
                Match match = Regex.Match(this.GadgetPage.PageUrl, "GetSearchResults/([a-z0-9\\-]+)\\?", RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    contentType = match.Groups[1].Value;
                }
                match = Regex.Match(this.GadgetPage.PageUrl, "bid=([a-z0-9\\-]+)", RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    browserId = match.Groups[1].Value;
                }
                replacedQuery = replacedQuery.Replace("%RELOAD_CONTENT_TYPE%", contentType).Replace("%BROWSERID%", browserId);
                // A newly built query drops the forward history, the way a browser does.
                this.reloadQueryFuture.Clear();

                // Stored before the request, so it changes even if the refresh returns nothing.
                this.urlToReload = replacedQuery;
                // A null document ends the refresh without reloading anything.
                XDocument xml = this.GadgetContainer.Notifier.RefreshGadget(replacedQuery);
                if (xml == null)
                {
                    return;
                }

                IEnumerable<XElement> node = from sections in xml.Descendants("Section")
                                             where sections.Attribute("Id") != null && sections.Attribute("Id").Value == sectionId
                                             select sections;
                // The query result is never null. The first Section with the same Id is passed to
                // Reload.
                if (node != null && node.Count() > 0)
                {
                    this.Reload(node.First());
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
    }
}
