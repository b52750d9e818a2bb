/*
 * Builds an HTML report of search results and either prints it through Word or opens it in a new
 * Outlook message. ReportPrint collects header, an optional search-results body and footer in one
 * StringBuilder. After the user confirms a print dialog, it has HtmlClipboardData wrap that HTML
 * in the clipboard HTML format, pastes it at a bookmark in a new Word document and prints.
 * ReportGCDEmailList takes HTML the caller has already built; AddHeader and AddFooter are public
 * and take a gcdListEmail flag for that path. Image paths come from the configured folder, and the
 * footer links depend on the configured adaptation. Failures are mostly caught and written to the
 * trace rather than rethrown.
 */
using System;
using System.Text;
using System.Windows;
using System.Globalization;
using Microsoft.Win32.SafeHandles;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Helper;
using Telbeno.Lmo.Logger;
using System.Xml.XPath;

namespace Telbeno.Lmo.Gadgets.Helpers
{
    /// <summary> 
    /// Class for Handling Delivery Report operations
    /// </summary>
    static internal partial class DeliveryReportHelper
    {
        #region Public methods

        /// <summary>
        /// Method to Prepare and Print the Document
        /// </summary>
        /// <param name="_viewModel">Object of BaseViewModel</param>
        /// <param name="operation">Telbeno.Lmo.Common.DocumentOperation</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public static void ReportPrint(object _viewModel, DocumentOperation operation)
        {
            // Word is started before the try so the finally can quit it on every path through the
            // try. If this constructor throws, the exception goes to the caller and nothing is
            // built.
            Microsoft.Office.Interop.Word._Application word = new Microsoft.Office.Interop.Word.Application();
            try
            {
                System.Text.StringBuilder htmlDoc = new System.Text.StringBuilder();

                // Header, body and footer are appended to the same builder in reading order.
                // HtmlClipboardData later wraps this whole string as a single fragment.
                AddHeader(htmlDoc);

                // Only LsaPrint adds a body, so any other operation prints just header and footer.
                // If _viewModel is not an LsaSearchGadgetViewModel, the as-cast gives null.
                // GetLSAReportBody then throws inside its own try and returns an empty string, so
                // the page again has only header and footer.
                if (operation == DocumentOperation.LsaPrint)
                {
                    ViewModels.LsaSearchGadgetViewModel viewModel = _viewModel as ViewModels.LsaSearchGadgetViewModel;
                    htmlDoc.Append(GetLSAReportBody(viewModel));
                }

                AddFooter(htmlDoc);

                // The HTML is fully built before the dialog opens. On Cancel nothing is printed,
                // but the finally still quits Word.
                System.Windows.Forms.PrintDialog dlg = new System.Windows.Forms.PrintDialog();
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The new document lives in the Word instance created above. Its left and
                    // right margins are set to 15 points. A bookmark added to the empty document
                    // marks the range where SetBookmark pastes the HTML.
                    Microsoft.Office.Interop.Word.Document document = word.Documents.Add();
                    document.PageSetup.LeftMargin = Convert.ToSingle(15);
                    document.PageSetup.RightMargin = Convert.ToSingle(15);
                    document.Bookmarks.Add("htmlBookmark");
                    SetBookmark(document, "htmlBookmark", htmlDoc);

                    // The printer picked in the dialog becomes Word's active printer before
                    // printing. PrintOut(false) prints in the foreground, so the call returns
                    // before the finally quits Word.
                    word.ActivePrinter = dlg.PrinterSettings.PrinterName;
                    word.PrintOut(false);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            finally
            {
                // Quit(false) closes Word without saving, so the temporary document is discarded
                // without a prompt.
                if (word != null)
                {
                    // Quit the application.
                    word.Quit(false);
                }
            }
        }

        /// <summary>
        /// GCD email list
        /// </summary>
        /// <param name="htmlDoc"></param>
        /// <param name="mailSubject"></param>
        public static void ReportGCDEmailList(System.Text.StringBuilder htmlDoc, string mailSubject)
        {
            // The message is only created and displayed; nothing here sends it. The user can edit
            // or send it from the non-modal window.
            try
            {
                // Create an Outlook application.
                Microsoft.Office.Interop.Outlook.Application objApp = new Microsoft.Office.Interop.Outlook.Application();


                // Create a new message.
                Microsoft.Office.Interop.Outlook._MailItem objMessage = (Microsoft.Office.Interop.Outlook._MailItem)
            objApp.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);

                // Assign the subject

                objMessage.Subject = mailSubject;
                // The body is the builder's text exactly as the caller built it; no header or
                // footer is added here.
                objMessage.HTMLBody = htmlDoc.ToString();

                // Display the message without a modal Dialog.
                objMessage.Display(false);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }

        }

