using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Forms;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Helper;
using Telbeno.Lmo.Logger;
using Telbeno.Lmo.Gadgets.Gadgets;
using System.Net;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// Interaction logic for LCAContentViewer.xaml
    /// </summary>
    public partial class LCAContentViewer
    {
        public string Mode { get; set; }

        /// <summary>
        /// Builds its own scripting object bound to this window's browser, so a raised LCAChanged
        /// closes this viewer.
        /// </summary>
        public LCAContentViewer()
        {
            this.InitializeComponent();
            BrowserControlScripting browserControlScripting = new BrowserControlScripting();
            browserControlScripting.BrowserControl = this.browserUrl;
            browserControlScripting.LCAChanged += this.CloseL;
            InitializeWebBrowserControl(browserControlScripting);
        }

        /// <summary>
        /// Creates the content viewer with the specified width and height.
        /// </summary>
        /// <param name="width">The width of the window</param>
        /// <param name="height">The height of the window</param>
        public LCAContentViewer(int width, int height)
        {
            InitializeComponent();
            this.Width = width;
            this.Height = height;
            BrowserControlScripting browserControlScripting = new BrowserControlScripting();
            browserControlScripting.BrowserControl = browserUrl;
            browserControlScripting.LCAChanged += this.CloseL;
            InitializeWebBrowserControl(browserControlScripting);
        }

        /// <summary>
        /// Creates a new LCAContentViewer and nstantiates its web browser control with the specified instance of BrowserControlScripting
        /// </summary>
        /// <param name="webBrowserScriptingObject">Instance of WebBrowserScripting class that defines object-scripting interactions to and from the web page</param>
        public LCAContentViewer(BrowserControlScripting webBrowserScriptingObject)
        {
            InitializeComponent();
            // A null scripting object is accepted: nothing is subscribed and the page gets no
            // scripting object.
            if (webBrowserScriptingObject != null) webBrowserScriptingObject.LCAChanged += this.CloseL;
            InitializeWebBrowserControl(webBrowserScriptingObject);
        }

        /// <summary>
        /// Creates a new LCAContentViewer, nstantiates its web browser control with the specified instance of BrowserControlScripting, and sets the specified width and height
        /// </summary>
        /// <param name="webBrowserScriptingObject">Instance of BrowserControlScripting class that defines object-scripting interactions to and from the web page</param>
        /// <param name="width">The width of the window</param>
        /// <param name="height">The height of the window</param>
        public LCAContentViewer(BrowserControlScripting webBrowserScriptingObject, int width, int height)
        {
            InitializeComponent();
            this.Width = width;
            this.Height = height;
            if (webBrowserScriptingObject != null) webBrowserScriptingObject.LCAChanged += this.CloseL;
            InitializeWebBrowserControl(webBrowserScriptingObject);
        }

        /// <summary>
        /// Initializes the BrowserControlObject's settings to the specified settings
        /// </summary>
        /// <param name="webBrowserScriptingObject">Instance of BrowserControlScripting class</param>
        private void InitializeWebBrowserControl(BrowserControlScripting webBrowserScriptingObject)
        {
            // Dropped files cannot navigate the control away, and the right-click menu is off.
            this.browserUrl.AllowWebBrowserDrop = false;
            this.browserUrl.IsWebBrowserContextMenuEnabled = false;
            this.browserUrl.ObjectForScripting = webBrowserScriptingObject;
        }

        /// <summary>
        /// Causes the content viewer to close
        /// </summary>
        /// <param name="sender">The object invoking the request to close the LCA Content Viewer</param>
        /// <param name="e">Additional event argument information that can be passed depending on the requester of the event</param>
        private void CloseL(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// To display the LCA Content Viewer window & navigate to the specified URL
        /// </summary>
        /// <param name="lcaURL">The URL to load</param>
        public void showLCAContentViewer(string lcaURL, string mode, string pageId, string data = null)
        {
            Mode = mode;
            string lcaDomain = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LCADomainUrl");
            // Script errors on loaded pages are kept from raising dialogs.
            browserUrl.ScriptErrorsSuppressed = true;
            browserUrl.ScrollBarsEnabled = true;
            // The token list must hold at least five entries; indexes 0, 1, 2 and 4 are read
            // below.
            var tokens = CommonFunctions.GetTokens(CommonFunctions.GetRememberCookie(CookieHelper.GetUriCookieContainer(new Uri(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CookieDomainUrl")))));

            WebHeaderCollection myWebHeaderCollection = new WebHeaderCollection {
                "Content-Type: application/x-www-form-urlencoded"
            };

            // Added to support LPA Cart
            if (Regex.IsMatch(lcaURL, "LPA/", RegexOptions.IgnoreCase))
            {
                // For any URL containing "LPA/" in any case, this fixed value in the request token
                // is replaced before it is sent.
                tokens[0] = tokens[0].Replace("1000516", "1000522");
            }

            myWebHeaderCollection.Add("X-LN-Request", tokens[0]);
            myWebHeaderCollection.Add("X-LN-Application", tokens[1]);
            myWebHeaderCollection.Add("X-LN-Session", tokens[2]);
            myWebHeaderCollection.Add("LmoVersion", tokens[4]);

            // Renders each header as "Name: value" followed by CRLF, the form Navigate expects for
            // extra headers.
            string strPostDataHeader = myWebHeaderCollection.ToString();
            // This comparison is case-sensitive, and this page is always requested without a body,
            // even when data is given.
            if (pageId == "Shepards")
            {
                browserUrl.Navigate(new Uri(lcaURL), "", null, strPostDataHeader);
	        }
            else if (!string.IsNullOrEmpty(lcaURL) && lcaURL.ToLower().Contains("getworkfolderpopup") || IsCourierMode(mode))
            {
                // Because && binds tighter than ||, courier modes take this branch whatever the
                // URL holds. A null data gives a request without a body; other text is sent as
                // ASCII.
                byte[] postData = data == null ? null : Encoding.ASCII.GetBytes(data);
                browserUrl.Navigate(new Uri(lcaURL), "", postData, strPostDataHeader);
            }
            else if (mode.Equals("Print Preview") || mode.Equals("Lcapopup"))
            {
                // These two modes must match exactly, case included, unlike the courier modes.
                OpenLCAUrl(lcaURL, strPostDataHeader);
            }
            else{
                // "&" assumes lcaURL already has a query. The whole page URL is then posted as the
                // body to the courier endpoint.
                lcaURL += "&lmoversion=" + tokens[4];
                var strCourierApi = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CourierApi");
                string strCourierApiUrl = lcaDomain + strCourierApi;
                var byteCourierPost = Encoding.ASCII.GetBytes(lcaURL);
                browserUrl.Navigate(new Uri(strCourierApiUrl), "", byteCourierPost, strPostDataHeader);
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                base.OnClosing(e);
                // Closing is always cancelled and the window hidden, so CloseL and the user only
                // hide it and the same instance can be shown again. The base call comes first so
                // Closing handlers still run.
                e.Cancel = true;
                Hide();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        public void GetPrintPreviewDoc(string strHtml)
        {
        }

        /// <summary>
        /// The mode must not be null. Matching ignores case, so "email" and "EMAIL" both count.
        /// </summary>
        private static bool IsCourierMode(string mode)
        {
            if (mode.Equals("Email", StringComparison.InvariantCultureIgnoreCase) ||
                mode.Equals("Download", StringComparison.InvariantCultureIgnoreCase) ||
                mode.Equals("Print", StringComparison.InvariantCultureIgnoreCase) ||
                mode.Equals("Courier", StringComparison.InvariantCultureIgnoreCase) ||
                mode.Equals("Dropbox", StringComparison.InvariantCultureIgnoreCase)
               )
                return true;

            return false;
        }

        private void OpenLCAUrl(string lcaUrl, string headers)
        {

            {
                // URLs of 2083 characters or more take the posting path.
                if (lcaUrl.Length < 2083)  
                    browserUrl.Navigate(lcaUrl, "_self", null, headers);
                else
                {
                    // too long for an address: the page is asked for with its query posted as a form
                    int query = lcaUrl.IndexOf('?');
                    // Example: "a/p?x=1&y=2" navigates to "a/p" and posts "x=1&y=2". Without '?',
                    // the full URL is used and the body is empty.
                    var byteCourierPost = Encoding.ASCII.GetBytes(query < 0 ? string.Empty : lcaUrl.Substring(query + 1));
                    browserUrl.Navigate(query < 0 ? lcaUrl : lcaUrl.Substring(0, query), "_self", byteCourierPost, "Content-Type: application/x-www-form-urlencoded\r\n" + headers);
                }
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left button is no longer down; that case is logged and
                // ignored.
                base.OnMouseLeftButtonDown(e);
                DragMove();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
    }
}
