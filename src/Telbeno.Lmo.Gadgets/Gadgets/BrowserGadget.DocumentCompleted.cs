/*
 * Reacts to each finished page load in the hosted WinForms browser and then adjusts the
 * surrounding gadget. The page is classified by its URL, title and body text to decide whether
 * navigation and a delivery bar are shown. Inline window-close handlers are rewritten, and the
 * load is passed on to the Bing, Google or citation processing. The header, height and progress
 * state are updated, and the delivery panels are set from the page type in the first form's
 * data-pagename attribute. Helpers build a custom context menu whose Copy items follow the text
 * selection, handle Ctrl+C, and open popup requests in a separate window. Defining CODE_ANALYSIS
 * keeps the SuppressMessage attribute below in the build, since that attribute is conditional on
 * this symbol.
 */
#define CODE_ANALYSIS

#region NameSpaces

using System.Collections;

#endregion

namespace Telbeno.Lmo.Gadgets
{
    #region NameSpaces

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Web;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Forms;
    using System.Xml.Linq;
    using Helper;
    using Telbeno.Lmo.Diagnostics.Service;
    using Telbeno.Lmo.Gadgets.Common;
    using Telbeno.Lmo.Logger;
    using Telbeno.LMO.Manager.Client;
    using Preferences;
    using HtmlDocument = System.Windows.Forms.HtmlDocument;
    using System.Windows.Media.Effects;
    using Telbeno.Lmo.Common;
    using System.Windows.Threading;
    using mshtml;

    #endregion

