/*
 * Shows a row of link buttons, a content-type combo box and a jurisdiction popup, and displays in
 * its content panel the section gadget of whichever link is clicked. Load turns each Link element
 * into a button, and the first click on a button creates that link's section gadget. Later clicks
 * load the gadget, invoke it with jurisdiction arguments and show it. Changing the content type
 * hides the previous content-type button, shows the one at an offset index and clicks it.
 * Confirming a jurisdiction change queues RefreshButtonElementContents, which builds the
 * jurisdiction id string, may fetch new content through a URL template filled with placeholders,
 * and invokes the selected gadget. That template is kept in back and forward stacks that follow
 * the browser's history.
 */
namespace Telbeno.Lmo.Gadgets
{
    using Telbeno.Lmo.Common;
    using Telbeno.Lmo.Diagnostics.Service;
    using Telbeno.Lmo.Gadgets.Common;
    using Telbeno.Lmo.Helper;
    using Telbeno.Lmo.Logger;
    using Telbeno.Lmo.Preferences;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml.Linq;
    using System.ComponentModel;

    public partial class ContentTypeGadget : BaseGadget, INotifyPropertyChanged
    {
        /// <summary>
        /// Buttons in the order Load created them. Load adds each button here and to
        /// stkButtons.Children at the same moment, so cmbContentType_SelectionChanged can use one
        /// index for both lists.
        /// </summary>
        List<Button> m_lstButtons;
        /// <summary>
        /// Item that the last jurisdiction combo change removed, or null; UnloadControl clears it.
        /// </summary>
        object _lastSelecteditem;
        /// <summary>
        /// URL template holding the placeholders %RELOAD_JURISDICTION_ID%, %RELOAD_CONTENT_TYPE%
        /// and %BROWSERID%. While it is empty, cmbJurisdiction_SelectionChanged returns without
        /// doing anything.
        /// </summary>
        string _reloadQuery = "";
        /// <summary>
        /// "Buttons" takes the checked and unchecked styles from PageContainer.AppResources and
        /// "Links" takes them from this control's Resources; any other value leaves button styles
        /// untouched.
        /// </summary>
        string m_gadgetStyle = "Buttons";
        /// <summary>
        /// Load sets this to true just before its own click on the first button so that click is
        /// not logged; btnElement_Click always resets it to false at its end.
        /// </summary>
        bool m_IsFirstLinkClickedAsDefault = false;
        /// <summary>
        /// Index in stkButtons.Children of the content-type button now visible. A value of 0 is
        /// read as "not yet set" and is replaced by numberOfResults * 2 - 2 on the first
        /// content-type change.
        /// </summary>
        private int lastSelectedItemIndex;
        /// <summary>
        /// Offset of the content-type buttons within the button list, computed once in Load and
        /// read by cmbContentType_SelectionChanged.
        /// </summary>
        private int numberOfResults;

        public bool isAllJurisdictionSelected;
        public bool isJurisdictionSelected;
        public bool isFederalSelected;
        public bool isStateSelected;

        /// <summary>
        /// Earlier reload templates: Reload pushes the outgoing one, a browser Back pops one and a
        /// browser Forward pushes the current one.
        /// </summary>
        Stack<string> reloadQueryHistory = new Stack<string>();
        /// <summary>
        /// Reload templates left by a browser Back, popped again by Forward; RefreshGadget empties
        /// the stack, as a new navigation would.
        /// </summary>
        Stack<string> reloadQueryFuture = new Stack<string>();

        /// <summary>
        /// Snapshot of the jurisdiction choices taken when the popup opens, so that Cancel can put
        /// them back.
        /// </summary>
        private JurisdictionSelection _currentJurisdictionSelection;
        /// <summary>
        /// Last URL that RefreshGadget built and sent; RefreshButtonElementContents passes it on as
        /// ReloadUrl even when no refresh ran during that call.
        /// </summary>
        String urlToReload = String.Empty;

        /// <summary>
        /// Lazily created section gadgets, keyed by Section title; btnElement_Click looks them up
        /// by the button's Name, or by its Content when Name is empty.
        /// </summary>
        Dictionary<string, GadgetLink> LinksDictionary = new Dictionary<string, GadgetLink>();

        /// <summary>
        /// Selected jurisdiction ids joined with "|jurisdiction:", filled by
        /// RefreshButtonElementContents and put into the reload URL by RefreshGadget.
        /// </summary>
        public string JurisdictionIds = string.Empty;
        /// <summary>
        /// True only when the default jurisdiction matched one of the individual states in
        /// InitJurisdictionGadget.
        /// </summary>
        public bool isSelected = true;

        /// <summary>
        /// Child gadgets' InvokeGadget methods subscribe here, through
        /// WireUpHandlersForJurisdictionGadget, and RefreshButtonElementContents does nothing while
        /// it has no subscribers.
        /// </summary>
        public override event Action<object, EventArgs> OnGadgetEventHandler;

        /// <summary>
        /// this is the link gadget struct data
        /// </summary>
        private class GadgetLink
        {
            #region Data Members
            /// <summary>
            /// A link's section gadget, the Section element it is loaded from and the parameters
            /// passed with that load.
            /// </summary>
            private IGadget urlGadget;
            private XElement urlContent;
            private object urlParams;
            /// <summary>
            /// While false, each click on the link reloads and re-invokes its gadget instead of
            /// just showing it again.
            /// </summary>
            private bool searchDone;
            #endregion
            public IGadget UrlGadget
            {
                get
                {
                    return this.urlGadget;
                }

                set
                {
                    this.urlGadget = value;
                }
            }

            public XElement UrlContent
            {
                get
                {
                    return this.urlContent;
                }

                set
                {
                    this.urlContent = value;
                }
            }

            public object UrlParams
            {
                get
                {
                    return this.urlParams;
                }

                set
                {
                    this.urlParams = value;
                }
            }

            public bool SearchDone
            {
                get
                {
                    return this.searchDone;
                }

                set
                {
                    this.searchDone = value;
                }
            }
        }

        /// <summary>Constructor. 
        /// </summary>
        public ContentTypeGadget(
                                     object parentGadget, 
                                     PageContainer gadgetContainer,
                                     PageControl gadgetPage
                                 ) : base(parentGadget, gadgetContainer, gadgetPage)
        { 
            // Must run first: SetBorder and InitJurisdictionGadget both touch elements declared in
            // the XAML.
            InitializeComponent();
            SetBorder(parentGadget);
            // the default content type is shown, not picked: its link is chosen when the gadget is loaded
            cmbContentType.SelectionChanged -= cmbContentType_SelectionChanged;
            InitJurisdictionGadget();
            // Attached again only after the default has been set, so every later change made by
            // the user runs the handler.
            cmbContentType.SelectionChanged += cmbContentType_SelectionChanged;
        }

