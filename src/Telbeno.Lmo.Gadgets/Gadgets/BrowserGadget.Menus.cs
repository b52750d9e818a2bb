/*
 * Handles the context-menu commands, page events and result paging of a browser gadget that hosts
 * a Windows Forms WebBrowser. Copy commands run a page script, then either hand the selection and
 * two citation elements from the page to the right-pane notifier or fall back to the browser's own
 * Copy command. When a navigation completes, the window error handlers and the document click and
 * mouse-up handlers move from the previous page to the new one, which is then held in
 * m_thisDocument for SynchNote and GetCitationDetails to read. The same handler reports the page
 * URL and refreshes the header title. Bing and Google paging move shared offset fields by one
 * page, clamp them at either end and call BingSearch or GoogleSearch. Most methods trace entry and
 * exit and log exceptions instead of throwing them.
 */
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Gadgets.Common;
using Telbeno.Lmo.Helper;
using Telbeno.Lmo.Logger;
using mshtml;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Forms;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// UserControl for displaying web content.
    /// </summary>
    public partial class BrowserGadget : BaseGadget, IGadget
    {
        /// <summary>
        /// Copies the current selection, together with its citation when the page supplies one.
        /// </summary>
        /// <param name="copyType">Citation format type</param>
        /// <param name="citationOnly">Copy with content or without content</param>
        public void GetSelectedApiCall(int copyType, string citationOnly = "false")
        {
            AddInTrace.LogMethodEntry();

            try
            {
                if (m_browserControl.Document != null)
                {
                    // The page script runs first and receives citationOnly as a string, so the two
                    // elements below are looked up only after the script has had its chance to
                    // change the page.
                    m_browserControl.Document.InvokeScript("getSelected", new object[] { citationOnly });
                    HtmlElement citation = m_browserControl.Document.GetElementById("citrus_quote");
                    HtmlElement citeReference = m_browserControl.Document.GetElementById("citrus_cite");
                    // Both elements must be present for the citation path. If either one is
                    // missing, the selection goes through the browser's Copy command instead and
                    // the notifier is not called.
                    if (citation != null && citeReference != null)
                    {
                        string text = GetSelectedText();

                        // The notifier gets the caller's copy type unchanged, together with the
                        // inner text of both elements and the plain selection. The same selection
                        // then replaces the clipboard contents as Unicode text.
                        Notifier.PerformCopy(copyType, citation.InnerText, citeReference.InnerText, text);
                        System.Windows.Clipboard.SetText(text, System.Windows.TextDataFormat.UnicodeText);
                    }
                    else
                    {
                        //As no citation is there fetch the text selection object to copy the text
                        m_browserControl.Document.ExecCommand("Copy", false, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // Script, DOM and clipboard failures are only traced, so a failed copy shows the
                // user no error.
                AddInTrace.WriteException(ex);
            }
            finally
            {
                AddInTrace.LogMethodExit();
            }
        }

        /// <summary>
        /// Reads the current text selection through the MSHTML document interface and returns its
        /// plain text. It returns an empty string when there is no selection object or no text
        /// range. It is called only after GetSelectedApiCall has checked Document, and any
        /// exception here reaches that caller's catch. In that case the exit trace below is not
        /// written, because it is not in a finally block.
        /// </summary>
        private string GetSelectedText()
        {
            AddInTrace.LogMethodEntry();

            IHTMLSelectionObject currentSelection = (m_browserControl.Document.DomDocument as IHTMLDocument2).selection;
            string selectedText = String.Empty;

            if (currentSelection != null)
            {
                // createRange can give a control range rather than a text range; the as-cast turns
                // that into null, which leaves the result empty.
                IHTMLTxtRange range = currentSelection.createRange() as IHTMLTxtRange;
                if (range != null)
                {
                    // Get string for selctedtext.
                    selectedText = range.text;
                }
            }

            AddInTrace.LogMethodExit();
            return selectedText;
        }

        /// <summary>
        /// Plain Copy from the context menu logs the action under the Copy category, then copies
        /// with copy type 3 and the full content rather than the citation alone.
        /// </summary>
        private void CopyToolStrip_Click(object sender, EventArgs e)
        {
            AddInTrace.LogMethodEntry();
            try
            {
                GadgetHelper.InstrumentGadgetLog(InstrumentationFunctionality.RightClickCopy.ToString(),
                    InstrumentationCategory.Copy.ToString(), GadgetContainer);
                GetSelectedApiCall(3, "false");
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
        /// Select all the content in the document.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event handler.</param>
        private void SelectAllToolStrip_Click(object sender, EventArgs e)
        {
            AddInTrace.LogMethodEntry();
            try
            {
                // Before a document is loaded this does nothing. Otherwise the browser's SelectAll
                // command selects the whole page, which the copy commands then read.
                if (m_browserControl.Document != null)
                {
                    m_browserControl.Document.ExecCommand("SelectAll", false, null);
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
        /// Print the document.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event handler.</param>
        private void PrintToolStrip_Click(object sender, EventArgs e)
        {
            AddInTrace.LogMethodEntry();
            try
            {
                // Opens the browser's own print dialog; a failure is only traced.
                m_browserControl.ShowPrintDialog();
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
        /// Show print preview for the document.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event handler.</param>
        private void PrintPreviewToolStrip_Click(object sender, EventArgs e)
        {
            AddInTrace.LogMethodEntry();
            try
            {
                // Opens the browser's own print preview; a failure is only traced.
                m_browserControl.ShowPrintPreviewDialog();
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
        /// This copy the citation only from the html doc
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CitationOnlyMenu_Click(object sender, EventArgs e)
        {
            AddInTrace.LogMethodEntry();
            try
            {
                // Whatever the sender's ToString returns is logged as the instrumentation
                // category. This is the only menu handler that passes "true", which reaches only
                // the page script, and it uses copy type 2.
                GadgetHelper.InstrumentGadgetLog(InstrumentationFunctionality.RightClickCopy.ToString(),
                    sender.ToString(), GadgetContainer);
                //To copy without content and sent in to parent
                GetSelectedApiCall(2, "true");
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
        /// To copy the selected text with the content
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextCitationformatMenu_Click(object sender, EventArgs e)
        {
            AddInTrace.LogMethodEntry();
            try
            {
                // Copy type 1 with full content; as in the other citation menus, the sender's text
                // becomes the logged category.
                GadgetHelper.InstrumentGadgetLog(InstrumentationFunctionality.RightClickCopy.ToString(),
                    sender.ToString(), GadgetContainer);
                GetSelectedApiCall(1, "false");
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
        /// To copy the citation name only
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextCitationMenu_Click(object sender, EventArgs e)
        {
            AddInTrace.LogMethodEntry();
            try
            {
                // Copy type 0 with full content. The three citation menu handlers differ only in
                // the copy type and the flag they pass to GetSelectedApiCall.
                GadgetHelper.InstrumentGadgetLog(InstrumentationFunctionality.RightClickCopy.ToString(),
                    sender.ToString(), GadgetContainer);
                GetSelectedApiCall(0, "false");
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
        /// Get the document id from the document properties of the notifier.
        /// </summary>
        /// <returns>Document Id.</returns>
        private System.Guid GetDocumentId()
        {
            AddInTrace.LogMethodEntry();

            try
            {
                // Both the notifier's document properties and a loaded browser document are
                // required. Otherwise, and on any exception, Guid.Empty is returned, so callers
                // treat the empty Guid as meaning no document id.
                if (GadgetContainer.Notifier.DocProperties != null && m_browserControl.Document != null)
                {
                    return GadgetContainer.Notifier.DocProperties.DocumentId;
                }
                else
                {
                    return System.Guid.Empty;
                }
            }
            catch (Exception exc)
            {
                AddInTrace.WriteException(exc);
                return System.Guid.Empty;
            }
            finally
            {
                AddInTrace.LogMethodExit();
            }
        }

        /// <summary>
        /// Shows a note's new text on its note button, where the page has one
        /// </summary>
        public void SynchNote(string noteButtonId, string notesPreview)
        {
            try
            {
                // The lookup runs against m_thisDocument, the page attached by the last Navigated
                // event. A missing document or an id not on the page leaves everything untouched.
                HtmlElement noteButton = m_thisDocument == null ? null : m_thisDocument.GetElementById(noteButtonId);
                if (noteButton != null)
                {
                    // The title attribute is the element's hover tooltip, so the preview text
                    // shows when the pointer rests on the button.
                    noteButton.SetAttribute("title", notesPreview);
                }
            }
            catch (Exception exc)
            {
                AddInTrace.WriteException(exc);
            }
        }

        /// <summary>
        /// Get citation details from web page.
        /// </summary>
        /// <returns>Telbeno citation.</returns>
        private LmoCitation GetCitationDetails()
        {
            AddInTrace.LogMethodEntry();

            try
            {
                // IsMultiPart is reset on every call and becomes true only in the non-citation
                // branch below; on an exception it stays false.
                IsMultiPart = false;
                string docTitle = GetDocumentMetaData(TitleMetaName);
                // A page counts as citable when a citationId element has non-empty content, or
                // when the title meta value contains a comma. For example, a title of "A v B, 12
                // ABC 34" qualifies even without a citationId element.
                if ((m_thisDocument.GetElementById("citationId") != null &&
                    !string.IsNullOrEmpty(m_thisDocument.GetElementById("citationId").GetAttribute("content"))) ||
                    (!(string.IsNullOrEmpty(docTitle)) && docTitle.Contains(",")))
                {
                    LmoCitation citation = new LmoCitation();
                    if (m_thisDocument.GetElementById("citationId") != null)
                    {
                        // Every meta value read here and below is passed through
                        // PinNotesHelper.UnEscape, with the browser document, before it is used.
                        citation.CitationUniqueText = PinNotesHelper.UnEscape(m_thisDocument.GetElementById("citationId").GetAttribute("CONTENT"), m_browserControl.Document);
                    }
                    if (m_thisDocument.GetElementById("titleId") != null)
                    {
                        citation.CitationDisplayText = PinNotesHelper.UnEscape(m_thisDocument.GetElementById("titleId").GetAttribute("CONTENT"), m_browserControl.Document);
                    }

                    // When the page supplied no unique text, the text after the last comma of the
                    // title, trimmed, becomes both the unique and the display text. For example,
                    // "A v B, 12 ABC 34" gives "12 ABC 34", which also overwrites any display text
                    // taken from titleId.
                    if (string.IsNullOrEmpty(citation.CitationUniqueText) && docTitle.Contains(","))
                    {
                        citation.CitationDisplayText = citation.CitationUniqueText = docTitle.Substring(docTitle.LastIndexOf(",") + 1).Trim();
                    }

                    // The three URL elements are read without a presence check and must hold
                    // absolute URIs. A missing element, or a value the Uri constructor rejects,
                    // throws; the catch logs it and the method returns null instead of a partial
                    // citation.
                    citation.CitationPublicUrl = new Uri(PinNotesHelper.UnEscape(m_thisDocument.GetElementById("publicUriId").GetAttribute("CONTENT"), m_browserControl.Document));
                    citation.CitationPermaUrl = new Uri(PinNotesHelper.UnEscape(m_thisDocument.GetElementById("permaUriId").GetAttribute("CONTENT"), m_browserControl.Document));
                    citation.CitationDeliveryUrl = new Uri(PinNotesHelper.UnEscape(m_thisDocument.GetElementById("deliveryUriId").GetAttribute("CONTENT"), m_browserControl.Document));
                    // The shep URL is optional: it is set only when the element exists and its
                    // unescaped value is non-empty.
                    HtmlElement shepElement = m_thisDocument.GetElementById("shepUriId");
                    if (shepElement != null)
                    {
                        string shepMetaValue = PinNotesHelper.UnEscape(shepElement.GetAttribute("CONTENT"), m_browserControl.Document);
                        if (!string.IsNullOrEmpty(shepMetaValue))
                        {
                            citation.CitationShepUrl = new Uri(shepMetaValue);
                        }
                    }
                    int attributeValue;
                    // The signal is set only when the element's content parses as an integer. The
                    // cast to CitingDecisionSignalMapping does not check that the number is a
                    // defined member of that enum.
                    if (m_thisDocument.GetElementById(ShepsignaltypeMetaName) != null && int.TryParse(m_thisDocument.GetElementById(ShepsignaltypeMetaName).GetAttribute("CONTENT"), out attributeValue))
                    {
                        citation.Signal = (CitingDecisionSignalMapping)attributeValue;
                    }
                    // Only the exact, case-sensitive content "shep" sets IsShepardReport; any
                    // other value leaves it untouched.
                    if (m_thisDocument.GetElementById("shepPageId") != null && m_thisDocument.GetElementById("shepPageId").GetAttribute("CONTENT").Equals("shep"))
                    {
                        citation.IsShepardReport = true;
                    }
                    return citation;
                }
                else
                {
                    // This branch is reached only when the title is empty or has no comma, so
                    // IsMultiPart ends up true here and the method returns null.
                    IsMultiPart = (string.IsNullOrEmpty(docTitle) || !docTitle.Contains(","));
                }

            }
            catch (Exception exc)
            {
                AddInTrace.WriteException(exc);
            }
            finally
            {
                AddInTrace.LogMethodExit();
            }

            return null;
        }

        /// <summary>
        /// Handled the failure while browsing.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HtmlWindowError(object sender, EventArgs e)
        {
            AddInTrace.LogMethodEntry();
            try
            {
                // Resets m_userCancelledBrowsing. On the first script error reported while errors
                // are still shown, it turns on suppression and reloads the same URL. Suppression
                // stays on once set, so later errors do not reload the page again.
                m_userCancelledBrowsing = false;
                if (!m_browserControl.ScriptErrorsSuppressed)
                {
                    m_browserControl.ScriptErrorsSuppressed = true;
                    m_browserControl.Navigate(m_browserControl.Url);
                }
            }
            catch (Exception exc)
            {
                AddInTrace.WriteException(exc);
            }
            finally
            {
                AddInTrace.LogMethodExit();
            }
        }

        /// <summary>
        /// Handled the failure while browsing.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Window_Error(object sender, HtmlElementErrorEventArgs e)
        {
            AddInTrace.LogMethodEntry();
            try
            {
                // Marking the error handled stops the browser from showing its own script error
                // dialog for this error.
                e.Handled = true;
                m_userCancelledBrowsing = false;
                // Both error handlers are attached to the same window, so a single error can reach
                // both. Whichever runs second finds suppression already on and does not navigate a
                // second time.
                if (!m_browserControl.ScriptErrorsSuppressed)
                {
                    m_browserControl.ScriptErrorsSuppressed = true;
                    m_browserControl.Navigate(m_browserControl.Url);
                }
            }
            catch (Exception exc)
            {
                AddInTrace.WriteException(exc);
            }
            finally
            {
                AddInTrace.LogMethodExit();
            }
        }

        /// <summary>
        /// Update header text in this gadget when web navigation is completed.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event handler.</param>
        private void browserControl_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            AddInTrace.LogMethodEntry();
            try
            {
                // Verbose trace of each navigation, tagged with this gadget's unique id so that
                // several browser gadgets can be told apart in the log.
                AddInTrace.WriteInfo("Navigated to URL:" + e.Url.AbsoluteUri + Environment.NewLine + "Instance Id for browser gadget:" + m_uniqueId, TraceLevel.Verbose);

                //Raising an instrumentation event only when there's eventsource=NarrowBy parameter exists in URL
                if (e.Url != null && e.Url.AbsoluteUri.Contains("eventsource=NarrowBy"))
                {
                    GadgetHelper.InstrumentGadgetLog(InstrumentationFunctionality.Refined.ToString(),
                        null, GadgetContainer);
                }
                // the handlers leave the document navigated away from, which may be gone already
                if (m_thisDocument != null)
                {
                    try
                    {
                        // Removing handlers with new delegate instances works because delegate
                        // equality compares the target and the method. Detaching before
                        // reassigning keeps the old page from calling back into this gadget and
                        // keeps handlers from piling up as navigations repeat.
                        m_thisDocument.Window.Error -= new HtmlElementErrorEventHandler(Window_Error);
                        m_thisDocument.Window.DetachEventHandler("onerror", HtmlWindowError);
                        m_thisDocument.Click -= new HtmlElementEventHandler(thisDocument_Click);
                        m_thisDocument.MouseUp -= new HtmlElementEventHandler(thisDocument_MouseUp);
                    }
                    catch (Exception ex)
                    {
                        // A failure while detaching is logged and does not stop the new document
                        // from being wired up.
                        AddInTrace.WriteException(ex);
                    }
                }
                // From here on, m_thisDocument is the page that SynchNote and GetCitationDetails
                // read.
                m_thisDocument = m_browserControl.Document;
                if (m_thisDocument != null)
                {
                    ((WebBrowser)sender).Document.Window.Error += new HtmlElementErrorEventHandler(Window_Error);
                    ((WebBrowser)sender).Document.Window.AttachEventHandler("onerror", HtmlWindowError);

                    try
                    {
                        // Click and mouse-up are wired in their own try, so a failure there is
                        // logged without skipping the URL and title updates below.
                        m_thisDocument.Click += new HtmlElementEventHandler(thisDocument_Click);

                        m_thisDocument.MouseUp += new HtmlElementEventHandler(thisDocument_MouseUp);
                    }
                    catch (Exception exc)
                    {
                        AddInTrace.WriteException(exc);
                    }

                }

                // URL reporting is skipped when the gadget sits inside an expander. Otherwise it
                // runs only when the navigated URL equals the browser's current URL.
                if (!m_parentIsExpander)
                {
                    if (Browser.Url.AbsoluteUri == e.Url.AbsoluteUri)
                    {
                        // The page URL is stored before the notifier is told, and the checks below
                        // read that stored value rather than e.Url.
                        GadgetPage.PageUrl = e.Url.AbsoluteUri;
                        Notifier.UrlChanged(e.Url.AbsoluteUri, GadgetPage.PageID);

                        // For one adaptation, on a content search view URL that carries a context
                        // parameter, the content-type selection is brought in line with the
                        // document kind the URL points to. For example, a URL holding
                        // "%2Fshared%2Fdocument%2Fcases" but not "context=cases" leads to the
                        // Cases button being clicked.
                        if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.TelbenoAdvanceNewBranding) && GadgetPage.PageUrl.Contains("/ContentRetrieval/GetContentSearchView") && GadgetPage.PageUrl.Contains("context="))
                        {
                            if ((GadgetPage.PageUrl.Contains("%2Fshared%2Fdocument%2Fstatutes-legislation") && !GadgetPage.PageUrl.Contains("context=statutes-legislation")) || (GadgetPage.PageUrl.Contains("%2Fshared%2Fdocument%2Fcases") && !GadgetPage.PageUrl.Contains("context=cases")))
                            {
                                if (GadgetPage.ChildGadgets != null && GadgetPage.ChildGadgets.Count > 0)
                                {
                                    foreach (IGadget childGadget in GadgetPage.ChildGadgets)
                                    {
                                        // Only links gadgets that have children are searched. Each
                                        // child is then checked against the two kinds of nested
                                        // gadget handled below.
                                        if ((childGadget as LinksGadget) != null && childGadget.ChildGadgets != null && childGadget.ChildGadgets.Count > 0)
                                        {
                                            foreach (IGadget linksChildGadget in childGadget.ChildGadgets)
                                            {
                                                // For links gadgets carrying either of the two
                                                // labels, the first content type button whose text
                                                // matches the document kind in the URL is clicked
                                                // through its own handler, as if the user had
                                                // pressed it.
                                                if (((childGadget as LinksGadget).ContentText == "Telbeno Advance®" || (childGadget as LinksGadget).ContentText == "Telbeno®"))
                                                {
                                                    if ((linksChildGadget as ContentTypeGadget) != null)
                                                    {
                                                        ContentTypeGadget contentTypeGadget = (linksChildGadget as ContentTypeGadget);
                                                        foreach (System.Windows.Controls.Button b in contentTypeGadget.LstButtons)
                                                        {
                                                            if ((b.Content.ToString() == "Cases" && GadgetPage.PageUrl.Contains("%2Fshared%2Fdocument%2Fcases")) || (b.Content.ToString() == "Legislative" && GadgetPage.PageUrl.Contains("%2Fshared%2Fdocument%2Fstatutes-legislation")))
                                                            {
                                                                contentTypeGadget.btnElement_Click(b, new RoutedEventArgs());
                                                                break;
                                                            }

                                                        }
                                                    }
                                                }
                                                // For the links gadget with this label that holds an
                                                // LPAContentTypeGadget, the link button with the
                                                // matching text is clicked, and the outer break ends
                                                // the scan of that gadget's children.
                                                if ((childGadget as LinksGadget).ContentText == "Practical Guidance" && linksChildGadget as LPAContentTypeGadget != null)
                                                {
                                                    LinksGadget lnkGadget = (childGadget as LinksGadget);
                                                    foreach (System.Windows.Controls.Button b in lnkGadget.ListLinks)
                                                    {
                                                        if (b.Content.ToString() == "Telbeno®")
                                                        {
                                                            lnkGadget.lnkElement_Click(b, new RoutedEventArgs());
                                                            break;
                                                        }
                                                    }
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The browser title is the default, but it is used only in the branch below, where
                // a header still reading "link" is replaced.
                string docTitle = Browser.DocumentTitle;
                if (GadgetPage.HeaderText.Equals("link"))
                {
                    // The document's own title is preferred. An empty title, or the generic
                    // results view title, falls back to the title meta value.
                    docTitle = ((WebBrowser)sender).Document.Title;
                    if (string.IsNullOrEmpty(docTitle) || docTitle.Equals("Content Results View"))
                    {
                        docTitle = GetDocumentMetaData(TitleMetaName);
                    }

                    // An empty result leaves the header as "link". Otherwise the header, its
                    // tooltip and the document title all get the same text, and later navigations
                    // no longer enter this branch.
                    if (!string.IsNullOrEmpty(docTitle))
                    {
                        GadgetPage.HeaderText = docTitle;
                        GadgetPage.HeaderToolTip = docTitle;
                        Browser.Document.Title = docTitle;
                    }
                }

            }
            catch (Exception exc)
            {
                // Any failure is logged, and the remaining steps for this navigation are skipped.
                AddInTrace.WriteException(exc);
            }
            finally
            {
                AddInTrace.LogMethodExit();
            }
        }

        /// <summary>
        /// Get Favicon URL
        /// </summary>
        public string GetFaviconUrl()
        {
            AddInTrace.LogMethodEntry();

            try
            {
                // Returns the href of the first link element whose rel is "shortcut icon" or
                // "icon" in any letter case, and resolves a relative href against the browser's
                // URL. For example, on a page at /docs/a.html an href of img/f.ico becomes
                // /docs/img/f.ico on the same host.
                foreach (HtmlElement element in m_browserControl.Document.GetElementsByTagName("link"))
                {
                    if (element.GetAttribute("rel").ToUpper() == "SHORTCUT ICON" || element.GetAttribute("rel").ToUpper() == "ICON")
                    {
                        string faviconUrl = element.GetAttribute("href");
                        if (System.Uri.IsWellFormedUriString(faviconUrl, System.UriKind.Relative))
                        {
                            return new Uri(m_browserControl.Url, faviconUrl).AbsoluteUri;
                        }
                        else
                        {
                            return faviconUrl;
                        }
                    }
                }

                // An empty string means no icon link was found, while null below means the lookup
                // itself failed, for example with no document loaded.
                return string.Empty;
            }
            catch (Exception exc)
            {
                AddInTrace.WriteException(exc);
                return null;
            }
            finally
            {
                AddInTrace.LogMethodExit();
            }
        }

        public IRightPaneNotifier Notifier
        {
            get
            {
                // Read from GadgetContainer on every access, so it always follows the notifier the
                // container currently holds.
                return GadgetContainer.Notifier;
            }
        }

        private void browserControl_NewWindow(object sender, CancelEventArgs e)
        {
            AddInTrace.LogMethodEntry();

            try
            {

            }
            finally
            {
                AddInTrace.LogMethodExit();
            }
        }

        void thisDocument_MouseUp(object sender, HtmlElementEventArgs e)
        {
            AddInTrace.LogMethodEntry();

            try
            {


            }
            finally
            {
                AddInTrace.LogMethodExit();
            }
        }

        /// <summary>
        /// This method performs the Google/Binge Paging click events. 
        /// </summary>
        /// <returns>
        /// Return true if the browser navigates to next Bing, Google result page. false if the User 
        /// has reached the end of results page in Bing, Google.     
        /// </returns>
        public bool CustomSearchPageGoForward(string searchEngine, bool? isCustomNextSearch = null)
        {
            AddInTrace.LogMethodEntry();

            try
            {
                // Engine names are matched exactly; any other string changes nothing and still
                // returns true.
                if (searchEngine == "Bing")
                {
                    // Advances the Bing offset by one page of m_countWebResults before checking
                    // for the end.
                    m_currentBingOffset = m_currentBingOffset + (int)m_countWebResults;

                    // The end is passed when the previous offset had already reached the total.
                    // For example, with page size 10, total 25 and offset 30, the offset becomes
                    // 40; 40 - 10 = 30 >= 25, so it is reset to (25 + 9) / 10 * 10 = 30 by integer
                    // division.
                    if (m_currentBingOffset - (int)m_countWebResults >= m_totalBingResultCount)
                    {
                        // past the last result: the offset of the last page (an offset is its page number times the page size)
                        m_currentBingOffset = (m_totalBingResultCount + (int)m_countWebResults - 1) / (int)m_countWebResults * (int)m_countWebResults;
                        // A null or true flag returns false here and keeps the clamped offset;
                        // only an explicit false goes on to search the last page again.
                        if (isCustomNextSearch != false)
                        {
                            return false;
                        }
                    }

                    // The in-progress flag is set before the request is issued. A true flag is
                    // passed on as null, so the search receives only null or false from this
                    // method.
                    m_isBingSearchInProgress = true;

                    BingSearch(m_bingSearchText, m_currentBingOffset, isCustomNextSearch == true ? null : isCustomNextSearch);
                }
                else if (searchEngine == "Google")
                {
                    m_currentGoogleOffset = m_currentGoogleOffset + m_googleWebResults;
                    // Google offsets count from 1. For example, with page size 10, total 25 and
                    // offset 21, the offset becomes 31 > 25, so it is reset to (25 - 1) / 10 * 10
                    // + 1 = 21, the start of the last page.
                    if (m_currentGoogleOffset > m_googleTotalResult)
                    {
                        // past the last result: the first result of the last page, counted from 1
                        m_currentGoogleOffset = (m_googleTotalResult - 1) / m_googleWebResults * m_googleWebResults + 1;
                        // As with Bing, only an explicit false continues, searching the last page
                        // again.
                        if (isCustomNextSearch != false)
                        {
                            return false;
                        }
                    }
                    m_isGoogleSearchInProgress = true;
                    GoogleSearch(m_googleSearchText, m_currentGoogleOffset, isCustomNextSearch == true ? null : isCustomNextSearch);
                }
                return true;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                // An exception gives the same false result as reaching the end of the results.
                return false;
            }
            finally
            {
                AddInTrace.LogMethodExit();
            }
        }

        /// <summary>
        /// This method performs the Google/Bing Paging click events. 
        /// </summary>
        /// <returns>
        /// Return true if the browser navigates to next Bing, Google result page. False if the User 
        /// has reached the end of results page in Bing,Google.     
        /// </returns>
        public bool CustomSearchPageGoBack(string searchEngine, bool navigatingFromANonCustomSearchPage, bool? isCustomPreviousSearch = null)
        {
            AddInTrace.LogMethodEntry();

            try
            {
                if (searchEngine == "Bing")
                {
                    // Maps true and null to null and false to true, so the search receives the
                    // opposite of an explicit false.
                    bool? isCustomPreviousSearchFlipped = isCustomPreviousSearch == true ? null : isCustomPreviousSearch == null ? null : !isCustomPreviousSearch;

                    // When the user arrives from a page outside these custom results, the offset
                    // is not moved, so the stored page is requested again.
                    if (!navigatingFromANonCustomSearchPage)
                    {
                        m_currentBingOffset = m_currentBingOffset - (int)m_countWebResults;
                    }

                    // The offset is clamped at the first page. For example, with page size 10,
                    // offset 10 drops to 0. A null or true flag then returns false, while an
                    // explicit false moves the offset to 10 and searches there.
                    if (m_currentBingOffset <= 0)
                    {
                        m_currentBingOffset = 0;
                        if (isCustomPreviousSearch != false)
                        {
                            return false;
                        }
                        else
                        {
                            m_currentBingOffset = m_currentBingOffset + (int)m_countWebResults;
                        }
                    }

                    m_isBingSearchInProgress = true;

                    BingSearch(m_bingSearchText, m_currentBingOffset, isCustomPreviousSearchFlipped);
                }
                else if (searchEngine == "Google")
                {
                    // Uses the same flag mapping as the Bing branch.
                    bool? isCustomPreviousSearchFlipped = isCustomPreviousSearch == true ? null : isCustomPreviousSearch == null ? null : !isCustomPreviousSearch;

                    if (!navigatingFromANonCustomSearchPage)
                    {
                        m_currentGoogleOffset = m_currentGoogleOffset - m_googleWebResults;
                    }

                    // Only a negative offset is clamped, and it is reset to 1. For example, with
                    // page size 10, offset 1 drops to -9 and becomes 1, while offset 11 drops to 1
                    // and is searched without clamping.
                    if (m_currentGoogleOffset < 0)
                    {
                        m_currentGoogleOffset = 1;
                        // As with Bing, only an explicit false continues, here searching from
                        // offset 1.
                        if (isCustomPreviousSearch != false)
                        {
                            return false;
                        }
                    }

                    m_isGoogleSearchInProgress = true;

                    GoogleSearch(m_googleSearchText, m_currentGoogleOffset, isCustomPreviousSearchFlipped);
                }
                // Reached after a search has been issued, or directly when the engine name matches
                // neither case.
                return true;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
            finally
            {
                AddInTrace.LogMethodExit();
            }
        }
    }
}
