/*
 * Hosts a Windows Forms WebBrowser inside a WPF gadget page. It loads URLs, turns selected link
 * navigations into new pages in the owning PageContainer, and adds citation-aware copy and drag
 * support on full-document pages. InvokeBrowser starts a load. Each Navigated event stores the
 * current HtmlDocument, which the click, navigating and paste handlers read. DocumentCompleted
 * injects a capture script and a custom context menu. The copy, drag and menu handlers then read
 * the quote and cite elements that the page script fills and hand them to the Notifier or the
 * clipboard manager. GadgetContainer must be set before any navigation or copy, because Notifier
 * and the instrumentation calls reach through it.
 */
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Common.LmoConstants;
using Telbeno.Lmo.Diagnostics.Service;
using Telbeno.Lmo.Gadgets.Common;
using Telbeno.Lmo.Helper;
using Telbeno.Lmo.Logger;
using mshtml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Text;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Telbeno.Lmo.ExceptionHandler;
using System.Diagnostics.CodeAnalysis;
using Telbeno.Lmo.Gadgets.Gadgets;
using System.Web;
using System.Collections.Specialized;
using System.Diagnostics;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// Interaction logic for BrowserContent.xaml
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public partial class BrowserContent : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Created on the first drag that finds quote and cite elements, then reused for every
        /// later drag; Body_DragEnd stops what OnDragStart starts.
        /// </summary>
        private OverlayWindowManager overlayManager;
        /// <summary>
        /// Owning container; Notifier, instrumentation and new-tab requests all go through it, so
        /// these throw when it is null and are caught by the surrounding handlers.
        /// </summary>
        private PageContainer _gadgetContainer = null;
        private PageControl _gadgetPage = null;
        /// <summary>
        /// Replaced on every Navigated event so it always points at the page most recently
        /// navigated to; the click, navigating and paste handlers read it.
        /// </summary>
        private HtmlDocument m_thisDocument = null;
        private string m_gadgetURL = string.Empty;
        /// <summary>
        /// Recomputed at the start of each Navigating event; true means the navigation is diverted
        /// into a new container page and cancelled here.
        /// </summary>
        private bool _openNewWindow = false;
        /// <summary>
        /// Set by a click on a "Purchasenow" element whose href contains getcontentview; while true
        /// it vetoes the new-page diversion in BrowserControl_Navigating. No code in this class
        /// sets it back to false.
        /// </summary>
        public bool ignoreNewTab;

        /// <summary>
        /// Raised after the document-tools setup in OnDocumentCompleted, once per DocumentCompleted
        /// event.
        /// </summary>
        public event Action OnDocumentCompletedEventHandler;

        /// <summary>
        /// Reads through GadgetContainer without a null check, so it throws until the container has
        /// been assigned.
        /// </summary>
        public IRightPaneNotifier Notifier
        {
            get
            {
                return GadgetContainer.Notifier;
            }
        }

        public PageContainer GadgetContainer
        {
            get
            {
                return _gadgetContainer;
            }

            set
            {
                _gadgetContainer = value;
            }
        }

        public PageControl GadgetPage
        {
            get
            {
                return _gadgetPage;
            }

            set
            {
                _gadgetPage = value;
            }
        }

        /// <summary>
        /// Wires the browser events and turns off drag-drop and the native context menu. The native
        /// menu is re-enabled by InitializeBrowserControl and turned off again by
        /// CreateCustomContextMenu. A BrowserControlScripting instance, holding a reference back to
        /// the browser, becomes the object that page script can reach.
        /// </summary>
        public BrowserContent()
        {
            InitializeComponent();
            this.BrowserControl.Navigating += BrowserControl_Navigating;
            this.BrowserControl.Navigated += BrowserControl_Navigated;
            this.BrowserControl.DocumentCompleted += BrowserControl_DocumentCompleted;
            this.BrowserControl.PreviewKeyDown += BrowserControl_PreviewKeyDown;
            this.BrowserControl.AllowWebBrowserDrop = false;
            this.BrowserControl.IsWebBrowserContextMenuEnabled = false;
            BrowserControlScripting objForScript = new BrowserControlScripting();
            objForScript.BrowserControl = this.BrowserControl;
            this.BrowserControl.ObjectForScripting = objForScript;
        }

        /// <summary>
        /// Maps the notifier's zoom value to a text-size step. The zoom is divided by
        /// LmoConstant.ValueHundred. A ratio below 1 is rounded as is; otherwise it is doubled and
        /// rounded, with Convert.ToInt32 rounding halves to even. For example, ratio 1.5 gives 3
        /// and 0.75 gives 1. A ratio of 2.5 gives 5, which is outside 0..4 and is ignored. Nothing
        /// happens without a container or notifier.
        /// </summary>
        public void UpdateZoomValue()
        {
            if (GadgetContainer != null && GadgetContainer.Notifier != null)
            {
                double zoomValue = Notifier.ZoomValue;
                zoomValue /= LmoConstant.ValueHundred;
                int textSize = zoomValue < 1 ? Convert.ToInt32(zoomValue) : Convert.ToInt32(zoomValue * LmoConstant.Two);
                if (textSize >= 0 && textSize <= 4)
                {
                    this.BrowserControl.ChangeTextSize(textSize); 
                }                
            }
        }

        /// <summary>
        /// Runs on every navigation, so a Click handler is attached to each new document; the
        /// cached document is what later click, paste and navigating checks inspect.
        /// </summary>
        void BrowserControl_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            m_thisDocument = BrowserControl.Document;
            if (m_thisDocument != null)
            {
                try
                {
                    m_thisDocument.Click += new HtmlElementEventHandler(thisDocument_Click);
                }
                catch (Exception ex)
                {
                    AddInTrace.WriteException(ex);
                }
            }           
        }

        /// <summary>
        /// Reads the active (clicked) element's href and id. It arms ignoreNewTab for a purchase
        /// link and enables Paste in the custom menu only when the search-within-document box is
        /// active.
        /// </summary>
        private void thisDocument_Click(object sender, HtmlElementEventArgs e)
        {
            try
            {
                try
                {
                    HtmlElement hit = m_thisDocument.ActiveElement;
                    m_gadgetURL = hit.GetAttribute("href");
                    if(hit.Id != null && hit.Id.Equals("Purchasenow", StringComparison.CurrentCultureIgnoreCase) && m_gadgetURL.ToLower().Contains("getcontentview"))
                    {
                        ignoreNewTab = true;
                    }

                    // Menu items are matched by their display text; renaming "Paste" in
                    // CreateCustomContextMenu would break this. Before the custom menu exists,
                    // ContextMenuStrip is null, the loop throws, and the bare catch below just
                    // returns.
                    foreach (ToolStripMenuItem item in BrowserControl.ContextMenuStrip.Items)
                    {
                        if (item.Text.Equals("Paste"))
                        {
                            if (hit.Id != null && hit.Id.Equals("searchwithindoc"))
                            {
                                item.Enabled = true;
                            }
                            else
                            {
                                item.Enabled = false;
                            }
                        }
                    }
                }
                catch
                {
                    return;
                }

            }
            catch (Exception ex)
            {
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(
              InstrumentationFunctionality.RIGHT_PANE_ERROR.ToString(),
              InstrumentationCategory.ERROR.ToString(),
              GadgetContainer.Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.UnKnown.ToString()) ? OfficeAppType.Word.ToString() : GadgetContainer.Notifier.DocProperties.AppType.ToString(),
              null,
              null,
              null,
              null,
              "wa_ErrorMessage:" + ex.Message.ToString() + "|"
              + Helper.Preferences.Current.LNSessionId.ToString() + "||"));
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Decides whether a navigation stays in this browser or is diverted into a new page in the
        /// container. Diversion happens only when the URL matches the list below, the status text
        /// holds no "javascript", ignoreNewTab is false and a tab name can be found; a diverted
        /// navigation is cancelled here.
        /// </summary>
        private void BrowserControl_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            // The first load has no document yet; it always proceeds unchanged.
            if (BrowserControl.Document == null)
            {
                return;
            }

            // no document read yet, or no element active: nothing was clicked
            if(m_thisDocument != null && m_thisDocument.ActiveElement != null && !string.IsNullOrWhiteSpace(m_thisDocument.ActiveElement.GetAttribute("data-action")) && ExtensionFunctions.Contains(m_thisDocument.ActiveElement.GetAttribute("data-action"), "sheppreview", StringComparison.OrdinalIgnoreCase))
            {
                // A clicked element whose data-action contains "sheppreview" keeps the navigation
                // inline with no logging or diversion.
                return;
            }
            bool isRelatedLink = e.Url.AbsolutePath.ToLower().Contains("getrelatedcontentpage");
            bool isShepardPage = false;
            // Reset every time so a decision from a previous navigation never carries over.
            _openNewWindow = false;
            try
            {
                if (e.Url.AbsolutePath.ToLower().Contains("getshepardreport"))
                {
                    isShepardPage = true;
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(
                        InstrumentationFunctionality.SHEPARDS.ToString(),
                        null,
                        GadgetContainer.Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.UnKnown.ToString()) ? OfficeAppType.Word.ToString() : GadgetContainer.Notifier.DocProperties.AppType.ToString(),
                        null, null, null, null, null));
                }

                if (e.Url.AbsoluteUri.ToLower().Contains("newtab=true") || e.Url.AbsoluteUri.ToLower().Contains("requestedsource=embeddedlink"))
                {
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(
                        InstrumentationFunctionality.ANALYTICAL_CONTENT.ToString(),
                        null,
                        GadgetContainer.Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.UnKnown.ToString()) ? OfficeAppType.Word.ToString() : GadgetContainer.Notifier.DocProperties.AppType.ToString(),
                        null, null, null, null, null));
                }

                if (e.Url.AbsolutePath.ToLower().Contains("getcontentview") ||
                    e.Url.AbsolutePath.ToLower().Contains("getshepardreport") ||
                    isRelatedLink || e.Url.AbsoluteUri.ToLower().Contains("customfilter")
                    || e.Url.AbsoluteUri.ToLower().Contains("newtab=true"))
                {
                    // StatusText is read from the sender; a status mentioning "javascript" leaves
                    // the flag false so the navigation stays in this browser.
                    if (!((System.Windows.Forms.WebBrowser)sender).StatusText.Contains("javascript"))
                        _openNewWindow = true;
                }
                if (ignoreNewTab)
                {
                    _openNewWindow = false;
                }
                if (_openNewWindow)
                {
                    string name = string.Empty;
                    BrowserGadgetEventArgs eventArgs = new BrowserGadgetEventArgs()
                    { ShowOpenFromLabel = true, IsOpenedFromGadgetView = true, BrowserDataType = BrowserUrlType.URL, TabLink = e.Url.AbsoluteUri };
                    NameValueCollection parseQueryString = HttpUtility.ParseQueryString(e.Url.Query);
                    // The tab name comes first from the doctitle query value. Otherwise it comes
                    // from the title stored on BrowserControlScripting, else empty. For example,
                    // ".../getcontentview?doctitle=Foo" names the tab "Foo".
                    name = (parseQueryString["doctitle"] ?? (!string.IsNullOrEmpty(BrowserControlScripting.DocTitle) ? BrowserControlScripting.DocTitle : string.Empty));
                    if (string.IsNullOrEmpty(name) & isRelatedLink)
                    {
                        // Related-content links fall back to their linktext query value.
                        name = string.IsNullOrEmpty(parseQueryString["linktext"]) ? string.Empty : HttpUtility.UrlDecode(parseQueryString["linktext"]);
                    }
                    if (string.IsNullOrEmpty(name) & isShepardPage)
                    {
                        name = "Shepard’s®";
                    }
                    // Last fallback: paths containing both "LPA/" and "topicslandingpage"
                    // (case-insensitive) get a fixed name.
                    if (string.IsNullOrEmpty(name) && Regex.IsMatch(e.Url.AbsolutePath, "LPA/", RegexOptions.IgnoreCase) && Regex.IsMatch(e.Url.AbsolutePath, "topicslandingpage", RegexOptions.IgnoreCase))
                    {
                        name = "LpaSubtopic";
                    }

                    eventArgs.SearchText = name;
                    // A new container page is opened only when both a link and a name exist;
                    // otherwise the navigation continues in this browser unchanged.
                    if (!string.IsNullOrEmpty(eventArgs.TabLink) && !string.IsNullOrEmpty(name))
                    {
                        GadgetContainer.ContainerAddNewPageToContainer(eventArgs);
                    }
                    else
                    {
                        e.Cancel = false;                        
						return;
                    }
                    // Cancelling stops this browser from loading the page that the container has
                    // just opened.
                    e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged only for the Shepard report and work-folders paths. Either
                // way the navigation is allowed to continue.
                if (e.Url.AbsolutePath.ToLower().Contains("getshepardreport"))
                {
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(
                       InstrumentationFunctionality.SHEPARDS_ERROR.ToString(),
                       InstrumentationCategory.ERROR.ToString(),
                       GadgetContainer.Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.UnKnown.ToString()) ? OfficeAppType.Word.ToString() : GadgetContainer.Notifier.DocProperties.AppType.ToString(),
                       null,
                       null,
                       null,
                       null,
                       "wa_ErrorMessage:" + ex.Message.ToString() + "|"
                       + Helper.Preferences.Current.LNSessionId.ToString() + "||"));
                    AddInTrace.WriteException(ex);
                }
                if (e.Url.AbsolutePath.ToLower().Contains("getworkfoldersreport"))
                {
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(
                       InstrumentationFunctionality.WORK_FOLDERS_ERROR.ToString(),
                       InstrumentationCategory.ERROR.ToString(),
                       GadgetContainer.Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.UnKnown.ToString()) ? OfficeAppType.Word.ToString() : GadgetContainer.Notifier.DocProperties.AppType.ToString(),
                       null,
                       null,
                       null,
                       null,
                       "wa_ErrorMessage:" + ex.Message.ToString() + "|"
                       + Helper.Preferences.Current.LNSessionId.ToString() + "||"));
                    AddInTrace.WriteException(ex);
                }
                e.Cancel = false;
            }
        }

        /// <summary>
        /// Navigates in place with the given headers. URLs shorter than 2083 characters, the URL
        /// length limit of the Internet Explorer engine behind WebBrowser, go as a normal GET.
        /// Longer ones are split at '?': the part before is the target and the query is sent
        /// ASCII-encoded as POST data. A long URL without '?' leaves the target empty and nothing
        /// is loaded. A null url throws and is logged.
        /// </summary>
        private void AssignBrowserData(Uri url, string headers)
        {
            try
            {
                if (!string.IsNullOrEmpty(url.AbsoluteUri))
                {
                    AddInTrace.WriteInfo("Adding headers ", TraceLevel.Verbose);
                    if (url.AbsoluteUri.Count() < 2083)
                    {
                        BrowserControl.Navigate(url, "_self", null, headers);
                    }
                    else
                    {
                        string base64EncodedString = string.Empty;
                        byte[] postData = null;

                        if (url.AbsoluteUri.Contains("?"))
                        {
                            base64EncodedString = url.AbsoluteUri.Split("?".ToCharArray())[0];
                            // Only the segment after the first '?' (up to any second '?') becomes
                            // the POST body.
                            postData = Encoding.ASCII.GetBytes(url.AbsoluteUri.Split("?".ToCharArray())[1]);
                        }
                        if (!string.IsNullOrWhiteSpace(base64EncodedString))
                        {
                            BrowserControl.Navigate(base64EncodedString, string.Empty, postData, headers);
                        }                     
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        void BrowserControl_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            OnDocumentCompleted(sender, e);
        }

        /// <summary>
        /// Virtual so derived controls can change completion handling. The document-tools script
        /// and menu are only set up in the OfficeAddIn adaptation for users entitled to DocTools.
        /// Subscribers are notified afterwards, so they see the finished setup.
        /// </summary>
        internal virtual void OnDocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.OfficeAddIn) &&
                    Helper.Preferences.Current.TelbenoUserEntitlement.DocTools)
                {
                    InsertDTContextMenu();
                }               

                if (OnDocumentCompletedEventHandler != null)
                    OnDocumentCompletedEventHandler();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Disables vertical scrolling on the page's WPF scroller and enables the browser's own
        /// scrollbars and native context menu. It also suppresses script error dialogs.
        /// </summary>
        public virtual void InitializeBrowserControl(PageControl gadgetPage)
        {
            try
            {
                if (gadgetPage != null)
                {
                    BrowserHost.MonitorScrollChangedEvent(gadgetPage.SvrPageScroller, true);
                    gadgetPage.SvrPageScroller.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                }

                BrowserControl.ScriptErrorsSuppressed = true;
                BrowserControl.IsWebBrowserContextMenuEnabled = true;
                BrowserControl.ScrollBarsEnabled = true;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        public virtual void InvokeBrowser(Uri browseUrl, string headers)
        {
            try
            {
                AssignBrowserData(browseUrl, headers);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Acts only on pages whose head holds a META named "lmofulldocmeta". On such a page it
        /// hooks drag end, appends a script whose text is read from CaptureCiteInjectable.htm in
        /// the configured folder, hooks drag start and builds the custom menu. A missing head makes
        /// the indexer throw, and this is logged.
        /// </summary>
        private void InsertDTContextMenu()
        {
            try
            {
                HtmlElement head = BrowserControl.Document.GetElementsByTagName("head")[0];
                foreach (HtmlElement el in head.Children)
                {
                    if (el.TagName == "META" && el.Name == "lmofulldocmeta")
                    {
                        BrowserControl.Document.Body.DragEnd += Body_DragEnd;

                        HtmlElement s = BrowserControl.Document.CreateElement("script");                       
                        IHTMLScriptElement ss = (IHTMLScriptElement)s.DomElement;
                        using (System.IO.StreamReader sr = new System.IO.StreamReader(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath + @"\CaptureCiteInjectable.htm"))
                        {
                            ss.text = sr.ReadToEnd();
                        }
                        
                        head.AppendChild(s);

                        BrowserControl.Document.AttachEventHandler("ondragstart", OnDragStart);
                        if (Helper.Preferences.Current.TelbenoUserEntitlement.DocTools)
                        {
                            CreateCustomContextMenu();
                        }

                        // Stops at the first matching META so the script and handlers are added
                        // once per completed document.
                        return;    
                    }
                }

                //If no full document content is loaded
                BrowserControl.IsWebBrowserContextMenuEnabled = true;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Ctrl+C is detected by the Keys string "C, Control", so only that exact combination (not
        /// Ctrl+Shift+C) triggers a text-plus-citation copy.
        /// </summary>
        private void BrowserControl_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            try
            {
                if (e.KeyData.ToString() == "C, Control")
                {
                    GetSelectedApiCall((int)LmoClipboardCopyType.TEXT_PLUS_CITATION);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Builds the replacement context menu. The native menu is switched off so this strip is
        /// shown. Copy, Copy with Cite and Paste start disabled; Document_ContextMenuShowing and
        /// thisDocument_Click enable them later. The three sub-items of Copy with Cite each request
        /// a different LmoClipboardCopyType.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public void CreateCustomContextMenu()
        {
            try
            {
                ContextMenuStrip contextMenu = new ContextMenuStrip();
                ToolStripMenuItem copyToolStrip = new ToolStripMenuItem("Copy");
                ToolStripMenuItem copyCiteToolStrip = new ToolStripMenuItem("Copy with Cite");
                ToolStripMenuItem pasteToolStrip = new ToolStripMenuItem("Paste");

                ToolStripMenuItem selectAllToolStrip = new ToolStripMenuItem("Select All");
                ToolStripMenuItem printToolStrip = new ToolStripMenuItem("Print");
                ToolStripMenuItem printPreviewToolStrip = new ToolStripMenuItem("Print Preview");

                ToolStripMenuItem textAndCitationMenu = new ToolStripMenuItem("Text plus citation");
                ToolStripMenuItem textCitationFormatMenu = new ToolStripMenuItem("Text formatted as a quotation plus citation");
                ToolStripMenuItem citationOnlyMenu = new ToolStripMenuItem("Citation Only");

                copyToolStrip.Enabled = false;
                copyCiteToolStrip.Enabled = false;
                pasteToolStrip.Enabled = false;

                copyToolStrip.Click += new EventHandler(CopyToolStrip_Click);
                selectAllToolStrip.Click += new EventHandler(SelectAllToolStrip_Click);
                pasteToolStrip.Click += PasteToolStrip_Click;
                printToolStrip.Click += PrintToolStrip_Click;
                printPreviewToolStrip.Click += PrintPreviewToolStrip_Click;
                textAndCitationMenu.Click += TextCitationMenu_Click;
                textCitationFormatMenu.Click += TextCitationformatMenu_Click;
                citationOnlyMenu.Click += CitationOnlyMenu_Click;

                
                copyCiteToolStrip.DropDownItems.Add(textAndCitationMenu);
                copyCiteToolStrip.DropDownItems.Add(textCitationFormatMenu);
                copyCiteToolStrip.DropDownItems.Add(citationOnlyMenu);


                contextMenu.Items.Add(copyToolStrip);
                contextMenu.Items.Add(copyCiteToolStrip);
                contextMenu.Items.Add(pasteToolStrip);

                contextMenu.Items.Add(selectAllToolStrip);
                contextMenu.Items.Add(printToolStrip);
                contextMenu.Items.Add(printPreviewToolStrip);

                BrowserControl.IsWebBrowserContextMenuEnabled = false;
                BrowserControl.ContextMenuStrip = contextMenu;

                // Hooked so the Copy state is refreshed from the current selection each time the
                // menu opens.
                BrowserControl.Document.ContextMenuShowing += Document_ContextMenuShowing;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Enables Copy and Copy with Cite when the current selection yields a text range with
        /// non-null text and disables them otherwise. With no selection object or range, their
        /// state is left as it was. Paste is never touched here.
        /// </summary>
        private void Document_ContextMenuShowing(object sender, HtmlElementEventArgs e)
        {
            try
            {
                IHTMLSelectionObject currentSelection = (BrowserControl.Document.DomDocument as IHTMLDocument2).selection;
                if (currentSelection != null)
                {
                    var range = currentSelection.createRange() as IHTMLTxtRange;
                    if (range != null)
                    {
                        if (range.text != null)
                        {
                            foreach (ToolStripMenuItem items in BrowserControl.ContextMenuStrip.Items)
                            {
                                if (items.Text.Equals("Copy") || items.Text.Equals("Copy with Cite"))
                                {
                                    items.Enabled = true;
                                }
                            }
                        }
                        else
                        {
                            foreach (ToolStripMenuItem items in BrowserControl.ContextMenuStrip.Items)
                            {
                                if (items.Text.Equals("Copy") || items.Text.Equals("Copy with Cite"))
                                {
                                    items.Enabled = false;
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
        }

        /// <summary>
        /// Ends the overlay started in OnDragStart; drags that never started one leave
        /// overlayManager null and are ignored.
        /// </summary>
        private void Body_DragEnd(object sender, HtmlElementEventArgs e)
        {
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
        }

        /// <summary>
        /// Asks the page script to fill the citrus_quote and citrus_cite elements. When both exist,
        /// it replaces the shared clipboard list with one text-plus-citation object and starts the
        /// overlay. getSelected is called without the citationOnly argument that GetSelectedApiCall
        /// passes.
        /// </summary>
        private void OnDragStart(object sender, EventArgs e)
        {
            try
            {
                if (BrowserControl.Document != null)
                {
                    BrowserControl.Document.InvokeScript("getSelected");
                    HtmlElement quoteElement = BrowserControl.Document.GetElementById("citrus_quote");
                    HtmlElement citeElement = BrowserControl.Document.GetElementById("citrus_cite");

                    LmoClipboardObject clipboardObject = new LmoClipboardObject();
                    if (quoteElement != null && citeElement != null)
                    {
                        clipboardObject.CitrusQuote = quoteElement.InnerText;
                        clipboardObject.CitrusCite = citeElement.InnerText;
                        clipboardObject.SelectedText = GetSelectedText();
                        clipboardObject.CopyType = LmoClipboardCopyType.TEXT_PLUS_CITATION;

                        LmoClipboardManager.LmoClipboardObjects = new List<LmoClipboardObject>(){clipboardObject};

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
        }

        private void CopyToolStrip_Click(object sender, EventArgs e)
        {
            try
            {
                GadgetHelper.InstrumentGadgetLog(InstrumentationFunctionality.CLICK_LINK.ToString(), InstrumentationCategory.RIGHT_PANE_CONTEXT_MENU_COPY.ToString(), GadgetContainer);
                GetSelectedApiCall((int)LmoClipboardCopyType.TEXT_ONLY);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void SelectAllToolStrip_Click(object sender, EventArgs e)
        {
            try
            {
                GadgetHelper.InstrumentGadgetLog(InstrumentationFunctionality.CLICK_LINK.ToString(), InstrumentationCategory.RIGHT_PANE_CONTEXT_MENU_SELECT_ALL.ToString(), GadgetContainer);
                if (BrowserControl.Document != null)
                {
                    BrowserControl.Document.ExecCommand("SelectAll", false, null);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Writes the clipboard text into the element active in the cached document. InnerText is
        /// set last, so the element ends up showing the text literally rather than as markup. Empty
        /// clipboard text does nothing.
        /// </summary>
        private void PasteToolStrip_Click(object sender, EventArgs e)
        {
            AddInTrace.LogMethodEntry();
            try
            {
                String s = System.Windows.Clipboard.GetText();
                if (BrowserControl.Document != null && !String.IsNullOrEmpty(s))
                {
                    HtmlElement he = m_thisDocument.ActiveElement;

                    he.InnerHtml = s;
                    he.InnerText = s;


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

        private void PrintToolStrip_Click(object sender, EventArgs e)
        {
            try
            {
                GadgetHelper.InstrumentGadgetLog(InstrumentationFunctionality.CLICK_LINK.ToString(), InstrumentationCategory.RIGHT_PANE_CONTEXT_MENU_PRINT.ToString(), GadgetContainer);
                BrowserControl.ShowPrintDialog();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void PrintPreviewToolStrip_Click(object sender, EventArgs e)
        {
            try
            {
                GadgetHelper.InstrumentGadgetLog(InstrumentationFunctionality.CLICK_LINK.ToString(), InstrumentationCategory.RIGHT_PANE_CONTEXT_MENU_PRINT_PREVIEW.ToString(), GadgetContainer);
                BrowserControl.ShowPrintPreviewDialog();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Logs the menu item text (ToolStripItem.ToString returns Text) and requests a
        /// citation-only copy by passing "true" to the page script.
        /// </summary>
        private void CitationOnlyMenu_Click(object sender, EventArgs e)
        {
            try
            {
                GadgetHelper.InstrumentGadgetLog(InstrumentationFunctionality.CLICK_LINK.ToString(), sender.ToString(), GadgetContainer);
                GetSelectedApiCall((int)LmoClipboardCopyType.CITATION_ONLY, "true");
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void TextCitationformatMenu_Click(object sender, EventArgs e)
        {
            try
            {
                GadgetHelper.InstrumentGadgetLog(InstrumentationFunctionality.CLICK_LINK.ToString(), sender.ToString(), GadgetContainer);
                GetSelectedApiCall((int)LmoClipboardCopyType.TEXT_CITATION_IN_QUOTATION);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void TextCitationMenu_Click(object sender, EventArgs e)
        {
            try
            {
                GadgetHelper.InstrumentGadgetLog(InstrumentationFunctionality.CLICK_LINK.ToString(), sender.ToString(), GadgetContainer);
                GetSelectedApiCall((int)LmoClipboardCopyType.TEXT_PLUS_CITATION);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Core copy path shared by Ctrl+C and the copy menu items. The page's getSelected script
        /// is asked to fill the quote and cite elements. When both exist, the copy type, quote,
        /// cite and raw selection go to Notifier.PerformCopy and the selection is put on the
        /// clipboard as Unicode text. Pages without these elements fall back to the browser's own
        /// Copy command.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
        public void GetSelectedApiCall(int copyType, string citationOnly = "false")
        {
            try
            {
                if (BrowserControl.Document != null)
                {
                    BrowserControl.Document.InvokeScript("getSelected", new object[] { citationOnly });

                    HtmlElement quoteElement = BrowserControl.Document.GetElementById("citrus_quote");
                    HtmlElement citeElement = BrowserControl.Document.GetElementById("citrus_cite");

                    if (quoteElement != null && citeElement != null)
                    {
                        string selectedText = GetSelectedText();
                        Notifier.PerformCopy(copyType, quoteElement.InnerText, citeElement.InnerText, selectedText);
                        System.Windows.Clipboard.SetText(selectedText, System.Windows.TextDataFormat.UnicodeText);
                        
					}
					else 
					{
						BrowserControl.Document.ExecCommand("Copy", false, null);
					}
				}
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Returns the text of the current selection's range, or an empty string when there is no
        /// selection object or text range. Callers check Document for null first, since it is read
        /// here without a check.
        /// </summary>
        private string GetSelectedText()
        {
            IHTMLSelectionObject currentSelection = (BrowserControl.Document.DomDocument as IHTMLDocument2).selection;
            string selectedText = string.Empty;
            if (currentSelection != null)
            {
                var range = currentSelection.createRange() as IHTMLTxtRange;
                if (range != null)
                {
                    selectedText = range.text;
                }
            }
            return selectedText;
        }
    }
}