        /// <summary>
        /// Function to set border for the Jurisdiction gadget
        /// </summary>
        /// <param name="parentGadget">Parent gadget</param>
        private void SetBorder(object parentGadget)
        {

            try
            {

                // Inside an expander the buttons panel gets only a bottom line and the content
                // shadow gets a 3-unit top edge; elsewhere the XAML thicknesses stay.
                if (parentGadget is ExpanderGadget )
                {
                    JurisdictionButtonsPanelBorder.BorderThickness = new Thickness(0, 0, 0, 1);
                    JurisdictionContentPanelShadowBorder.BorderThickness = new Thickness(0, 3, 0, 0);
                }
            }
             
            catch(Exception ex)
            { AddInTrace.WriteException(ex); }
            

        }

        /// <summary>
        /// initializes the gadget.
        /// </summary>
        private void InitJurisdictionGadget()
        {
            try
            {
                m_lstButtons = new List<Button>();

                // Takes every contenttype element anywhere under the configuration root, in
                // document order. The combo index therefore follows this order, and
                // cmbContentType_SelectionChanged turns that index into a button position.
                List<XElement> contentTypeElements = Preferences.Current.ConfigDocument.Element("configuration").Descendants("contenttype").ToList<XElement>();
                cmbContentType.ItemsSource = contentTypeElements;

                // XElement compares by reference, so the default is selected only when it is one
                // of the very elements listed above.
                cmbContentType.SelectedItem = Preferences.Current.DefaultContentType.ContentTypeElement;
                cmbContentType.HorizontalAlignment = HorizontalAlignment.Left;
                int jurisdictionIndex = 0;
                bool matchFound = false;

                // The states list becomes the popup's list; the loop below selects the first state
                // whose Id occurs anywhere in the default jurisdiction's first attribute value,
                // since the test is a substring test.
                listView1.ItemsSource = JurisdictionCollection.Jurisdictions.States.Jurisdictions;
                for (jurisdictionIndex = 0; jurisdictionIndex < JurisdictionCollection.Jurisdictions.States.Jurisdictions.Count; jurisdictionIndex++)
                {
                    if (Preferences.Current.DefaultJurisdiction.JurisdictionElement.FirstAttribute.Value.Contains(JurisdictionCollection.Jurisdictions.States.Jurisdictions[jurisdictionIndex].Id))
                    {
                        matchFound = true;
                        listView1.SelectedIndex = jurisdictionIndex;
                        break;
                    }
                }
                // Four outcomes in turn: a single state, the federal group, the states group, and
                // any other title, which falls back to all jurisdictions. Each outcome sets the
                // three group flags so that at most one of them is true.
                if (matchFound)
                {
                    IsAllJurisdictionSelected = false;
                    IsFederalSelected = false;
                    IsStatesSelected = false;
                    isSelected = true;
                    this.listViewSelectedItems = Preferences.Current.DefaultJurisdiction.JurisdictionElement.Attribute("title").Value;
                }
                else if (Preferences.Current.DefaultJurisdiction.JurisdictionElement.Attribute("title").Value.Equals("U.S. Federal"))
                {
                    this.listViewSelectedItems = JurisdictionCollection.Jurisdictions.Federal.Title;
                    IsAllJurisdictionSelected = false;
                    IsStatesSelected = false;
                    isSelected = false;
                    IsFederalSelected = true;
                }
                else if (Preferences.Current.DefaultJurisdiction.JurisdictionElement.Attribute("title").Value.Equals("States (& Territories)"))
                {
                    this.listViewSelectedItems = JurisdictionCollection.Jurisdictions.States.Title;
                    IsAllJurisdictionSelected = false;
                    isSelected = false;
                    IsFederalSelected = false;
                    IsStatesSelected = true;
                }
                else {
                    this.listViewSelectedItems = JurisdictionCollection.Jurisdictions.AllJurisdiction.Title;
                    IsAllJurisdictionSelected = true;
                    isSelected = false;
                    IsFederalSelected = false;
                    IsStatesSelected = false;
                }
                // The selected-items text above is written to the field, which raises no change
                // notification. Setting DataContext last makes the bindings read every value set
                // here.
                this.DataContext = this;
                
            }
            catch (Exception ex)
            {
                // A failure part way through is only logged, so the constructor goes on with
                // whatever was set up before it.
                AddInTrace.WriteException(ex);
            }
        }
        /// <summary>
        /// Empty handler.
        /// </summary>
        /// <param name="parameters"></param>
        public override void InvokeGadget(object sender, object parameters)
        { //nothing needs to be written here...
        }

        /// <summary>
        /// Replaced with a new collection on every Load. LoadLinkButtons and btnElement_Click add
        /// gadgets to it, and button1_Click resets their visited state.
        /// </summary>
        public System.Collections.ObjectModel.Collection<IGadget> JurisdictionChildGadgets { get; set; }

        /// <summary>
        /// Gadget shown by the last button click, found from the button's Tag;
        /// RefreshButtonElementContents invokes it.
        /// </summary>
        public IGadget SelectedGadget { get; set; }

        /// <summary>
        /// How the search of the link shown was asked for: "tabclick" when its button was clicked
        /// </summary>
        public string SearchOption { get; set; }

        /// <summary>
        /// The buttons of the gadget's links
        /// </summary>
        public List<Button> LstButtons
        {
            get { return m_lstButtons; }
        }

        /// <summary>
        /// Parameters of the last Load, handed to every section gadget created afterwards as its
        /// UrlParams.
        /// </summary>
        public object GadgetParameters { get; set; }