        #endregion

        /// <summary>
        /// Puts the HTML in the document at the bookmark, through the clipboard as Word takes HTML
        /// </summary>
        /// <param name="document">Microsoft.Office.Interop.Word.Document</param>
        /// <param name="bookmarkName">the bookmark where the HTML goes</param>
        /// <param name="htmlDoc">System.Text.StringBuilder</param>
        private static void SetBookmark(Microsoft.Office.Interop.Word.Document document, string bookmarkName, System.Text.StringBuilder htmlDoc)
        {
            // This replaces whatever the user had on the clipboard. Pasting at the bookmark's
            // range makes Word render the HTML rather than insert it as plain text. Windows Forms
            // clipboard calls need an STA thread.
            System.Windows.Forms.Clipboard.SetText(HtmlClipboardData(htmlDoc), System.Windows.Forms.TextDataFormat.Html);
            document.Bookmarks[bookmarkName].Range.Paste();
        }

        /// <summary>
        /// Method to Extract Current Clipboard Data as HTML
        /// </summary>
        /// <param name="input">System.Text.StringBuilder</param>
        /// <returns>System.String</returns>
        private static string HtmlClipboardData(System.Text.StringBuilder input)
        {
            //  http://msdn.microsoft.com/library/default.asp?url=/workshop/networking/clipboard/htmlclipboard.asp
            //  NOTE: Do not stream this in.  You build in memory so you can calculate string counts
            string headerTemplate = "Version:1.0\r\nStartHTML:{0:00000000}\r\nEndHTML:{1:00000000}\r\nStartFragment:{2:00000000}\r\nEndFragment:{3:00000000}\r\n";
            string headerHtml = "<HTML>\r\n<BODY style=\"Margin:0px 15px 0px 15px\">\r\n<!--StartFragment-->";
            string footerHtml = "\r\n<!--EndFragment-->\r\n</BODY>\r\n</HTML>";
            //Build Header		
            input.Insert(0, "<SPAN>");
            // The caller's builder is changed in place. After this method it holds the whole
            // clipboard string, not just the original HTML.
            input.Append("</SPAN>");
            //              SO... you need to get the string count of the TEMP value
            string empty = String.Format(CultureInfo.InvariantCulture, headerTemplate, 0, 0, 0, 0);
            // Each offset is zero-padded to eight digits, so the header has the same length
            // whatever values fill it. With zeros it is 97 characters, and that is also its length
            // with the real offsets.
            int    intHeaderLen = empty.Length;
            //              THEN You can get your fixed lengths (in UTF-8 bytes, as the clipboard holds HTML)
            int    intFragmentStart = intHeaderLen + headerHtml.Length;
            // The header and the fixed HTML strings are ASCII, so their character counts equal
            // their byte counts. Worked example with an empty input (wrapped to "<SPAN></SPAN>",
            // 13 bytes): StartHTML 97, StartFragment 97+69=166, EndFragment 179, EndHTML
            // 179+38=217.
            int    intFragmentEnd = intFragmentStart + Encoding.UTF8.GetByteCount(input.ToString());
            int    intEndHTML = intFragmentEnd + footerHtml.Length;
            //              THEN Get the templated form again with the proper replacements
            System.String templatedForm = String.Format(CultureInfo.InvariantCulture, headerTemplate, intHeaderLen, intEndHTML, intFragmentStart, intFragmentEnd) + headerHtml;
            // The header is prepended ahead of the SPAN and the footer is appended last. The final
            // string is therefore header, opening HTML, fragment and closing HTML, in the order
            // the offsets describe. The invariant culture keeps the digits plain.
            input.Insert(0, templatedForm);
            //              THEN Add your end HTML
            input.Append(footerHtml);
            return input.ToString();
        }
         
