/*
 * Handles user clicks inside the HTML document hosted by the browser gadget and tears the hosted
 * WinForms browser down again. thisDocument_Click is the central dispatcher. It first lets
 * CheckAndOpenEventMapUrl take over pages that carry an event map button. Otherwise it reads the
 * active element's href, target, id and outer HTML into fields, and chooses one path: open a new
 * tab through the gadget container, page the custom Bing or Google search page, close the tab, or
 * let the browser navigate in place. Along the way it sets the shared flags m_openNewWindow,
 * m_navigatingCancelled and m_documentClicked and the links event ids. AttachCheckBoxEvents wires
 * checkBoxButton_Click to the page's checkbox elements; that handler records each input's checked
 * state and drives the Delivery gadget's buttons and parent checkbox. UnloadControl detaches the
 * handlers, clears the visual children and disposes the browser and its WindowsFormsHost.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using Telbeno.Lmo.ClientProxy;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.CommunicationModel;
using Telbeno.Lmo.Diagnostics.Service;
using Telbeno.Lmo.ExceptionHandler;
using Telbeno.Lmo.Gadgets.Common;
using Telbeno.Lmo.Helper;
using Telbeno.Lmo.Logger;
using Telbeno.Lmo.Preferences;
using HtmlDocument = System.Windows.Forms.HtmlDocument;

namespace Telbeno.Lmo.Gadgets
{
    public partial class BrowserGadget : BaseGadget
    {
        /// <summary>
        /// For Delivery Gadget, checking where the link is clicked for Focus and Book Browse
        /// </summary>
        /// <param name="ActiveLink">Active Link</param>
        private void CheckForFocusOrBookBrowse(HtmlElement ActiveLink)
        {
            // Entry is logged here and exit in the finally block, so the exit is traced on every
            // path, including the swallowed exception.
            AddInTrace.LogMethodEntry();
            try
            {
                // The null check on Id comes before Equals so an element without an id is skipped
                // instead of throwing. The comparison is case-sensitive, and any other id leaves
                // FocusOrBookBrowse at its previous value.
                if (ActiveLink.Id != null && ActiveLink.Id.Equals("focusSubmit"))
                {
                    // The element id itself is stored as the marker. Only the focus link is
                    // instrumented; the book browse branch just records its id.
                    FocusOrBookBrowse = "focusSubmit";
                    GadgetHelper.InstrumentGadgetLog(InstrumentationFunctionality.FocusLink.ToString(),
                                                     null, GadgetContainer);
                }
                else if (ActiveLink.Id != null && ActiveLink.Id.Equals("bookBrowseId"))
                {
                    FocusOrBookBrowse = "bookBrowseId";
                }
            }
            catch (Exception ex)
            {
                // A failure here, such as a null ActiveLink, is only traced, so the caller's click
                // handling continues.
                AddInTrace.WriteException(ex);                
            }
            finally
            {
                AddInTrace.LogMethodExit();
            }   
        }

        /// <summary>
        /// Method to check if the event map url exists in the page and open a custom search tab
        /// </summary>
        /// <returns></returns>
        private bool CheckAndOpenEventMapUrl()
        {
            AddInTrace.LogMethodEntry();
            try
            {
                // Whether the page contains an element with id LmospecificButton decides
                // everything. It does not matter which element was clicked. Returning false tells
                // thisDocument_Click to run its normal link handling.
                if (m_thisDocument.GetElementById("LmospecificButton") == null)
                {
                    return false;
                }
                BrowserGadgetEventArgs args = new BrowserGadgetEventArgs();
                // The title attribute name comes from TitleMetaName, and the target URL is read
                // from the element's value attribute.
                string eventTitle = m_thisDocument.GetElementById("LmospecificButton").GetAttribute(TitleMetaName);
                string eventUrl = m_thisDocument.GetElementById("LmospecificButton").GetAttribute("value");
                // An empty value still returns true, so the caller suppresses the click even
                // though no tab is opened.
                if (string.IsNullOrEmpty(eventUrl))
                {
                    return true;
                }
                // The tab opens only when the preferences validation passes, but true is returned
                // either way. A failed validation therefore still cancels the click.
                if (PreferencesDialogHelper.Current.ExecuteValidateAndOpenForms(false))
                {
                    args.BrowserDataType = BrowserUrlType.GenericUrl;
                    args.SearchText = eventTitle;
                    args.TabLink = eventUrl;
                    GadgetContainer.ContainerAddNewPageToContainer(args);
                }
                return true;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                // On failure the method returns false, so the caller falls back to ordinary link
                // handling instead of swallowing the click.
                return false;
            }
            finally
            {
                AddInTrace.LogMethodExit();
            }
        }
        /// <summary>
        /// Handles a click on the View All label. A one-character m_sViewAllURL is treated as an
        /// index into an ancestor LinksGadget's m_lstLinks, and that link's click is replayed. Any
        /// other non-empty value is opened as a URL in a new tab.
        /// </summary>
        void lblViewAll_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            AddInTrace.LogMethodEntry();
            try
            {

                // Only a single character counts as an index. For example, "3" goes through
                // Convert.ToInt32 to m_lstLinks[3]. A non-digit character throws inside the try
                // below. A null field throws and lands in the outer catch.
                if (!m_sViewAllURL.Equals(string.Empty) && m_sViewAllURL.Length == 1)
                {
                    try
                    {
                        // Both flags are set before the click is replayed and stay set even if
                        // both attempts fail. The first hierarchy tried is LinksGadget parent,
                        // then ExpanderGadget, then LinksGadget.
                        logViewAll = true;
                        isViewAllClicked = true;
                        ((LinksGadget)((ExpanderGadget)((LinksGadget)this.GadgetParent).GadgetParent).GadgetParent).lnkElement_Click(((LinksGadget)((ExpanderGadget)((LinksGadget)this.GadgetParent).GadgetParent).GadgetParent).m_lstLinks[Convert.ToInt32(m_sViewAllURL)], new System.Windows.RoutedEventArgs());

                    }
                    catch
                    {
                        // Reached when the first cast chain fails. This hierarchy assumes the
                        // direct parent is an ExpanderGadget whose parent is the LinksGadget.
                        try
                        {
                            ((LinksGadget)((ExpanderGadget)this.GadgetParent).GadgetParent).lnkElement_Click(((LinksGadget)((ExpanderGadget)this.GadgetParent).GadgetParent).m_lstLinks[Convert.ToInt32(m_sViewAllURL)], new System.Windows.RoutedEventArgs());
                        }
                        catch (Exception ex)
                        {
                            // When both hierarchies fail, only the exception message is traced and
                            // the click does nothing.
                            AddInTrace.WriteInfo(ex.Message);
                        }
                    }
                }
                else if (PreferencesDialogHelper.Current.ExecuteValidateAndOpenForms(false))
                {
                    // The value is treated as a URL, and the tab opens only if the preferences
                    // validation passes; otherwise nothing happens.
                    BrowserGadgetEventArgs args = new BrowserGadgetEventArgs() { BrowserDataType = BrowserUrlType.GenericUrl, SearchText = GadgetPage.SearchText, TabLink = m_sViewAllURL };

                    // A page opened from a document carries its ParentDocumentId and the
                    // OpenFromDocument setting from m_args. Otherwise the container's current
                    // document id is used and the tab is marked as opened from the gadget view.
                    if (GadgetPage.ParentDocumentId != Guid.Empty)
                    {
                        args.DocumentId = GadgetPage.ParentDocumentId.ToString();
                        args.OpenFromDocument = m_args.OpenFromDocument;
                    }
                    else
                    {
                        args.DocumentId = GadgetContainer.Notifier.DocProperties.DocumentId.ToString();
                        args.IsOpenedFromGadgetView = true;
                    }
                    args.OpenedFromOperation = "View All";
                    GadgetHelper.InstrumentGadgetLog(InstrumentationFunctionality.ValidationTabViewAll.ToString(), BaseGadget.GetParentContentText(true, this.GadgetParent), GadgetContainer);
                    GadgetContainer.ContainerAddNewPageToContainer(args);
                }

            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            finally
            {
                AddInTrace.LogMethodExit();
            }
        }
        /// <summary>
        /// Detaches the event handlers and releases the hosted browser control.
        /// </summary>
        public override void UnloadControl()
        {
            // The navigation bar is unloaded and set to null first, so a repeated call skips it.
            AddInTrace.LogMethodEntry();
            try
            {

                if (m_navigationBar != null)
                {
                    m_navigationBar.UnloadNavigationBar();
                    m_navigationBar = null;
                }
                // The WPF grids are emptied before the hosted browser is disposed, which removes
                // the browser's visuals from the tree.
                m_gridBrowserProgressBar.Children.Clear();
                m_gadgetGrid.Children.Clear();
                this.progressMan = null;

                // Unsubscribing with freshly created delegates works because delegate equality
                // compares the target and the method, not the delegate instance.
                m_browserControl.Navigating -= new WebBrowserNavigatingEventHandler(browserControl_Navigating);
                m_browserControl.Navigated -= new WebBrowserNavigatedEventHandler(browserControl_Navigated);
                m_browserControl.NewWindow -= new System.ComponentModel.CancelEventHandler(browserControl_NewWindow);
                m_browserControl.DocumentCompleted -= new WebBrowserDocumentCompletedEventHandler(browserControl_DocumentCompleted);
                m_browserControl.VisibleChanged -= new EventHandler(m_browserControl_VisibleChanged);
                try
                {
                    // The document is null when nothing has loaded. A NullReferenceException from
                    // its Window is caught locally so the remaining cleanup still runs.
                    if (m_thisDocument != null)
                    {

                        m_thisDocument.Window.Error -= new HtmlElementErrorEventHandler(Window_Error);
                        m_thisDocument.Window.DetachEventHandler("onerror", HtmlWindowError);
                        m_thisDocument.Click -= new HtmlElementEventHandler(thisDocument_Click);
                        m_thisDocument.MouseUp -= new HtmlElementEventHandler(thisDocument_MouseUp);

                    }
                }
                catch (NullReferenceException ex)
                {
                    AddInTrace.WriteException(ex);
                }
                // Each subscriber is removed from the invocation list so this gadget no longer
                // holds references to external handlers. A delegate of another type becomes null
                // through the as cast, and removing null has no effect.
                if (OnBrowserHistoryChange != null)
                {
                    foreach (Delegate eh in OnBrowserHistoryChange.GetInvocationList())
                    {
                        OnBrowserHistoryChange -= eh as Action<BrowserHistoryEventArgs>;
                    }
                }
                if (OnGadgetEventHandler != null)
                {
                    foreach (Delegate eh in OnGadgetEventHandler.GetInvocationList())
                    {
                        OnGadgetEventHandler -= eh as Action<object, EventArgs>;
                    }
                }

                // The browser is detached from the host before both are disposed. After
                // m_browserControl is set to null, a second UnloadControl throws at the first
                // unsubscription and ends in the outer catch.
                m_winformsHost.Child = null;
                m_winformsHost.Dispose();
                m_browserControl.Dispose();
                m_browserControl = null;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            finally
            {
                AddInTrace.LogMethodExit();
            }
        }
        /// <summary>
        /// This method gets call when html document is clicked
        /// and opens a new page with new url.        
        /// </summary>
        /// <param name="sender">Object of the Sender Class</param>
        /// <param name="e">Parameter of the Event</param>
        private void thisDocument_Click(object sender, HtmlElementEventArgs e)
        {
            AddInTrace.LogMethodEntry();
            try
            {
                // On any page containing the event map button, the click is cancelled in the
                // document. It leaves m_openNewWindow true and m_navigatingCancelled false for the
                // navigation handlers that run next.
                if (CheckAndOpenEventMapUrl())
                {
                    m_openNewWindow = true;
                    m_navigatingCancelled = false;
                    e.ReturnValue = false;
                    return;
                }
                // The focused element stands in for the clicked element. When it is null, none of
                // the link handling below runs.
                HtmlElement activeElement = m_thisDocument.ActiveElement;
                string isTargetNew = string.Empty;
                string thisDocumentSource = string.Empty;

                HtmlElement closeButton = null;
                HtmlElement ignoreButtonIds = null;
                Guid currentGuid = Guid.Empty;
                Guid googleCurrentGuid = Guid.Empty;
                if (activeElement != null)
                {
                    try
                    {
                        // The title, href, target and outer HTML are captured into fields and
                        // locals for the checks below; the href is also kept in _gadgetShepardUrl.
                        m_gadgetTitle = activeElement.OuterText;
                        m_gadgetURL = activeElement.GetAttribute("href");
                        _gadgetShepardUrl = activeElement.GetAttribute("href");
                        isTargetNew = activeElement.GetAttribute("target");
                        thisDocumentSource = activeElement.OuterHtml;
                        _gadgetLinks = m_thisDocument.GetElementsByTagName("A");
                        // The validation tab flag is recomputed only when the parent is a
                        // PageControl. Under any other parent it keeps its previous value.
                        if (GadgetParent is PageControl)
                        {
                            if (((PageControl)GadgetParent).GadgetName.ToLower(CultureInfo.CurrentCulture).Equals("citedcases"))
                            {
                                m_isValidationTab = true;
                            }
                            else
                            {
                                m_isValidationTab = false;
                            }
                        }
                        // The Delivery gadget is switched to "Cite by Cite" only for real links on
                        // an ordinary page, and not on Bing, Google or custom search pages or the
                        // validation tab. The parent check compares against the type's full name
                        // as returned by ToString.
                        if (!m_isBingSearchInProgress && !m_isBingTab && !m_isCustomSearchPageForBing && !m_isCustomSearchPageForGoogle && !m_isGoogleSearchInProgress && !m_isGoogleTab && !m_isValidationTab && !string.IsNullOrWhiteSpace(m_gadgetURL) && GadgetParent.ToString() == "Telbeno.Lmo.Gadgets.PageControl")
                        {
                            foreach (IGadget gadget in ((PageControl)GadgetParent).ChildGadgets)
                            {
                                if (gadget.GadgetName.Equals("brwDelivery"))
                                {                                  
                                    ((DeliveryGadget)gadget.FindGadget("brwDelivery")).changeVisibility_ForDeliveryGadget("Cite by Cite");
                                }
                            }
                        }

                        bool bingVAClicked = false;
                        if (!string.IsNullOrEmpty(activeElement.Id))
                        {
                            // A View All link on a Bing results page gets a fresh guid only when
                            // both a document id and a parent event id exist. That guid is later
                            // passed to OpenLinkInNewTab.
                            if (activeElement.Id.Equals("bingViewAllLink") && GetDocumentId() != Guid.Empty)
                            {
                                if (ParentGadgetEventId != Guid.Empty)
                                {
                                    currentGuid = Guid.NewGuid();
                                    CurrentLinksEventId = currentGuid;
                                    bingVAClicked = true;
                                }
                            }
                        }
                        // The id match ignores case, but getcontentview is matched against the
                        // lower-cased href. ignoreNewTab is only ever set here, never cleared.
                        if (activeElement.Id != null && activeElement.Id.Equals("Purchasenow", StringComparison.CurrentCultureIgnoreCase) && m_gadgetURL.ToLower().Contains("getcontentview"))
                        {
                            ignoreNewTab = true;
                        }
                        bool googleVAClicked = false;
                        if (!string.IsNullOrEmpty(activeElement.Id))
                        {
                            if (activeElement.Id.Equals("GoogleViewAllLink") && GetDocumentId() != Guid.Empty)
                            {
                                if (ParentGadgetEventId != Guid.Empty)
                                {
                                    googleCurrentGuid = Guid.NewGuid();
                                    CurrentLinksEventId = googleCurrentGuid;
                                    googleVAClicked = true;
                                }
                            }
                        }
                        // For any click that is not a View All, the first parent event id is
                        // remembered once as LastLinksEventId. Each click then gets a new
                        // CurrentLinksEventId, and the focus or book browse marker is updated.
                        if (!bingVAClicked && !googleVAClicked)
                        {
                            if (LastLinksEventId == Guid.Empty)
                            {
                                LastLinksEventId = ParentGadgetEventId;
                            }
                            CurrentLinksEventId = Guid.NewGuid();
                            CheckForFocusOrBookBrowse(activeElement);
                        }
                        // A link click is gated on the preferences validation. When it fails, the
                        // handler stops with m_navigatingCancelled set to true.
                        if (!string.IsNullOrEmpty(m_gadgetURL))
                        {
                            if (!PreferencesDialogHelper.Current.ExecuteValidateAndOpenForms(false))
                            {
                                e.ReturnValue = true;
                                m_navigatingCancelled = true;
                                return;
                            }
                            else
                            {
                                m_documentClicked = true;
                            }
                        }
                        // An element with id LMO_IGNORE_BUTTON_IDS lists ids in its content
                        // attribute. When IsControlIdInMetaContent matches the clicked id, the
                        // click is left to the page and m_documentClicked is cleared.
                        ignoreButtonIds = m_thisDocument.GetElementById("LMO_IGNORE_BUTTON_IDS");
                        if (ignoreButtonIds != null)
                        {
                            if (IsControlIdInMetaContent(activeElement.Id, ignoreButtonIds.GetAttribute("content")))
                            {
                                m_documentClicked = false;
                                return;
                            }
                        }

                        // Ids listed in the LMO_CLOSE_BUTTON_IDS element's content close the whole
                        // tab instead of navigating.
                        closeButton = m_thisDocument.GetElementById("LMO_CLOSE_BUTTON_IDS");
                        if (closeButton != null)
                        {
                            if (IsControlIdInMetaContent(activeElement.Id, closeButton.GetAttribute("content")))
                            {
                                GadgetContainer.CloseTabItem(GadgetPage.PageTab);
                                return;
                            }
                        }
                        // The pager links of the custom search page use an about:blank href and
                        // are recognised by id fragment. When the page move reports false, the
                        // click's default action is cancelled; in every case handling stops here.
                        if (m_gadgetURL == "about:blank" && activeElement.Id.ToLower(CultureInfo.CurrentCulture).Contains("nextbingresult"))
                        {
                            if (!CustomSearchPageGoForward("Bing"))
                            {
                                e.ReturnValue = false;
                            }
                            return;
                        }
                        else if (m_gadgetURL == "about:blank" && activeElement.Id.ToLower(CultureInfo.CurrentCulture).Contains("nextgoogleresult"))
                        {
                            if (!CustomSearchPageGoForward("Google"))
                            {
                                e.ReturnValue = false;
                            }
                            return;
                        }
                        else if (m_gadgetURL == "about:blank" && activeElement.Id.ToLower(CultureInfo.CurrentCulture).Contains("previousbingresult"))
                        {
                            if (!CustomSearchPageGoBack("Bing", false))
                            {
                                e.ReturnValue = false;
                            }
                            return;
                        }
                        else if (m_gadgetURL == "about:blank" && activeElement.Id.ToLower(CultureInfo.CurrentCulture).Contains("previousgoogleresult"))
                        {
                            if (!CustomSearchPageGoBack("Google", false))
                            {
                                e.ReturnValue = false;
                            }
                            return;
                        }
                        else if (m_gadgetURL.ToLower(CultureInfo.CurrentCulture).Contains("bing.com") || m_gadgetURL.ToLower(CultureInfo.CurrentCulture).Contains("google"))
                        {
                            m_openNewWindow = true;
                        }
                        // An element whose HTML contains onclick=return; acts as a close request.
                        // The user is asked to confirm, the tab closes on Yes, and the handler
                        // stops either way.
                        if (thisDocumentSource.ToLower(CultureInfo.CurrentCulture).Contains("onclick=return;"))
                        {
                            if (System.Windows.Forms.MessageBox.Show(CommonFunctions.GetFromResource("MessageBoxCloseText"), TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue(CommonFunctions.GetFromResource("TelbenoNexisCaption")), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                            {
                                GadgetContainer.CloseTabItem(GadgetPage.PageTab);
                            }
                            return;
                        }

                        // Check left mouse button clicked or not
                        // If the mouse button is not clicked,  
                        // page is loaded but not initiated by user.                        
                        if (e.MouseButtonsPressed == MouseButtons.Left || e.MouseButtonsPressed == MouseButtons.None)
                        {
                            // Citation ids are colon-separated integers, and a malformed one
                            // throws into the inner catch. "CitationContextNumber:4:7:2"
                            // highlights with (2, 4, 7, 0, 0) and then falls through to the normal
                            // link handling below.
                            if (activeElement.Id != null)
                            {
                                if (activeElement.Id.Contains("CitationContextNumber:"))
                                {
                                    string[] Ids = activeElement.Id.Split(':');
                                    int value1 = int.Parse(Ids[1]);
                                    int value2 = int.Parse(Ids[2]);
                                    int value3 = int.Parse(Ids[3]);                                    
                                    Notifier.HighlightClickedCitation(value3, value1, value2, 0, 0);
                                }
                                else if (activeElement.Id.Contains("CurrentCitationNumber"))
                                {
                                    // Fields 1, 2 and 4 are always read; fields 6 and 7 are read
                                    // only outside IndiaLegal. Under IndiaLegal, with field 2
                                    // equal to -2, field 5 plus one replaces field 1. For example,
                                    // "CurrentCitationNumber:3:-2:x:9:5" highlights with (9, 6,
                                    // -2, 0, 0). The href is then opened in a new tab and the
                                    // click is cancelled.
                                    string[] Ids = activeElement.Id.Split(':');
                                    int value1 = int.Parse(Ids[1]);
                                    int value2 = int.Parse(Ids[2]);
                                    if (value2 == -2)
                                    {
                                        if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.IndiaLegal))
                                        {
                                            value1 = int.Parse(Ids[5]) + 1;
                                        }
                                    }
                                    int value3 = int.Parse(Ids[4]);
                                    int value4 = 0;
                                    int value5 = 0;
                                    if (!TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.IndiaLegal))
                                    {
                                        value4 = int.Parse(Ids[6]);
                                        value5 = int.Parse(Ids[7]);
                                    }
                                    Notifier.HighlightClickedCitation(value3, value1, value2, value4, value5);
                                    BrowserGadgetEventArgs args = new BrowserGadgetEventArgs();
                                    args.BrowserDataType = BrowserUrlType.GenericUrl;
                                    args.TabLink = m_gadgetURL;
                                    if (!string.IsNullOrEmpty(activeElement.InnerText))
                                    {
                                        args.SearchText = activeElement.InnerText;
                                    }
                                    GadgetContainer.ContainerAddNewPageToContainer(args);
                                    m_openNewWindow = false;
                                    e.ReturnValue = false;
                                    return;
                                }
                            }

                            // This branch covers ordinary links: a non-empty href that does not
                            // start with javascript after lower-casing.
                            if (!string.IsNullOrEmpty(m_gadgetURL) && !m_gadgetURL.ToLower().StartsWith("javascript", StringComparison.CurrentCulture))
                            {
                                BrowserGadgetEventArgs args = new BrowserGadgetEventArgs();
                                args.BrowserDataType = BrowserUrlType.GenericUrl;
                                args.TabLink = m_gadgetURL;
                                args.SearchText = GadgetPage.SearchText;
                                // On the validation tab, the link's own text replaces the page's
                                // search text as the new tab's caption.
                                if (m_isValidationTab)
                                {
                                    if (!string.IsNullOrEmpty(activeElement.InnerText))
                                    {
                                        args.SearchText = activeElement.InnerText;
                                    }
                                }

                                // Search page clicks are instrumented as View All when the
                                // matching view-all guid was issued above, and as web research
                                // otherwise.
                                if (IsCustomSearchPageForBing)
                                {
                                    var action_type = bingVAClicked ? InstrumentationFunctionality.ValidationTabViewAll.ToString()
                                        : InstrumentationFunctionality.WebLexWebResearch.ToString();
                                    GadgetHelper.InstrumentGadgetLog(action_type, BaseGadget.GetParentContentText(true, this.GadgetParent), GadgetContainer);
                                }
                                else if (IsCustomSearchPageForGoogle)
                                {
                                    var action_type = googleVAClicked ? InstrumentationFunctionality.ValidationTabViewAll.ToString()
                                        : InstrumentationFunctionality.WebLexWebResearch.ToString();
                                    GadgetHelper.InstrumentGadgetLog(action_type, BaseGadget.GetParentContentText(true, this.GadgetParent), GadgetContainer);
                                }
                                // A link opens in a new tab when its target contains _blank or
                                // new, when a flag forces it, when the parent is an expander, or
                                // when this is the validation tab. Otherwise the browser navigates
                                // in place.
                                if (isTargetNew.ToLower(CultureInfo.CurrentCulture).Contains("_blank") || isTargetNew.ToLower(CultureInfo.CurrentCulture).Contains("new") || m_openNewWindow || m_parentIsExpander || m_isValidationTab)
                                {

                                    if (IsCustomSearchPageForBing)
                                    {
                                        OpenLinkInNewTab(activeElement, currentGuid, bingVAClicked, args);
                                        e.ReturnValue = false;
                                        m_openNewWindow = false;
                                    }
                                    else if (IsCustomSearchPageForGoogle)
                                    {
                                        OpenLinkInNewTab(activeElement, googleCurrentGuid, googleVAClicked, args);
                                        e.ReturnValue = false;
                                        m_openNewWindow = false;
                                    }
                                    else
                                    {
                                        // Hrefs containing GetContentView, GetSearchResults or
                                        // GetShepardReport (case-sensitive) neither open a tab
                                        // here nor set ReturnValue.
                                        if (!args.TabLink.Contains("GetContentView") && !args.TabLink.Contains("GetSearchResults") && !args.TabLink.Contains("GetShepardReport"))
                                        {
                                            var action_type = InstrumentationFunctionality.ValidationTabBrowse.ToString();
                                            // Martindale links take their caption from the link
                                            // text, or else from the mlink path. For example,
                                            // "...mlink=/abc/def" splits to "abc/def" and then to
                                            // "abc". A title containing View All changes the
                                            // instrumentation label.
                                            if (args.TabLink.Contains("martindale"))
                                            {
                                                if (!string.IsNullOrEmpty(m_gadgetTitle))
                                                {
                                                    args.SearchText = m_gadgetTitle;
                                                }
                                                else if (args.TabLink.ToLower().Contains("mlink"))
                                                {
                                                    args.SearchText = args.TabLink.Split(new string[] { "mlink=/" }, StringSplitOptions.None)[1].Split(new string[] { "/" }, StringSplitOptions.None)[0];
                                                }
                                                if (m_gadgetTitle.Contains("View All"))
                                                {
                                                    action_type = InstrumentationFunctionality.ValidationTabBrowse.ToString() + " View All";
                                                }
                                                GadgetHelper.InstrumentGadgetLog(action_type, BaseGadget.GetParentContentText(true, this.GadgetParent), GadgetContainer);
                                            }
                                            GadgetContainer.ContainerAddNewPageToContainer(args);
                                            e.ReturnValue = false;
                                            m_openNewWindow = false;
                                        }
                                    }


                                }
                                else
                                {
                                    // For in-place navigation, the custom search history count
                                    // grows by one once the page is, or has been, a custom search
                                    // page, and the matching search page flag is cleared.
                                    if (IsCustomSearchPageForBing || m_customSearchPageHistoryCount >= 1)
                                    {
                                        m_customSearchPageHistoryCount++;
                                        m_isCustomSearchPageForBing = false;
                                    }
                                    else if (IsCustomSearchPageForGoogle || m_customSearchPageHistoryCount >= 1)
                                    {
                                        m_customSearchPageHistoryCount++;
                                        m_isCustomSearchPageForGoogle = false;
                                    }
                                    m_openNewWindow = false;
                                    m_navigatingCancelled = false;
                                    m_documentClicked = true;
                                    // m_openNewWindow was just set to false, so the current
                                    // jurisdiction id is always pushed onto jurisdictionHistory
                                    // before the in-place navigation.
                                    if (!m_openNewWindow)
                                    {
                                        jurisdictionHistory.Push(currentJurisdictionID);
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(m_gadgetURL) && m_gadgetURL.ToLower().StartsWith("javascript:void 0", StringComparison.CurrentCulture))
                            {

                                // A "javascript:void 0" href has its default action cancelled.
                                // Other javascript hrefs and empty hrefs reach the else branch,
                                // which only resets the flags.
                                e.ReturnValue = false;
                            }
                            else
                            {
                                m_openNewWindow = false;
                                m_navigatingCancelled = false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure while handling the element is traced and ends the handler
                        // without the instrumentation record written by the outer catch.
                        AddInTrace.WriteException(ex);
                        return;
                    }

                }
            }
            catch (Exception ex)
            {
                // The handled exception is recorded with the message and session id; an
                // application type of None is reported as Monarch.
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ThisDocumentClickException.ToString(), InstrumentationCategory.HandledException.ToString(),
                GadgetContainer.Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.None.ToString()) ? OfficeAppType.Monarch.ToString() : GadgetContainer.Notifier.DocProperties.AppType.ToString(), null, null, null, null,
                "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Telbeno.Lmo.Helper.Preferences.Current.LNSessionId.ToString() + "|" + "|"));
                AddInTrace.WriteException(ex);
            }
            finally
            {
                AddInTrace.LogMethodExit();
            }
        }

        #region Check Box
        /// <summary>
        /// Attach the HTMLEvents to document
        /// </summary>
        private void AttachCheckBoxEvents()
        {

            AddInTrace.LogMethodEntry();
            try
            {
                // Every element whose id contains "checkBox" (case-sensitive) gets the same
                // onclick delegate, which routes to checkBoxButton_Click.
                if (m_browserControl.Document.All != null)
                {
                    //Find the elements and add the eventhandlers accordingly
                    IEnumerable<HtmlElement> lnkElements = m_browserControl.Document.All.Cast<HtmlElement>().Where(element => { return !String.IsNullOrEmpty(element.Id) && element.Id.Contains("checkBox"); });
                    // Where is lazy, so the filter runs once for Count and again for the loop.
                    if (lnkElements.Count() > 0)
                    {
                        EventHandler ev = this.checkBoxButton_Click;

                        foreach (HtmlElement ele in lnkElements)
                        {
                            ele.AttachEventHandler("onclick", ev);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            finally
            {
                AddInTrace.LogMethodExit();
            }
        }

        /// <summary>
        /// When any of the checkbox's are clicked, stores the current html and checkbox states
        /// and updates the buttons and parent checkbox of the delivery gadget.
        /// </summary>
        /// <param name="sender">Event Sender Object</param>
        /// <param name="e">Event Arguments Object</param>
        private void checkBoxButton_Click(object sender, EventArgs e)
        {
            AddInTrace.LogMethodEntry();
            try
            {
                // A snapshot of the body HTML is stored first, so the page's current markup with
                // its checkbox states is kept for the current page.
                bool allCheckBoxesSelected = true;
                modifiedHtmlForCurrentPage.HtmlData = m_browserControl.Document.Body.InnerHtml;
                // Every input element is considered, not only those matched by
                // AttachCheckBoxEvents.
                CheckBoxCollection = Browser.Document.GetElementsByTagName("input");
                bool anyChecked = false;
                foreach (HtmlElement checkBox in CheckBoxCollection)
                {
                    // Any previous true or false entry for this id is removed before the current
                    // value is added, so one fresh entry per id is expected in checkBoxState.
                    if (checkBoxState.Contains(new KeyValuePair<string, bool>(checkBox.Id, true)))
                    {
                        checkBoxState.Remove(new KeyValuePair<string, bool>(checkBox.Id, true));
                    }
                    if (checkBoxState.Contains(new KeyValuePair<string, bool>(checkBox.Id, false)))
                    {
                        checkBoxState.Remove(new KeyValuePair<string, bool>(checkBox.Id, false));
                    }
                    // Convert.ToBoolean parses the attribute text as True or False, ignoring case.
                    // Any other text throws and ends the handler in the catch.
                    bool checkBoxValue = System.Convert.ToBoolean(checkBox.GetAttribute("CHECKED"));
                    if (checkBoxValue)
                    {
                        anyChecked = true;
                    }
                    checkBoxState.Add(new KeyValuePair<string, bool>(checkBox.Id, checkBoxValue));
                    // A single unchecked input clears allCheckBoxesSelected. With no inputs at
                    // all, anyChecked stays false and allCheckBoxesSelected stays true, so the
                    // buttons are disabled while the parent checkbox is checked.
                    if (!System.Convert.ToBoolean(checkBox.GetAttribute("CHECKED")))
                    {
                        allCheckBoxesSelected = false;
                    }
                }
                // The Delivery gadget is found among the parent page's children by the name
                // brwDelivery. A parent that is not a PageControl throws an InvalidCastException
                // that is caught below.
                if (anyChecked)
                {
                    foreach (IGadget gadget in ((PageControl)GadgetParent).ChildGadgets)
                    {
                        if (gadget.GadgetName.Equals("brwDelivery"))
                        {
                            //Enables the InsertLink and Print buttons of Delivery Gadget
                            ((DeliveryGadget)gadget.FindGadget("brwDelivery")).ToggleEnabledInsertPrintButtons(true);
                        }
                    }
                }
                else
                {
                    foreach (IGadget gadget in ((PageControl)GadgetParent).ChildGadgets)
                    {
                        if (gadget.GadgetName.Equals("brwDelivery"))
                        {
                            //Disables the InsertLink and Print buttons of Delivery Gadget
                            ((DeliveryGadget)gadget.FindGadget("brwDelivery")).ToggleEnabledInsertPrintButtons(false);
                        }
                    }
                }
                // The Delivery gadget's parent checkbox mirrors the inputs: it is checked only
                // when every input is checked and unchecked otherwise.
                if (allCheckBoxesSelected)
                {
                    foreach (IGadget gadget in ((PageControl)GadgetParent).ChildGadgets)
                    {
                        if (gadget.GadgetName.Equals("brwDelivery"))
                        {
                            ((DeliveryGadget)gadget.FindGadget("brwDelivery")).CheckParentCheckBox();
                        }
                    }
                }
                else
                {
                    foreach (IGadget gadget in ((PageControl)GadgetParent).ChildGadgets)
                    {
                        if (gadget.GadgetName.Equals("brwDelivery"))
                        {
                            ((DeliveryGadget)gadget.FindGadget("brwDelivery")).UnCheckParentCheckBox(true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            finally
            {
                AddInTrace.LogMethodExit();
            }
        }
        #endregion
    }
}