        /// <summary>
        /// Loads the gadget
        /// </summary>
        /// <param name="gadgetNode"></param>
        public override void Load(XElement gadgetNode, object parameters)
        {
            try
            {
                // The base load runs first; RefreshButtonElementContents and
                // GetJurisdictionGadgetEventArgs later read GadgetElement.
                base.Load(gadgetNode, parameters);
                GadgetParameters = parameters;
                // ReloadUrl is optional; without it _reloadQuery keeps its current value, which is
                // empty on a first load.
                if (gadgetNode.Attribute("ReloadUrl") != null)
                {
                    _reloadQuery = gadgetNode.Attribute("ReloadUrl").Value;
                }
                JurisdictionChildGadgets = new System.Collections.ObjectModel.Collection<IGadget>();
                // Each Link element becomes a button tagged with that element. Its section gadget
                // is not built yet: btnElement_Click calls LoadLinkButtons when the Tag is still
                // an XElement.
                foreach (XElement linkNode in gadgetNode.Elements("Link"))
                {
                    LinkButton btnElement = ButtonElement(linkNode);
                    btnElement.Tag = linkNode;
                    stkButtons.Children.Add(btnElement);
                    m_lstButtons.Add(btnElement);
                }
                // the links before those of the content types, less the one (two with the firm's search) that the choice of a content type adds
                numberOfResults = m_lstButtons.Count - cmbContentType.Items.Count - (Preferences.Current.LocalLsaState == LSAState.Enable ? 2 : 1);
                // Every button starts unchecked, so only the first button ends up checked after
                // the default click below.
                ResetButtonStyles();
                // With no links nothing is clicked, and SelectedGadget and the content panel stay
                // as they were.
                if (m_lstButtons.Count > 0)
                {
                    m_IsFirstLinkClickedAsDefault = true;
                    btnElement_Click(m_lstButtons[0], new RoutedEventArgs());
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        #region Events

        /// <summary>Load the button elements. 
        /// </summary>
        private void LoadLinkButtons(XElement btnElementNode,LinkButton btnElement)
        {
            GadgetLink gadgetLink = null;
            // Only the first Section child is used; a link without one never gets a gadget.
            XElement sectionNode = btnElementNode.Element("Section");
            if (sectionNode != null)
            {
                // The gadget type comes from the Type attribute through GetTypeName and is built
                // with this gadget as its parent.
                IGadget gadget = (IGadget)Activator.CreateInstance(GetTypeName(sectionNode.Attribute("Type").Value), new object[] { this, GadgetContainer, GadgetPage });
                string title = sectionNode.Attribute("Title") == null ? "" : sectionNode.Attribute("Title").Value;
                gadgetLink = new GadgetLink();
                gadgetLink.UrlGadget = gadget;
                gadgetLink.UrlContent = sectionNode;
                gadgetLink.UrlParams = this.GadgetParameters;
                // A missing Title gives an empty string, which is not a single space, so that link
                // is still registered under an empty key.
                if (!title.Equals(" ")) //if empty draw a blank link. created for CLAUSE AND CONTRACT TAB
                {
                    if (this.LinksDictionary != null)
                    {
                        // A second link with the same title replaces the earlier entry, so the
                        // later link's gadget wins.
                        if (!this.LinksDictionary.ContainsKey(title))
                        {
                            this.LinksDictionary.Add(title, gadgetLink);
                        }
                        else
                        {
                            this.LinksDictionary[title] = gadgetLink;
                        }
                    }
                    // Name accepts only a valid identifier, so a title with spaces makes the
                    // assignment throw. The title then goes to Content, which is where
                    // btnElement_Click looks when Name is empty.
                    try
                    {
                        btnElement.Name = title;
                    }
                    catch
                    {
                        btnElement.Content = title;
                    }
                    
                }
                // Recorded in both child collections, so either one can drive Reload.
                this.ChildGadgets.Add(gadget);
                this.JurisdictionChildGadgets.Add(gadget);
                // Replacing the XElement tag with the gadget means later clicks skip
                // LoadLinkButtons, so each button builds its gadget once.
                btnElement.Tag = gadget;
                // The overload subscribes the gadget to OnGadgetEventHandler before it casts to
                // BrowserGadget. A gadget of another type is therefore still subscribed, and the
                // failed cast is only logged.
                WireUpHandlersForJurisdictionGadget(gadget);
                try
                {
                    // ShowLink="N" hides the button but, being Hidden rather than Collapsed, keeps
                    // its space in the row.
                    btnElement.Visibility = sectionNode.Attribute("ShowLink") != null && sectionNode.Attribute("ShowLink").Value == "N" ? Visibility.Hidden : Visibility.Visible;
                }
                catch(Exception ex)
                {
                    AddInTrace.WriteInfo(ex.Message);
                }
                ((BaseGadget)gadget).ParentGadgetEventId = btnElement.EventId;
            }
        }

        /// <summary>
        /// once all the button elements are set. set the event handlers for the selected gadgets.
        /// </summary>
        private void WireUpHandlersForJurisdictionGadget(XElement gadgetNodes)
        {
            try
            {

                // The gadget with this node's Id is treated below as a ContentTypeGadget, and
                // every descendant Section of type Browser is bound to it.
                IGadget gadget = FindGadget(gadgetNodes.Attribute("Id").Value);

                List<XElement> sectionNodes = gadgetNodes.Descendants("Section")
                                                .Where(node => node.Attribute("Type").Value == "Browser").ToList();

                foreach (XElement sectionNode in sectionNodes)
                {
                    IGadget browserGadget = FindGadget(sectionNode.Attribute("Id").Value);

                    if (browserGadget != null && gadget != null)
                    {
                        // Removing before adding keeps exactly one subscription per pair, however
                        // many times this runs.
                        gadget.OnGadgetEventHandler -= browserGadget.InvokeGadget;
                        gadget.OnGadgetEventHandler += browserGadget.InvokeGadget;

                        ((BrowserGadget)browserGadget).OnBrowserHistoryChange -= ((ContentTypeGadget)gadget).SetJurisdictionID;
                        ((BrowserGadget)browserGadget).OnBrowserHistoryChange += ((ContentTypeGadget)gadget).SetJurisdictionID;
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Event handler to set the event handlers for  the browser page
        /// </summary>
        /// <param name="gadget"></param>
        private void WireUpHandlersForJurisdictionGadget(IGadget gadget)
        {
            try
            {
                // Same remove-then-add step, so a gadget wired again is not invoked twice per
                // event.
                this.OnGadgetEventHandler -= gadget.InvokeGadget;
                this.OnGadgetEventHandler += gadget.InvokeGadget;
                ((BrowserGadget)gadget).OnBrowserHistoryChange -= SetJurisdictionID;
                ((BrowserGadget)gadget).OnBrowserHistoryChange += SetJurisdictionID;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// button element to invoke the attached gadget.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void btnElement_Click(object sender, RoutedEventArgs e)
        {
            // All buttons are set back to unchecked before the sender alone is checked.
            ResetButtonStyles();

            if (m_gadgetStyle == "Buttons")
            {
                ((Button)sender).Style = (Style)PageContainer.AppResources["CheckedButtonStyle"];
            }
            else if (m_gadgetStyle == "Links")
            {
                ((Button)sender).Style = (Style)Resources["CheckedLinkButtonStyle"];
            }

            // The sender must be a LinkButton; its EventId and ParentGadgetEventId are read
            // further down.
            LinkButton linkButton = (LinkButton)sender;
            // Cleared first, so the panel only ever holds the gadget of the clicked link.
            JurisdictionContentPanel.Children.Clear();
            // On the first click the Tag is still the Link element; LoadLinkButtons swaps it for
            // the new gadget, which the next line reads.
            XElement linkButtonsNode = linkButton.Tag as XElement;
            if (linkButtonsNode != null)
            {
                LoadLinkButtons(linkButtonsNode, linkButton);
            }

            UIElement element = (UIElement)((Button)sender).Tag;
            SelectedGadget = element as IGadget;

            // Placeholder, overwritten when the registered gadget is reloaded below.
            UIElement currentElement = new UIElement();

            // Same key order as LoadLinkButtons uses: Name, then Content when setting Name failed.
            string elementName = ((Button)sender).Name;
            if (elementName.Equals(string.Empty))
                elementName = (string)((Button)sender).Content;
            
            if (element != null)
            {
                // A registered link whose search is not done gets its visited flag cleared, is
                // loaded from its Section and is invoked with the current jurisdiction arguments.
                // It is also added to the child collections again on each such click.
                if (this.LinksDictionary.ContainsKey(elementName))
                {
                    if (this.LinksDictionary[elementName].SearchDone.Equals(false))
                    {
                        if (this.LinksDictionary[elementName].UrlGadget.GetType() == typeof(BrowserGadget))
                        {
                            ((BrowserGadget)this.LinksDictionary[elementName].UrlGadget).IsVisited = false;
                        }
                        else if(this.LinksDictionary[elementName].UrlGadget.GetType() == typeof(LsaSearchGadget))
                        {
                            ((LsaSearchGadget)this.LinksDictionary[elementName].UrlGadget).IsVisited = false;
                        }

                        this.LinksDictionary[elementName].UrlGadget.Load(this.LinksDictionary[elementName].UrlContent, this.LinksDictionary[elementName].UrlParams);
                        // Returns null when preferences validation fails, and the gadget is then
                        // invoked with null. An LsaSearchGadget gives a null BrowserGadget here;
                        // with a ReloadUrl attribute, GetReloadUrl then logs the failure and
                        // yields an empty URL.
                        JurisdictionGadgetEventArgs sendParams = GetJurisdictionGadgetEventArgs(this.LinksDictionary[elementName].UrlGadget as BrowserGadget, this.LinksDictionary[elementName].UrlParams as BrowserGadgetEventArgs);
                        this.LinksDictionary[elementName].UrlGadget.InvokeGadget(this, sendParams);

                        this.ChildGadgets.Add(this.LinksDictionary[elementName].UrlGadget);
                        if (this.JurisdictionChildGadgets != null)
                        {
                            this.JurisdictionChildGadgets.Add(this.LinksDictionary[elementName].UrlGadget);
                        }
                        currentElement = (UIElement)this.LinksDictionary[elementName].UrlGadget;
                        JurisdictionContentPanel.Children.Add(currentElement);
                    }
                    else
                    {
                        // A link whose search is done shows its existing gadget without reloading
                        // it.
                        JurisdictionContentPanel.Children.Add(element);
                    }
                }
                else
                {
                    // A gadget with no dictionary entry, such as one from a blank-titled link, is
                    // shown as it is.
                    JurisdictionContentPanel.Children.Add(element);
                }
            }

            //EventHandler tab CLick as parent gadgetID  
            Guid childGadgetEvent = linkButton.EventId;
            // Buttons with a blank title were given their parent's id as EventId in ButtonElement,
            // so for them the branch below is skipped.
            Guid parentgadgetEventId = linkButton.ParentGadgetEventId;
            string stTabContent = (string)((Button)sender).Content; 
            // temporary fix to check and change the name of activesuite tab to legal precients as this is used in case of LR also
            if (stTabContent == Preferences.Current.CategoryName)
            {
                stTabContent = "My Firm";
            }
            // temporary fix ends

            if (!childGadgetEvent.ToString().Equals(parentgadgetEventId.ToString()))
            {
                // ContentText gets the button's label. The changes to stTabContent below affect
                // only the logged name.
                this.ContentText = stTabContent;
                Guid activedocId = Guid.Empty;
                // A document id is used only when the notifier has document properties with a
                // non-empty id.
                if (GadgetContainer.Notifier.DocProperties != null)
                {
                    if (GadgetContainer.Notifier.DocProperties.DocumentId != Guid.Empty)
                    {
                        activedocId = GadgetContainer.Notifier.DocProperties.DocumentId;
                    }
                }
                if (activedocId != Guid.Empty)
                {
                    String stCurrentOperation = GadgetContainer.Notifier.DocProperties.CurrentOperation;
                    // The first attribute of the page's gadget element picks one of four fixed log
                    // names; other values keep the button label.
                    String stGadgetPageElement = GadgetPage.GadgetElement.FirstAttribute.Value;

                    // A blank label is logged as the document's current operation.
                    if (stTabContent.Trim().Equals(string.Empty))
                    {
                        stTabContent = stCurrentOperation.ToString();
                    }
                    else if (stGadgetPageElement.Equals("4") || stGadgetPageElement.Equals("3") || stGadgetPageElement.Equals("ClausesContracts") || stGadgetPageElement.Equals("SamplesForms"))
                    {
                        switch (stGadgetPageElement)
                        {
                            case "4":
                                stTabContent = "BMP";
                                break;
                            case "3":
                                stTabContent = "Cases";
                                break;
                            case "ClausesContracts":
                                stTabContent = "Clause and Contracts";
                                break;
                            case "SamplesForms":
                                stTabContent = "Samples and Forms";
                                break;
                        }
                    }
                }
            }
            // Logs the tab click unless this click is the default one made by Load.
            if (!m_IsFirstLinkClickedAsDefault)
            {
                GadgetHelper.InstrumentGadgetLog(InstrumentationFunctionality.Normal.ToString() + "Tab", stTabContent, this.GadgetContainer);
            }
            m_IsFirstLinkClickedAsDefault = false;
        }

        /// <summary>
        /// event call when cbox selection is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// 
        private void cmbContentType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Worked example with 10 buttons, 4 content types and the LSA state off:
                // numberOfResults = 10 - 4 - 1 = 5. On the first change, index 0 is replaced by 5
                // * 2 - 2 = 8. Picking index 1 gives 1 + 5 + 1 = 7, so button 8 is collapsed,
                // button 7 is shown and button 7 is clicked.
                int selectedValue = cmbContentType.SelectedIndex;
                int comboBoxItemCount = cmbContentType.Items.Count - 1;

                if (lastSelectedItemIndex == 0)
                {
                    lastSelectedItemIndex = numberOfResults * 2 - 2;
                }
                int op = 0;
                op = cmbContentType.SelectedIndex;
                // The offset is one larger when the LSA state is enabled, matching the extra slot
                // subtracted in Load.
                if (Preferences.Current.LocalLsaState == LSAState.Enable)
                {
                    op = op + numberOfResults + 2;
                }
                else
                {
                    op = op + numberOfResults + 1;
                }

                // An index outside stkButtons.Children throws; the catch below logs the error,
                // shows a message and reports it.
                stkButtons.Children[lastSelectedItemIndex].Visibility = System.Windows.Visibility.Collapsed;

             
                stkButtons.Children[op].Visibility = System.Windows.Visibility.Visible;

                // Remembered so that the next change can collapse this button.
                lastSelectedItemIndex = op;

                if (Preferences.Current.LocalLsaState == LSAState.Enable)
                {
                    // Same position as op above, clicked through the list that was filled
                    // alongside stkButtons.
                    btnElement_Click(m_lstButtons[cmbContentType.SelectedIndex + numberOfResults + 2], new RoutedEventArgs());
                }
                else
                {
                    btnElement_Click(m_lstButtons[cmbContentType.SelectedIndex + numberOfResults + 1], new RoutedEventArgs());
                }
            }
            catch (Exception ex)
            {
                // Failures are logged, shown to the user and sent to error instrumentation as a
                // content-type error.
                AddInTrace.WriteException(ex);
                MessageBox.Show(CommonFunctions.GetFromResource("ContentTypeError"), CommonFunctions.GetFromResource("TelbenoAlvefenCaption"), MessageBoxButton.OK, MessageBoxImage.Error);
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.ContentType.ToString(), ex.Message, ex.StackTrace, OfficeAppType.Invalid.ToString()));
            }
        }

        /// <summary>
        /// event call when cbox selection is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param> 
        private void cmbJurisdiction_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Without a reload template a jurisdiction change has nothing to refresh.
                if (string.IsNullOrEmpty(_reloadQuery))
                {
                    return;
                }

                _lastSelecteditem = e.RemovedItems.Count != 0 ? e.RemovedItems[0] : null;
                const bool reloadContent = true;
                Telbeno.Lmo.Common.RefreshButtonElementContents refreshButtonElementContents = new Telbeno.Lmo.Common.RefreshButtonElementContents(RefreshButtonElementContents);
                // Queued on the dispatcher so the refresh runs after the selection change has
                // finished; true asks it to reload content.
                Dispatcher.BeginInvoke(refreshButtonElementContents, reloadContent);
                // Only a change that replaced an item is logged, so a first selection is not.
                if (e.RemovedItems.Count != 0)
                {
                    String o = null;
                    GadgetHelper.InstrumentGadgetLog(InstrumentationFunctionality.Jurisdiction.ToString(), o, this.GadgetContainer);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                MessageBox.Show(CommonFunctions.GetFromResource("JurisdictionError"), CommonFunctions.GetFromResource("TelbenoAlvefenCaption"), MessageBoxButton.OK, MessageBoxImage.Error);
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.Jurisdiction.ToString(), ex.Message, ex.StackTrace, OfficeAppType.Invalid.ToString()));
            }
        }

        #endregion Events

        private void ResetButtonStyles()
        {
            try
            {
                // Each button takes the unchecked style that matches m_gadgetStyle.
                foreach (Button button in m_lstButtons)
                {
                    if (m_gadgetStyle == "Buttons")
                    {
                        button.Style = (Style)PageContainer.AppResources["UncheckedButtonStyle"];
                    }
                    else if (m_gadgetStyle == "Links")
                    {
                        button.Style = (Style)Resources["UncheckedLinkButtonStyle"];
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// get the buton element as per the xelement node.
        /// </summary>
        /// <param name="btnElementNode"></param>
        /// <returns></returns>
        private LinkButton ButtonElement(XElement btnElementNode)
        {
            // A missing Name or Title attribute becomes an empty string.
            string name = btnElementNode.Attribute("Name") == null ? "" : btnElementNode.Attribute("Name").Value;
            string title = btnElementNode.Attribute("Title") == null ? "" : btnElementNode.Attribute("Title").Value;

            LinkButton btnElement = new LinkButton();
            // Name is set without a guard here. An invalid identifier throws, and the exception
            // reaches the catch in Load, which stops the remaining links being built.
            btnElement.Name = name;
            btnElement.Content = title;
            btnElement.Focusable = false;
            btnElement.Cursor = System.Windows.Input.Cursors.Hand;
            btnElement.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            // A blank or whitespace title shares its parent's event id, which makes
            // btnElement_Click skip the ContentText and log-name step for that button.
            if (String.IsNullOrEmpty(title) || String.IsNullOrEmpty(title.Trim()))
            {
                btnElement.EventId =  ParentGadgetEventId;
                btnElement.ParentGadgetEventId = ParentGadgetEventId;
            }
            else
            {
                // Every titled button gets its own new id, so its clicks are treated as its own
                // tab events.
                btnElement.EventId = Guid.NewGuid();
                btnElement.ParentGadgetEventId =  ParentGadgetEventId;
                
            }
            // Every created button is wired to the same click handler, which tells them apart by
            // sender.
            btnElement.Click += btnElement_Click;
            return btnElement;
        }

        /// <summary>
        /// set the button content as per the link requirement. this used to called during this lIFE cycle for this gadget
        /// </summary>
        /// <param name="parameters"></param>
        private void RefreshButtonElementContents(object parameters)
        {
            string areaOfLaw = string.Empty;
    
            // Nothing at all happens, not even the id rebuild, while no child gadget has
            // subscribed.
            if (OnGadgetEventHandler != null)
            {
                JurisdictionGadgetEventArgs gadgetArgs = new JurisdictionGadgetEventArgs();

                try
                {
                    areaOfLaw = string.Empty;
                    JurisdictionIds = string.Empty;
                    
                    // The federal and states groups send the group's own title and id; otherwise
                    // each item selected in the list adds its title and id.
                    if(IsFederalSelected)
                    {
                        areaOfLaw = JurisdictionCollection.Jurisdictions.Federal.Title;
                        JurisdictionIds = JurisdictionCollection.Jurisdictions.Federal.Id;
                    }
                    else if (IsStatesSelected)
                    {
                        areaOfLaw = JurisdictionCollection.Jurisdictions.States.Title;
                        JurisdictionIds = JurisdictionCollection.Jurisdictions.States.Id;
                    }
                    else
                    {
                        foreach (Jurisdiction item in listView1.SelectedItems)
                        {
                            areaOfLaw += item.Title + ", ";
                            JurisdictionIds += item.Id + ",";
                        }
                    }
                    // Example: items with ids a and b give "a,b," which becomes "a,b" after the
                    // trim and "a|jurisdiction:b" after the replace.
                    JurisdictionIds = JurisdictionIds.Trim(',');
                    JurisdictionIds = JurisdictionIds.Replace(",", "|jurisdiction:");
                    // The titles end in ", ", which the ListViewSelectedItems getter trims when
                    // read.
                    ListViewSelectedItems = areaOfLaw;
                }
                catch (Exception ex)
                {
                    // A failure in building the ids is logged, and the call goes on with whatever
                    // was built.
                    AddInTrace.WriteInfo(ex.Message);
                }
                
                // true comes from the popup's OK button or the jurisdiction combo; it validates
                // preferences and refreshes content through the reload template.
                if (parameters is bool && (bool)parameters)
                {
                    // A failed validation stops here, so the selected gadget is not invoked.
                    if (!PreferencesDialogHelper.Current.ExecuteValidateAndOpenForms(false))
                    {
                        return;
                    }

                    gadgetArgs.SearchText = GadgetPage.SearchText;
                    // The refresh runs only when the gadget element has a ReloadUrl attribute; the
                    // search text is URL-encoded first.
                    if (GadgetElement.Attribute("ReloadUrl") != null)
                    {
                        gadgetArgs.SearchText = HttpUtility.UrlEncode(gadgetArgs.SearchText);
                        RefreshGadget(gadgetArgs.SearchText);
                    }
                }

                else if (parameters is BrowserGadgetEventArgs)
                {
                    // Browser and search arguments reset the template from the element, which
                    // drops the current place in the history stacks.
                    _reloadQuery = GadgetElement.Attribute("ReloadUrl").Value;
                    gadgetArgs.SearchText = GadgetPage.SearchText;
                }
                else if (parameters is SearchGadgetEventArgs)
                {
                    _reloadQuery = GadgetElement.Attribute("ReloadUrl").Value;
                    gadgetArgs.SearchText = ((SearchGadgetEventArgs)parameters).SearchText;
                }

                // Whatever RefreshGadget last built, possibly from an earlier call.
                gadgetArgs.ReloadUrl = urlToReload;

                // Every branch that does not return early ends by invoking the shown gadget.
                if (SelectedGadget != null)
                {
                    SelectedGadget.InvokeGadget(this, gadgetArgs);
                }
            }
        }

        /// <summary>
        /// Builds arguments from the current selection in the same way as
        /// RefreshButtonElementContents, but leaves JurisdictionIds and the selected-items text
        /// unchanged.
        /// </summary>
        private JurisdictionGadgetEventArgs GetJurisdictionGadgetEventArgs(BrowserGadget browserGadget, BrowserGadgetEventArgs browserGadgetArgs)
        {
            StringBuilder areaOfLaw = new StringBuilder();
            StringBuilder jurisdictionIds = new StringBuilder();

            if (IsFederalSelected)
            {
                areaOfLaw.Append(JurisdictionCollection.Jurisdictions.Federal.Title);
                jurisdictionIds.Append(JurisdictionCollection.Jurisdictions.Federal.Id);
            }
            else if (IsStatesSelected)
            {
                areaOfLaw.Append(JurisdictionCollection.Jurisdictions.States.Title);
                jurisdictionIds.Append(JurisdictionCollection.Jurisdictions.States.Id);
            }
            else
            {
                foreach (Jurisdiction item in listView1.SelectedItems)
                {
                    areaOfLaw.AppendFormat("{0}, ", item.Title);
                    jurisdictionIds.AppendFormat("{0},", item.Id);
                }
            }
            
            // Trailing commas are removed before the commas are replaced, so no empty id is left
            // at the end.
            string jurisdictionId = jurisdictionIds.ToString().Trim(',');
            
            jurisdictionId = jurisdictionId.Replace(",", "|jurisdiction:");

            // Returns null when preferences validation fails; btnElement_Click passes that null
            // on.
            if (!PreferencesDialogHelper.Current.ExecuteValidateAndOpenForms(false))
            {
                return null;
            }

            JurisdictionGadgetEventArgs gadgetArgs = new JurisdictionGadgetEventArgs();

            gadgetArgs.SearchText = GadgetPage.SearchText;
            // Without a ReloadUrl attribute the arguments carry only the search text.
            if (GadgetElement.Attribute("ReloadUrl") != null)
            {
                gadgetArgs.SearchText = HttpUtility.UrlEncode(gadgetArgs.SearchText);
                gadgetArgs.ReloadUrl = GetReloadUrl(gadgetArgs.SearchText, browserGadget, browserGadgetArgs, jurisdictionId);
            }

            return gadgetArgs;
        }

        /// <summary>
        /// Moves the reload query along its history when the browser goes back or forward.
        /// </summary>
        /// <param name="browserEvent">Browser event arguement</param>
        [CLSCompliant(false)]
        public void SetJurisdictionID(BrowserHistoryEventArgs browserEvent)
        {
            try
            {
                // Only history moves that are not to fire events shift the template; others leave
                // it as it is.
                if (!browserEvent.FireEvent)
                {
                    // The handler is taken off while the stacks change and put back afterwards.
                    Action<object, EventArgs> savedHandler = OnGadgetEventHandler;
                    OnGadgetEventHandler = null;
                    // Back pushes the current template onto the forward stack and pops the
                    // previous one; Forward does the reverse. With history [A] and current B, Back
                    // gives current A and forward [B]. An empty stack still takes the push but
                    // leaves the template as it was.
                    if (browserEvent.WasBackButton)
                    {
                        reloadQueryFuture.Push(_reloadQuery);
                        if (reloadQueryHistory.Count > 0)
                        {
                            _reloadQuery = reloadQueryHistory.Pop();
                        }
                    }
                    else
                    {
                        reloadQueryHistory.Push(_reloadQuery);
                        if (reloadQueryFuture.Count > 0)
                        {
                            _reloadQuery = reloadQueryFuture.Pop();
                        }
                    }
                    OnGadgetEventHandler = savedHandler;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        public override void Reload(XElement newNode)
        {
            try
            {
                // Base reload first, so GadgetElement below is the new node.
                base.Reload(newNode);
                // The outgoing template is pushed only when it is non-empty, so the history never
                // holds an empty template.
                if (!string.IsNullOrEmpty(_reloadQuery))
                {
                    reloadQueryHistory.Push(_reloadQuery);
                }
                // The new node must have a ReloadUrl attribute; without one the call fails and the
                // catch logs it.
                _reloadQuery = GadgetElement.Attribute("ReloadUrl").Value;
                string stCaseTypeId = string.Empty;
                Match match = Regex.Match(GadgetPage.PageUrl, @"bid=([a-z0-9\\-]+)", RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    string stBrowserId = match.Groups[1].Value;
                }
                // ChildGadgets is used when it has entries; otherwise JurisdictionChildGadgets is
                // used.
                if (ChildGadgets.Count != 0)
                {
                    foreach (IGadget childG in ChildGadgets)
                    {
                        // Each child needs a Section with Id equal to its GadgetName. When one is
                        // missing, First throws and the children after it are not reloaded.
                        XElement gadgetNodeToBind = newNode.Descendants("Section").Where(nNode => nNode.Attribute("Id").Value == childG.GadgetName).First<XElement>();
                        ((BaseGadget)childG).Reload(gadgetNodeToBind);
                    }
                }
                else if (this.JurisdictionChildGadgets != null && this.JurisdictionChildGadgets.Count != 0)
                {
                    foreach (IGadget childG in this.JurisdictionChildGadgets)
                    {
                        XElement gadgetNodeToBind = newNode.Descendants("Section").Where(nNode => nNode.Attribute("Id").Value == childG.GadgetName).First<XElement>();
                        ((BaseGadget)childG).Reload(gadgetNodeToBind);
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// refreshes the gadget content for the current jurisdiction selection.
        /// </summary>
        /// <param name="searchText"></param>
        private void RefreshGadget(string searchText)
        {
            try
            {
                // A null id string is sent as empty.
                string stJurisdiction = (JurisdictionIds == null || JurisdictionIds.Equals(String.Empty)) ? "" : JurisdictionIds;
                string sectionId = GadgetElement.Attribute("Id").Value;
                string reloadUrl = _reloadQuery.Replace("%RELOAD_JURISDICTION_ID%", stJurisdiction);
                string stCaseContentTypeId = string.Empty;
                string stCaseTypeId = string.Empty;
                // The content-type id is the page URL segment after GetSearchResults/ up to "?",
                // made of letters, digits, hyphens or backslashes. The browser id is the bid value
                // in the same URL.
                Match match = Regex.Match(GadgetPage.PageUrl, @"GetSearchResults/([a-z0-9\\-]+)\?", RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    stCaseContentTypeId = match.Groups[1].Value;
                }
                match = Regex.Match(GadgetPage.PageUrl, @"bid=([a-z0-9\\-]+)", RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    stCaseTypeId = match.Groups[1].Value;
                }
                // Placeholders missing from the template are simply left alone by Replace.
                reloadUrl = reloadUrl.Replace("%RELOAD_CONTENT_TYPE%", stCaseContentTypeId).Replace("%BROWSERID%", stCaseTypeId);
                // A new reload starts a new branch of history, so forward entries are dropped.
                reloadQueryFuture.Clear();

                //set these fields for telbeno news fix unrelated to any tab load or browser help menu.
                this.urlToReload = reloadUrl;
                
                // Fetches new content through the notifier; a null result ends the refresh with
                // nothing reloaded.
                XDocument refreshedContent = GadgetContainer.Notifier.RefreshGadget(reloadUrl);
                if (refreshedContent == null)
                {
                    return;
                }
              
                // Only the Section whose Id equals this gadget's Id is used. Reload pushes the
                // current template onto the history before it takes the new one.
                var nodes = refreshedContent.Descendants("Section")
                                  .Where(node => node.Attribute("Id") != null && node.Attribute("Id").Value == sectionId);

                if (nodes != null && nodes.Count() > 0)
                {
                    Reload(nodes.First<XElement>());
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Fills the same three placeholders as RefreshGadget, but reads the ids from the browser
        /// gadget's own URL rather than from the page URL.
        /// </summary>
        private string GetReloadUrl(string searchText, BrowserGadget browserGadget, BrowserGadgetEventArgs browserGadgetArgs,string jurisdictionIds)
        {
            try
            {
                string stJurisdiction = jurisdictionIds.Equals(String.Empty) ? string.Empty : jurisdictionIds;
                string gadgetUrl = string.Empty;

                // Url is tried before URL; when neither is present, both ids stay empty.
                XElement gadgetElement = browserGadget.GadgetElement;
                if (gadgetElement.Attribute("Url") != null)
                {
                    gadgetUrl = gadgetElement.Attribute("Url").Value;
                }
                else if (gadgetElement.Attribute("URL") != null)
                {
                    gadgetUrl = gadgetElement.Attribute("URL").Value;
                }

                string stCaseContentTypeId = string.Empty;
                string stCaseTypeId = string.Empty;
                Match match = Regex.Match(gadgetUrl, @"GetSearchResults/([a-z0-9\\-]+)\?", RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    stCaseContentTypeId = match.Groups[1].Value;
                }
                match = Regex.Match(gadgetUrl, @"bid=([a-z0-9\\-]+)", RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    stCaseTypeId = match.Groups[1].Value;
                }

                string reloadUrl = _reloadQuery.Replace("%RELOAD_JURISDICTION_ID%", stJurisdiction);
                reloadUrl = reloadUrl.Replace("%RELOAD_CONTENT_TYPE%", stCaseContentTypeId).Replace("%BROWSERID%", stCaseTypeId);
                return reloadUrl;
            }
            catch (Exception ex)
            {
                // Any failure, such as a null browser gadget, is logged and yields an empty URL.
                AddInTrace.WriteException(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Unload the page control references etc.
        /// </summary>
        public override void UnloadControl()
        {
            try
            {
                // Buttons are removed from both the list and the panel.
                m_lstButtons.Clear();
                this.stkButtons.Children.Clear();
                _lastSelecteditem = null;

                if (OnGadgetEventHandler != null)
                {
                    // Every subscriber is removed one at a time, so no child gadget stays attached
                    // to this gadget.
                    foreach (Delegate ondelegate in OnGadgetEventHandler.GetInvocationList())
                    {
                        this.OnGadgetEventHandler -= ondelegate as Action<object, EventArgs>;
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Exposed for binding; not filled here.
        /// </summary>
        private ObservableCollection<string> _listViewItems = new ObservableCollection<string>();
        public ObservableCollection<string> ListViewItems
        {
            get
            {
                return _listViewItems;
            }
        }

        /// <summary>
        /// Starts true, matching the fallback to all jurisdictions. Each setter raises a change
        /// notification, even when the value is the same.
        /// </summary>
        private bool _isAllJurisdictionSelected = true;
        public bool IsAllJurisdictionSelected
        {
            get { return _isAllJurisdictionSelected; }
            set { _isAllJurisdictionSelected = value; OnPropertyChanged("IsAllJurisdictionSelected"); }
        }

        private bool _isFederalSelected;
        public bool IsFederalSelected
        {
            get { return _isFederalSelected; }
            set { _isFederalSelected = value; OnPropertyChanged("IsFederalSelected"); }
        }

        private bool _isStatesSelected;
        public bool IsStatesSelected
        {
            get { return _isStatesSelected; }
            set { _isStatesSelected = value; OnPropertyChanged("IsStatesSelected"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            try
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Fixed tooltip text for the jurisdiction selector.
        /// </summary>
        public string ToolTipText
        {
            get
            {
                return "This represents your default jurisdiction. Changing it will cause \n a new search to be run with the new jurisdiction. The product will also \n use this jurisdiction for other functions.";
            }
        }

        private string listViewSelectedItems;
        
        public string ListViewSelectedItems
        {
            get
            {
                // An empty value reads as the All Jurisdictions title. Otherwise spaces and then
                // commas are trimmed, so "A, B, " reads as "A, B".
                if (String.IsNullOrEmpty(listViewSelectedItems))
                {
                    return JurisdictionCollection.Jurisdictions.AllJurisdiction.Title;
                }
                else
                {
                    return listViewSelectedItems.Trim().Trim(',');
                }
            }
            set
            {
                listViewSelectedItems = value; OnPropertyChanged("ListViewSelectedItems");
            }
        }

        private void popup_Opened(object sender, EventArgs e)
        {
            try
            {
                // A fresh snapshot is taken on every opening, so Cancel returns to the state the
                // popup opened with.
                _currentJurisdictionSelection = new JurisdictionSelection();
                _currentJurisdictionSelection.IsAllJurisdictionSelected = IsAllJurisdictionSelected;
                _currentJurisdictionSelection.IsFederalSelected = IsFederalSelected;
                _currentJurisdictionSelection.IsStateSelected = IsStatesSelected;
                _currentJurisdictionSelection.SelectedItems.Clear();
                // The items are copied, because the list's live selection changes while the popup
                // is open.
                foreach (Jurisdiction jurisdiction in listView1.SelectedItems)
                {
                    _currentJurisdictionSelection.SelectedItems.Add(jurisdiction);
                }
            }
            catch (Exception ex)
            {
                
                AddInTrace.WriteException(ex);
               
            }

        }

        /// <summary>
        /// Federal excludes the other two groups and any individual states.
        /// </summary>
        private void USFederalCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                IsAllJurisdictionSelected = false;
                IsFederalSelected = true;
                IsStatesSelected = false;
                listView1.SelectedItems.Clear();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
           
        }

        

        private void USStatesCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                IsAllJurisdictionSelected = false;
                IsFederalSelected = false;
                IsStatesSelected = true;

                // Selecting every item makes the list agree with the States group.
                listView1.SelectAll();
            }
            catch (Exception ex)
            {
                
                AddInTrace.WriteException(ex);
            }
        }
        private void USStatesCheckbox_UnChecked(object sender, RoutedEventArgs e)
        {
            try
            {
                IsStatesSelected = false;
                // The list is cleared only when every item is still selected, so a selection the
                // user has already narrowed is kept.
                if (listView1.SelectedItems.Count == listView1.Items.Count)
                {
                    listView1.SelectedItems.Clear();
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
           
        }


        private void checkbox_UnChecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Once any item is left unselected, the States group flag is dropped.
                if (listView1.SelectedItems.Count != listView1.Items.Count)
                {
                    IsStatesSelected = false;
                }
            }
            catch (Exception ex)
            {                
                AddInTrace.WriteException(ex);               
            }
            
        }

        /// <summary>
        /// Used by Cancel. It puts back the three flags and the item selection captured in
        /// popup_Opened.
        /// </summary>
        private void RestoreJurisdictionSelection()
        {
            try
            {
                IsAllJurisdictionSelected = _currentJurisdictionSelection.IsAllJurisdictionSelected;
                IsFederalSelected = _currentJurisdictionSelection.IsFederalSelected;
                IsStatesSelected = _currentJurisdictionSelection.IsStateSelected;
                listView1.SelectedItems.Clear();

                foreach (Jurisdiction jurisdiction in _currentJurisdictionSelection.SelectedItems)
                {
                    listView1.SelectedItems.Add(jurisdiction);
                }

            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// OK button of the popup.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // the firm search gadget has no visited state
                foreach (BrowserGadget obj in JurisdictionChildGadgets.OfType<BrowserGadget>())
                {
                    // Clearing the visited flag on every browser child lets each of them run its
                    // search again.
                    obj.IsVisited = false;
                }
            }
            catch (Exception)
            {
                
                // Unlike the other handlers, this one rethrows, so the refresh below never runs
                // after a failure.
                throw;
            }
           
            Telbeno.Lmo.Common.RefreshButtonElementContents refreshButtonElementContents = new Telbeno.Lmo.Common.RefreshButtonElementContents(RefreshButtonElementContents);
            // The refresh is queued with true, and the popup closes before the queued refresh
            // runs.
            this.Dispatcher.BeginInvoke(refreshButtonElementContents, true);
            popup.IsOpen = false;
        }

        /// <summary>
        /// Cancel closes the popup and undoes the choices made while it was open.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            popup.IsOpen = false;
            RestoreJurisdictionSelection();
        }

        private void AllJurisdictionsCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                IsAllJurisdictionSelected = true;
                IsFederalSelected = false;
                IsStatesSelected = false;
                // All Jurisdictions is kept as an empty list selection, which the id builders turn
                // into an empty id string.
                listView1.SelectedItems.Clear();
            }
            catch (Exception ex)
            {                
                AddInTrace.WriteException(ex);               
            }
            
        }

        /// <summary>
        /// Checking an item clears the All and Federal flags, and sets the States flag when every
        /// item is selected.
        /// </summary>
        private void checkbox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                IsAllJurisdictionSelected = false;
                IsFederalSelected = false;
                if (listView1.SelectedItems.Count == listView1.Items.Count)
                {
                    IsStatesSelected = true;
                }
            }
            catch (Exception ex)
            {                
                AddInTrace.WriteException(ex);                
            }
        }
    }
}
