/*
 * Decides, for each navigation of the embedded WinForms WebBrowser, whether to let it load in
 * place, cancel it, send it to the browser's cancel page, or cancel it and open the target as a
 * new page in the gadget container with a derived title. The choice rests on URL substrings and on
 * flags shared with the rest of the class, mainly m_documentClicked, m_documentLoaded,
 * m_navigatingCancelled and m_openNewWindow. m_documentClicked is cleared after every navigation,
 * so one click covers one navigation. The drag handlers share the lazily created overlayManager
 * and the static clipboard list. OnDragStart fills that list with one item, which Body_Drag then
 * reads at index 0.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Logger;
using Telbeno.Lmo.Helper;
using Telbeno.LMO.Manager.Client;
using System.Windows.Forms;
using mshtml;

using System.Diagnostics;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// Interaction logic for BrowserGadget.xaml
    /// </summary>
    public partial class BrowserGadget : BaseGadget, IGadget
    {
        #region Private Methods

        /// <summary>
        /// Handles the Navigating event. Early exits allow or cancel plain cases. URLs of a known
        /// content kind are then marked for a new window. The new-window path cancels the in-place
        /// load and builds BrowserGadgetEventArgs, whose SearchText becomes the title of the new
        /// page. Any exception is only logged and instrumented, and e.Cancel keeps whatever value
        /// it had when the exception was thrown.
        /// </summary>
        private void browserControl_Navigating(object sender, System.Windows.Forms.WebBrowserNavigatingEventArgs e)
        {

            Logger.AddInTrace.LogMethodEntry();

            // A fresh instance is made on each call. Its IgnoreDeliveryGadget flag is set here
            // only in the no-document case and in the table-of-contents branches.
            VCMManager vcmmanager = new VCMManager();
            try
            {
                //check if we are bringing from a cache
                citationArrowsClicked = false;
                // With no document loaded yet, the method returns without touching e.Cancel, so
                // the first load goes through. The finally block still clears m_documentClicked.
                if (Browser.Document == null)
                {
                    vcmmanager.IgnoreDeliveryGadget = false;
                    return;
                }

                if (e.Url.AbsoluteUri.ToLower() == Browser.Document.Url.AbsoluteUri.ToLower() || e.Url.AbsoluteUri.ToLower() == Browser.Document.Url.AbsoluteUri.ToLower() + "#")
                {
                    e.Cancel = false;
                    return;
                }

                // Links carrying "#nopostback" anywhere in the URL are blocked outright.
                if (e.Url.AbsoluteUri.ToLower().Contains("#nopostback"))
                {
                    e.Cancel = true;
                    return;
                }

                // Any URL containing "/hubs" is cancelled before the click and new-window logic
                // runs.
                if (e.Url.AbsoluteUri.ToLower().Contains("/hubs"))
                {
                    e.Cancel = true;
                    return;
                }


                // Script URLs always run in place and never reach the new-window checks below.
                if (e.Url.AbsoluteUri.ToLower().StartsWith("javascript"))
                {
                    e.Cancel = false;
                    return;
                }

                // The user-agent instrumentation is logged only for navigations that follow a
                // document click after the browser has finished its initial load.
                if (!isBrowserLoad)
                {
                    if (m_documentClicked)
                    {
                        Common.GadgetHelper.InstrumentGadgetLog(InstrumentationFunctionality.CaseAnalyzerUseragent.ToString(), GetParentContentText(true, GadgetParent), GadgetContainer);
                    }

                }
                AddInTrace.WriteInfo("Navigating to URL:" + e.Url.AbsoluteUri + Environment.NewLine + "Instance Id for browser gadget:" + m_uniqueId, TraceLevel.Verbose);

                // After the user has cancelled browsing, the target is rewritten as the ieframe
                // cancel page, with the original URL after '#'. The IndexOf guard lets that
                // cancel-page navigation itself through, so the redirect does not repeat on its
                // own navigation.
                if (m_userCancelledBrowsing)
                {
                    string url = e.Url.AbsoluteUri;
                    if (url.IndexOf("res://ieframe.dll/navcancl.htm", StringComparison.CurrentCultureIgnoreCase) == -1)
                    {
                        Uri cancelPageUri = new Uri("res://ieframe.dll/" + "navcancl.htm#" + url);
                        m_browserControl.Url = cancelPageUri;
                        e.Cancel = true;
                        return;
                    }
                }
                // These content URLs are flagged to open as a new page. This is skipped when the
                // sender's status text mentions javascript.
                if (e.Url.AbsolutePath.ToLower().Contains("getcontentview") ||
                    e.Url.AbsolutePath.ToLower().Contains("getsearchresults") ||
                    e.Url.AbsolutePath.ToLower().Contains("getshepardreport") ||
                    e.Url.AbsolutePath.ToLower().Contains("gettableofcontents") ||
                    e.Url.AbsoluteUri.ToLower().Contains("customfilter") ||
                    e.Url.AbsoluteUri.ToLower().Contains("newtab=true"))
                {
                    if (!((System.Windows.Forms.WebBrowser)sender).StatusText.Contains("javascript")) 
                    {
                        m_openNewWindow = true;
                    }
                }
                // A topics landing page opens as a new page unless its URL carries both sortkey
                // and contenttype. For example, "...topicslandingpage?sortkey=1&contenttype=x"
                // stays in place.
                if (e.Url.AbsolutePath.ToLower().Contains("topicslandingpage"))
                {
                    if (!(e.Url.AbsoluteUri.ToLower().Contains("sortkey") && e.Url.AbsoluteUri.ToLower().Contains("contenttype")))
                    {
                        m_openNewWindow = true;
                    }
                }
                if (!this.m_documentClicked)
                {
                    e.Cancel = true;
                }
                else if (!m_navigatingCancelled)
                {
                    // A clicked navigation that is not already cancelled shows the progress
                    // control. The new-window path removes it after the container page has been
                    // handled.
                    AddProgressControl();
                }

                // ignoreNewTab overrides any new-window flag set above.
                if (ignoreNewTab)
                {
                    m_openNewWindow = false;
                }

                // Until the document has loaded, the in-place cancel decision follows
                // m_navigatingCancelled alone.
                if (!this.m_documentLoaded)
                {
                    e.Cancel = m_navigatingCancelled;
                }
                else if (m_openNewWindow)
                {
                    // The flag is reset at once so the next navigation starts unflagged. The
                    // in-place load stays cancelled unless the final fallback below re-enables it.
                    e.Cancel = true;
                    m_openNewWindow = false;
                    // This repeats the flag test and adds topicslandingpage, so only these URL
                    // kinds build a new page. Any other flagged URL just stays cancelled.
                    if (e.Url.AbsolutePath.ToLower().Contains("getcontentview") ||
                    e.Url.AbsolutePath.ToLower().Contains("getsearchresults") ||
                    e.Url.AbsolutePath.ToLower().Contains("getshepardreport") ||
                    e.Url.AbsolutePath.ToLower().Contains("gettableofcontents") ||
                    e.Url.AbsoluteUri.ToLower().Contains("customfilter") ||
                    e.Url.AbsoluteUri.ToLower().Contains("newtab=true") || e.Url.AbsolutePath.ToLower().Contains("topicslandingpage"))
                    {

                        //Session Count Instrumentation for Shepards Gadget
                        if (e.Url.AbsolutePath.ToLower().Contains("getshepardreport"))
                        {
                            
                            // An Outlook reading-pane host is reported as the Outlook inspector.
                            // This conversion is repeated in each instrumentation call in this
                            // method.
                            Diagnostics.Service.Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ShepardsSessionCount.ToString(), null, GadgetContainer.Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.OutlookReadingPane.ToString()) ? OfficeAppType.OutlookInspector.ToString() : GadgetContainer.Notifier.DocProperties.AppType.ToString(), null, null, null, null, null));
                        }

                        bool isDocTitlePresent = false;
                        string searchText = string.Empty;
                        string category = string.Empty;

                        // The category is read from the citation-view combo of the page's first
                        // child gadget. If that child is not a NavigatorGadget, the cast throws
                        // and the catch block handles it.
                        if (GadgetParent is PageControl)
                        {
                            category = ((NavigatorGadget)((PageControl)GadgetParent).ChildGadgets[0]).cmbCiteView.SelectedValue.ToString();
                        }
                        // The text after the first case-insensitive "doctitle", up to the next
                        // '&', becomes the title. For "...?doctitle=Smith&docid=7" that gives
                        // "Smith".
                        if (e.Url.OriginalString.ToLower().Contains("doctitle"))
                        {
                            isDocTitlePresent = true;
                            searchText = System.Text.RegularExpressions.Regex.Split(e.Url.OriginalString, "doctitle=?", System.Text.RegularExpressions.RegexOptions.IgnoreCase)[1].Split(new string[] { "&" }, StringSplitOptions.None)[0];
                            // For "...?doctitle=&parentdoctitle=Foo" the first split yields "", so
                            // the value of parentdoctitle, "Foo", is used instead.
                            if (string.IsNullOrEmpty(searchText) && e.Url.OriginalString.Contains("parentdoctitle"))
                            {
                                searchText = e.Url.OriginalString.Split(new string[] { "parentdoctitle=" }, StringSplitOptions.None)[1].Split(new string[] { "&" }, StringSplitOptions.None)[0];
                            }

                            // A table-of-contents URL takes its title from docname. If docname is
                            // absent, indexing [1] throws into the catch block.
                            if (e.Url.OriginalString.ToLower().Contains("gettableofcontents"))
                            {
                                vcmmanager.IgnoreDeliveryGadget = true;
                                searchText = e.Url.OriginalString.Split(new string[] { "docname=" }, StringSplitOptions.None)[1].Split(new string[] { "&" }, StringSplitOptions.None)[0];
                            }
                            // Only pages hosted in a PageContainer, and not Shepard reports,
                            // adjust the title by the citation-view category.
                            if (GadgetParent is PageControl && !e.Url.OriginalString.ToLower().Contains("getshepardreport"))
                            {
                                if (((PageControl)GadgetParent).GadgetParent is PageContainer)
                                {
                                    // Citations with context uses the gadget's own title instead
                                    // of the URL value, but only when that title is set.
                                    if (category.ToLower().Contains("citations with context") && !string.IsNullOrEmpty(m_gadgetTitle))
                                    {
                                        searchText = m_gadgetTitle;
                                    }
                                    else if (category.ToLower().Contains("cite by cite"))
                                    {
                                        // Cite by cite clears the title unless the link has
                                        // requestedsource or newtab=true. The Australian and New
                                        // Zealand adaptations are exempt from this rule.
                                        if (!e.Url.AbsoluteUri.ToLower().Contains("requestedsource") && !e.Url.AbsoluteUri.ToLower().Contains("newtab=true"))
                                            if (!(TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Aus_Case_Law) ||
                                                TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.NewZealand_Case_Law) ||
                                                TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.NewZealand_partial)))
                                            {
                                                searchText = string.Empty;
                                            }
                                        if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Aus_Case_Law) ||
                                                TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.NewZealand_Case_Law) ||
                                                TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.NewZealand_partial))
                                        {
                                            // For those adaptations, the title survives only if
                                            // the URL has docid or isnongetciteddoc=true.
                                            if (!e.Url.AbsoluteUri.ToLower().Contains("docid") && !e.Url.AbsoluteUri.ToLower().Contains("isnongetciteddoc=true"))
                                                searchText = string.Empty;
                                        }
                                    }
                                    else if (category.ToLower().Contains("citations list"))
                                    {
                                        // Citations list follows the same two-step rule as cite by
                                        // cite.
                                        if (!e.Url.AbsoluteUri.ToLower().Contains("requestedsource") && !e.Url.AbsoluteUri.ToLower().Contains("newtab=true"))
                                            if (!(TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Aus_Case_Law) ||
                                                TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.NewZealand_Case_Law) ||
                                                TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.NewZealand_partial)))
                                            {
                                                searchText = string.Empty;
                                            }
                                        if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Aus_Case_Law) ||
                                                TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.NewZealand_Case_Law) ||
                                                TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.NewZealand_partial))
                                        {
                                            // For those adaptations, docid or doctitle keeps the
                                            // title.
                                            if (!e.Url.AbsoluteUri.ToLower().Contains("docid") && !e.Url.AbsoluteUri.ToLower().Contains("doctitle"))
                                                searchText = string.Empty;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without a doctitle, content-view and custom-filter links get a title
                            // only inside a PageContainer page.
                            if ((e.Url.OriginalString.ToLower().Contains("getcontentview") ||
                                e.Url.AbsoluteUri.ToLower().Contains("customfilter")) && !citationArrowsClicked)
                            {
                                if (GadgetParent is PageControl && ((PageControl)GadgetParent).GadgetParent is PageContainer)
                                {
                                    // Custom filters outside the Canadian French adaptation, with
                                    // no applied filters, use the searchstring value. For example,
                                    // "...customfilter?searchstring=tort&x=1" gives "tort".
                                    if (e.Url.AbsoluteUri.ToLower().Contains("customfilter") && !TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.CA_FRENCH) && !e.Url.AbsoluteUri.ToLower().Contains("appliedfilters"))
                                    {
                                        searchText = e.Url.OriginalString.Split(new string[] { "searchstring=" }, StringSplitOptions.None)[1].Split(new string[] { "&" }, StringSplitOptions.None)[0];
                                    }
                                    else
                                    {
                                        // Otherwise, citations with context use the gadget title,
                                        // and every other category leaves the title empty, so no
                                        // new page opens.
                                        if (category.ToLower().Contains("citations with context"))
                                        {
                                            searchText = m_gadgetTitle;
                                        }
                                        else
                                        {
                                            searchText = string.Empty;
                                        }
                                    }
                                }

                            }
                            else if (e.Url.OriginalString.ToLower().Contains("getshepardreport"))
                            {
                                // Shepard reports, tables of contents and landing pages get fixed
                                // labels, so those URLs always produce a non-empty title.
                                searchText = "Shepard’s®";
                            }
                            else if (e.Url.OriginalString.ToLower().Contains("gettableofcontents"))
                            {
                                vcmmanager.IgnoreDeliveryGadget = true;
                                searchText = "Table of Contents";
                            }
                            else if (e.Url.AbsolutePath.ToLower().Contains("topicslandingpage"))
                            {
                                searchText = "LpaSubtopic";
                            }
                            else if (e.Url.OriginalString.ToUpper().Contains("LPA/") && e.Url.OriginalString.ToLower().Contains("newtab=true"))
                            {
                                // LPA links opened with newtab=true take the searchstring value.
                                // If it is missing, indexing [1] throws into the catch block.
                                searchText = e.Url.OriginalString.Split(new string[] { "searchstring=" }, StringSplitOptions.None)[1].Split(new string[] { "&" }, StringSplitOptions.None)[0];
                            }
                        }
                        // A "category" in the target URL clears the title unless it is part of
                        // reportcategory or shepardscategory. "...?category=a" clears it, while
                        // "...?reportcategory=a" alone keeps it.
                        if (e.Url.OriginalString.ToLower().Contains("category") && !e.Url.OriginalString.ToLower().Contains("reportcategory") && !e.Url.OriginalString.ToLower().Contains("shepardscategory"))
                        {
                            searchText = string.Empty;
                        }

                        // This test reads the browser's current URL, not the target. A category
                        // page clears the title unless a doctitle was found in the target.
                        if (((System.Windows.Forms.WebBrowser)sender).Url.OriginalString.ToLower().Contains("category") && !isDocTitlePresent)
                        {
                            searchText = string.Empty;
                        }
                        // By default the new tab gets the target URL as its link.
                        BrowserGadgetEventArgs newbrowserGadgetEventArgs = new BrowserGadgetEventArgs
                        {
                            ShowOpenFromLabel = true,
                            IsOpenedFromGadgetView = true,
                            BrowserDataType = BrowserUrlType.TabLink,
                            TabLink = e.Url.AbsoluteUri,
                        };
                        // A title left in BrowserControlScripting overrides both the title and the
                        // link.
                        if (!string.IsNullOrEmpty(Gadgets.BrowserControlScripting.DocTitle))
                        {
                            searchText = Gadgets.BrowserControlScripting.DocTitle;
                            newbrowserGadgetEventArgs.TabLink = Gadgets.BrowserControlScripting.BrowserUrlString;
                        }
                        newbrowserGadgetEventArgs.SearchText = searchText;
                        // A new container page opens only when both link and title are non-empty.
                        // The start time is stamped first for instrumentation, and the scripting
                        // title is cleared afterwards so it cannot carry over to a later
                        // navigation.
                        if (!string.IsNullOrEmpty(newbrowserGadgetEventArgs.TabLink) && !string.IsNullOrEmpty(searchText))
                        {
                            InstrumentationHelper.startTime = DateTime.Now;
                            this.GadgetContainer.ContainerAddNewPageToContainer(newbrowserGadgetEventArgs);

                            Gadgets.BrowserControlScripting.DocTitle = string.Empty;
                        }
                        else if ((e.Url.AbsoluteUri.ToLower().Contains("legislation-nz")) && (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.NewZealand_partial)) && (!e.Url.AbsoluteUri.ToLower().Contains("searchstring=")) && (!category.ToLower().Contains("cite by cite")))
                        {
                            foreach (HtmlElement ele in ((System.Windows.Forms.WebBrowser)sender).Document.GetElementsByTagName("a"))
                            {
                                if (ele.GetAttribute("href") == e.Url.AbsoluteUri && ele.GetAttribute("name") == "cite")
                                {
                                    newbrowserGadgetEventArgs.SearchText = ele.InnerText;
                                    break;
                                }
                            }
                            this.GadgetContainer.ContainerAddNewPageToContainer(newbrowserGadgetEventArgs);
                        }

                        else
                        {
                            {
                                // With no usable title, the cancellation is undone and the URL
                                // loads in the current browser. The early return skips removing
                                // the progress control.
                                e.Cancel = false;
                                return;
                            }
                        }

                    }
                    RemoveProgressControl();
                }
                else
                {
                    // Non-new-window navigations after load follow m_navigatingCancelled.
                    e.Cancel = m_navigatingCancelled;

                    if (!this.m_navigatingCancelled && this.GadgetParent != null && GadgetParent is LinksGadget)
                    {
                        // In a Bing tab of a LinksGadget, the navigation is cancelled and the
                        // custom search page is stepped back when the history count is exactly 1
                        // and the page is not the Bing custom search page.
                        if (m_customSearchPageHistoryCount == 1 && !this.IsCustomSearchPageForBing && this.m_isBingTab)
                        {
                            e.Cancel = true;
                            this.CustomSearchPageGoBack("", true, false);
                        }
                    }
                }

                return;
            }
            catch (Exception exception)
            {

                //Check if the user is navigating to a win page - Dont want to insrument that
                if (e.Url.AbsolutePath.ToLower().Contains("getcontentview"))
                {
                    // Only content-view, Shepard and table-of-contents failures are instrumented
                    // and traced. Exceptions on other URLs are swallowed without any log.
                    Diagnostics.Service.Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.FindGadget.ToString(), InstrumentationCategory.DesktopDelivery.ToString(), GadgetContainer.Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.OutlookReadingPane.ToString()) ? OfficeAppType.OutlookInspector.ToString() : GadgetContainer.Notifier.DocProperties.AppType.ToString(),null,null,null,null,"wa_ErrorMessage:"+exception.Message.ToString()+"|"+Telbeno.Lmo.Helper.Preferences.Current.LNSessionId+"|"+"|"));
                    AddInTrace.WriteException(exception);

                }
                else if (e.Url.AbsolutePath.ToLower().Contains("getshepardreport"))
                {
                    Diagnostics.Service.Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ShepardsView.ToString(), InstrumentationCategory.DesktopDelivery.ToString(), GadgetContainer.Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.OutlookReadingPane.ToString()) ? OfficeAppType.OutlookInspector.ToString() : GadgetContainer.Notifier.DocProperties.AppType.ToString(),null, null, null, null, "wa_ErrorMessage:" + exception.Message.ToString() + "|" + Telbeno.Lmo.Helper.Preferences.Current.LNSessionId + "|" + "|"));
                    AddInTrace.WriteException(exception);
                }
                else if (e.Url.AbsolutePath.ToLower().Contains("gettableofcontents"))
                {
                    Diagnostics.Service.Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ToCView.ToString(), InstrumentationCategory.DesktopDelivery.ToString(), GadgetContainer.Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.OutlookReadingPane.ToString()) ? OfficeAppType.OutlookInspector.ToString() : GadgetContainer.Notifier.DocProperties.AppType.ToString(),null, null, null, null, "wa_ErrorMessage:" + exception.Message.ToString() + "|" + Telbeno.Lmo.Helper.Preferences.Current.LNSessionId + "|" + "|"));
                    AddInTrace.WriteException(exception);
                }

                return;
            }
            finally
            {
                // Clearing the click flag on every exit means a later navigation without a new
                // click is cancelled by the click check.
                this.m_documentClicked = false;
                AddInTrace.LogMethodExit();
            }

        }

        /// <summary>
        /// Stops the overlay started by a drag, if one was ever created. Errors are logged rather
        /// than thrown into the browser's event code.
        /// </summary>
        void Body_DragEnd(object sender, HtmlElementEventArgs e)
        {
            Logger.AddInTrace.LogMethodEntry();
            try
            {
                if (overlayManager != null)
                {
                    overlayManager.StopOverlaying();
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            finally
            {
                Logger.AddInTrace.LogMethodExit();
            }
        }

        /// <summary>
        /// Restarts overlaying on each drag event, but only when the first clipboard object has
        /// both a cite and a quote. An empty clipboard list throws inside the try block and is only
        /// logged.
        /// </summary>
        void Body_Drag(object sender, HtmlElementEventArgs e)
        {
            Logger.AddInTrace.LogMethodEntry();
            try
            {
                if ((LmoClipboardManager.LmoClipboardObjects[0].CitrusCite != null) && (LmoClipboardManager.LmoClipboardObjects[0].CitrusQuote != null))
                {
                    if (overlayManager == null)
                    {
                        // The manager is created on first use and then reused by later drags in
                        // this gadget.
                        overlayManager = new OverlayWindowManager(Notifier.LmoApi);
                    }
                    overlayManager.StartOverlaying();
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            finally
            {
                Logger.AddInTrace.LogMethodExit();
            }
        }

        /// <summary>
        /// Invokes the page's getSelected script first, then reads the citrus_quote and citrus_cite
        /// elements, so the reads see the page as that script leaves it. A single clipboard object
        /// is stored, and overlaying starts only when both elements exist.
        /// </summary>
        void OnDragStart(object sender, EventArgs e)
        {
            Logger.AddInTrace.LogMethodEntry();
            try
            {
                if (m_browserControl.Document != null)
                {
                    m_browserControl.Document.InvokeScript("getSelected");
                    var selCitrusQuote = m_browserControl.Document.GetElementById("citrus_quote");
                    var selCitrusCite = m_browserControl.Document.GetElementById("citrus_cite");
                    LmoClipboardObject lmoClipboardObject = new LmoClipboardObject();
                    if ((selCitrusQuote != null) && selCitrusCite != null)
                    {
                        lmoClipboardObject.CitrusQuote = selCitrusQuote.InnerText;
                        lmoClipboardObject.CitrusCite = selCitrusCite.InnerText;
                        lmoClipboardObject.SelectedText = GetSelectedText();
                        lmoClipboardObject.CopyType = LmoClipboardCopyType.Default;

                        // The whole list is replaced with this one item. Body_Drag and any other
                        // reader of index 0 therefore see the latest drag.
                        LmoClipboardManager.LmoClipboardObjects = new System.Collections.Generic.List<LmoClipboardObject>() { lmoClipboardObject };
                        if (overlayManager == null)
                        {
                            overlayManager = new OverlayWindowManager(Notifier.LmoApi);
                        }
                        overlayManager.StartOverlaying();
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            finally
            {
                Logger.AddInTrace.LogMethodExit();
            }
        }
        #endregion
    }
}