    /// <summary>
    ///     Interaction logic for BrowserGadget.xaml
    /// </summary>
    public partial class BrowserGadget : BaseGadget
    {
        #region Events and Methods

        
        /// <summary>
        /// Runs in a fixed order: it sets the load flags, applies zoom and the DocTools menu, then
        /// decides navigation and delivery-bar visibility. It then rewrites the body, dispatches to
        /// the search and citation processors, updates the header and progress state, injects list
        /// scripts and finally sets panel visibility by page type. Only the finally block catches
        /// nothing. An exception anywhere leaves the method after logging the exit and clearing
        /// m_innerHtml.
        /// </summary>
        void browserControl_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            this.LogMethodEntry();
            // A fresh VCMManager is made on every load, and only its IgnoreDeliveryGadget flag is
            // used, near the end of the method.
            VCMManager obj = new VCMManager();
            try
            {
                // Pairs the loaded URL with this gadget's unique id so that traces from several
                // browser gadgets can be told apart.
                AddInTrace.WriteInfo("document loaded to URL:" + e.Url.AbsoluteUri + Environment.NewLine + "Instance Id for browser gadget:" + this.m_uniqueId, TraceLevel.Verbose);


                // These two flags are set before any null checks, so they change even when the
                // document or body is missing and the rest of the processing is skipped.
                this.m_documentLoaded = true;
                this.m_openNewWindow = false;
                // All of the page work needs both the document and its body. Without them the
                // method only clears DocTitle below and exits.
                if (this.m_thisDocument != null)
                {
                    if (this.m_thisDocument.Body != null)
                    {
                        if (this.m_thisDocument.Title.Equals("Cite with Context") || string.IsNullOrEmpty(this.m_thisDocument.Title))
                        {
                            // Zoom is applied only to untitled pages or to pages titled "Cite with
                            // Context". For example, a ZoomValue of 125 produces the style text
                            // "Zoom: 125%".
                            this.m_thisDocument.Body.Style = string.Format("Zoom: {0}%", Notifier.ZoomValue);
                        }
                        //Changes done for DocTools context menu
                        if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LbuDocTools) && Helper.Preferences.Current.TelbenoUserEntitlement.DocTools)
                        {
                            // Runs only for the DocTools adaptation and a user with the DocTools
                            // entitlement. InsertDTContextMenu then checks that the page is a full
                            // document before injecting anything.
                            InsertDTContextMenu();
                        }

                        #region MultipleGadgetDisplayLogic

                        // Both flags start false, and the chain below sets them in three tiers.
                        // Content-view pages keep navigation hidden. The listed search, home,
                        // sign-in and empty-body pages show navigation without the delivery bar.
                        // Other pages that pass the third test show both.
                        Boolean showDRBar = false;
                        Boolean showNavigation = false;

                        // The configured research home page is matched as a substring of the
                        // loaded URL in the second tier.
                        string tmpResearchBrowseHomePage = Telbeno.Lmo.Common.TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("ResearchBrowserHomePage");
                        if (m_browserControl.Document != null)
                        {
                            // Tested first and case-insensitively, so a content-view URL wins even
                            // if it also matches a later tier. Both flags then stay false.
                            if (e.Url.AbsoluteUri.ToLower().Contains("getcontentview"))
                            {
                                showNavigation = false;
                            }
                            else if ((e.Url.AbsoluteUri.Contains("about:blank") && m_browserControl.Document.Title.Contains("Telbeno® Web")) ||
                                            e.Url.AbsoluteUri.Contains("GetSearchResults") ||
                                            m_browserControl.Document.Title.ToLower().Contains("sign in") ||
                                            (e.Url.AbsoluteUri.ToLower().Contains("martindale") && (e.Url.AbsoluteUri.ToLower().Contains("search"))) ||
                                            e.Url.AbsoluteUri.Contains("bing.html") ||
                                            e.Url.AbsoluteUri.Contains("Google.html") ||
                                            e.Url.AbsoluteUri.ToLower().Contains("eventviewer") ||
                                            e.Url.AbsoluteUri.ToLower().Contains("gotocontentview") ||
                                            string.IsNullOrEmpty(m_browserControl.Document.Body.InnerText) ||
                                            e.Url.AbsoluteUri.Contains(tmpResearchBrowseHomePage) ||
                                            m_browserControl.Document.Title.Equals("Google") ||
                                            m_browserControl.Document.Title.Equals("Bing") ||
                                            e.Url.AbsoluteUri.Contains("bing.com") || (m_browserControl.Document.Title.Equals("Free Online Legal Research | Telbeno® Web") && e.Url.AbsoluteUri.Equals("http://www.lexisweb.example/")))
                            {
                                // Any second-tier match shows navigation but keeps the delivery
                                // bar off. Some of the tests lowercase the URL first, while others
                                // such as "bing.html" and "GetSearchResults" are case-sensitive.
                                showDRBar = false;
                                showNavigation = true;
                            }
                            else if ((e.Url.AbsoluteUri.Contains("lexisweb") && e.Url.AbsoluteUri.Contains("url=")) || !(m_browserControl.Document.Title.Contains("Telbeno® Web")))
                            {
                                // The third tier covers wrapped link URLs and any page whose title
                                // lacks the web-site marker. Search results, report URLs and full
                                // table-of-contents URLs are still excluded, so both flags stay
                                // false for them. For example, an external page titled "Example"
                                // with a plain URL gets both flags set to true.
                                if (!(e.Url.AbsoluteUri.Contains("GetSearchResults")) && !(e.Url.AbsoluteUri.ToLower().Contains("Shepards/GetShepardReport".ToLower())) && !(e.Url.AbsoluteUri.ToLower().Contains("FullToc/GetTableOfContents".ToLower())))
                                {
                                    showDRBar = true;
                                    showNavigation = true;
                                }
                            }
                        }
                        // Reads the gadget's XML configuration. A missing attribute means false.
                        // Unlike the guarded parses below, a value that is not "true" or "false"
                        // (in any case) makes Convert.ToBoolean throw here without a catch in this
                        // method.
                        XAttribute tbDRBValue = GadgetElement.Attribute("DeliveryBarVisibility");
                        bool tmpShowDR = false;
                        if (tbDRBValue != null)
                        {
                            tmpShowDR = Convert.ToBoolean(tbDRBValue.Value);
                        }

                        // The delivery bar is created or reconfigured only when navigation is
                        // shown. Otherwise m_deliveryBar keeps its state from earlier loads.
                        if (showNavigation)
                        {
                            // "LGB Page" mode needs both the configured switch and a third-tier
                            // page. Every other navigation-shown page falls to the home-page mode
                            // below.
                            if (tmpShowDR && showDRBar)
                            {
                                // The bar is created lazily once and reused on later loads. Its
                                // constructor receives the same configured value, parsed again
                                // here with a catch so that bad text only logs and leaves
                                // showButtonBar false.
                                if (m_deliveryBar == null)
                                {
                                    bool showButtonBar = false;
                                    if (tbDRBValue != null)
                                    {
                                        try
                                        {
                                            showButtonBar = Convert.ToBoolean(tbDRBValue.Value);
                                        }
                                        catch (Exception ex)
                                        {
                                            AddInTrace.WriteInfo(ex.Message);
                                        }
                                    }

                                    m_deliveryBar = new DeliveryGadget(this, showButtonBar, false);
                                }
                                m_deliveryBar.SetVisibilityOfControls("LGB Page");
                            }
                            else
                            {
                                // This branch also creates the bar when it is missing, so
                                // m_deliveryBar is non-null after any load that shows navigation.
                                if (m_deliveryBar == null)
                                {
                                    bool showButtonBar = false;
                                    if (tbDRBValue != null)
                                    {
                                        try
                                        {
                                            showButtonBar = Convert.ToBoolean(tbDRBValue.Value);
                                        }
                                        catch (Exception ex)
                                        {
                                            AddInTrace.WriteInfo(ex.Message);
                                        }
                                    }

                                    m_deliveryBar = new DeliveryGadget(this, showButtonBar, false);
                                }

                                // Inside a PageControl, home-page mode is skipped while the
                                // navigator's citation view shows a citations list. The cast
                                // expects ChildGadgets[0] to be a NavigatorGadget. Any failure
                                // there is logged and leaves selection empty, which counts as not
                                // a list. For example, the value "Citations List" lowercases to a
                                // match, so the mode is left unchanged.
                                if (this.GadgetParent is PageControl)
                                {
                                    string selection = string.Empty;
                                    try
                                    {
                                        selection = ((NavigatorGadget)((PageControl)GadgetParent).ChildGadgets[0]).cmbCiteView.SelectedValue.ToString();
                                    }
                                    catch (Exception ex)
                                    {
                                        AddInTrace.WriteInfo(ex.Message);
                                    }
                                    if (selection == null || (selection != null && !selection.ToLower().Contains("citations list")))
                                    {
                                        m_deliveryBar.SetVisibilityOfControls("LGB Home Page");
                                    }
                                }
                                else
                                {
                                    m_deliveryBar.SetVisibilityOfControls("LGB Home Page");
                                }
                            }

                        }
                        #endregion






                        // The body HTML is cached in m_innerHtml only for this call, because the
                        // finally block nulls it. A null body HTML ends processing early. In that
                        // case the progress control is removed, but the progress manager is not
                        // unregistered and DocTitle is not cleared.
                        m_innerHtml = m_thisDocument.Body.InnerHtml;
                        if (m_innerHtml == null)
                        {
                            this.RemoveProgressControl();
                            return;
                        }

                        // Replaces the exact inline window-close handler text with a no-op return.
                        // Assigning InnerHtml replaces the body content, so the rewritten handlers
                        // take effect.
                        if (m_innerHtml.ToLower(CultureInfo.CurrentCulture).Contains("onclick=javascript:window.close();"))
                        {
                            m_innerHtml = m_innerHtml.Replace("onclick=javascript:window.close();", "onclick=return;");
                            m_thisDocument.Body.InnerHtml = m_innerHtml;
                        }


                        // Continues a Bing search, using the stored text and result offset, either
                        // when one was flagged as running or when the local bing.html page has
                        // loaded.
                        if (m_isBingSearchInProgress || e.Url.AbsoluteUri.Contains("bing.html"))
                        {
                            this.ProcessBingSearch(m_bingSearchText, m_currentBingOffset);
                        }

                        // Continues a Google search in the same way, using the stored search text.
                        if (m_isGoogleSearchInProgress || e.Url.AbsoluteUri.Contains("Google.html"))
                        {
                            ProcessGoogleSearch(m_googleSearchText);
                        }

                        // Citation-context pages are identified only by the file name in the URL.
                        if (e.Url.AbsoluteUri.Contains("CitationContext.html"))
                        {
                            this.ProcessCitationContext();
                        }

                        // How the header is updated depends on the parent type. PageControl
                        // parents go through UpdateGadgetHeader. LinksGadget parents copy the
                        // document title only for the Google, Bing and web-site home pages.
                        if (this.GadgetParent is PageControl)
                        {
                            this.UpdateGadgetHeader();
                        }
                        if (this.GadgetParent is LinksGadget)
                        {
                            if (m_browserControl.Document.Title.Equals("Google") || m_browserControl.Document.Title.Equals("Bing") || (m_browserControl.Document.Title.Equals("Free Online Legal Research | Telbeno® Web")
                                && e.Url.AbsoluteUri.Equals("http://www.lexisweb.example/")))
                            {
                                this.GadgetPage.HeaderText = m_browserControl.Document.Title;
                            }
                        }

                        // The height is recalculated only for stretched gadgets, after the body
                        // may have been rewritten above.
                        if (this.IsStretchTrue)
                        {
                            ResetHeight();
                        }

                        // The progress indicator is removed and the progress manager unregistered
                        // only after all the content processing, so they stay active while it
                        // runs.
                        this.RemoveProgressControl();

                        progressMan.Unregister(this);

                        if (m_browserControl.Document != null)
                        {
                            // Checkbox events are attached again on every load, because each
                            // loaded document has its own elements.
                            this.AttachCheckBoxEvents();
                        }

                        if (NavigationPressed == true)
                        {
                            // Clears the navigation-pressed marker once a load has completed.
                            NavigationPressed = false;
                        }

                        // Runs the delivery meta lookup, which happens only when a navigation bar
                        // exists.
                        this.SetPrintAndDRBButtonVisibility();

                        #region Multiple Gadget Configuration
                        if (m_browserControl.Document != null)
                        {
                            // For duplicate entity pages, two scripts are appended to the head:
                            // jQuery from an external CDN, and a prepareList function.
                            // InvokeScript calls prepareList once straight away. The function
                            // retries every 50 ms until window.jQuery exists, so it works
                            // whichever script finishes first.
                            if (m_isDuplicateAUEntityPage == true)
                            {
                                var headCollection = m_browserControl.Document.GetElementsByTagName("head")[0];
                                HtmlElement scriptEl = m_browserControl.Document.CreateElement("script");

                                IHTMLScriptElement element = (IHTMLScriptElement)scriptEl.DomElement;
                                element.src = "https://ajax.aspnetcdn.com/ajax/jQuery/jquery-1.4.2.min.js";
                                headCollection.AppendChild(scriptEl);
                                HtmlElement Script = m_browserControl.Document.CreateElement("script");

                                IHTMLScriptElement element1 = (IHTMLScriptElement)Script.DomElement;
                                // The injected function marks each item under #expList that has a
                                // nested list as collapsed and hides its child lists. The this ==
                                // event.target test toggles only the clicked item itself, not its
                                // ancestors, and returning false stops the click from bubbling.
                                element1.text = @"
                function prepareList() {
                    // jQuery loads after this script: the list waits for it
                    if (!window.jQuery) {
                        setTimeout(prepareList, 50);
                        return;
                    }
                    $('#expList').find('li:has(ul)')
                    .click( function(event) {
                        if (this == event.target) {
                            $(this).toggleClass('expanded');
                            $(this).children('ul').toggle();
                        }
                    return false;
                    })
                    .addClass('collapsed')
                    .children('ul').hide();       
                };";
                                headCollection.AppendChild(Script);

                                // once: the list is prepared when jQuery has loaded
                                m_browserControl.Document.InvokeScript("prepareList");
                            }

                            // Only the "CiteList" and "Cite with Context" titles scroll to the
                            // selected citation anchor.
                            if ((m_browserControl.Document.Title == "CiteList") || (m_browserControl.Document.Title == "Cite with Context"))
                            {
                                ScrolltoCitation();
                            }

                            // The page type comes from the data-pagename attribute of the first
                            // form and stays empty when the page has no form. The identity Select
                            // is lazy, so Count and First each walk the form collection again.
                            string m_PageType = string.Empty;
                            string m_tmpShepardUrl = string.Empty;
                            string m_tmpTableOfContentsUrl = string.Empty;

                            IEnumerable<HtmlElement> metaElementCollection = m_browserControl.Document.GetElementsByTagName("form").Cast<HtmlElement>().Select<HtmlElement, HtmlElement>(metaelement => metaelement);

                            if (metaElementCollection.Count() > 0)
                            {
                                m_PageType = metaElementCollection.First<HtmlElement>().GetAttribute("data-pagename");
                            }

                            // Only full-document pages read the report and table-of-contents
                            // links. In each case the CONTENT of the first meta tag with the
                            // matching name is used.
                            if (m_PageType == "FullDocView")
                            {
                                IEnumerable<HtmlElement> SRCollection = m_browserControl.Document.GetElementsByTagName("meta").Cast<HtmlElement>().Where<HtmlElement>(metaelement => !string.IsNullOrEmpty(metaelement.Name) && metaelement.Name.Equals("shepUri"));
                                if (SRCollection.Count() > 0)
                                {
                                    m_tmpShepardUrl = SRCollection.First<HtmlElement>().GetAttribute("CONTENT");
                                }

                                IEnumerable<HtmlElement> TOCollection = m_browserControl.Document.GetElementsByTagName("meta").Cast<HtmlElement>().Where<HtmlElement>(metaelement => !string.IsNullOrEmpty(metaelement.Name) && metaelement.Name.Equals("tocUri"));
                                if (TOCollection.Count() > 0)
                                {
                                    m_tmpTableOfContentsUrl = TOCollection.First<HtmlElement>().GetAttribute("CONTENT");
                                }
                            }

                            // Table-of-contents pages hide the download, email and print buttons
                            // on the local bar, but only when that bar has already been created.
                            if (m_PageType == "Toc")
                            {
                                if (m_deliveryBar != null)
                                {
                                    m_deliveryBar.btnDownload.Visibility = System.Windows.Visibility.Collapsed;
                                    m_deliveryBar.btnEmail.Visibility = System.Windows.Visibility.Collapsed;
                                    m_deliveryBar.btnPrint.Visibility = System.Windows.Visibility.Collapsed;
                                }
                            }

                            // When no shepUri meta is present, haveShepUrl is false, and that
                            // collapses the full-document panel below. For example, a FullDocView
                            // page without the meta gets its panel shown and then collapsed.
                            bool haveShepUrl = true;
                            if (string.IsNullOrEmpty(m_tmpShepardUrl))
                            {
                                haveShepUrl = false;
                            }

                            // In multipart layouts, the delivery gadget is found by walking up
                            // from this gadget by the name "brwDelivery", and only when the WPF
                            // parent's type name is "Grid". Search hides the gadget and its panel.
                            // FullDocView shows both and drops the panel when there is no report
                            // link. An empty page type shows the local bar and the found gadget.
                            // Other types change nothing here.
                            if (IsMultiPart == true)
                            {
                                if (m_PageType == "Search")
                                {
                                    if (this.Parent.GetType().Name == "Grid")
                                    {
                                        DeliveryGadget deliveryGadget = (DeliveryGadget)this.FindGadgetByBottomUp("brwDelivery");
                                        deliveryGadget.Visibility = System.Windows.Visibility.Collapsed;
                                        deliveryGadget.FullDocStackPanel.Visibility = System.Windows.Visibility.Collapsed;
                                    }

                                }
                                else if (m_PageType == "FullDocView")
                                {
                                    if (this.Parent.GetType().Name == "Grid")
                                    {
                                        DeliveryGadget deliveryGadget = (DeliveryGadget)this.FindGadgetByBottomUp("brwDelivery");
                                        deliveryGadget.Visibility = System.Windows.Visibility.Visible;
                                        deliveryGadget.FullDocStackPanel.Visibility = System.Windows.Visibility.Visible;

                                        if (haveShepUrl == false)
                                        {
                                            deliveryGadget.FullDocStackPanel.Visibility = System.Windows.Visibility.Collapsed;
                                        }
                                    }

                                }
                                else if (string.IsNullOrEmpty(m_PageType))
                                {
                                    if (m_deliveryBar != null)
                                    {
                                        m_deliveryBar.Visibility = System.Windows.Visibility.Visible;
                                        if (this.Parent.GetType().Name == "Grid")
                                        {
                                            ((DeliveryGadget)this.FindGadgetByBottomUp("brwDelivery")).Visibility = System.Windows.Visibility.Visible;
                                        }
                                    }
                                    else if (this.Parent.GetType().Name == "Grid")
                                    {
                                        ((DeliveryGadget)this.FindGadgetByBottomUp("brwDelivery")).Visibility = System.Windows.Visibility.Visible;
                                    }
                                }
                            }
                            else
                            {
                                // In single-part layouts, FullDocView shows the local bar and its
                                // panel, again collapsing the panel without a report link, and
                                // then does the same for the found gadget. Search collapses only
                                // the found gadget's panel. Every other type only makes the bars
                                // visible, here with null checks on Parent and on the lookup
                                // result.
                                if (m_PageType == "FullDocView")
                                {
                                    if (m_deliveryBar != null)
                                    {
                                        m_deliveryBar.Visibility = System.Windows.Visibility.Visible;
                                        m_deliveryBar.FullDocStackPanel.Visibility = System.Windows.Visibility.Visible;

                                        if (haveShepUrl == false)
                                        {
                                            m_deliveryBar.FullDocStackPanel.Visibility = System.Windows.Visibility.Collapsed;
                                        }
                                        if (this.Parent.GetType().Name == "Grid")
                                        {
                                            DeliveryGadget deliveryGadget = (DeliveryGadget)this.FindGadgetByBottomUp("brwDelivery");
                                            deliveryGadget.Visibility = System.Windows.Visibility.Visible;
                                            deliveryGadget.FullDocStackPanel.Visibility = System.Windows.Visibility.Visible;

                                            if (haveShepUrl == false)
                                            {
                                                deliveryGadget.FullDocStackPanel.Visibility = System.Windows.Visibility.Collapsed;
                                            }
                                        }
                                    }
                                    else if (this.Parent.GetType().Name == "Grid")
                                    {
                                        DeliveryGadget deliveryGadget = (DeliveryGadget)this.FindGadgetByBottomUp("brwDelivery");

                                        if (haveShepUrl == false)
                                        {
                                            deliveryGadget.FullDocStackPanel.Visibility = System.Windows.Visibility.Collapsed;
                                        }
                                        else
                                        {
                                            deliveryGadget.FullDocStackPanel.Visibility = System.Windows.Visibility.Visible;
                                        }
                                    }

                                }
                                else if (m_PageType == "Search")
                                {
                                    if (this.Parent.GetType().Name == "Grid")
                                    {
                                        DeliveryGadget deliveryGadget = (DeliveryGadget)this.FindGadgetByBottomUp("brwDelivery");
                                        deliveryGadget.FullDocStackPanel.Visibility = System.Windows.Visibility.Collapsed;
                                    }
                                }
                                else
                                {
                                    if (m_deliveryBar != null)
                                    {
                                        m_deliveryBar.Visibility = System.Windows.Visibility.Visible;
                                        if (this.Parent != null && this.Parent.GetType().Name == "Grid")
                                        {
                                            DeliveryGadget deliveryGadget = (DeliveryGadget)this.FindGadgetByBottomUp("brwDelivery");
                                            if (deliveryGadget != null)
                                            {
                                                deliveryGadget.Visibility = System.Windows.Visibility.Visible;
                                            }
                                        }

                                    }

                                }
                            }

                            // Runs after the layout rules above, so inside a LinksGadget a report
                            // link re-shows the local panel even if it was collapsed earlier.
                            if (m_tmpShepardUrl.Contains("Shepards/GetShepardReport") && this.GadgetParent is LinksGadget && m_deliveryBar != null)
                            {
                                m_deliveryBar.FullDocStackPanel.Visibility = System.Windows.Visibility.Visible;
                            }

                            // A full table-of-contents link likewise re-shows the panel and also
                            // reveals the TOC button on the local bar.
                            if (m_tmpTableOfContentsUrl.Contains("FullToc/GetTableOfContents") && this.GadgetParent is LinksGadget && m_deliveryBar != null)
                            {
                                m_deliveryBar.FullDocStackPanel.Visibility = System.Windows.Visibility.Visible;
                                m_deliveryBar.btnTOC.Visibility = System.Windows.Visibility.Visible;
                            }

                            // Hidden keeps the bar's layout space, unlike Collapsed. The flag is
                            // then reset on this call's VCMManager instance.
                            if (obj.IgnoreDeliveryGadget)
                            {
                                m_deliveryBar.Visibility = Visibility.Hidden;
                                obj.IgnoreDeliveryGadget = false;
                            }

                        }
                        #endregion
                    }
                   
                }
                // Cleared at the end of every load that reaches this point; the early return and
                // any exception skip it.
                Gadgets.BrowserControlScripting.DocTitle = string.Empty;
            }
            finally
            {
                // Runs on every exit, including the early return, so m_innerHtml never holds HTML
                // between loads.
                this.LogMethodExit();
                m_innerHtml = null;
            }
        }

        /// <summary>
        /// Scrolls to the first anchor whose Name attribute is "selectedcite", aligning it with the
        /// top of the view. When no anchor matches, nothing scrolls.
        /// </summary>
        private void ScrolltoCitation()
        {
            this.LogMethodEntry();

            foreach (HtmlElement elem in m_browserControl.Document.GetElementsByTagName("a"))
            {

                if (elem.GetAttribute("Name") == "selectedcite")
                {
                    elem.ScrollIntoView(true);
                    this.LogMethodExit();
                    return;
                }
            }
            this.LogMethodExit();
        }
        /// <summary>
        /// Added for DocTools context menu
        /// </summary>
        private void InsertDTContextMenu()
        {
            this.LogMethodExit();
            // Checks only the direct children of the head for a META element named lmofulldocmeta.
            // The first match gets the drag handlers, the injected capture script and, for
            // entitled users, the custom menu, and then the method returns. Pages without it get
            // the browser's own context menu flag back, which CreateCustomContextMenu clears.
            // Failures are logged, not rethrown.
            try
            {
                var headCollection = m_thisDocument.GetElementsByTagName("head")[0];

                foreach (HtmlElement el in headCollection.Children)
                {
                    if (el.TagName == "META" && (el.Name == "lmofulldocmeta"))
                    {
                        // DragEnd is wired before the script file is read. If reading the file
                        // fails, this handler stays attached while the script and menu are not
                        // added.
                        m_thisDocument.Body.DragEnd += new HtmlElementEventHandler(Body_DragEnd);
                        HtmlElement scriptEl = m_thisDocument.CreateElement("script");

                        IHTMLScriptElement element = (IHTMLScriptElement)scriptEl.DomElement;

                        // The script text is read from CaptureCiteInjectable.htm in the configured
                        // folder. The using block disposes the reader even when reading fails.
                        using (StreamReader script = new StreamReader(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath + @"\CaptureCiteInjectable.htm"))
                        {
                            element.text = script.ReadToEnd();
                        }

                        headCollection.AppendChild(scriptEl);
                        m_thisDocument.AttachEventHandler("ondragstart", OnDragStart);
                        isDocToolsEntitled = Helper.Preferences.Current.TelbenoUserEntitlement.DocTools;
                        if (isDocToolsEntitled)
                        {
                            CreateCustomContextMenu();
                        }

                        return;
                    }
                }
                m_browserControl.IsWebBrowserContextMenuEnabled = true;
                return;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            finally
            {
                this.LogMethodExit();
            }
        }
        /// <summary>
        /// Added for Printing Cite with context
        /// </summary>
        private void SetPrintAndDRBButtonVisibility()
        {
            // Reads the delivery meta only when a navigation bar exists. Any error is logged so
            // that the load handler keeps running.
            this.LogMethodEntry();
            try
            {
                if (m_navigationBar != null)
                {
                    this.GetDocumentMetaData(BrowserGadget.DeliveryMetaName);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            finally
            {
                this.LogMethodExit();
            }
        }

        /// <summary>
        /// Must be called only with a PageControl parent, because of the cast. Pages under a gadget
        /// named "citedcases" (in any case) are skipped. A header is replaced only when the stored
        /// title arguments contain "Untitled", matched case-sensitively. The non-blank document
        /// title is used, falling back to "Untitled". For example, SearchText "Untitled 2" with the
        /// title "Case Report" sets the header to "Case Report".
        /// </summary>
        private void UpdateGadgetHeader()
        {
            this.LogMethodEntry();
            try
            {
                if (!((PageControl)this.GadgetParent).GadgetName.ToLower(CultureInfo.CurrentCulture).Equals("citedcases"))
                {


                    if (this.m_eventArgsForPageTitle != null && this.m_eventArgsForPageTitle.SearchText.IndexOf("Untitled") != -1)
                    {


                        if ((this.m_browserControl.DocumentTitle != null) && (this.m_browserControl.DocumentTitle.Trim() != string.Empty))
                        {
                            this.GadgetPage.HeaderText = this.m_browserControl.DocumentTitle;
                            this.GadgetPage.HeaderToolTip = this.m_browserControl.DocumentTitle;
                        }
                        else if (((PageControl)this.GadgetParent).GadgetName.ToLower(CultureInfo.CurrentCulture).Equals("citedcases"))
                        {
                            this.GadgetPage.HeaderText = "Validation";
                            this.GadgetPage.ToolTip = "Validation";
                        }
                        else
                        {
                            this.GadgetPage.HeaderText = "Untitled";
                            this.GadgetPage.ToolTip = "Untitled";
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
                this.LogMethodExit();
            }
        }
        /// <summary>
        /// GadgetTitle will display using this funtion if user not renames tab
        /// eg: In Shephards report if we DocomentCompleted event GadgetHeader is changing
        /// To avoid that we need this changes
        /// </summary>
        private void DisplayGadgetTitle()
        {
            // Walks the stored anchors and arms a flag when an anchor's href equals the stored
            // report URL. The next anchor's text becomes the header and tooltip if the header is
            // empty or "untitled" in any case. For example, with the anchors [A(href = report
            // URL), B("Report")], the header "Untitled" becomes "Report". The flag is checked
            // before the href test, so the matching link's own text is never used.
            bool findShepardLink = false;
            HtmlElementCollection anchors = _gadgetLinks;
            string ShepardUrl = _gadgetShepardUrl;
            this.LogMethodEntry();
            foreach (HtmlElement link in anchors)
            {
                if (findShepardLink)
                {
                    if (string.IsNullOrEmpty(GadgetPage.HeaderText) || GadgetPage.HeaderText.ToLower().Equals("Untitled".ToLower()))
                    {
                        GadgetPage.HeaderText = link.InnerText;
                        GadgetPage.ToolTip = link.InnerText;
                        findShepardLink = false;
                    }
                }
                if (link.GetAttribute("href").Equals(ShepardUrl))
                {
                    findShepardLink = true;
                }
            }
            this.LogMethodExit();
        }

        /// <summary>
        /// Builds five top-level items. Copy and "Copy with Cite" start disabled until
        /// Document_ContextMenuShowing finds a selection. "Copy with Cite" has no click handler of
        /// its own; its three sub-items do. Turning off the browser's menu lets this strip replace
        /// it. The ContextMenuShowing handler is attached to the current document, so each call
        /// adds another handler and strip.
        /// </summary>
        public void CreateCustomContextMenu()
        {
            this.LogMethodEntry();
            try
            {
                ContextMenuStrip m = new ContextMenuStrip();
                ToolStripMenuItem item = new ToolStripMenuItem("Copy");
                ToolStripMenuItem item1 = new ToolStripMenuItem("Copy with Cite");
                ToolStripMenuItem item2 = new ToolStripMenuItem("Select All");
                ToolStripMenuItem item3 = new ToolStripMenuItem("Print");
                ToolStripMenuItem item4 = new ToolStripMenuItem("Print Preview");
                ToolStripMenuItem itemTextCitation = new ToolStripMenuItem("Text plus citation");
                ToolStripMenuItem itemCitationformat = new ToolStripMenuItem("Text formatted as a quotation plus citation");
                ToolStripMenuItem itemCitationOnly = new ToolStripMenuItem("Citation Only");
                item.Enabled = false;
                item1.Enabled = false;
                item.Click += new System.EventHandler(CopyToolStrip_Click);
                item2.Click += new System.EventHandler(SelectAllToolStrip_Click);
                item3.Click += new System.EventHandler(PrintToolStrip_Click);
                item4.Click += new System.EventHandler(PrintPreviewToolStrip_Click);
                itemTextCitation.Click += new System.EventHandler(TextCitationMenu_Click);
                itemCitationformat.Click += new System.EventHandler(TextCitationformatMenu_Click);
                itemCitationOnly.Click += new System.EventHandler(CitationOnlyMenu_Click);
                item1.DropDownItems.Add(itemTextCitation);
                item1.DropDownItems.Add(itemCitationformat);
                item1.DropDownItems.Add(itemCitationOnly);
                m.Items.Add(item);
                m.Items.Add(item1);
                m.Items.Add(item2);
                m.Items.Add(item3);
                m.Items.Add(item4);

                m_browserControl.IsWebBrowserContextMenuEnabled = false;

                m_browserControl.ContextMenuStrip = m;

                m_browserControl.Document.ContextMenuShowing += new HtmlElementEventHandler(Document_ContextMenuShowing);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            finally
            {
                this.LogMethodExit();
            }
        }

        /// <summary>
        /// Gets the current selection through the mshtml document interface. The two Copy items are
        /// enabled when the range has non-null text and disabled when its text is null. If the
        /// selection or range is missing, they keep their previous state. The loop casts every
        /// strip item to ToolStripMenuItem, which the strip built above satisfies.
        /// </summary>
        void Document_ContextMenuShowing(object sender, HtmlElementEventArgs e)
        {
            this.LogMethodEntry();
            try
            {
                IHTMLSelectionObject domObject = ((IHTMLDocument2)m_browserControl.Document.DomDocument).selection;
                if (domObject != null)
                {
                    IHTMLTxtRange txtRange = domObject.createRange() as IHTMLTxtRange;
                    if (txtRange != null)
                    {
                        if (txtRange.text != null)
                        {
                            foreach (ToolStripMenuItem item in m_browserControl.ContextMenuStrip.Items)
                            {
                                if (item.Text.Equals("Copy") || item.Text.Equals("Copy with Cite"))
                                {
                                    item.Enabled = true;
                                }
                            }
                        }
                        else
                        {
                            foreach (ToolStripMenuItem item in m_browserControl.ContextMenuStrip.Items)
                            {
                                if (item.Text.Equals("Copy") || item.Text.Equals("Copy with Cite"))
                                {
                                    item.Enabled = false;
                                }
                            }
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
                this.LogMethodExit();
            }
        }


        /// <summary>
        /// Compares the string form of KeyData, so it matches Control+C only without other
        /// modifiers. For example, Ctrl+Shift+C gives a different string and is ignored.
        /// </summary>
        void m_browserControl_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            this.LogMethodEntry();
            try
            {
                if (e.KeyData.ToString() == "C, Control")
                {
                    GetSelectedApiCall(0, "false");
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            finally
            {
                this.LogMethodExit();
            }

        }
        /// <summary>
        /// Opens the popup in a separate NewBrowserWindow whose browser becomes the target through
        /// PPDisp. _isNewInstance blocks further requests until that window's first
        /// DocumentComplete resets it. CA2000 is suppressed because the form must outlive this
        /// method and stays open after it returns.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        void m_browserControl_NewWindow2(object sender, NewWindow2EventArgs e)
        {
            this.LogMethodEntry();
            if (_isNewInstance) return;
            _isNewInstance = true;
            var newform = new NewBrowserWindow
            {
                Height = 420,
                Width = 640,
                Text = CommonFunctions.GetFromResource("TelbenoAlvefenCaption")
            };
            newform.BrowserControl.ScriptErrorsSuppressed = true;
            newform.BrowserControl.DocumentComplete += (s, args) => _isNewInstance = false;
            e.PPDisp = newform.BrowserControl.Application;
            newform.Visible = true;
            this.LogMethodExit();
        }

        #endregion
    }
}
