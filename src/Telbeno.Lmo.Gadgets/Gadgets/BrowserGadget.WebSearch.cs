/*
 * Renders Bing and Google web search results into the gadget's hosted Windows Forms browser
 * document, builds a jurisdiction prefilter string from the user's preferences, shows citation
 * context, and navigates with session headers. Each search method first saves the current
 * DocumentText in a per-engine field. It then appends a header and a list to the element with id
 * "output" and fills them with encoded result entries and Previous/Next anchors that have fixed
 * ids and about:blank hrefs. Finally it wraps the resulting body in an intermediate HTML template
 * read from TelbenoFolderPath and writes that into the active element. Shared instance state
 * includes m_parentIsExpander, which selects a compact three-result layout, the result count and
 * total fields, and the in-progress flags that are cleared after rendering.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Bing;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Helper;
using Telbeno.Lmo.Logger;
using Microsoft.Search.Interop;
using WebBrowser = System.Windows.Controls.WebBrowser;
using FormWebBrowser = System.Windows.Forms.WebBrowser;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// Interaction logic for BrowserGadget.xaml
    /// </summary>
    public partial class BrowserGadget : BaseGadget, IGadget
    {
        #region Variables

        /// <summary>
        /// These flags are static, so one value is shared by every BrowserGadget instance rather
        /// than held per gadget.
        /// </summary>
        public static bool isViewAllClicked = false;
        public static bool isPinnedDelivery = false;
        public static string contentBtnName = string.Empty;
        public static bool isBrowserLoad = false;
        public static bool logViewAll = false;
        public static bool citationArrowsClicked = false;
        /// <summary>
        /// A list of pairs rather than a dictionary, so the same key can appear more than once and
        /// lookups scan in insertion order.
        /// </summary>
        public static List<KeyValuePair<string, bool>> checkBoxState = new List<KeyValuePair<string, bool>>();

        #endregion Variables

        #region Private

        /// <summary>
        /// Process Bing Search
        /// </summary>
        private void ProcessBingSearch(string searchTerm, int offset)
        {
            // Runs one synchronous Bing query and renders it into the current document. Every
            // failure, including a failed key decrypt, is logged and swallowed. Because the header
            // and list are appended before the query runs, a failure can leave them empty in the
            // page.
            int pageIndex = 0;
            AddInTrace.LogMethodEntry();

            try
            {
                // The text is saved before any DOM change below, so the field holds the page as it
                // was before this search added its header and list.
                m_currentDocumentTextForBing = m_browserControl.DocumentText;
                // The document must contain an element with id "output"; otherwise this is null,
                // AppendChild throws, and the general handler logs it.
                HtmlElement searchResultsBodyElement = m_browserControl.Document.GetElementById("output");
                HtmlElement resultsHeader = m_browserControl.Document.CreateElement("h4");
                HtmlElement resultsList = m_browserControl.Document.CreateElement("ul class='sb_tlst'");
                searchResultsBodyElement.AppendChild(resultsHeader);
                searchResultsBodyElement.AppendChild(resultsList);

                // Decides between the full layout with counts and pagers and the compact layout
                // used inside an expander.
                m_parentIsExpander = IsExpanderGadgetInParentsHierarchy();
                // The decoded term is what goes to the API; the header later HTML-encodes the raw
                // searchTerm instead.
                m_bingSearchText = HttpUtility.UrlDecode(searchTerm);

                var countryStr = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("BingCountry");

                // In an expander, a count of 3 with pageIndex 1 gives a skip of 0, so the first
                // three results are shown whatever offset was passed.
                if (m_parentIsExpander)
                {
                    //Result counts are fixed to 3. So these will need to be computed once 3 results are populated.
                    m_bingResultCount = 3;
                    pageIndex = 1;
                }
                else
                {
                    // The offset carries both page and size. Offset 20 gives startIndex 0, so
                    // count 10 and pageIndex 2, which skips 10. Offset 25 gives count 5 and
                    // pageIndex 2, which skips (2-1)*5 = 5. Offset 0 gives count 10 and pageIndex
                    // 0, which skips 0.
                    int startIndex = offset % 10;
                    pageIndex = offset / 10;

                    if (startIndex != 0)
                    {
                        m_bingResultCount = startIndex;
                    }
                    else
                    {
                        m_bingResultCount = 10;
                    }
                }

                BingSearchAPI search = new BingSearchAPI();
                var bingUrl = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("BingURL");
                var bingKey = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("BingAccountKey");

                // An empty or missing key is passed through unchanged. A failed decrypt raises
                // CryptographicException, which is caught below.
                if (!string.IsNullOrEmpty(bingKey))
                {
                    bingKey = CommonFunctions.Decrypt(bingKey);
                }

                // Pages 0 and 1 both skip nothing; from page 2 onward the skip is (pageIndex-1)
                // times the page size.
                int skipResults = (pageIndex > 0) ? ((pageIndex - 1) * m_bingResultCount) : 0;

                // new Uri throws if the configured URL is missing or not absolute; that failure
                // lands in the general handler before any result is rendered.
                BingApiResponse bingApiResponse = search.Search(new Uri(bingUrl), bingKey,
                    m_bingSearchText, countryStr, m_bingResultCount, skipResults);

                // When the response has no web pages, nothing further is rendered. The template
                // step and the reset of m_isBingSearchInProgress are skipped, so the flag keeps
                // its previous value.
                if (bingApiResponse != null && bingApiResponse.webPages != null && bingApiResponse.webPages.value != null)
                {
                    var bingSearchResult = bingApiResponse.webPages;

                    // This is the service's estimated match count, not the number of items
                    // returned in this response.
                    m_bingTotalWebResultCount = bingSearchResult.totalEstimatedMatches;

                    //Collection will return maximum 100 results, hence total results are restricted to 100 only.
                    if (m_bingTotalWebResultCount > 100)
                    {
                        m_totalBingResultCount = 100;
                    }
                    else
                    {
                        // After the cap the value is at most 100, so the conversion to int cannot
                        // overflow.
                        m_totalBingResultCount = Convert.ToInt32(m_bingTotalWebResultCount);
                    }

                    int resultCount = bingSearchResult.value.Count;
                    // Both indexes are 1-based for display. A skip of 10 with 10 results shows "11
                    // to 20".
                    int currentStartIndex = Convert.ToInt32(skipResults) + 1;
                    int endIndex = Convert.ToInt32(skipResults) + resultCount;

                    if (resultCount > 0)
                    {
                        // The term is HTML-encoded so that markup typed into the search box shows
                        // as text instead of becoming part of the page.
                        var sanitizedSearchTerm = HttpUtility.HtmlEncode(searchTerm);

                        // The full header shows the range and total; the compact expander header
                        // shows only the small logo and the term.
                        if (!m_parentIsExpander)
                            resultsHeader.InnerHtml +=
                                "<img src='" + TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath +
                                "bing_logo.jpg'><br /><br /><table><tr><td NOWRAP><h4 style='color:grey'>Web results for <b><font color='black'>\"" +
                                sanitizedSearchTerm + "\"</font></b></h4></td><td width=600 align='right'><h4 style='color:grey'>Displaying <b><font color='black'>" +
                                currentStartIndex.ToString() + " to " + endIndex.ToString() + "</font></b> of <b><font color='black'>" +
                                m_totalBingResultCount.ToString() + "</font></b> results</h4></td></tr></table><br />";
                        else
                            resultsHeader.InnerHtml +=
                                "<img src='" + TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath +
                                "bing_logo_small.jpg'><br /><br /><table><tr><td NOWRAP><h4 style='color:grey'>Web results for <b><font color='black'>\"" +
                                sanitizedSearchTerm + "\"</h4></td></tr></table><br />";

                        if (resultCount > 0)
                        {
                            // Pagers appear only in the full layout when the total exceeds 10.
                            // With a total of 100, a skip of 0 (start 1) shows Next only, a skip
                            // of 90 (start 91) shows Previous only, and a skip of 40 shows both.
                            // With a total of 35, a skip of 30 and 5 results end at 35, so only
                            // Previous appears.
                            if (!m_parentIsExpander && m_totalBingResultCount > 10)
                            {
                                if (currentStartIndex < 10)
                                {
                                    // Appending the opening div tag to InnerHtml makes the browser
                                    // parse it into an element, which can then be found by id and
                                    // filled. If the lookup returns null, the assignment throws
                                    // and the rest of the rendering is abandoned.
                                    resultsHeader.InnerHtml += "<div id='tnt_paginationTop'>";
                                    var divPager = m_browserControl.Document.GetElementById("tnt_paginationTop");
                                    var htmlPager =
                                        "<p style='text-align: right;'>&nbsp&nbsp&nbsp&nbsp&nbsp<span class=active_tnt_link><a href='about:blank' id = 'NextBingResult1'>Next</a></span></p></div><br /><br />";
                                    divPager.InnerHtml = htmlPager;
                                    resultsList.InnerHtml = resultsList.InnerHtml ?? "";
                                }
                                else if (currentStartIndex > 90 || endIndex >= m_totalBingResultCount)
                                {
                                    resultsHeader.InnerHtml += "<div id='tnt_paginationTop'>";
                                    var divPager = m_browserControl.Document.GetElementById("tnt_paginationTop");
                                    var htmlPager =
                                        "<p style='text-align: right;'><span class=active_tnt_link><a href='about:blank' id='PreviousBingResult1'>Previous</a></span>&nbsp&nbsp&nbsp&nbsp&nbsp</p></div><br /><br />";
                                    divPager.InnerHtml = htmlPager;
                                    resultsList.InnerHtml = resultsList.InnerHtml ?? "";
                                }
                                else
                                {
                                    resultsHeader.InnerHtml += "<div id='tnt_paginationTop'>";
                                    var divPager = m_browserControl.Document.GetElementById("tnt_paginationTop");
                                    var htmlPager =
                                        "<p style='text-align: right;'><span class=active_tnt_link><a href='about:blank' id='PreviousBingResult1'>Previous</a></span>&nbsp&nbsp&nbsp&nbsp&nbsp<span class=active_tnt_link><a href='about:blank' id = 'NextBingResult1'>Next</a></span></p></div><br /><br />";
                                    divPager.InnerHtml = htmlPager;
                                    resultsList.InnerHtml = resultsList.InnerHtml ?? "";
                                }
                            }

                            // Each result gets its own div, which is attached to the list before
                            // its content is set.
                            HtmlElement node = null;
                            var resultItems = string.Empty;
                            for (int i = 0; i < resultCount; i++)
                            {
                                node = m_browserControl.Document.CreateElement("div");
                                resultsList.AppendChild(node);
                                string displayUrl = string.Empty;
                                // A relative or malformed result URL makes new Uri throw, which
                                // stops the loop and drops the remaining results and the bottom
                                // pager.
                                var uri = new Uri(bingSearchResult.value[i].url);
                                // A non-blank "r" query parameter on the result URL is preferred
                                // as the link target; otherwise the result's displayUrl is used.
                                NameValueCollection col = System.Web.HttpUtility.ParseQueryString(uri.Query);
                                if (col != null && col.HasKeys())
                                {
                                    displayUrl = col.Get("r");
                                }
                                if (string.IsNullOrWhiteSpace(displayUrl))
                                {
                                    displayUrl = bingSearchResult.value[i].displayUrl;
                                }

                                // The URL is decoded and then attribute-encoded, so a quote in it
                                // cannot end the href. The same anchor string is reused for the
                                // title and the cited URL.
                                var hyperlink = "<a href=\"" + HttpUtility.HtmlAttributeEncode(HttpUtility.UrlDecode(displayUrl)) + "\">";
                                resultItems = hyperlink + HttpUtility.HtmlEncode(HttpUtility.UrlDecode(bingSearchResult.value[i].name)) + "</a><br /><span>" + HttpUtility.HtmlEncode(HttpUtility.UrlDecode(bingSearchResult.value[i].snippet))
                                    + "</span><br /><cite>" + hyperlink + "<span style='color:#008200;text-decoration:none;'>"
                                    + HttpUtility.HtmlEncode(HttpUtility.UrlDecode(bingSearchResult.value[i].displayUrl)) + "</span></cite><br /><br />";
                                // The assembled entry is passed through
                                // ReplaceHighlightingCharacters with strong tags before it is
                                // assigned to the node.
                                node.InnerHtml = ReplaceHighlightingCharacters(resultItems, "<strong>", "</strong>");
                            }

                            // The bottom pager repeats the top pager's three conditions, with
                            // anchor ids ending in 2 instead of 1.
                            if (!m_parentIsExpander && m_totalBingResultCount > 10)
                            {
                                if (currentStartIndex < 10)
                                {
                                    resultsList.InnerHtml += "<div id='tnt_paginationBottom'>";
                                    var divPager = m_browserControl.Document.GetElementById("tnt_paginationBottom");
                                    var htmlPager =
                                        "<p style='text-align: right;'>&nbsp&nbsp&nbsp&nbsp&nbsp<span class=active_tnt_link><a href='about:blank' id='NextBingResult2'>Next</a></span></p></div><br /><br />";
                                    divPager.InnerHtml = htmlPager;     
                                }
                                else if (currentStartIndex > 90 || endIndex >= m_totalBingResultCount)
                                {
                                    resultsList.InnerHtml += "<div id='tnt_paginationBottom'>";
                                    var divPager = m_browserControl.Document.GetElementById("tnt_paginationBottom");
                                    var htmlPager =
                                        "<p style='text-align: right;'><span class=active_tnt_link><a href='about:blank' id='PreviousBingResult2'>Previous</a></span>&nbsp&nbsp&nbsp&nbsp&nbsp</p></div><br /><br />";
                                    divPager.InnerHtml = htmlPager;
                                }
                                else
                                {
                                    resultsList.InnerHtml += "<div id='tnt_paginationBottom'>";
                                    var divPager = m_browserControl.Document.GetElementById("tnt_paginationBottom");
                                    var htmlPager =
                                        "<p style='text-align: right;'><span class=active_tnt_link><a href='about:blank' id='PreviousBingResult2'>Previous</a></span>&nbsp&nbsp&nbsp&nbsp&nbsp<span class=active_tnt_link><a href='about:blank' id='NextBingResult2'>Next</a></span></p></div><br /><br />";
                                    divPager.InnerHtml = htmlPager;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reached when the service returns a web-pages block with no items. The
                        // term is URL-decoded and then HTML-encoded for display.
                        if (!m_parentIsExpander)
                            resultsHeader.InnerHtml +=
                                "<img src='" + TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath +
                                "bing_logo.jpg'><br /><br /><table><tr><td NOWRAP><h4 style='color:grey'>Your search - <b><font color='black'>\"" +
                                HttpUtility.HtmlEncode(HttpUtility.UrlDecode(searchTerm)) + "\"</font></b> - did not match any documents</h4></td></tr></table><br />";
                        else
                            resultsHeader.InnerHtml +=
                                "<img src='" + TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath +
                                "bing_logo.jpg'><br /><br /><table><tr><td NOWRAP><h4 style='color:grey'>Your search - <b><font color='black'>\"" +
                                HttpUtility.HtmlEncode(HttpUtility.UrlDecode(searchTerm)) + "\"</font></b> - did not match any documents</h4></td></tr></table><br />";
                    }

                    // Line breaks are stripped from the body's outer HTML before it is put in
                    // place of the REPLACEBODY marker. The template file is read on every call,
                    // and a missing file throws here, so the in-progress flag is not cleared.
                    var bodyOuterHtml = m_browserControl.Document.Body.OuterHtml.Replace("\r\n", "");
                    var bingIntermediateHtml = System.IO.File.ReadAllText(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath + "bingIntermediate.html");
                    bingIntermediateHtml = bingIntermediateHtml.Replace("<REPLACEBODY/>", bodyOuterHtml);
                    // The active element's content is replaced by the filled template, which holds
                    // the whole rendered body.
                    m_browserControl.Document.ActiveElement.InnerHtml = bingIntermediateHtml;
                    m_isBingSearchInProgress = false;
                }
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                AddInTrace.WriteException(ex);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            finally
            {
                // Exit logging sits in finally so it pairs with the entry log on every path,
                // including exceptions.
                AddInTrace.LogMethodExit();
            }
        }

        /// <summary>
        /// Starts a Google query through a new GoogleSearch stored in the search field; rendering
        /// happens later in its SearchCompleted handler, which captures the header and list
        /// elements created here. The page size follows m_parentIsExpander as it stands when the
        /// method is called, and the offset comes from m_currentGoogleOffset.
        /// </summary>
        private void ProcessGoogleSearch(string searchTerm)
        {
            AddInTrace.LogMethodEntry();
            try
            {
                string googleSearchTerm = string.Empty;
                // The URL-encoded form is what is sent. The no-results message decodes it back
                // before HTML-encoding it for display.
                googleSearchTerm = HttpUtility.UrlEncode(searchTerm);
                // The page is saved before the header and list are appended, in the same way as
                // the Bing path.
                m_currentDocumentTextForGoogle = m_browserControl.DocumentText;
                HtmlElement searchResultsBodyElement = m_browserControl.Document.GetElementById("output");
                HtmlElement resultsHeader = m_browserControl.Document.CreateElement("h4");
                HtmlElement resultsList = m_browserControl.Document.CreateElement("ul class='sb_tlst'");
                searchResultsBodyElement.AppendChild(resultsHeader);
                searchResultsBodyElement.AppendChild(resultsList);

                // The existing value of m_parentIsExpander is used here; the handler recomputes it
                // only when results arrive.
                if (!m_parentIsExpander)
                {
                    m_googleResultCount = 10;
                }
                else
                {
                    m_googleResultCount = 3;
                }

                // Assigning the field replaces any previous instance, so the handler below is
                // attached only to this new object.
                search = new GoogleSearch();
                search.Key = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("GoogleAPIKey2");
                search.CX = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("GoogleCX2");
                search.Country = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("GoogleCountry");
                search.SearchCompleted += delegate(object o, SearchEventArgs args)
                {
                    // no response: the search failed, and is shown as finding nothing
                    long resultsCount = args.Response == null ? 0 : args.Response.Queries.Request[0].TotalResults;

                    if (resultsCount > 0)
                    {
                        // itemsCount is the number returned in this page, while resultsCount is
                        // the overall total reported by the request metadata.
                        int itemsCount = args.Response.Items.Count;

                        if (resultsCount > 0)
                        {
                            // The total is capped at 100 in the same way as on the Bing path, so
                            // the counts and pager decisions never go past 100.
                            if (resultsCount > 100)
                            {
                                m_googleTotalResult = 100;
                            }
                            else
                            {
                                m_googleTotalResult = Convert.ToInt32(resultsCount);
                            }

                            // The start index comes from the response rather than the requested
                            // offset. A start of 11 with 10 items gives an end of 20.
                            m_googleCurrentStartIndex = args.Response.Queries.Request[0].StartIndex;
                            int m_googleCurrentEndIndex = m_googleCurrentStartIndex + itemsCount - 1;
                            // Recomputed here so that the header and pagers follow the gadget's
                            // current placement. The no-results branch below keeps the earlier
                            // value.
                            m_parentIsExpander = IsExpanderGadgetInParentsHierarchy();
                            // The term displayed is the one echoed back in the response, decoded
                            // and then HTML-encoded, rather than the captured searchTerm.
                            string sanitizedSearchTerm = args.Response.Queries.Request[0].SearchTerms;
                            sanitizedSearchTerm = HttpUtility.HtmlEncode(HttpUtility.UrlDecode(sanitizedSearchTerm));
                            if (!m_parentIsExpander)
                                resultsHeader.InnerHtml +=
                                    "<img src='" + TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath +
                                    "google_logo.png'><br /><br /><table><tr><td NOWRAP><h4 style='color:grey'>Web results for <b><font color='black'>\"" +
                                    sanitizedSearchTerm + "\"</font></b></h4></td><td width=600 align='right'><h4 style='color:grey'>Displaying <b><font color='black'>" +
                                    args.Response.Queries.Request[0].StartIndex.ToString() + " to " + m_googleCurrentEndIndex.ToString() + "</font></b> of <b><font color='black'>" +
                                    m_googleTotalResult.ToString() + "</font></b> results</h4></td></tr></table><br />";
                            else
                                resultsHeader.InnerHtml +=
                                    "<img src='" + TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath +
                                    "google_logo.png'><br /><br /><table><tr><td NOWRAP><h4 style='color:grey'>Web results for <b><font color='black'>\"" +
                                    sanitizedSearchTerm + "\"</h4></td></tr></table><br />";

                            if (m_googleTotalResult > 0)
                            {
                                // The Previous-only test start + items > total is the same as end
                                // >= total, because end is start + items - 1. With a total of 25,
                                // a start of 21 and 5 items, 26 > 25, so only Previous is shown.
                                if (!m_parentIsExpander && m_googleTotalResult > 10)
                                {
                                    if (args.Response.Queries.Request[0].StartIndex < 10)
                                    {
                                        resultsHeader.InnerHtml += "<div id='tnt_paginationTop'>";

                                        var divPager = m_browserControl.Document.GetElementById("tnt_paginationTop");
                                        var htmlPager =
                                            "<p style='text-align: right;'>&nbsp&nbsp&nbsp&nbsp&nbsp<span class=active_tnt_link><a href='about:blank' id = 'NextGoogleResult1'>Next</a></span></p></div><br /><br />";
                                        divPager.InnerHtml = htmlPager;
                                        resultsList.InnerHtml = resultsList.InnerHtml ?? "";
                                    }
                                    else if (args.Response.Queries.Request[0].StartIndex > 90 || args.Response.Queries.Request[0].StartIndex + itemsCount > m_googleTotalResult)
                                    {
                                        resultsHeader.InnerHtml += "<div id='tnt_paginationTop'>";

                                        var divPager = m_browserControl.Document.GetElementById("tnt_paginationTop");
                                        var htmlPager =
                                            "<p style='text-align: right;'><span class=active_tnt_link><a href='about:blank' id='PreviousGoogleResult1'>Previous</a></span>&nbsp&nbsp&nbsp&nbsp&nbsp</p></div><br /><br />";
                                        divPager.InnerHtml = htmlPager;
                                        resultsList.InnerHtml = resultsList.InnerHtml ?? "";
                                    }
                                    else
                                    {
                                        resultsHeader.InnerHtml += "<div id='tnt_paginationTop'>";

                                        var divPager = m_browserControl.Document.GetElementById("tnt_paginationTop");
                                        var htmlPager =
                                            "<p style='text-align: right;'><span class=active_tnt_link><a href='about:blank' id='PreviousGoogleResult1'>Previous</a></span>&nbsp&nbsp&nbsp&nbsp&nbsp<span class=active_tnt_link><a href='about:blank' id = 'NextGoogleResult1'>Next</a></span></p></div><br /><br />";
                                        divPager.InnerHtml = htmlPager;
                                        resultsList.InnerHtml = resultsList.InnerHtml ?? "";
                                    }
                                }

                                HtmlElement node = null;
                                var resultItems = string.Empty;
                                // Each entry has the same shape as a Bing entry, but Link supplies
                                // both the href and the cited URL.
                                for (int i = 0; i < itemsCount; i++)
                                {
                                    node = m_browserControl.Document.CreateElement("div");
                                    resultsList.AppendChild(node);

                                    var hyperlink = "<a href=\"" + HttpUtility.HtmlAttributeEncode(HttpUtility.UrlDecode(args.Response.Items[i].Link)) + "\">";
                                    resultItems = hyperlink + HttpUtility.HtmlEncode(HttpUtility.UrlDecode(args.Response.Items[i].Title)) + "</a><br /><span>" + HttpUtility.HtmlEncode(HttpUtility.UrlDecode(args.Response.Items[i].Snippet))
                                        + "</span><br /><cite>" + hyperlink + "<span style='color:#008200;text-decoration:none;'>"
                                        + HttpUtility.HtmlEncode(HttpUtility.UrlDecode(args.Response.Items[i].Link)) + "</span></cite><br /><br />";

                                    node.InnerHtml = ReplaceHighlightingCharacters(resultItems, "<strong>", "</strong>");
                                }

                                // The bottom pager repeats the top pager's conditions, with anchor
                                // ids ending in 2 instead of 1.
                                if (!m_parentIsExpander && m_googleTotalResult > 10)
                                {
                                    if (args.Response.Queries.Request[0].StartIndex < 10)
                                    {
                                        resultsList.InnerHtml += "<div id='tnt_paginationBottom'>";

                                        var divPager = m_browserControl.Document.GetElementById("tnt_paginationBottom");
                                        var htmlPager =
                                            "<p style='text-align: right;'>&nbsp&nbsp&nbsp&nbsp&nbsp<span class=active_tnt_link><a href='about:blank' id='NextGoogleResult2'>Next</a></span></p></div><br /><br />";
                                        divPager.InnerHtml = htmlPager;
                                    }
                                    else if (args.Response.Queries.Request[0].StartIndex > 90 || args.Response.Queries.Request[0].StartIndex + itemsCount > m_googleTotalResult)
                                    {
                                        resultsList.InnerHtml += "<div id='tnt_paginationBottom'>";

                                        var divPager = m_browserControl.Document.GetElementById("tnt_paginationBottom");
                                        var htmlPager =
                                            "<p style='text-align: right;'><span class=active_tnt_link><a href='about:blank' id='PreviousGoogleResult2'>Previous</a></span>&nbsp&nbsp&nbsp&nbsp&nbsp</p></div><br /><br />";
                                        divPager.InnerHtml = htmlPager;
                                    }
                                    else
                                    {

                                        resultsList.InnerHtml += "<div id='tnt_paginationBottom'>";

                                        var divPager = m_browserControl.Document.GetElementById("tnt_paginationBottom");
                                        var htmlPager =
                                            "<p style='text-align: right;'><span class=active_tnt_link><a href='about:blank' id='PreviousGoogleResult2'>Previous</a></span>&nbsp&nbsp&nbsp&nbsp&nbsp<span class=active_tnt_link><a href='about:blank' id='NextGoogleResult2'>Next</a></span></p></div><br /><br />";
                                        divPager.InnerHtml = htmlPager;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reached when the response is null or reports a total of zero, per the
                        // resultsCount rule above.
                        if (!m_parentIsExpander)
                            resultsHeader.InnerHtml +=
                                "<img src='" + TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath +
                                "google_logo.png'><br /><br /><table><tr><td NOWRAP><h4 style='color:grey'>Your search - <b><font color='black'>\"" +
                                HttpUtility.HtmlEncode(HttpUtility.UrlDecode(googleSearchTerm)) + "\"</font></b> - did not match any documents</h4></td></tr></table><br />";
                        else
                            resultsHeader.InnerHtml +=
                                "<img src='" + TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath +
                                "google_logo.png'><br /><br /><table><tr><td NOWRAP><h4 style='color:grey'>Your search - <b><font color='black'>\"" +
                                HttpUtility.HtmlEncode(HttpUtility.UrlDecode(googleSearchTerm)) + "\"</font></b> - did not match any documents</h4></td></tr></table><br />";
                    }

                    // The rendered body goes into googleIntermediate.html at the same REPLACEBODY
                    // marker used on the Bing path.
                    var bodyOuterHtml = m_browserControl.Document.Body.OuterHtml.Replace("\r\n", "");
                    var bingIntermediateHtml = System.IO.File.ReadAllText(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath + "googleIntermediate.html");
                    bingIntermediateHtml = bingIntermediateHtml.Replace("<REPLACEBODY/>", bodyOuterHtml);
                    m_browserControl.Document.ActiveElement.InnerHtml = bingIntermediateHtml;
                    // The flag is cleared only after the page has been rewritten inside the
                    // handler; an exception thrown earlier in the handler leaves it set.
                    m_isGoogleSearchInProgress = false;
                };

                // Exceptions raised by Search before it returns are logged by the catch below.
                search.Search(googleSearchTerm, m_currentGoogleOffset, m_googleResultCount);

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
        /// Builds a "prefilter=" value from the default jurisdiction preferences, made of entries
        /// shaped poly-jurisdiction_Id_Title_Kind joined by semicolons. It returns an empty string
        /// when there is no preference list, when AllJurisdiction is set, or when no entry is
        /// produced. There is no try block, so exceptions reach the caller.
        /// </summary>
        private static string GetMultipleJurisdiction()
        {
            AddInTrace.LogMethodEntry();
            StringBuilder jurisdictionQueryString = new StringBuilder();
            if (Helper.Preferences.Current.DefaultJurisdictionList != null)
            {
                string jurisTemplate = "{0}_{1}_{2}_{3};";

                // When AllJurisdiction is set, no prefilter is produced, even if federal or state
                // entries are also set.
                if (Helper.Preferences.Current.DefaultJurisdictionList.AllJurisdiction != null)
                {
                    // The exit is logged by hand before this early return, because the method has
                    // no finally block.
                    AddInTrace.LogMethodExit();
                    return string.Empty;
                }

                if (Helper.Preferences.Current.DefaultJurisdictionList.Federal != null)
                {
                    // When Federal has no sub-list, the Federal node itself is added, followed by
                    // TribalCourt if one is present.
                    if (Helper.Preferences.Current.DefaultJurisdictionList.Federal.Jurisdictions == null)
                    {
                        var juris = Helper.Preferences.Current.DefaultJurisdictionList.Federal;
                        jurisdictionQueryString.Append(string.Format(jurisTemplate, "poly-jurisdiction", juris.Id, juris.Title,
                            "Court"));

                        if (Helper.Preferences.Current.DefaultJurisdictionList.TribalCourt != null)
                        {
                            juris = Helper.Preferences.Current.DefaultJurisdictionList.TribalCourt;

                            jurisdictionQueryString.Append(string.Format(jurisTemplate, "poly-jurisdiction", juris.Id, juris.Title,
                            "Court"));
                        }
                    }
                    else
                    {
                        foreach (var juris in Helper.Preferences.Current.DefaultJurisdictionList.Federal.Jurisdictions)
                        {
                            // A selected federal entry without children is expanded through
                            // JurisdictionCollection. Its children, found by matching Parent to
                            // its Id, are not added themselves; only each child's own
                            // jurisdictions are added.
                            if (juris.Jurisdictions == null)
                            {
                                var fedJurisdictions = JurisdictionCollection.Jurisdictions.Federal;

                                if (fedJurisdictions != null)
                                {
                                    foreach (var childJuris in fedJurisdictions.Jurisdictions.Where(m => m.Parent == juris.Id).ToList())
                                    {
                                        foreach (var grandChild in childJuris.Jurisdictions)
                                        {
                                            jurisdictionQueryString.Append(string.Format(jurisTemplate, "poly-jurisdiction", grandChild.Id, grandChild.Title,
                                            "Court"));
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // When the selected federal entry has its own sub-list, each
                                // sub-jurisdiction is added directly as a Court entry.
                                foreach (var subJuris in juris.Jurisdictions)
                                {
                                    jurisdictionQueryString.Append(string.Format(jurisTemplate, "poly-jurisdiction", subJuris.Id,
                                        subJuris.Title, "Court"));
                                }
                            }
                        }
                    }
                }

                if (Helper.Preferences.Current.DefaultJurisdictionList.States != null)
                {
                    // A States selection without a sub-list adds one entry whose title comes from
                    // HeaderName rather than Title.
                    if (Helper.Preferences.Current.DefaultJurisdictionList.States.Jurisdictions == null)
                    {
                        var juris = Helper.Preferences.Current.DefaultJurisdictionList.States;
                        jurisdictionQueryString.Append(string.Format(jurisTemplate, "poly-jurisdiction", juris.Id, juris.HeaderName,
                            "Jurisdiction"));
                    }
                    else
                    {
                        foreach (var juris in Helper.Preferences.Current.DefaultJurisdictionList.States.Jurisdictions)
                        {
                            jurisdictionQueryString.Append(string.Format(jurisTemplate, "poly-jurisdiction", juris.Id, juris.Title,
                                "Jurisdiction"));
                        }
                    }
                }
            }

            string jurisdictionQStr = jurisdictionQueryString.ToString();

            if (!string.IsNullOrEmpty(jurisdictionQStr))
            {
                // Every entry ends in a semicolon, so the last one is always present. For example,
                // "poly-jurisdiction_A_X_Court;poly-jurisdiction_B_Y_Jurisdiction;" becomes
                // "prefilter=poly-jurisdiction_A_X_Court;poly-jurisdiction_B_Y_Jurisdiction".
                jurisdictionQStr = jurisdictionQStr.Remove(jurisdictionQStr.LastIndexOf(";"));
                jurisdictionQStr = "prefilter=" + jurisdictionQStr;
            }

            AddInTrace.LogMethodExit();
            return jurisdictionQStr;
        }

        /// <summary>
        /// Reads CitationContext.html, inserts the citation context held by
        /// GadgetContainer.Notifier, and writes the result into the active element. A missing file
        /// or a null document element is logged and leaves the page unchanged.
        /// </summary>
        private void ProcessCitationContext()
        {
            AddInTrace.LogMethodEntry();

            try
            {
                var citationContextHtml = System.IO.File.ReadAllText(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath + "CitationContext.html");
                // string.Replace substitutes every "<div/>" in the template, not just the first.
                citationContextHtml = citationContextHtml.Replace("<div/>", GadgetContainer.Notifier.CitationContext);
                m_browserControl.Document.ActiveElement.InnerHtml = citationContextHtml;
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
        #endregion Private

        #region Public

        /// <summary>
        /// Navigates the hosted browser to url + data with extra request headers built from tokens
        /// that are read from the remember cookie for the configured cookie domain. Any failure is
        /// logged and no navigation takes place.
        /// </summary>
        public void NavigateToLCAURL(string url, string data)
        {
            AddInTrace.LogMethodEntry();

            try
            {
                string[] requestParameters = CommonFunctions.GetTokens(CommonFunctions.GetRememberCookie(CookieHelper.GetUriCookieContainer(new Uri(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CookieDomainUrl")))));

                // Tokens 0, 1, 2 and 4 are used and token 3 is skipped. An array with fewer than
                // five entries throws IndexOutOfRangeException, which is logged and stops the
                // navigation.
                string requestHeader = "X-LN-Request: " + requestParameters[0];
                string applicationHeader = "X-LN-Application: " + requestParameters[1];
                string sessionHeader = "X-LN-Session: " + requestParameters[2];
                string versionHeader = "LmoVersion: " + requestParameters[4];

                // The headers are separated by CRLF, the form Navigate expects for its
                // additional-headers argument.
                string additionalHeaders = "Content-Type: application/x-www-form-urlencoded\r\n" + requestHeader + "\r\n" + applicationHeader + "\r\n" + sessionHeader + "\r\n" + versionHeader;

                // The data is appended directly to the URL with no separator, so it must bring its
                // own "?" or "&". With null post data the request carries no body, and "_self"
                // loads the page in the same browser control.
                m_browserControl.Navigate(url + data, "_self", null, additionalHeaders);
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
        #endregion Public
    }
}