        /// <summary>
        /// Method to Add Header to MailBody
        /// </summary>
        /// <param name="input">System.Text.StringBuilder</param>
        /// <param name="gcdListEmail">System.Boolean</param>
        public static void AddHeader(System.Text.StringBuilder input, Boolean gcdListEmail = false)
        {
            try
            {
                // The draft header image is used only for the GCD list email under the UK or NZ
                // adaptation. Every other case, including gcdListEmail false, gets the logo image.
                if (gcdListEmail == true  && (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.TelbenoUK) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.TelbenoNZ)))
                {
                    input.AppendFormat("<table><tr><td><img src=\"{0}{1}\"/><br/><br/><br/></td></tr></table>", TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath, "TelbenoDraft-Header.png");
                }
                else
                    input.AppendFormat("<table><tr><td><img src=\"{0}{1}\"/><br/><br/><br/></td></tr></table>", TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath, "\\LMOLA-Logo.png");
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Builds one outer table with these parts: a row showing the result count and sort text,
        /// then a block per search result separated by rules, then a summary of content type,
        /// search terms and the current time. Any exception, such as a null view model or a null
        /// citation name, is traced and the method returns an empty string.
        /// </summary>
        private static string GetLSAReportBody(ViewModels.LsaSearchGadgetViewModel _viewModel)
        {
            try
            {
                string folderPath = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath;
                System.Text.StringBuilder htmlDoc = new System.Text.StringBuilder();
                System.Text.StringBuilder citationHTML = new System.Text.StringBuilder();
                ViewModels.LsaSearchGadgetViewModel viewmodel = new ViewModels.LsaSearchGadgetViewModel();

                htmlDoc.Append("<table width=\"90%\">"); //Main table tag starts
                htmlDoc.Append("<tr style=\"padding-top:15px;padding-bottom:15px\">"); //SearchResult Row tag starts
                htmlDoc.Append("<td>"); //Search result column starts
                htmlDoc.Append("<hr>");
                htmlDoc.AppendFormat("<table width=\"100%\" style=\"font-family:Calibri;font-size:18px;color:#535353;\"><tr><td>{0}</td><td></td><td></td><td></td><td></td><td></td><td>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;</td><td><b>Sortby</b>:{1}</td></tr></table>", _viewModel.SearchresultCount, _viewModel.SortByText);

                htmlDoc.Append("<hr>");

                // List items are cast with as, so an item of another type gives null and the next
                // property access throws. The catch below then discards the whole body.
                foreach (object vm in _viewModel.LsaSearchList)
                {
                    ViewModels.LsaSearchViewModel viewModel = vm as ViewModels.LsaSearchViewModel;
                    // Title, teaser and the client, matter, type, author and date fields are
                    // HTML-encoded before insertion. RecordNum, the counts and the citation names
                    // are inserted as they are.
                    citationHTML.AppendFormat("<table style=\"padding-Top: 20px;font-family:Calibri;font-size:18px;color:#333333;\"><tr><td style=\"vertical-align: top;\">{1}.</td><td>\"{0}</td></tr></table>", System.Web.HttpUtility.HtmlEncode(viewModel.Title), viewModel.RecordNum);
                    citationHTML.AppendFormat("<table style=\"font-family:Calibri;font-size:14px;color:#535353;padding-top:5px;padding-bottom:0px;\"><tr><td style=\"vertical-align:top;padding-Left: 20px;\"><img src=\"{0}{1}{2}\"/></td>", folderPath, "StatusIcons\\", "IconDoc.png");
                    citationHTML.AppendFormat("<td>{0}</td><td>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;{1}</td></tr></table>", "View Word", "View in Telbeno Search Advantage");
                    citationHTML.AppendFormat("<table><tr><td style=\"padding-Left: 20px;font-family:Calibri;font-size:14px;color:#333333;padding-top:5px;\">\"{0}</td></tr></table>", System.Web.HttpUtility.HtmlEncode(viewModel.DocTeaser));
                    citationHTML.Append("<br/>");
                    citationHTML.AppendFormat("<table style=\"padding-Left: 10px;\"><tr style=\"font-family:Calibri;font-size:14px;color:#535353;font-weight:bold;\"><td></td><td>Client</td><td>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;</td><td>Matter</td><td>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;</td><td>Type</td><td>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;</td><td>Author</td><td>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;</td><td>Date</td> </tr><tr style=\"font-family:Calibri;font-style:italic;font-size:14px;color:#535353;\"><td></td><td>{0}</td> <td>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;</td> <td>{1}</td> <td>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;</td><td>{2}</td> <td>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;</td><td>{3}</td> <td>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;</td><td>{4}</td></tr></table>", System.Web.HttpUtility.HtmlEncode(viewModel.Client), System.Web.HttpUtility.HtmlEncode(viewModel.Matter), System.Web.HttpUtility.HtmlEncode(viewModel.Type), System.Web.HttpUtility.HtmlEncode(viewModel.Author), System.Web.HttpUtility.HtmlEncode(viewModel.DocDate));
                    citationHTML.Append("<br/>");
                    citationHTML.AppendFormat("<table style=\"padding-Left: 10px;font-family:Calibri;font-size:14px;color:#535353;font-weight:bold;\"><tr><td></td><td> <b>Citations Referenced:({0})</b></td></tr></table><table><tr>", viewModel.CitationTotalCount);
                    // All citations of one result become cell pairs in a single table row. The
                    // icon file name is "lsa" plus the lowercased Name, e.g. Name "Positive" gives
                    // "lsapositive.png".
                    foreach (Telbeno.Lmo.ClientProxy.LsaCiteScorecard citeObj in viewModel.CitationList)
                    {
                        citationHTML.AppendFormat("<td style=\"vertical-align:top;padding-Left: 10px;\">&nbsp;&nbsp;&nbsp;&nbsp;<img src=\"{0}{1}{2}\"></td>", folderPath, "StatusIcons\\", "lsa" + citeObj.Name.ToLower() + ".png");
                        citationHTML.AppendFormat("<td style=\"font-family:Calibri;font-style:italic;font-size:14px;color:#535353;\">{0} ({1})</td>", citeObj.Name, citeObj.CitationCount);
                    }
                    citationHTML.Append("</tr>");
                    citationHTML.Append("</table>");
                    htmlDoc.Append(citationHTML);
                    // citationHTML is a scratch buffer. Clearing it after each append means each
                    // result's block starts empty instead of repeating earlier results.
                    citationHTML = citationHTML.Clear();
                    htmlDoc.Append("<hr>");
                }

                // DateTime.Now is formatted with the current culture, because AppendFormat is
                // called without a format provider.
                htmlDoc.AppendFormat("<table style=\"padding-left:20px;font-family:Calibri;font-size:14px;color:#535353;\"><tr><td> <b>Content Type: </b>{0}</td></tr><tr><td><b>Terms: </b>{1}</td></tr><tr><td><b>Date And Time: </b>{2}</td></tr></table>", Telbeno.Lmo.Helper.Preferences.Current.ResultsName, _viewModel.SearchTerm, DateTime.Now);
                htmlDoc.Append("</td>"); // searchresult column ends
                htmlDoc.Append("</tr>"); //SearchResult Row tag Ends

                htmlDoc.Append("</table>"); //Main table tag ends
                return htmlDoc.ToString();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return "";
            }
        }
        /// <summary>
        /// Add footer
        /// </summary>
        /// <param name="input"></param>
        /// <param name="gcdListEmail"></param>
        public static void AddFooter(System.Text.StringBuilder input, Boolean gcdListEmail = false)
        {
            try
            {
                string telbeno_folderPath = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath;
                string currentDate = DateTime.Now.Year.ToString();
                string tableValueFormat = "<table><tr><td><img src='{0}{1}' style=\"width: 120px; height: 24px;\"></td><td>&nbsp;<A HREF=\"http://www.vendor.example/about-us/\"><span style=\"font-family:verdana;font-size:12px;\">About ZalsaRen</span></A>&nbsp;&nbsp;&nbsp;<A HREF=\"http://www.vendor.example/terms/\"><span style=\"font-family:verdana;font-size:12px;\">Terms & Conditions</span></A>&nbsp;&nbsp;&nbsp;<A HREF=\"http://www.vendor.example/contact-us/\"><span style=\"font-family:verdana;font-size:12px;\">Contact Us</span></A>&nbsp;&nbsp;&nbsp;<A HREF=\"http://www.vendor.example/terms/copyright.aspx\"><span style=\"font-family:verdana;font-size:12px;\">Copyright &#169;</span></A>&nbsp<span style=\"font-family:verdana;font-size:12px;\">{2} ZalsaRen, a division of Example Holdings Inc. All rights reserved.</span></td></tr></table></div>";
                // The default link set is used when gcdListEmail is false, or when it is true and
                // the adaptation is none of UK, NZ or CA. Each of those three adaptations swaps in
                // its own link set.
                if (gcdListEmail == true)
                {
                    if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.TelbenoUK))
                        tableValueFormat = "<table><tr><td><img src='{0}{1}' style=\"width: 120px; height: 24px;\"></td><td>&nbsp;<A HREF=\"http://au.vendor.example/about-us/default.aspx\"><span style=\"font-family:verdana;font-size:12px;\">About ZalsaRen</span></A>&nbsp;&nbsp;&nbsp;<A HREF=\"http://au.vendor.example/drafting/lexisdraft/termsandconditions\"><span style=\"font-family:verdana;font-size:12px;\">Terms & Conditions</span></A>&nbsp;&nbsp;&nbsp;<A HREF=\"https://au.vendor.example/en/contact-zalsaren\"><span style=\"font-family:verdana;font-size:12px;\">Contact Us</span></A>&nbsp;&nbsp;&nbsp;<A HREF=\"http://au.vendor.example/aus/copyright/default.asp\"><span style=\"font-family:verdana;font-size:12px;\">Copyright &#169;</span></A>&nbsp<span style=\"font-family:verdana;font-size:12px;\">{2} ZalsaRen, a division of Example Holdings Inc. All rights reserved.</span></td></tr></table></div>";
                    else if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.TelbenoNZ))
                        tableValueFormat = "<table><tr><td><img src='{0}{1}' style=\"width: 120px; height: 24px;\"></td><td>&nbsp;<A HREF=\"http://nz.vendor.example/en-NZ/about-us/about-us.page\"><span style=\"font-family:verdana;font-size:12px;\">About ZalsaRen</span></A>&nbsp;&nbsp;&nbsp;<A HREF=\"http://nz.vendor.example/drafting/lexisdraft/termsandconditions\"><span style=\"font-family:verdana;font-size:12px;\">Terms & Conditions</span></A>&nbsp;&nbsp;&nbsp;<A HREF=\"http://nz.vendor.example/en-nz/about-us/contact-us/contact-us.page\"><span style=\"font-family:verdana;font-size:12px;\">Contact Us</span></A>&nbsp;&nbsp;&nbsp;<A HREF=\"http://nz.vendor.example/en-nz/copyright.page\"><span style=\"font-family:verdana;font-size:12px;\">Copyright &#169;</span></A>&nbsp<span style=\"font-family:verdana;font-size:12px;\">{2} ZalsaRen, a division of Example Holdings Inc. All rights reserved.</span></td></tr></table></div>";
                    else if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.TelbenoCA))
                        tableValueFormat = "<table><tr><td><img src='{0}{1}' style=\"width: 120px; height: 24px;\"></td><td>&nbsp;<A HREF=\"http://ca.vendor.example/en-ca/about-us/about-us.page\"><span style=\"font-family:verdana;font-size:12px;\">About ZalsaRen</span></A>&nbsp;&nbsp;&nbsp;<A HREF=\"http://ca.vendor.example/en-ca/terms/telbeno-for-microsoft-office.page\"><span style=\"font-family:verdana;font-size:12px;\">Terms & Conditions</span></A>&nbsp;&nbsp;&nbsp;<A HREF=\"https://ca.vendor.example/en-ca/about-us/contact-us/contact-us.page\"><span style=\"font-family:verdana;font-size:12px;\">Contact Us</span></A>&nbsp;&nbsp;&nbsp;<A HREF=\"http://ca.vendor.example/en-ca/copyright.page\"><span style=\"font-family:verdana;font-size:12px;\">Copyright &#169;</span></A>&nbsp<span style=\"font-family:verdana;font-size:12px;\">{2} ZalsaRen, a division of Example Holdings Inc. All rights reserved.</span></td></tr></table></div>";
                }
                // Every template shares the same placeholders: {0} is the configured folder, {1}
                // is the logo file name and {2} is the year.
                input.AppendFormat(tableValueFormat, telbeno_folderPath, "ZalsaRenFooterLogoEmbed.png", currentDate);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Expects sender to be a WebBrowser and opens its print dialog. Any other sender throws an
        /// InvalidCastException, which is caught and traced.
        /// </summary>
        private static void Browser_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                System.Windows.Forms.WebBrowser print_document = (System.Windows.Forms.WebBrowser)sender;
                print_document.ShowPrintDialog();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
    }
}
