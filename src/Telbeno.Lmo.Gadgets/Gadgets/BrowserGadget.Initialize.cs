/*
 * Sets up and drives an embedded WinForms web browser inside a WPF gadget.
 * InitializeBrowserControl builds the gadget grid row by row (optional navigation bar, optional
 * delivery bar, the browser host, an optional "View All" label), using a running row index so each
 * element lands in the next free row. AssignBrowserData then loads either raw HTML or a URL into
 * that browser. It sends Bing and Google search tabs to their search routines and builds request
 * headers and post data for research-site links. ResetHeight and ResizeAgain fit the host to the
 * loaded document, and OpenLinkInNewTab passes a clicked link to the container as a new page;
 * every method catches its own exceptions.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Gadgets.Gadgets;
using Telbeno.Lmo.Helper;
using Telbeno.Lmo.Logger;

#endregion

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// Interaction logic for BrowserGadget.xaml
    /// </summary>
    public partial class BrowserGadget : BaseGadget, IGadget
    {
        #region Methods

        #region BrowserGadget Initialization
        /// <summary>
        /// Initializes the browser control.
        /// </summary>
        /// <param name="showViewAllHyperlink">
        /// boolean parameter to tell 
        /// if view All Hyperlink needs to be displayed
        /// </param>
        private void InitializeBrowserControl(bool showViewAllHyperlink)
        {
            // The entry trace pairs with the finally block below, so the exit is logged even when
            // setup throws partway through.
            AddInTrace.LogMethodEntry(Utility.MethodName());

            try
            {
                // This Random is used once, to draw m_uniqueId, the instance tag that
                // AssignBrowserData writes into its navigation trace messages.
                Random number = new Random();
                m_winformsHost.MonitorScrollChangedEvent(GadgetPage.SvrPageScroller, true);
                m_browserControl.Dock = DockStyle.Fill;
                // Suppressing script errors stops page script failures from raising dialogs inside
                // the gadget.
                m_browserControl.ScriptErrorsSuppressed = true;
                m_browserControl.IsWebBrowserContextMenuEnabled = true;
                m_browserControl.ScrollBarsEnabled = true;
                // IsStretchTrue also gates ResizeAgain. A stretched browser grows to its content
                // height, so its own scroll bars are turned off and the outer page scroller
                // handles scrolling.
                IsStretchTrue = IsExpanderGadgetInParentsHierarchy();
                if (IsStretchTrue)
                {
                    m_browserControl.ScrollBarsEnabled = false;

                }

                m_uniqueId = number.Next();
                m_winformsHost.Child = m_browserControl;
                // Rows and columns are cleared so that the row indices assigned below count from
                // zero against a fresh set of definitions. The single star-width column makes
                // every element span the full gadget width.
                this.m_gadgetGrid.RowDefinitions.Clear();
                this.m_gadgetGrid.ColumnDefinitions.Clear();
                ColumnDefinition column = new ColumnDefinition();
                column.Width = new GridLength(1, GridUnitType.Star);
                m_gadgetGrid.ColumnDefinitions.Add(column);

                // rowPosition is the next free row. Each optional element takes it and increments
                // it, so the browser lands in row 0, 1 or 2. For example, with only the delivery
                // bar visible, the bar takes row 0 and the browser takes row 1.
                int rowPosition = 0;
                XAttribute NavigationBarVisibility = this.GadgetElement.Attribute("NavigationBarVisibility");
                var DeliveryBarVisibility = this.GadgetElement.Attribute("DeliveryBarVisibility");

                bool isNavBarVisible = false;
                bool isDeliveryBarVisible = false;
                // This flag is never set in this method and is passed as false to both bar
                // constructors.
                bool isdisableJavaScriptVisible = false;

                // The navigation bar stays hidden when Title matches one fixed value or when Url
                // contains "news" in any case. For example, with NavigationBarVisibility="true"
                // and a Url containing "/News/", the bar is hidden. If the value is neither "True"
                // nor "False", Convert.ToBoolean throws a FormatException, which is logged, and
                // the bar stays hidden.
                if (NavigationBarVisibility != null)
                {
                    var navBarVisible = false;
                    try
                    {
                        if (this.GadgetElement.Attribute("Title") == null || !this.GadgetElement.Attribute("Title").Value.Equals("Telbeno®"))
                        {
                            if (this.GadgetElement.Attribute("Url") == null || !this.GadgetElement.Attribute("Url").Value.ToLowerInvariant().Contains("news"))
                            {
                                navBarVisible = Convert.ToBoolean(NavigationBarVisibility.Value);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        AddInTrace.WriteInfo(ex.Message);
                    }
                    isNavBarVisible = navBarVisible;
                }

                // The delivery bar is parsed the same way, without the Title or Url exceptions. A
                // value such as "yes" throws a FormatException, is logged, and leaves the bar off.
                if (DeliveryBarVisibility != null)
                {
                    var isDeliverBar = false;
                    try
                    {
                        isDeliverBar = Convert.ToBoolean(DeliveryBarVisibility.Value);
                    }
                    catch (Exception ex)
                    {
                        AddInTrace.WriteInfo(ex.Message);
                    }
                    isDeliveryBarVisible = isDeliverBar;

                  
                }
                if (isNavBarVisible)
                {
                    // An Auto-height row takes the bar's own height, which leaves the star row for
                    // the browser.
                    RowDefinition row = new RowDefinition();
                    row.Height = new GridLength(1, GridUnitType.Auto);
                    m_gadgetGrid.RowDefinitions.Add(row);

                    m_navigationBar = new NavigationBar(this, isNavBarVisible, isdisableJavaScriptVisible);
                    Grid.SetColumn(m_navigationBar, 0);
                    Grid.SetRow(m_navigationBar, rowPosition);
                    m_gadgetGrid.Children.Add(m_navigationBar);
                    rowPosition++;
                }

                if (isDeliveryBarVisible)
                {
                    RowDefinition row = new RowDefinition();
                    row.Height = new GridLength(1, GridUnitType.Auto);
                    m_gadgetGrid.RowDefinitions.Add(row);

                    m_deliveryBar = new DeliveryGadget(this, isDeliveryBarVisible, isdisableJavaScriptVisible);
                    // The delivery bar starts collapsed, so its Auto row has zero height until
                    // something makes the bar visible.
                    m_deliveryBar.Visibility = Visibility.Collapsed;
                    Grid.SetColumn(m_deliveryBar, 0);
                    Grid.SetRow(m_deliveryBar, rowPosition);
                    m_gadgetGrid.Children.Add(m_deliveryBar);
                    rowPosition++;
                }
                else
                {
                    // Without a delivery bar, the static DeliveryGadget fields are pointed at this
                    // gadget's browser and at this gadget. Because the fields are static, the most
                    // recently initialized gadget without a bar is the one they refer to.
                    DeliveryGadget.Delivery_WebBrowser = this.m_browserControl;
                    DeliveryGadget.Delivery_BrowserGadget = this;
                }


                // A resource reference keeps the background tied to the system window brush, so it
                // follows theme changes.
                m_gadgetGrid.SetResourceReference(System.Windows.Controls.Control.BackgroundProperty, System.Windows.SystemColors.WindowBrushKey);
                // The WinForms host sits inside m_gridBrowserProgressBar, and that grid goes into
                // the star-height row, so it fills whatever space the Auto rows leave.
                m_gridBrowserProgressBar.Children.Add(m_winformsHost);
                RowDefinition rd = new RowDefinition();
                rd.Height = new GridLength(1, GridUnitType.Star);
                m_gadgetGrid.RowDefinitions.Add(rd);

                Grid.SetColumn(m_gridBrowserProgressBar, 0);
                Grid.SetRow(m_gridBrowserProgressBar, rowPosition);

                ////// Remove the parent stack panel
                DependencyObject parent = VisualTreeHelper.GetParent(m_gridBrowserProgressBar);
                // A WPF element can have only one parent. Adding m_gridBrowserProgressBar to
                // m_gadgetGrid while another panel still holds it would throw
                // InvalidOperationException, so it is detached from that panel first.
                if (parent != null && (parent as System.Windows.Controls.Panel).Children.Count > 0)
                {
                    (parent as System.Windows.Controls.Panel).Children.Remove(m_gridBrowserProgressBar);
                }
                m_gadgetGrid.Children.Add(m_gridBrowserProgressBar);
                rowPosition++;

                // The "View All" row is added after the browser row, so the label sits under the
                // browser. Clicking the label runs lblViewAll_MouseLeftButtonUp, which uses the
                // values AssignBrowserData stores from the AllUrl attribute.
                if (showViewAllHyperlink)
                {
                    RowDefinition row = new RowDefinition();
                    row.Height = new GridLength(1, GridUnitType.Auto);
                    m_gadgetGrid.RowDefinitions.Add(row);
                    //Add "View ALL" Label
                    m_lblViewAll = new System.Windows.Controls.Label();
                    m_lblViewAll.Content = "View All";
                    m_lblViewAll.MouseLeftButtonUp += lblViewAll_MouseLeftButtonUp;
                    m_lblViewAll.Cursor = System.Windows.Input.Cursors.Hand;
                    m_lblViewAll.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    m_lblViewAll.Padding = new System.Windows.Thickness(20, 10, 20, 10);
                    // The colours are looked up by resource key at runtime rather than fixed here.
                    m_lblViewAll.SetResourceReference(System.Windows.Controls.Control.ForegroundProperty, "LmoGadgets:GadgetResourceKeys.HyperlinkForeground");
                    m_lblViewAll.SetResourceReference(System.Windows.Controls.Control.BackgroundProperty, "LmoGadgets:GadgetResourceKeys.WhiteBrush");
                    Grid.SetColumn(m_lblViewAll, 0);
                    Grid.SetRow(m_lblViewAll, rowPosition);
                    m_lblViewAll.FontFamily = new System.Windows.Media.FontFamily("Calibri");
                    m_lblViewAll.FontSize = 12;
                    m_lblViewAll.FontWeight = System.Windows.FontWeights.DemiBold;
                    m_gadgetGrid.Children.Add(m_lblViewAll);
                }
                // Called last, so the border wraps a grid whose rows and children are complete.
                AddBorderAndSetContent(m_gadgetGrid);
            }
            catch (Exception ex)
            {
                // An exception here is logged only, and the grid keeps whatever rows were added
                // before the failure.
                AddInTrace.WriteException(ex);
            }
            finally
            {
                AddInTrace.LogMethodExit(Utility.MethodName());
            }
        }
        #endregion

        #region BrowserGadget Events

        /// <summary>
        /// Method to check whether Control exist in MetaTag Content
        /// </summary>
        private bool IsControlIdInMetaContent(string controlId, string metaContent)
        {
            // If either input is null or empty, the method returns false. Otherwise metaContent is
            // split on commas plus any following spaces, tabs or newlines, and controlId must
            // equal one piece exactly, case-sensitively. For example, "btnPrint,
            // btnSave,\tbtnMail" gives btnPrint, btnSave and btnMail, so "btnSave" returns true
            // and "btnSav" returns false. Whitespace before a comma, or before the first id, stays
            // part of that piece.
            AddInTrace.LogMethodEntry(Utility.MethodName());

            try
            {
                if (string.IsNullOrEmpty(metaContent) || string.IsNullOrEmpty(controlId))
                    return false;

                return Regex.Split(metaContent, @",[ \t\r\n]*").Contains(controlId);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
            finally
            {
                AddInTrace.LogMethodExit(Utility.MethodName());
            }
        }

        /// <summary>
        /// Method to assign data to browser gadget
        /// </summary>
        [CLSCompliant(false)]
        public void AssignBrowserData(BrowserGadgetEventArgs args)
        {
            AddInTrace.LogMethodEntry(Utility.MethodName());

            try
            {
               

                // This style block is prepended to every HTML payload. In print media it hides
                // elements with class NonPrintable, and it defines small Calibri text styles.
                string minWidthStyle = "<style type='text/css' media='print'/>.NonPrintable{display: none;}.style1{font-size: x-small;font-family: Calibri;}.style2{font-size: x-small;font-family: Calibri;height: 11px;width: 26px;}.style3{height: 11px;}.style5{height: 11px;}</style>";
                // The expander check is repeated on each call rather than reusing IsStretchTrue.
                m_parentIsExpander = IsExpanderGadgetInParentsHierarchy();
                m_browserControl.ScriptErrorsSuppressed = true;
                // StopNavigation sets this flag; clearing it here lets a new load start
                // uncancelled.
                m_userCancelledBrowsing = false;
                m_isDuplicateAUEntityPage = args.IsDuplicateAUEntity;
                // Loads html data into browser control.
                if (args.BrowserDataType == BrowserUrlType.HTMLDataUrl)
                {
                   
                    // The current document is cleared with an empty write. When there is no
                    // document yet, the browser first navigates to about:blank so that there is
                    // one to write to.
                    if (m_browserControl.Document != null)
                    {
                        m_browserControl.Document.Write(string.Empty);
                    }
                    else
                    {
                        m_browserControl.Navigate("about:blank");
                        m_browserControl.Document.Write(string.Empty);
                    }

                    // A null payload becomes empty, so the browser then shows only the style
                    // block.
                    args.HtmlData = args.HtmlData == null ? "" : args.HtmlData;
                    args.HtmlData = minWidthStyle + args.HtmlData;
                    m_browserControl.DocumentText = args.HtmlData;

                }
                else if (args.BrowserDataType == BrowserUrlType.URL)
                {
                    if (args != null &&
                    args.TabLink != null &&
                    Regex.IsMatch(args.TabLink, "www.bing.com/search?", RegexOptions.IgnoreCase) && args.Operation != "LmoNull")
                    {
                        var searchText = string.Empty;
                        if (args.SearchText != null)
                        {
                            // An encoded "%26" in the search text becomes a literal "&" before the
                            // search runs.
                            searchText = args.SearchText.Replace("%26", "&");
                        }
                        m_isBingSearchInProgress = true;
                        m_originalBingUrl = args.TabLink;
                        BingSearch(searchText, 10, null);
                        return;
                    }

                    else if (args != null &&
                        args.TabLink != null &&
                        Regex.IsMatch(args.TabLink, "GoogleGadgetView.aspx[?]SearchText", RegexOptions.IgnoreCase) && args.Operation != "LmoNull")
                    {
                        var searchText = string.Empty;
                        if (args.SearchText != null)
                        {
                            searchText = args.SearchText.Replace("%26", "&");
                        }
                        m_isGoogleSearchInProgress = true;
                        m_originalGoogleUrl = args.TabLink;
                        this.GoogleSearch(searchText, 0, null);
                        return;
                    }

                    // A plain URL load clears both search flags, so a previous search state does
                    // not carry over.
                    m_isBingSearchInProgress = false;
                    m_isGoogleSearchInProgress = false;

                    string lcaUrl = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LCADomainUrl").ToLower();

                    if (args != null &&
                        args.TabLink != null &&
                        Gadgets.BrowserControlScripting.IsOnResearchSite(args.TabLink) && args.Operation != "LmoNull")
                    {
                        string xRequest = string.Empty;
                        string xApplication = string.Empty;
                        string xSession = string.Empty;
                        string lmoVersion = string.Empty;
                        // The token list taken from the remember cookie must have at least five
                        // entries, because indexes 0, 1, 2 and 4 are read and index 3 is not used.
                        // A shorter list throws IndexOutOfRangeException, which the outer catch
                        // logs, and nothing is loaded.
                        var cookieContainer = CookieHelper.GetUriCookieContainer(new Uri(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CookieDomainUrl")));
                        var rememberCookie = CommonFunctions.GetTokens(CommonFunctions.GetRememberCookie(cookieContainer));
                        // For links containing "LPA/", one fixed substring of the request token is
                        // swapped for another. All other links send the token unchanged.
                        if (Regex.IsMatch(args.TabLink, "LPA/", RegexOptions.IgnoreCase))
                            xRequest = "X-LN-Request: " + rememberCookie[0].Replace("1000516", "1000522");
                        else                        
                            xRequest = "X-LN-Request: " + rememberCookie[0];
                        

                        xApplication = "X-LN-Application: " + rememberCookie[1];
                        xSession = "X-LN-Session: " + rememberCookie[2];
                        lmoVersion = "LmoVersion: " + rememberCookie[4];
                        const string contenttype = "Content-Type: application/x-www-form-urlencoded\r\n";
                        // The headers are joined with CRLF in this order: Content-Type,
                        // X-LN-Request, X-LN-Application, X-LN-Session, LmoVersion. There is no
                        // CRLF after the last one.
                        var headers = contenttype + xRequest + "\r\n" + xApplication + "\r\n" + xSession + "\r\n" + lmoVersion;
                        AddInTrace.WriteInfo("Adding headers ", TraceLevel.Verbose);

                        // IsVisited allows only one navigation. Nothing in this method resets it,
                        // so later calls only write the trace line.
                        if (IsVisited == false)
                        {
                            string multipleJurisdictionUrl = string.Empty;

                            // When a jurisdiction filter is replaced, multipleJurisdictionUrl
                            // becomes non-empty. The branches below then move the query string
                            // into POST data instead of leaving it in the URL.
                            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.Telbeno_Advance && args.TabLink.Contains("filters=jurisdiction:"))
                            {
                                //Select multiple Jurisdiction
                                multipleJurisdictionUrl = GetMultipleJurisdiction();
                                if (!string.IsNullOrEmpty(multipleJurisdictionUrl))
                                {
                                    args.TabLink = args.TabLink.Replace("filters=jurisdiction:", multipleJurisdictionUrl);
                                }
                            }

                            // In "TopicTreeView?" the "?" makes the final "w" optional, so
                            // "TopicTreeVie" also matches. Topic pages get a separate header set:
                            // an atom+xml Accept, then session, application and request, with no
                            // Content-Type or LmoVersion.
                            if (Regex.IsMatch(args.TabLink, "TopicTreeView?", RegexOptions.IgnoreCase) || Regex.IsMatch(args.TabLink, "TopicsLandingPage?", RegexOptions.IgnoreCase))
                            {
                                string strAccept = "Accept: application/atom+xml";
                                string _headers = strAccept + "\r\n" + xSession + "\r\n" + xApplication + "\r\n" + xRequest;
                                var moduleId = string.Empty;
                                if (!string.IsNullOrEmpty(Helper.Preferences.Current.PracticeAdviceModules))
                                {
                                    // The first entry of a semicolon list is used as the module
                                    // id. For example, "12;34" gives "12", and "12" with no
                                    // semicolon gives "12".
                                    moduleId = Helper.Preferences.Current.PracticeAdviceModules.Contains(';') ? Helper.Preferences.Current.PracticeAdviceModules.Split(';')[0] : Helper.Preferences.Current.PracticeAdviceModules;
                                }
                                else
                                {
                                    // When no preference is set, the default module id is fetched
                                    // with a synchronous GET. The call blocks the calling thread
                                    // until a response arrives or fails.
                                    HttpWebRequest myHttpWebRequest1 = (HttpWebRequest)WebRequest.Create(new Uri(lcaUrl + "/lpa/DefaultModuleId"));
                                    myHttpWebRequest1.Method = "GET";
                                    myHttpWebRequest1.Accept = "application/atom+xml";
                                    myHttpWebRequest1.Headers.Add("X-LN-Session", rememberCookie[2]);
                                    myHttpWebRequest1.Headers.Add("X-LN-Application", rememberCookie[1]);
                                    myHttpWebRequest1.Headers.Add("X-LN-Request", rememberCookie[0].Replace("1000516", "1000522"));
                                    myHttpWebRequest1.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                                    myHttpWebRequest1.ContentLength = 0;
                                    
                                    try
                                    {
                                        // GetResponse throws WebException for error statuses, and
                                        // that exception is logged. Any failure, or a success
                                        // status other than 200, leaves moduleId empty.
                                        using (var webResponse = (HttpWebResponse)myHttpWebRequest1.GetResponse())
                                        {
                                            if (webResponse.StatusCode == HttpStatusCode.OK)
                                            {

                                                using (var stream = new StreamReader(webResponse.GetResponseStream()))
                                                {
                                                    if (stream != null)
                                                    {
                                                        moduleId = stream.ReadToEnd();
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

                                // The %MODULE_ID% placeholder is filled in, with an empty string
                                // if no id was found. The whole resulting link is then also sent
                                // as the ASCII POST body.
                                args.TabLink = args.TabLink.Replace("%MODULE_ID%", moduleId);
                                byte[] postdata = Encoding.ASCII.GetBytes(args.TabLink);
                                m_browserControl.Navigate(args.TabLink, "", postdata, _headers);

                            }
                            else if (string.IsNullOrEmpty(BrowserControlScripting.DocTitle) == true && args.TabLink.Count() < 2083)
                            {
                                byte[] postData = null;


                                if (Regex.IsMatch(args.TabLink, "LPA/SearchResults", RegexOptions.IgnoreCase))
                                {
                                    // Search-result links get an atom+xml Accept header in front
                                    // of the standard headers.
                                    headers = "Accept: application/atom+xml" + "\r\n" + headers;
                                }
                                //for post data while naviagting top tab bar link.
                                if (!string.IsNullOrEmpty(multipleJurisdictionUrl))
                                {
                                    // Split on "?" makes item 1 the text between the first and
                                    // second "?". For example, "page?x=1&y=2" posts "x=1&y=2" and
                                    // navigates to "page".
                                    postData = Encoding.ASCII.GetBytes(args.TabLink.Split("?".ToCharArray())[1]);
                                    args.TabLink = args.TabLink.Split("?".ToCharArray())[0];
                                }

                                m_browserControl.Navigate(args.TabLink, "_self", postData, headers);
                            }
                            else
                            {
                                // This branch covers a non-empty DocTitle or a link of 2083
                                // characters or more.
                                byte[] postData = null;

                                //for post data while naviagting top tab bar link.
                                if (!string.IsNullOrEmpty(multipleJurisdictionUrl))
                                {
                                    if (args.TabLink.Contains("?"))
                                    {
                                        postData = Encoding.ASCII.GetBytes(args.TabLink.Split("?".ToCharArray())[1]);
                                        args.TabLink = args.TabLink.Split("?".ToCharArray())[0];
                                    }
                                }
                                else
                                {
                                    // Without a jurisdiction rewrite, the link's own query is
                                    // dropped. The POST body comes from the query part of
                                    // BrowserControlScripting.BrowserUrlString instead.
                                    if (args.TabLink.Contains("?"))
                                    {
                                        args.TabLink = args.TabLink.Split("?".ToCharArray())[0];
                                    }
                                    if (BrowserControlScripting.BrowserUrlString.Contains("?"))
                                    {
                                        postData = Encoding.ASCII.GetBytes(BrowserControlScripting.BrowserUrlString.Split("?".ToCharArray())[1]);
                                    }
                                }
                                m_browserControl.Navigate(args.TabLink, "", postData, headers);
                            }
                            IsVisited = true;
                        }


                        // The instance id in the trace tells apart messages from several browser
                        // gadgets.
                        AddInTrace.WriteInfo("Navigating to LCA URL::" + args.TabLink + Environment.NewLine + "Instance Id for browser gadget:" + m_uniqueId.ToString(), TraceLevel.Verbose);
                    }
                    else
                    {
                        if (IsVisited == false)
                        {
                            // For this registry details link, only the trailing digits are kept
                            // and appended to the fixed base address. For example, a link ending
                            // "/12345" becomes the base plus "12345". A link that does not end in
                            // digits yields only the base.
                            if (Regex.IsMatch(args.TabLink, "https://www.nzbn.govt.nz/mynzbn/nzbndetails/", RegexOptions.IgnoreCase))
                            {
                                args.TabLink = Regex.Match(args.TabLink, @"\d+$").Value;
                                m_browserControl.Navigate("https://www.nzbn.govt.nz/mynzbn/nzbndetails/" + args.TabLink);
                            }
                            else
                            {
                                m_browserControl.Navigate(args.TabLink);
                            }
                            IsVisited = true;
                        }

                        AddInTrace.WriteInfo("Navigating to Tab URL::" + args.TabLink + Environment.NewLine + "Instance Id for browser gadget:" + m_uniqueId.ToString(), TraceLevel.Verbose);
                    }
                }

                // Condition to show "View ALL" Label
                if (this.GadgetElement.Attribute("AllUrl") != null)
                {
                    m_sViewAllSearchParameters = args.SearchText;
                    m_sViewAllURLType = this.GadgetElement.Attribute("AllUrl").Value;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            finally
            {
                AddInTrace.LogMethodExit(Utility.MethodName());
            }
        }

        /// <summary>
        /// The arguments of the first call are kept; once m_initEventArgs is set, later calls do
        /// nothing. Only six properties are copied, so Operation, IsDuplicateAUEntity and the
        /// others keep their defaults. A null args throws NullReferenceException, which is logged.
        /// </summary>
        [CLSCompliant(false)]
        public void InitInitialEventArgs(BrowserGadgetEventArgs args)
        {
            try
            {
                if (this.m_initEventArgs == null)
                {
                    this.m_initEventArgs = new BrowserGadgetEventArgs()
                    {
                        GadgetName = args.GadgetName,
                        BrowserDataType = args.BrowserDataType,
                        SearchText = args.SearchText,
                        TabLink = args.TabLink,
                        HtmlData = args.HtmlData,
                        HtmlStream = args.HtmlStream
                    };
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Method to reset Gadget height
        /// </summary>
        public void ResetHeight()
        {
            // The browser and its host are sized to the body's full scroll size, and scroll bars
            // are turned off, so the whole page shows without inner scrolling. The Rectangle at
            // the origin only carries that size. Any exception, such as a null Body, is swallowed
            // without logging.
            AddInTrace.LogMethodEntry(Utility.MethodName());

            try
            {
                if (m_browserControl.Document != null)
                {
                    Rectangle documentSize = new Rectangle(new System.Drawing.Point(0, 0), this.m_browserControl.Document.Body.ScrollRectangle.Size);
                    this.m_browserControl.Size = documentSize.Size;
                    this.m_winformsHost.Height = documentSize.Height;
                    this.m_browserControl.ScrollBarsEnabled = false;
                }
            }
            catch
            {
                m_browserControl.ScriptErrorsSuppressed = true;
            }
            finally
            {
                AddInTrace.LogMethodExit(Utility.MethodName());
            }
        }

        /// <summary>
        /// This runs only for stretched gadgets whose document has loaded. It sets only the host
        /// height, to the body's scroll height, and leaves width and scroll bars unchanged. For
        /// example, a body with a scroll height of 1400 makes the host 1400 units tall.
        /// </summary>
        public void ResizeAgain()
        {
            AddInTrace.LogMethodEntry(Utility.MethodName());
            try
            {
                if (!IsStretchTrue)
                {
                    return;
                }
                if ((m_documentLoaded == true))
                {
                    if ((m_browserControl != null) && (m_browserControl.Document != null))
                    {
                        m_winformsHost.Height = this.m_browserControl.Document.Body.ScrollRectangle.Height;
                    }

                }
            }
            catch (NullReferenceException nullReferenceExc)
            {
                AddInTrace.WriteException(nullReferenceExc);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            finally
            {
                AddInTrace.LogMethodExit(Utility.MethodName());
            }
        }

        /// <summary>
        /// Method to stop navigation
        /// </summary>
        public void StopNavigation()
        {
            // The cancellation flag is set before Stop, so it is recorded even if Stop throws.
            // AssignBrowserData clears it on the next load.
            try
            {
                this.m_userCancelledBrowsing = true;
                this.m_browserControl.Stop();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Method to handle Reload
        /// </summary>
        /// <param name="newNode">
        /// Parameter containing xml data
        /// </param>
        public override void Reload(XElement newNode)
        {
            try
            {
                // The current navigation is stopped before the base class reloads from newNode.
                this.m_browserControl.Stop();
                base.Reload(newNode);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// The link is passed on as a new container page rather than loaded in place. Under an
        /// expander ancestor, m_navigatingCancelled is set true. For links that are not Bing or
        /// Google, the link text becomes the page title, or "Untitled" when the text is blank.
        /// ParentDocumentId is applied after the view-all GUID, so when both are set, the parent
        /// document id wins.
        /// </summary>
        private void OpenLinkInNewTab(HtmlElement link, Guid bingGoogleViewAllGuid, bool isBingGoogleViewAllClicked, BrowserGadgetEventArgs browserArgs)
        {
            try
            {
                m_openNewWindow = true;
                m_navigatingCancelled = false;
                m_documentClicked = true;
                if (IsExpanderGadgetInParentsHierarchy())
                {
                    m_navigatingCancelled = true;
                }
                //Inner links 
                if (!m_gadgetURL.ToLower(System.Globalization.CultureInfo.CurrentCulture).Contains("bing.com") && !m_gadgetURL.ToLower(System.Globalization.CultureInfo.CurrentCulture).Contains("google"))
                {
                    // The trim only checks for blank text; the untrimmed InnerText is what gets
                    // stored.
                    if (link.InnerText != null && !string.IsNullOrEmpty(link.InnerText.Trim()))
                    {

                        browserArgs.SearchText = link.InnerText; 
                    }
                    else
                    {
                        browserArgs.SearchText = "Untitled";
                    }
                    browserArgs.OpenedFromOperation = "InnerLinks";
                }
                // The page-title args are recorded before the document id fields below are filled
                // in.
                m_eventArgsForPageTitle = browserArgs;
                if (GadgetContainer.Notifier.DocProperties.DocumentId != Guid.Empty)
                {
                    browserArgs.IsOpenedFromGadgetView = true;
                }
                if (isBingGoogleViewAllClicked)
                {
                    browserArgs.DocumentId = bingGoogleViewAllGuid.ToString();
                }
                if (GadgetPage.ParentDocumentId != Guid.Empty)
                {
                    browserArgs.DocumentId = GadgetPage.ParentDocumentId.ToString();
                    browserArgs.OpenFromDocument = m_args.OpenFromDocument;
                }
                GadgetContainer.ContainerAddNewPageToContainer(browserArgs);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        #endregion BrowserGadget Events
        #endregion Methods
    }
}
