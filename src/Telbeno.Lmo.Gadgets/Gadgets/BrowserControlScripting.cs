/*
 * Connects script running in a hosted web page to desktop actions: the class is visible to COM, so
 * page script can call its public methods directly. A delivery request comes in as JSON, and each
 * record becomes a url-encoded form. That form is posted, with session headers taken from the
 * remember-me cookie, to the research site to get a job id. The job id then goes to the delivery
 * client along with a folder chosen for the mode. Other entry points open content viewer windows,
 * navigate the hosted browser with the same headers, save documents to the temp folder and start
 * them, or run script in the page. The methods share some state: static title and URL strings, a
 * static folder reused across the records of one delivery call, and references to a primary and a
 * secondary viewer that later calls close, hide or show again.
 */
using Telbeno.Lmo.ClientProxy;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Diagnostics.Service;
using Telbeno.Lmo.Helper;
using Telbeno.Lmo.Logger;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Forms;

namespace Telbeno.Lmo.Gadgets.Gadgets
{
    /// <summary>
    ///     This class is a wrapper with methods to get access to various scripting functions provided by
    ///     LCA team.
    /// </summary>
    [ComVisible(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class BrowserControlScripting
    {
        /// <summary>
        /// Static, so it is shared by every instance; NavigateToLCAURL sets it only when it posts a
        /// long URL that contains "doctitle".
        /// </summary>
        private static string docTitle = string.Empty;
        /// <summary>
        /// Holds the full URL of the last navigation that was too long to send as an address and
        /// was posted instead.
        /// </summary>
        private static string browserUrlString = string.Empty;

        /// <summary>
        /// The newest primary viewer. Each OpenLCAContent call that opens a window, other than the
        /// Dropbox case, replaces it. Close, hide and re-show calls reach only this one.
        /// </summary>
        private LCAContentViewer _lcaContentViewer;
        /// <summary>
        /// Opened over the hidden primary viewer in Dropbox mode;
        /// CloseSecondaryDeliveryPopUpfromLCA closes it and shows the primary again.
        /// </summary>
        private LCAContentViewer _secondaryLcaContentViewer;
        /// <summary>
        /// The folder picked in the dialog during one GetJobIdfromLCA call, reused for that call's
        /// later Download records and cleared when the call ends.
        /// </summary>
        private static string lastpath = string.Empty;
        /// <summary>
        ///     Attribute: Form's Web Browser
        /// </summary>
        public WebBrowser BrowserControl { get; set; }

        /// <summary>
        /// Raised at the start of GetJobIdfromLCA and OpenPopUpfromLCA, and by ShowNotification
        /// when no primary viewer is open.
        /// </summary>
        public event EventHandler LCAChanged;

        /// <summary>
        /// Property to get the document title doc title
        /// </summary>
        public static string DocTitle
        {
            get { return docTitle; }
            set { docTitle = value; }
        }

        /// <summary>
        /// Property to get BrowserControl URL string
        /// </summary>
        public static string BrowserUrlString
        {
            get { return browserUrlString; }
            set { browserUrlString = value; }
        }

        /// <summary>
        ///     This function courier the file as per user preference
        /// </summary>
        /// <param name="url"></param>
        /// <param name="data"></param>
        public void GetJobIdfromLCA(string url, string data)
        {
            // Raised before any parsing, so subscribers hear of every call, even one with empty
            // data.
            if (LCAChanged != null)
            {
                LCAChanged(this, new EventArgs());
            }
            // These locals live outside the record loop. Mode comes from the first record that has
            // one, and openFile changes only in records that carry IsOpenFile. A cancel in the
            // folder dialog stays set, so every later record is skipped as well.
            var path = string.Empty;
            string jobId;
            var userCancelled = false;
            var mode = string.Empty;
            bool openFile = false;

            if (!string.IsNullOrEmpty(data))
            {
                // Raising MaxJsonLength to int.MaxValue lets large payloads through the
                // serializer's length check.
                var serializedJson = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
                // A JSON array comes back as a sequence of dictionaries; a single JSON object
                // comes back as one Dictionary.
                var dataFromJson = serializedJson.Deserialize<dynamic>(data);

                // For a single object this loop walks its key/value pairs, not records, so the
                // cast below fails and the whole object is treated as one record.
                foreach (var row in dataFromJson)
                {
                    bool isSingleDoc = false;
                    var dictionary = row as Dictionary<string, object>;
                    if (dictionary == null)
                    {
                        // Marks the single-object case so the loop stops after the first pass
                        // instead of handling the same object once per key.
                        isSingleDoc = true;
                        dictionary = dataFromJson as Dictionary<string, object>;
                    }

                    var courierData = new StringBuilder();
                    // Mode is taken only while it is still empty, so the first record's mode holds
                    // for the rest of the call.
                    if (string.IsNullOrEmpty(mode) && dictionary.ContainsKey("mode"))
                    {
                        mode = dictionary["mode"].ToString();
                    }

                    if (dictionary.ContainsKey("IsOpenFile"))
                    {
                        openFile = dictionary["IsOpenFile"].ToString().ToBool();
                    }
                    // Keys go out as written and values are URL-encoded, with null sent as an
                    // empty value. For example, {"mode":"Download","id":"a b"} becomes
                    // "mode=Download&id=a+b&".
                    foreach (var courierValue in dictionary)
                    {
                        courierData = courierData.Append(courierValue.Key + "=");
                        courierData = courierData.Append(HttpUtility.UrlEncode(courierValue.Value == null ? "" : courierValue.Value.ToString()) + "&");
                    }

                    var courierDataString = courierData.ToString();
                    // Drops the trailing '&'. This needs the record to have at least one key,
                    // since an empty builder has no '&' to find.
                    courierDataString = courierDataString.Remove(courierDataString.LastIndexOf("&"));

                    // For downloads the folder is chosen in this order: the temp folder when the
                    // file is to be opened, then the folder already picked in this call, and only
                    // then a folder dialog.
                    if (mode == "Download")
                    {
                        if (openFile)
                        {
                            // Strips the trailing backslash from the temp path, so a value ending
                            // in "\Temp\" becomes "...\Temp".
                            path = Path.GetTempPath().TrimEnd("\\".ToCharArray());
                        }
                        else if (!string.IsNullOrEmpty(lastpath))
                        {
                            path = lastpath;
                        }
                        else
                        {
                            using (var fbd = new FolderBrowserDialog())
                            {
                                // Only OK and Cancel are handled; any other result leaves path
                                // unchanged and does not count as a cancel.
                                switch (fbd.ShowDialog())
                                {
                                    case DialogResult.OK:
                                        lastpath = fbd.SelectedPath;
                                        path = lastpath;
                                        break;
                                    case DialogResult.Cancel:
                                        userCancelled = true;
                                        break;
                                }
                            }
                        }
                    }
                    else if(mode == "Print")
                    {
                        // Print jobs are delivered to the Internet cache folder.
                        path = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache);
                    }
                    else
                    {
                        // Any other mode is sent with an empty path.
                        path = string.Empty;
                    }
                
                    if (!userCancelled)
                    {
                        // An empty id means GetJobId refused the address or failed, and the user
                        // is shown the delivery error message instead.
                        jobId = GetJobId(url, courierDataString);
                        if (!string.IsNullOrEmpty(jobId))
                        {
                            this.Courier(jobId, path, mode, openFile);
                        }
                        else
                        {
                            System.Windows.MessageBox.Show(CommonFunctions.GetFromResource("DeliveryErrorMsg"));
                        }
                    }

                    // A single object has been handled as one record, so the loop ends here.
                    if (isSingleDoc)
                    {
                        break;
                    }
                }
            }

            // Clearing the folder makes the next delivery call ask for a folder again.
            lastpath = string.Empty;
        }

        /// <summary>
        /// Read configuraion file and get jobid from LCA servlet and return the value to GetJobIdfromLCA
        /// </summary>
        /// <param name="LcaUrl"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public string GetJobId(string LcaUrl, string data)
        {
            // Stays empty when the address is not on the research site or the request fails, and
            // callers treat empty as failure.
            var jobId = string.Empty;
            // the session goes to the research site only
            if (LcaUrl != null && IsOnResearchSite(LcaUrl))
            {
                try
                {
                    // The session tokens come from the remember-me cookie of the configured cookie
                    // domain; positions 0, 1, 2 and 4 of the token array become the request
                    // headers.
                    var rememberMeCookieValue = CookieHelper.GetUriCookieContainer(new Uri(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CookieDomainUrl")));
                    var strXlnSrcResourceValue = CommonFunctions.GetTokens(CommonFunctions.GetRememberCookie(rememberMeCookieValue));
                    var req = (HttpWebRequest)WebRequest.Create(LcaUrl);

                    req.Headers.Add("X-LN-Request", strXlnSrcResourceValue[0]);
                    req.Headers.Add("X-LN-Application", strXlnSrcResourceValue[1]);
                    req.Headers.Add("X-LN-Session", strXlnSrcResourceValue[2]);
                    req.Headers.Add("LmoVersion", strXlnSrcResourceValue[4]);
                    // Lets a gzip- or deflate-compressed reply be read as plain text.
                    req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                    req.Method = "POST";

                    using (var stream = req.GetRequestStream())
                    {
                        // StreamWriter defaults to UTF-8. Closing it flushes the form body and
                        // closes the request stream before the response is asked for.
                        var sw = new StreamWriter(stream);
                        sw.Write(data);
                        sw.Close();
                        req.ContentType = "application/x-www-form-urlencoded";
                    }
                            
                    // The connection is not kept open for reuse after this response.
                    req.KeepAlive = false;
                    using (var response = (HttpWebResponse)req.GetResponse())
                    {
                        using (var resultStream = response.GetResponseStream())
                        {
                            // The whole response body is taken as the job id.
                            jobId = new StreamReader(resultStream).ReadToEnd();
                        }

                        //To Remove invalid filename characters
                        var removeHybridChars = new Regex(@"[\\\/:\*\?""<>|]");
                        // Removes \ / : * ? " < > | so the id can form part of a file name; for
                        // example "12:34/ab" becomes "1234ab".
                        jobId = removeHybridChars.Replace(jobId, string.Empty);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is logged, and the id is returned as it stands, which is empty
                    // unless the body had already been read.
                    AddInTrace.WriteException(ex);
                    return jobId;
                }
            }
            return jobId;
        }

        /// <summary>
        /// Whether the address is on the research site, the one site that is sent the user's session
        /// </summary>
        internal static bool IsOnResearchSite(string address)
        {
            // A plain case-insensitive prefix test against the configured domain text. Any address
            // that begins with that text counts, and the caller must not pass null.
            return address.StartsWith(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LCADomainUrl"), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Send the information received from LCA to Courier service
        /// </summary>
        /// <param name="jobId"></param>
        /// <param name="path"></param>
        /// <param name="mode"></param>
        /// <param name="openInWord"></param>
        public void Courier(string jobId, string path, string mode, bool openInWord)
        {
            // A new delivery client is made for each call; a false result shows the same error
            // message the job-id step uses.
            var deliveryServiceClient = new DeliveryServiceClient();
            if (!deliveryServiceClient.GetDelivery(jobId, path, mode, openInWord))
            {
                System.Windows.MessageBox.Show(CommonFunctions.GetFromResource("DeliveryErrorMsg"));
            }
        }

        /// <summary>
        /// This function opens the url from the LCA web browser control
        /// </summary>
        /// <param name="url"></param>
        public void NavigateToLCAURL(string url, string metadata)
        {
            // A '?' is always added, so the address passed in is expected to have no query of its
            // own.
            url += "?";
            var jss = new JavaScriptSerializer();
            // The metadata must be a flat JSON object whose values are strings; each pair becomes
            // one query parameter.
            var postdata = jss.Deserialize<Dictionary<string, string>>(metadata);
            var queryString = new StringBuilder();

            foreach (var courierValue in postdata)
            {
                queryString = queryString.Append(courierValue.Key + "=");
                // Values are URL-encoded and keys are not. For example, "page" with
                // {"a":"1","b":"x y"} becomes "page?a=1&b=x+y" after the trim below.
                queryString = queryString.Append(HttpUtility.UrlEncode(courierValue.Value) + "&");
            }

            url += Convert.ToString(queryString, CultureInfo.CurrentCulture);
            // Removes the trailing '&'; with empty metadata the address simply ends in '?'.
            url = url.Trim('&');
            var rememberMeCookieValue = CookieHelper.GetUriCookieContainer(new Uri(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CookieDomainUrl")));
            var strXlnSrcResourceValue = CommonFunctions.GetTokens(CommonFunctions.GetRememberCookie(rememberMeCookieValue));

            string strXlnRequestValue = string.Empty;
            // For addresses containing "LPA/" (case-insensitive), the request token has one fixed
            // digit string swapped for another; every other header is the same.
            if (Regex.IsMatch(url, @"LPA/", RegexOptions.IgnoreCase))
            {
                strXlnRequestValue = "X-LN-Request: " + strXlnSrcResourceValue[0].Replace("1000516", "1000522");
            }
            else
            {
                strXlnRequestValue = "X-LN-Request: " + strXlnSrcResourceValue[0];
            }
            var strXlnApplicationValue = "X-LN-Application: " + strXlnSrcResourceValue[1];
            var strXlnSessionValue = "X-LN-Session: " + strXlnSrcResourceValue[2];
            var strXlnVersion = "LmoVersion: " + strXlnSrcResourceValue[4];
            // WebBrowser.Navigate takes extra headers as one string of CRLF-separated lines, with
            // the form content type first.
            var strXLNSchemaURL = "Content-Type: application/x-www-form-urlencoded\r\n" + strXlnRequestValue + "\r\n"
                                + strXlnApplicationValue + "\r\n"
                                + strXlnSessionValue + "\r\n"
                                + strXlnVersion;
            // Addresses shorter than 2083 characters are opened as a plain GET in the same frame;
            // longer ones are posted.
            if (Enumerable.Count(url) < 2083)
            {
                BrowserControl.Navigate(new Uri(url), "_self", null, strXLNSchemaURL);
            }
            else
            {
                if (url.Contains("doctitle"))
                {
                    // Takes the text after the first "doctitle=" up to the next '&', still
                    // URL-encoded. "Find+references+x" reads "Find references x" once '+' becomes
                    // a space, which contains "Find reference", so the title is set to "Find
                    // References".
                    docTitle = url.Split(new[] { "doctitle=" }, StringSplitOptions.None)[1].Split(new[] { "&" }, StringSplitOptions.None)[0];
                    docTitle = docTitle.Replace('+', ' ').Contains("Find reference") ? string.Concat("Find References") : docTitle;
                }
                
                browserUrlString = url;
                // too long for an address: the page is asked for with its query posted as the form
                int query = url.IndexOf('?');
                // The query always exists because a '?' was added above. Everything after it
                // becomes the ASCII post body, and only the part before it is used as the address.
                var postData = Encoding.ASCII.GetBytes(url.Substring(query + 1));
                // Passing post data makes the browser send a POST with the same headers as the
                // short-address path.
                BrowserControl.Navigate(new Uri(url.Substring(0, query)), string.Empty, postData, strXLNSchemaURL);
            }
            // Logs the full address, query included, at verbose level.
            AddInTrace.WriteInfo("Navigating to LCA URL -- New functionality::" + url + Environment.NewLine, TraceLevel.Verbose);
        }

        /// <summary>
        /// Start the LCA Content Viewer for showing Courier/source selection dialogs
        /// </summary>
        /// <param name="lcaUrl"></param>
        /// <param name="data"></param>
        public void OpenPopUpfromLCA(string lcaUrl, string data)
        {
            if (LCAChanged != null)
            {
                LCAChanged(this, new EventArgs());
            }
            var mode = string.Empty;
            if (!string.IsNullOrEmpty(lcaUrl))
            {
                // Only courier-popup addresses get a mode from the data, defaulting to "Courier";
                // any other address opens with an empty mode.
                if (lcaUrl.Contains("/Courier/GetCourierPopup"))
                {
                    var postData = ExtractMode(data);
                    mode = string.IsNullOrEmpty(postData) ? "Courier" : postData;
                }
                OpenLCAContent(lcaUrl, mode, data);
            }
        }

        /// <summary>
        /// Opens the LCA delivery dialog for the mode given in the data.
        /// </summary>
        /// <param name="lcaUrl"></param>
        /// <param name="data"></param>
        public void OpenDeliveryPopUpfromLCA(string lcaUrl, string data)
        {
            // The data is read as a query string. A missing mode falls back to "Courier", and
            // "Print Preview" is left to OpenPrinterFriendlyViewFromLCA.
            var mode = ExtractMode(data);
            mode = string.IsNullOrEmpty(mode) ? "Courier" : mode;
            if(mode != "Print Preview")
            {
                OpenLCAContent(lcaUrl, mode, data);
            }                
        }

        /// <summary>
        /// Function to open Print Preview LCA page.
        /// </summary>
        /// <param name="lcaUrl"></param>
        public void OpenPrinterFriendlyViewFromLCA(string lcaUrl)
        {
            // Print preview passes no form data to the viewer.
            OpenLCAContent(lcaUrl, "Print Preview", null);        
        }
       
        /// <summary>
        /// Downloads the LCA document to the temp folder and opens it.
        /// </summary>
        /// <param name="lcaDocumentUrl"></param>
        /// <param name="data"></param>
        public void OpenDocumentFromLCA(string lcaDocumentUrl, string data)
        {
            string standardTempFolder = System.IO.Path.GetTempPath();
            string fileType = string.Empty;
            string fileName = string.Empty;
            JavaScriptSerializer jss = new JavaScriptSerializer();
            // The data is a flat JSON object of strings. The file name comes from "title",
            // otherwise from the docTitle query parameter of the URL, otherwise it is left empty.
            var postdata = jss.Deserialize<Dictionary<string, string>>(data);
            if (postdata != null)
            {
                if (!postdata.TryGetValue("title", out fileName))
                {
                    Uri uri = new Uri(lcaDocumentUrl);
                    NameValueCollection queryString = System.Web.HttpUtility.ParseQueryString(uri.Query);
                    fileName = (queryString != null && queryString["docTitle"] != null) ? queryString["docTitle"] : string.Empty;
                }
                // The file type defaults to "PDF" when the data has no "type" key.
                fileType = postdata.TryGetValue("type", out fileType) ? fileType : "PDF";
            }
            if (!string.IsNullOrEmpty(fileName))
            {
                string invalids = new string(System.IO.Path.GetInvalidFileNameChars());
                // Builds a character class of every character not allowed in a file name; it is
                // used to clean both the type and the name.
                Regex reg = new Regex(String.Format("[{0}]", Regex.Escape(invalids)));
                // the type names a format: no folder of its own, and nothing Windows runs as a program
                fileType = reg.Replace(fileType, "").TrimEnd('.', ' ');
                // PATHEXT lists executable extensions. Type "exe" gives ".exe", which matches
                // ".EXE" ignoring case, so it becomes "PDF"; trailing dots and spaces were trimmed
                // first, so "exe." is caught too.
                if ((Environment.GetEnvironmentVariable("PATHEXT") ?? string.Empty).Split(';').Contains(Path.GetExtension("." + fileType), StringComparer.OrdinalIgnoreCase))
                {
                    fileType = "PDF";
                }
                // For example, title "A:B" with type "docx" becomes "AB.docx".
                fileName = reg.Replace(fileName, "") + "." + fileType;
            }
            else
            {
                // Used when the data is missing or gives no usable title.
                fileName = "SearchResults.pdf";
            }
            // From here the variable holds the full file path inside the temp folder, not the
            // folder itself.
            standardTempFolder = Path.Combine(standardTempFolder, fileName);
            // The file is started only if the download succeeded, which opens it with the program
            // associated with its extension.
            if (GetLCADocument(new Uri(lcaDocumentUrl), standardTempFolder))
            {
                Process.Start(standardTempFolder);
            }
        }

        /// <summary>
        /// Downloads a document with a session-bearing POST and writes it to the given path. It
        /// returns true only when a 200 response has been copied to the file, and makes no request
        /// for addresses off the research site.
        /// </summary>
        public bool GetLCADocument(Uri uri, String fileName)
        {
            bool docCollection = false;
            // the session goes to the research site only
            if (!IsOnResearchSite(uri.AbsoluteUri))
            {
                return docCollection;
            }
            try
            {
                var rememberMeCookieValue = CookieHelper.GetUriCookieContainer(new Uri(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CookieDomainUrl")));
                var strXlnSrcResourceValue = CommonFunctions.GetTokens(CommonFunctions.GetRememberCookie(rememberMeCookieValue));
                var req = (HttpWebRequest)WebRequest.Create(uri);

                //Set request method
                req.Method = "POST";

                //Add headers
                req.Headers.Add("X-LN-Request", strXlnSrcResourceValue[0]);
                req.Headers.Add("X-LN-Application", strXlnSrcResourceValue[1]);
                req.Headers.Add("X-LN-Session", strXlnSrcResourceValue[2]);
                req.Headers.Add("LmoVersion", strXlnSrcResourceValue[4]);
                req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                // The POST carries no body, so the length is set to zero explicitly.
                req.ContentLength = 0;
                using (var response = (HttpWebResponse)req.GetResponse())
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        using (Stream responseStream = response.GetResponseStream())
                        {
                            // FileMode.Create overwrites any file already at that path.
                            using (var fileStream = new FileStream(fileName, FileMode.Create))
                            {
                                responseStream.CopyTo(fileStream);
                                docCollection = true;
                            }

                        }
                    }
                }
            }
            catch (SystemException ex)
            {
                Telbeno.Lmo.Logger.AddInTrace.WriteException(ex);
            }
            return docCollection;
        }
        /// <summary>
        /// This method passes the URL to be opened in Default IE browser.
        /// </summary>
        /// <param name="lcaUrl"></param>
        public void OpenViewBrowserFromLCA(string lcaUrl)
        {
            // Records the view-in-browser request before the address is checked.
            Instrumentation.Current.InstrumentLog(
                                        InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.Delivery_Actions_View_IN_bROWSER_REQUEST.ToString(),
                                                                                        null,
                                                                                        OfficeAppType.LMO.ToString()));
            // When a SAML auth file is present, the address is rewritten by the helper before the
            // scheme check below.
            if (CommonFunctions.IsSamlAuthFileFound)
            {
                var isTelbenoAdvance = true;
                lcaUrl = CommonFunctions.GetSAMLTelbenoAdvanceUrl(new Uri(lcaUrl), isTelbenoAdvance, false);
            }
            // only a web address is handed to the browser: nothing else is started
            Uri address;
            if (!string.IsNullOrEmpty(lcaUrl) && Uri.TryCreate(lcaUrl, UriKind.Absolute, out address) && (address.Scheme == Uri.UriSchemeHttp || address.Scheme == Uri.UriSchemeHttps))
                System.Diagnostics.Process.Start(lcaUrl);
        }

        /// <summary>
        ///     This function is used to open LCA Courier jurisdiction dialog
        /// </summary>
        public void OpenLMOPopup(string lcaUrl, int width , int height)
        {
            // An empty address closes the primary viewer, if there is one, instead of opening
            // anything.
            if (!string.IsNullOrEmpty(lcaUrl)) 
            { 
                // Opens the primary viewer at the given size in "Lcapopup" mode.
                OpenLCAContent(lcaUrl, "Lcapopup", width , height);
            }
            else if (string.IsNullOrEmpty(lcaUrl) && _lcaContentViewer != null)
            {
                _lcaContentViewer.Close();
            }
        }

        /// <summary>
        /// Javascript functions are called to save the annotated doc in LCA doc/vw
        /// </summary>
        /// <param name="wfUniqueId">wfUniqueId</param>
        public void saveAnnotatePopupfromLCA(string wfUniqueId)
        {
            try
            {
                // The id is JavaScript-string-encoded, so quotes or backslashes in it cannot end
                // the quoted literal in the evaluated script.
                BrowserControl.Document.InvokeScript("eval", new object[] { String.Format("LN.Advance.ContentView.AnnotateFromFullDoc('{0}');", HttpUtility.JavaScriptStringEncode(wfUniqueId)) });
            }
            catch (Exception ex)
            {
                Telbeno.Lmo.Logger.AddInTrace.WriteException(ex);
            }
            finally
            {
                // The primary viewer closes whether or not the script call succeeded.
                if (_lcaContentViewer != null)
                {
                    _lcaContentViewer.Close();
                }
            }
       }

        /// <summary>
        /// Reads the data as a url-encoded form and returns its "mode" value, or null when the key
        /// is absent.
        /// </summary>
        private static string ExtractMode(string data)
        {
            string mode = null;
            var postData = HttpUtility.ParseQueryString(data);
            if (postData != null)
            {
                mode = postData.Get("mode");
            }

            return mode;
        }

        /// <summary>
        /// This method instantiates and shows LCAContentViewer
        /// </summary>
        /// <param name="lcaUrl"></param>
        /// <param name="mode"></param>
        /// <param name="data"></param>
        private void OpenLCAContent(String lcaUrl, String mode, String data)
        {
            try
            {
                // An empty address closes the current viewer. With no viewer open, control falls
                // to the branch that opens a new one.
                if (string.IsNullOrEmpty(lcaUrl) && _lcaContentViewer != null)
                {
                    _lcaContentViewer.Close();
                }
                else
                {
                    Instrumentation.Current.InstrumentLog(
                        InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.Delivery_Options_Requested_for_Documents.ToString(),
                                                                                    mode.ToString(),
                                                                                        OfficeAppType.LMO.ToString()));
                    // A new viewer is created on every call and replaces the field, so only the
                    // newest one is reachable from later calls.
                    _lcaContentViewer = new LCAContentViewer(this);
                    _lcaContentViewer.Show();
                    _lcaContentViewer.showLCAContentViewer(lcaUrl, mode, null, data);
                }
            }
            catch (Exception ex)
            {
                // Failures are sent to instrumentation with the mode, the exception message and
                // the session id, and are also written to the trace log.
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.Delivery_Options_Requested_for_Documents + ":" + mode.ToString(), InstrumentationCategory.Exception.ToString(),
                        OfficeAppType.LMO.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Telbeno.Lmo.Helper.Preferences.Current.LNSessionId + "||"));
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// This method instantiates and shows LCAContentViewer for Work Folder
        /// </summary>
        /// <param name="lcaUrl"></param>
        /// <param name="mode"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        private void OpenLCAContent(String lcaUrl, String mode, int width , int height)
        {
            try
            {
                if (string.IsNullOrEmpty(lcaUrl) && _lcaContentViewer != null)
                {
                    _lcaContentViewer.Close();
                }
                else if (mode.Equals("Dropbox", StringComparison.InvariantCultureIgnoreCase))
                {
                    _lcaContentViewer.Hide();
                    _secondaryLcaContentViewer = new LCAContentViewer(this, width , height);
                    _secondaryLcaContentViewer.Show();
                    _secondaryLcaContentViewer.showLCAContentViewer(lcaUrl, mode, null, null);
                }
                else
                {
                    Instrumentation.Current.InstrumentLog(
                        InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.Delivery_Options_Requested_for_Documents.ToString(),
                                                                                    mode.ToString(),
                                                                                        OfficeAppType.LMO.ToString()));
                    // Every other mode replaces the primary viewer with a new one of the given
                    // size.
                    _lcaContentViewer = new LCAContentViewer(this, width , height);
                    _lcaContentViewer.Show();
                    _lcaContentViewer.showLCAContentViewer(lcaUrl, mode, null, null);
                }
            }
            catch (Exception ex)
            {
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.Delivery_Options_Requested_for_Documents + ":" + mode.ToString(), InstrumentationCategory.Exception.ToString(),
                        OfficeAppType.LMO.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Telbeno.Lmo.Helper.Preferences.Current.LNSessionId + "||"));
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Method to show notification to the user
        /// </summary>
        /// <param name="message">message to be notified</param>
        /// <param name="functionName">The javascript function to call after user click for certain notification cases</param>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "With Default parameter, not required to overload method")]
        public void ShowNotification(string message, string functionName = null)
        {
            Instrumentation.Current.InstrumentLog(
                    InstrumentationHelper.PrepareInstrumentationData(
                                InstrumentationFunctionality.ScriptingMethods_ShowNotification.ToString(),
                                InstrumentationCategory.ScriptMethodNotification.ToString(),
                                OfficeAppType.LMO.ToString()));
            // The message box blocks until it is dismissed, so the script and the closing below
            // run only afterwards.
            System.Windows.MessageBox.Show(message, "WorkFolders", MessageBoxButton.OK, MessageBoxImage.Information,
                MessageBoxResult.OK);

            if (!string.IsNullOrEmpty(functionName))
            {
                try
                {
                    // Notification message may come from LCA while navigating to new popup during upload(workfolder). Add to workfolder code to avoid error.
                    BrowserControl.Document.InvokeScript("eval", new object[] { functionName });
                }
                catch (Exception ex)
                {
                    AddInTrace.WriteException(ex);
                }
            }

            // Closes the primary viewer if one exists; otherwise LCAChanged is raised.
            if (_lcaContentViewer != null)
            {
                _lcaContentViewer.Close();
            }

            else if (LCAChanged != null)
            {
                LCAChanged(this, new EventArgs());
            }
        }

        public void OpenSecondaryDeliveryPopUpfromLCA(string lcaUrl)
        {
            // Defaults the secondary window to 800 by 600.
            OpenSecondaryDeliveryPopUpfromLCA(lcaUrl, 800, 600);
        }

        public void OpenSecondaryDeliveryPopUpfromLCA(string lcaUrl, int width , int height)
        {
            if (!string.IsNullOrEmpty(lcaUrl))
            { 
                // The mode is taken from the primary viewer, so a primary viewer must already
                // exist. The window opens as a secondary one only when that mode is Dropbox;
                // otherwise it replaces the primary.
                OpenLCAContent(lcaUrl, _lcaContentViewer.Mode , width , height);
            }
        }

        /// <summary>
        /// Closes the secondary viewer, shows the hidden primary again, and then runs the given
        /// script in the primary's browser.
        /// </summary>
        public void CloseSecondaryDeliveryPopUpfromLCA(string jsScriptString)
        {
            try
            {
                if (_secondaryLcaContentViewer != null)
                {
                    _secondaryLcaContentViewer.Close();
                }

                if (_lcaContentViewer != null)
                {
                    _lcaContentViewer.Show();

                    //execute script
                    if (!string.IsNullOrEmpty(jsScriptString))
                    { 
                        _lcaContentViewer.browserUrl.Document.InvokeScript("eval", new object[] { jsScriptString });
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Open in Work was called from LCA Document View, Provide work title or pass null. 
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="byteContent"></param>
        public void OpenInWordFromLca(string fileName, byte[] byteContent)
        {
            try
            {
                string docExt = ".docx";

                if (!String.IsNullOrWhiteSpace(fileName))
                {
                    // the name alone: the document stays in the temp folder
                    fileName = Path.GetTempPath() + Path.GetFileName(fileName) + docExt;
                }
                else
                {
                    // GetTempFileName creates an empty .tmp file and returns its name; the
                    // document is written under the same name with ".docx" in place of ".tmp".
                    fileName = Path.GetTempFileName().Replace(".tmp", docExt);
                }

                // Overwrites any file already at that path, and then opens it with the program
                // associated with ".docx".
                File.WriteAllBytes(fileName, byteContent);
                Process.Start(fileName);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }       
    }
}
