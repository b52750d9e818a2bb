/*
 * Builds a toolbar of link buttons from the "Link" elements of a gadget's XML config, and shows
 * the child gadgets of whichever link is active in a content panel below the toolbar. Load creates
 * the buttons and then clicks one by default. Each click restyles the buttons and builds that
 * link's "Section" child gadgets the first time. It then fills the panel and logs the click
 * through GadgetHelper. Sections whose load is deferred are held in a title-keyed dictionary of
 * GadgetLink entries, so they are loaded on first display and again whenever their config asks for
 * it. The stored gadget parameters are shared with those deferred gadgets, so InvokeGadget can
 * push new search text to them before they load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;
using Telbeno.Lmo.Helper;
using Telbeno.Lmo.Gadgets.Common;
using System.Diagnostics.CodeAnalysis;
using Telbeno.Lmo.Common;


namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// Used to hold the UI for the GadgetMenu, which is a set of lightegray buttons on the left hand side bar of
    /// the page.
    /// </summary>
    public partial class LinksGadget : BaseGadget
    {
        /// <summary>
        /// Public backing list of every button Load added, in config order; both accessors return
        /// this same instance. It is created in InitLinksGadget, so it is null if the constructor
        /// failed before that point.
        /// </summary>
        public List<Button> m_lstLinks;          
        /// <summary>
        /// Deferred section gadgets, keyed by the section's Title attribute. Lookups use the
        /// clicked link's title, so a section is only loaded lazily when its Title matches its
        /// link's title.
        /// </summary>
        private Dictionary<string,GadgetLink> LinksDictionary = new Dictionary<string,GadgetLink>();
        /// <summary>
        /// Cleared at the start of Load and set just before the default link is clicked, so it is
        /// true for every click after a successful default click.
        /// </summary>
        private bool m_IsFirstLinkClickedAsDefault;

        /// <summary>
        /// Same list as ListLinks and the public field; callers get the live list, not a copy.
        /// </summary>
        public List<System.Windows.Controls.Button> LstLinks
        {
            get
            {
                return m_lstLinks;
            }

        }

        #region Accessors

        /// <summary>
        /// Obsolete: please use LstLinks instead
        /// </summary>
        public List<Button> ListLinks
        {
            get
            {
                return m_lstLinks;
            }
        }

        #endregion

      

        #region Class Constructor
        /// <summary>
        /// Instantiates the ILO Link Gadget and it's child gadgets
        /// </summary>     
        public LinksGadget(object parentGadget, PageContainer gadgetContainer, PageControl gadgetPage)
            : base(parentGadget, gadgetContainer, gadgetPage)
            {
            // Failures are logged and swallowed, so the gadget can exist with a null link list or
            // an unset border.
            try
            {               
                InitializeComponent();
                InitLinksGadget();
                SetBorder(parentGadget);
            }
            catch (Exception ex)
            {
                Telbeno.Lmo.Logger.AddInTrace.WriteException(ex);
            }
            }

        #region Set Border
        /// <summary>
        /// Sets Link Gadget border for the Expanded Browsed Gadgets
        /// </summary>
        /// <param name="parentGadget"></param>
        private void SetBorder(object parentGadget)
        {
            try
            {
                // Inside an expander the panel gets a 3-pixel top border to separate it from the
                // expander header; standalone it has none.
                if (parentGadget is ExpanderGadget)
                {
                    LinksContentPanelShadowBorder.BorderThickness = new Thickness(0, 3, 0, 0);
                }
                else
                {
                    LinksContentPanelShadowBorder.BorderThickness = new Thickness(0, 0, 0, 0);
                }
            }
            catch (Exception ex)
            {
                Telbeno.Lmo.Logger.AddInTrace.WriteException(ex);
            }
        }
        #endregion
      
        #region Class Methods

        #region Initialize Gadget
        /// <summary>
        /// Initializes the Links Gadegt Components.
        /// </summary>       
        private void InitLinksGadget()
        {
            try
            {                              
                // Must run before Load, which adds to this list without checking for null.
                m_lstLinks = new List<Button>();               
            }  
            catch (Exception ex)
            {
                Telbeno.Lmo.Logger.AddInTrace.WriteException(ex);
            }          
    }
        #endregion

        #region IGadget Methods

        /// <summary>
        /// Loads the gadget with the content from the config gadget node.
        /// The URLS/Buttons to be displayed are mentioned and added from the config file.
        /// </summary>
        /// <param name="gadgetNode"></param>
        /// <param name="parameters"></param>
        public override void Load(XElement gadgetNode, object parameters)
        {
            try
            {
              
                    // The raw parameters are stored because deferred child gadgets receive this
                    // same object later, when their link is first shown.
                    base.Load(gadgetNode, parameters);
                    GadgetParameters = parameters;
                m_IsFirstLinkClickedAsDefault = false;
                // Uses a dynamic resource reference rather than a fixed brush, so the background
                // follows later changes to that resource.
                this.SetResourceReference(Control.BackgroundProperty, "LmoGadgets:GadgetResourceKeys.WhiteBrush");
                                            
                /* Populate links */
                var btnElemsConfigNodes = from elem in gadgetNode.Elements("Link").Cast<XElement>()
                                          select elem;               
                // Becomes true only when a titled link without an image is seen. After that, a
                // later untitled link no longer collapses the toolbar and source label.
                var noBtnContentFound = false;
                foreach (XElement btnConfigElem in btnElemsConfigNodes)
                {
                 //if there is a practice advisor restricted link, ensure adaption is LPA US
                    if (btnConfigElem.Attribute("practiceAdvisorVisibility") != null && (btnConfigElem.Attribute("practiceAdvisorVisibility") == null || !Helper.Preferences.Current.TelbenoUserEntitlement.LPA || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation != TelbenoAdaptation.PADUS_en_US))
                    {
                        // Because the first test already requires the attribute, a link marked
                        // with practiceAdvisorVisibility is skipped unless the user has the LPA
                        // entitlement and the adaptation is PADUS_en_US. Unmarked links are always
                        // kept.
                        continue;
                    }

                    string buttonText = btnConfigElem.Attribute("Title") == null ? "" : btnConfigElem.Attribute("Title").Value;
                    
                    // Creates a button already wired to lnkElement_Click, with text content taken
                    // from Title.
                    LinkButton btn = ButtonElement(btnConfigElem);

                    // The config element is kept on the button; the first click reads it to build
                    // the sections and then replaces the Tag with the built gadget collection.
                    btn.Tag = btnConfigElem;
                    
                    // With an Image attribute the text content is replaced by an image-and-text
                    // panel; LinkTitle reads the TextBlock back out, so the TextBlock must always
                    // be added.
                    if (btnConfigElem.Attribute("Image") != null )
                    {
                        StackPanel sp = new StackPanel();
                        sp.Orientation = Orientation.Horizontal;
                        // add a TextBlock

                        TextBlock tb = new TextBlock();
                        tb.Text = buttonText;
                        tb.VerticalAlignment = VerticalAlignment.Center;

                        // add an Image
                       
                        var cnvtImage = new Common.ImageConverter();

                        System.Windows.Controls.Image img = new System.Windows.Controls.Image();

                        System.Windows.Media.Imaging.BitmapSource bitImage = ImagingFunctions.DecodeBase64Image(btnConfigElem.Attribute("Image").Value);
                        img.Source = bitImage;
                        // An image that fails to decode to a source is simply left out, leaving a
                        // text-only panel.
                        if (img.Source!=null)
                        {
                            img.Margin = new Thickness(0, 0, 5, 0);
                            img.VerticalAlignment = VerticalAlignment.Center;
                            sp.Children.Add(img);
                        }
                         
                        sp.Children.Add(tb);
                        
                        // set the Content of the Button to be the StackPanel
                        btn.Content = sp;
                    }
                    else if (string.IsNullOrEmpty(buttonText) && !noBtnContentFound)
                    {
                        // An untitled, image-less link (before any titled one) hides the toolbar
                        // and label, for configs that use a single invisible link just to host
                        // sections.
                        stkButtons.Visibility = Visibility.Collapsed;
                        SourceLabel.Visibility = Visibility.Collapsed;
                        noBtnContentFound = false;
                    }
                    else
                    {
                        // Any titled, image-less link forces the toolbar and label visible again,
                        // even after an earlier untitled link hid them.
                        stkButtons.Visibility = Visibility.Visible;
                        SourceLabel.Visibility = Visibility.Visible;
                        noBtnContentFound = true;
                    }

                    // Hidden or not, every kept link is added to both the toolbar and the list, so
                    // index positions match config order minus skipped links.
                    stkButtons.Items.Add(btn);
                    m_lstLinks.Add(btn);
                }
                    // Since the flag was cleared above, this runs whenever at least one link was
                    // added.
                    if (m_lstLinks.Count > 0 && (m_lstLinks[0] != null) && !m_IsFirstLinkClickedAsDefault)
                    {
                        //Load Default the first link
                    BrowserGadgetEventArgs eventArgs = parameters as BrowserGadgetEventArgs;
                    // For LPA or LPAOnly users on PADUS_en_US, a background operation for any
                    // entity type other than GlossaryTerm opens the second link instead of the
                    // first. This needs at least two links.
                    if ((Helper.Preferences.Current.TelbenoUserEntitlement.LPA || Helper.Preferences.Current.TelbenoUserEntitlement.LPAOnly) && TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.PADUS_en_US && m_lstLinks.Count > 1 && parameters != null && (eventArgs.Operation == "Background") &&  eventArgs.EntityType != null && eventArgs.EntityType != "GlossaryTerm")
                    {
                        m_IsFirstLinkClickedAsDefault = true;
                        // The flag is set before the click so the handler treats it as a default
                        // click; new RoutedEventArgs has no Source, so the handler logs no
                        // instrumentation for it.
                        lnkElement_Click(m_lstLinks[1], new RoutedEventArgs());
                    }
                    else
                    {
                        m_IsFirstLinkClickedAsDefault = true;
                        Button linkBtnToClick = m_lstLinks[0];
                        // Only for parents named "2-searchall" or "2", the link whose title
                        // matches the saved search tab's HighLevelContentType (case-insensitive)
                        // is opened instead of the first. If none matches, the first link stays
                        // selected.
                        if ((GadgetParent as BaseGadget).GadgetName.Equals("2-searchall") || (GadgetParent as BaseGadget).GadgetName.Equals("2"))
                        {
                            if (Helper.Preferences.Current.SearchTab != null)
                            {
                                foreach (var link in m_lstLinks)
                                {
                                    if (Helper.Preferences.Current.SearchTab.HighLevelContentType != null && Helper.Preferences.Current.SearchTab.HighLevelContentType.Equals(LinkTitle(link), System.StringComparison.OrdinalIgnoreCase))
                                    {
                                        linkBtnToClick = link;
                                        break;
                                    }
                                }
                            }
                        }
                        lnkElement_Click(linkBtnToClick, new RoutedEventArgs());
                    }
                    }

                // The overflow popup exists only once the toolbar template is applied, so its
                // placement is set up on Loaded rather than here.
                stkButtons.Loaded += delegate
                {
                    Popup popup = (stkButtons.Template.FindName("OverflowPopup", stkButtons) as Popup);
                    if (popup != null)
                    {
                        popup.CustomPopupPlacementCallback = (popupSize, targetSize, offset) =>
                        {
                            // Puts the popup's right edge on the toolbar's right edge, just below
                            // it: for a 300x40 toolbar and a 120-wide popup the point is (180,
                            // 40).
                            CustomPopupPlacement placement = new CustomPopupPlacement(new Point(targetSize.Width - popupSize.Width, targetSize.Height), PopupPrimaryAxis.None);
                            return new[] { placement };
                        };
                        popup.PlacementTarget = stkButtons;
                        popup.Placement = PlacementMode.Custom;
                    }
                };
            }
            catch (Exception ex)
            {
                Telbeno.Lmo.Logger.AddInTrace.WriteException(ex);
            }
                }

        /// <summary>
        /// Informs the gadgets of the links opened; a new query from the search box is also searched by the links opened afterwards
        /// </summary>
        public override void InvokeGadget(object sender, object parameters)
        {
            // Only a search event changes stored state: its text is copied into the stored
            // parameters object.
            var search = parameters as SearchGadgetEventArgs;
            var given = GadgetParameters as GadgetEventArgs;
            if (search != null && given != null)
            {
                // Deferred section gadgets hold a reference to this same object as their
                // UrlParams, so the new text reaches them when they are next loaded.
                given.SearchText = search.SearchText;
            }
            base.InvokeGadget(sender, parameters);
        }
        #endregion

        #region LoadLinkSections

        /// <summary>
        /// Set on every Load and passed to each section gadget built afterwards.
        /// </summary>
        public  object GadgetParameters { get;  set; }
        /// <summary>
        /// Holds one section gadget whose Load is postponed until its link is shown, together with
        /// the config and parameters to load it with.
        /// </summary>
        private class GadgetLink
        {
            #region Member Variables

            private IGadget urlGadget;
            private XElement urlContent;
            private object urlParams;
            /// <summary>
            /// Set after the deferred gadget is loaded and shown, so later clicks reuse it without
            /// reloading unless its config has Load="Y".
            /// </summary>
            private bool searchDone;
            private bool fullSearchDone;     

            #endregion

            #region Accessors

            public IGadget UrlGadget
            {
                get { return urlGadget; }
                set { urlGadget = value; }
            }

            public XElement UrlContent
            {
                get { return urlContent; }
                set { urlContent = value; }
            }

            public object UrlParams
            {
                get { return urlParams; }
                set { urlParams = value; }
            }

            public bool SearchDone
            {
                get { return searchDone; }
                set { searchDone = value; }
            }

            public bool FullSearchDone
            {
                get { return fullSearchDone; }
                set { fullSearchDone = value; }
            }   
            #endregion       
        }

          /// <summary>
        /// Loads the button section gadgets which can be optionally specified under each URL tag. e.g a Dropdown gadget
        /// </summary>
        /// <param name="lnkElementNode"></param>
        /// <param name="lnkElement"></param>
        private void LoadLinkSections(XElement lnkElementNode, LinkButton lnkElement)
        {
            // Reads the link's "Section" children; each one becomes a child gadget of the type
            // named by its Type attribute.
            IEnumerable<XElement> sctnElemsConfigNodes = from elem in lnkElementNode.Elements("Section").Cast<XElement>()
                                                         select elem;
            if (sctnElemsConfigNodes.Count() > 0)
            {
                IGadget[] GadgetArray = new IGadget[sctnElemsConfigNodes.Count()];

                Collection<UIElement> GadgetCollection = new Collection<UIElement>();
                int i = 0;
                GadgetLink gadgetLink = null;
                foreach (XElement secElement in sctnElemsConfigNodes)
                {
                    if (secElement != null)
                    {
                        // GetTypeName maps the Type attribute to a concrete gadget type, created
                        // with this gadget as its parent.
                        Type type = GetTypeName(secElement.Attribute("Type").Value);

                        // Tying the child to the link's EventId links the child's events to the
                        // button that created it.
                        GadgetArray[i] = (IGadget)Activator.CreateInstance(type, this, GadgetContainer, GadgetPage);
                        ((BaseGadget)GadgetArray[i]).ParentGadgetEventId = lnkElement.EventId;

                        bool isContentTypeLink = secElement.Attribute("Type").Value == "ContentType" ? true : false;
                        // The text tests cover the whole serialized section, attributes and nested
                        // elements included. So any section mentioning Expander, Link or
                        // LPADropdown loads now, unless its Type is exactly ContentType, which is
                        // always deferred.
                        if (!(secElement.ToString().Contains("Expander") || secElement.ToString().Contains("Link") || secElement.ToString().Contains("LPADropdown")) || isContentTypeLink)
                        {
                            string btnText = secElement.Attribute("Title") == null ? "" : secElement.Attribute("Title").Value;

                            gadgetLink = new GadgetLink();
                            gadgetLink.UrlGadget = GadgetArray[i];
                            gadgetLink.UrlContent = secElement;
                            gadgetLink.UrlParams = GadgetParameters;

                            // Dictionary.Add throws on a repeated title, which aborts the click
                            // and is logged by the click handler.
                            LinksDictionary.Add(btnText, gadgetLink);                          
                        }
                        else
                        {
                            // Eagerly built sections load now with the current parameters; an
                            // LPADropdown is also invoked so it can populate itself before
                            // display.
                            GadgetArray[i].Load(secElement, GadgetParameters);
                            if(secElement.Attribute("Type").Value=="LPADropdown")
                            GadgetArray[i].InvokeGadget(secElement, GadgetParameters);
                            ChildGadgets.Add(GadgetArray[i]);
                        }
                        // Every section, deferred or not, joins the collection the click handler
                        // puts in the panel, in config order.
                        GadgetCollection.Add((UIElement)GadgetArray[i]);
                        i++;
                    }
                   // The Tag swap is what stops later clicks from rebuilding the sections. If
                   // every section mentions LPADropdown, the Tag keeps the XML element and the
                   // sections are rebuilt on each click.
                   if((secElement != null) && !secElement.ToString().Contains("LPADropdown"))
                    lnkElement.Tag = GadgetCollection;
                }
            }
        }
        #endregion

        #region ResetButtonStyles

        /// <summary>
        /// Resets the styling between Gray and Blue on the Button Click Event.
        /// </summary>
        private void ResetButtonStyles()
        {
            //Reset all UI Elements to unclicked state
            try
            {
                // Every button returns to the unchecked style and is re-enabled before the click
                // handler marks the new one as active.
                foreach (Button button in m_lstLinks)
                {
                    button.Style = (System.Windows.Style)PageContainer.AppResources["UncheckedButtonStyle"];
                    button.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Telbeno.Lmo.Logger.AddInTrace.WriteException(ex);
            }
            }
        #endregion

        #region Event Methods
        #region Button/URLTag Click

        /// <summary>
        /// Invokes the Click Event on the Link Buttons
        /// </summary>
        public void lnkElement_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Styles are reset first so exactly one button, the sender, ends up checked.
                ResetButtonStyles();

                ((Button)sender).Style = (System.Windows.Style)PageContainer.AppResources["CheckedButtonStyle"];
                LinkButton linkButton = (LinkButton)sender;
                // Disabling the active button stops it being clicked again until another link is
                // chosen.
                linkButton.IsEnabled = false;

                // A link hosted directly on a page marks the static view-all state; otherwise the
                // clicked title is remembered as the browser's content button name.
                if (GadgetParent is PageControl)
                {
                    BrowserGadget.isViewAllClicked = true;
                }
                if (this!=null && BrowserGadget.isViewAllClicked == false && !(GadgetParent is PageControl))
                {
                    BrowserGadget.contentBtnName = LinkTitle(linkButton);
                }
                //reset child links panel
                LinksContentPanel.Children.Clear();

                LinkButton btnElement = sender as LinkButton;
                // A Tag that is still the XML element means the sections have not been built yet;
                // after LoadLinkSections the Tag holds the gadget collection read below.
                XElement lnkElementNode = btnElement.Tag as XElement;
                if (lnkElementNode != null)
                {
                    //Load URLS

                    LoadLinkSections(lnkElementNode, btnElement);
                }

                // Null when the link had no sections, leaving the panel empty.
                Collection<UIElement> GadgetCollection = btnElement.Tag as Collection<UIElement>;

                string linkContent = LinkTitle(btnElement);                
                UIElement nextElement = new UIElement();           
                if (GadgetCollection != null)
                {
                    foreach (UIElement ele in GadgetCollection)
                    {
                        if (ele != null)
                        {
                           // The lookup key is the link's title, not the element, so every element
                           // in the loop consults the same entry.
                           if (LinksDictionary.ContainsKey(linkContent) == true)
                            {                                                             
                                // A deferred gadget is loaded and invoked on first display, and
                                // again on every display when its config contains Load="Y".
                                if (LinksDictionary[linkContent].SearchDone.Equals(false) || LinksDictionary[linkContent].UrlContent.ToString().Contains("Load=\"Y\""))
                                {
                                    // Elements whose string form contains "Dropdown" are never
                                    // loaded here and are added as they are.
                                    if(!ele.ToString().Contains("Dropdown"))
                                    { 
                                    LinksDictionary[linkContent].UrlGadget.Load(LinksDictionary[linkContent].UrlContent, LinksDictionary[linkContent].UrlParams);
                                    LinksDictionary[linkContent].UrlGadget.InvokeGadget(linkButton, LinksDictionary[linkContent].UrlParams);
                                    ChildGadgets.Add(LinksDictionary[linkContent].UrlGadget);                                 
                                    nextElement = LinksDictionary[linkContent].UrlGadget as UIElement;
                                    LinksContentPanel.Children.Add(nextElement);                                 
                                    // The stored gadget is added to the panel in place of the
                                    // current element, and the continue skips the plain add below.
                                    LinksDictionary[linkContent].SearchDone = true;
                                     continue;
                                    }
                               }
                            }

                            // Already loaded or eager elements are docked to the top so they stack
                            // in collection order.
                            ele.SetValue(DockPanel.DockProperty, Dock.Top);
                            LinksContentPanel.Children.Add(ele);
                        }
                       
                    }
                }
               
                // Runs after the panel is filled so the chosen link is brought out of the overflow
                // menu.
                ResetButtonVisibility(sender);

                string title = LinkTitle((Button)sender);

                // Only user clicks carry a Source, so default clicks from Load log nothing here.
                if (e.Source != null)
                {
                    // True only if no default click has run since Load, which Load normally
                    // prevents once any link exists.
                    if (!m_IsFirstLinkClickedAsDefault)
                    {
                        GadgetHelper.InstrumentGadgetLog(InstrumentationFunctionality.ContentLinkClick.ToString(), title, GadgetContainer);
                    }
                    else if (GadgetPage.GadgetElement.Attribute("ToolTip").Value.Contains("Results for"))
                    {
                        // On search-result pages the log category depends on the adaptation:
                        // SearchLPA for Canadian English or French, SearchEU_LPA for UK English,
                        // SearchPA otherwise.
                        if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LMO_PADCAN_en_CA)
                            || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LMO_PADCAN_fr_CA))
                        {
                            // The logged label is the parent's content text joined to the title,
                            // for example "Tax" and "Forms" give "Tax-Forms", or the title alone
                            // when the parent text is empty.
                            GadgetHelper.InstrumentGadgetLog(InstrumentationFunctionality.SearchLPA.ToString(), string.IsNullOrEmpty(GetParentContentText(true, GadgetParent)) == true ? title : GetParentContentText(true, GadgetParent) + "-" + title, GadgetContainer);
                        }
                        else if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LMO_PADUK_en_GB))

                        {
                            GadgetHelper.InstrumentGadgetLog(InstrumentationFunctionality.SearchEU_LPA.ToString(), string.IsNullOrEmpty(GetParentContentText(true, GadgetParent)) == true ? title : GetParentContentText(true, GadgetParent)+"-"+title, GadgetContainer);
                        }
                        else
                        {
                            GadgetHelper.InstrumentGadgetLog(InstrumentationFunctionality.SearchPA.ToString(), string.IsNullOrEmpty(GetParentContentText(true, GadgetParent)) == true ? title : GetParentContentText(true, GadgetParent)+"-"+title, GadgetContainer);
                        }
                    }
                    else
                    {

                        string para;
                        // Outside search-result pages Canadian adaptations log SearchLMOAUTab and
                        // all others SearchPA, with the same label format.
                        if (!TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LMO_PADCAN_en_CA) && !TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LMO_PADCAN_fr_CA))
                        {
                            para = InstrumentationFunctionality.SearchPA.ToString();
                        }
                        else
                        {
                            para = InstrumentationFunctionality.SearchLMOAUTab.ToString();
                        }
                        GadgetHelper.InstrumentGadgetLog(para, string.IsNullOrEmpty(GetParentContentText(true, GadgetParent)) == true ? title : GetParentContentText(true, GadgetParent) + "-" + title, GadgetContainer);
                       
                    }
                }

                // This extra log does not check Source, so it also fires for default clicks while
                // the static view-all logging flag is set.
                if (BrowserGadget.logViewAll == true)
                {
                    GadgetHelper.InstrumentGadgetLog(InstrumentationFunctionality.ContentLinkClick.ToString(), InstrumentationFunctionality.ViewAllTabsLinkClick.ToString() + "|" + title, GadgetContainer);
                }

                // The title is published as this gadget's content text, which later logging reads
                // as parent text.
                ContentText = title;
            }
            catch (Exception ex)
            {
                Telbeno.Lmo.Logger.AddInTrace.WriteException(ex);
            }          
            }

        private void ResetButtonVisibility(object sender)
        {
            UIElement btn = sender as UIElement;
            bool makeVisible = false;
            // PART_ToolBarPanel holds only the buttons currently visible on the bar; buttons in
            // the overflow menu are not among its children.
            var panel = stkButtons.Template.FindName("PART_ToolBarPanel", stkButtons) as ToolBarPanel;
            if (panel != null)
            {
                foreach (var item in panel.Children)
                {
                    // Buttons are matched by their string form rather than by reference.
                    if (item.ToString() == btn.ToString())
                    {
                        makeVisible = false;
                        break;
                    }
                    else
                    {
                        makeVisible = true;
                    }
                }
                // True only when the panel has children and none matched. The last visible button
                // is then forced into overflow and the clicked one pinned to the bar; an empty
                // panel leaves everything unchanged.
                if (makeVisible)
                {
                    ToolBar.SetOverflowMode(panel.Children[panel.Children.Count - 1], OverflowMode.Always);
                    ToolBar.SetOverflowMode(btn, OverflowMode.Never);
                }
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// The title of a link: its content, or the text beside its image
        /// </summary>
        private static string LinkTitle(Button link)
        {
            // Image links carry a StackPanel whose first TextBlock holds the title; a null text
            // content gives an empty string through Convert.ToString.
            StackPanel panel = link.Content as StackPanel;
            return panel == null ? Convert.ToString(link.Content) : panel.Children.OfType<TextBlock>().First().Text;
        }

        #region ButtonElement
        /// <summary>
        /// Method that parses the Button Element from the XML file.
        /// If not present, will create a new button element.
        /// </summary>
        /// <param name="btnElementNode">XML Node from the config file/Empty if no URLS or Buttons Specified</param>
        /// <returns></returns>
        LinkButton ButtonElement(XElement btnElementNode)
        {
            // Missing Name or Title attributes become empty strings rather than nulls.
            string btnName = btnElementNode.Attribute("Name") == null ? "" : btnElementNode.Attribute("Name").Value;
            string btnCaption = btnElementNode.Attribute("Title") == null ? "" : btnElementNode.Attribute("Title").Value;
            LinkButton btnElement = new LinkButton();
            btnElement.Name = btnName;
            btnElement.Content = btnCaption;
            // Buttons don't take keyboard focus, so clicking one leaves focus where it was.
            btnElement.Focusable = false;
            btnElement.Cursor = Cursors.Hand;
            btnElement.VerticalContentAlignment = VerticalAlignment.Center;

            //resets event id
            if (string.IsNullOrEmpty(btnCaption) || string.IsNullOrEmpty(btnCaption.Trim()))
            {
                // An untitled or whitespace-only link reuses this gadget's own parent event id
                // instead of getting a fresh one. Its sections are then tied to the same event as
                // the gadget itself.
                btnElement.EventId = ParentGadgetEventId;
                btnElement.ParentGadgetEventId = ParentGadgetEventId;
            }
            else
            {
                // Each titled link gets a fresh Guid, so its sections have their own event id.
                btnElement.EventId = Guid.NewGuid();
                btnElement.ParentGadgetEventId = ParentGadgetEventId;
            }
            btnElement.Click += new RoutedEventHandler(lnkElement_Click);            
            return btnElement;
        }
        #endregion

        #region UnLoadControl

        /// <summary>
        /// Clears the Items and clears the memory consumed by the control
        /// </summary>
        public override void UnloadControl()
        {
            try
            {
                // Clears the link list and the toolbar items; the deferred section dictionary and
                // the content panel are left as they are.
                m_lstLinks.Clear();
                stkButtons.Items.Clear();
            }
            catch (Exception ex)
            {
                Telbeno.Lmo.Logger.AddInTrace.WriteException(ex);
            }          
            }

        #endregion
        #endregion
        #endregion
    }
}
