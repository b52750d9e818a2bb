using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Helper;
using Telbeno.Lmo.Logger;

namespace Telbeno.Lmo.Preferences
{
    /// <summary>
    /// Keeps the user signed in to the research service before the pane calls it
    /// </summary>
    public class PreferencesDialogHelper
    {
        private static readonly PreferencesDialogHelper _current = new PreferencesDialogHelper();

        public static PreferencesDialogHelper Current
        {
            get { return _current; }
        }

        /// <summary>
        /// Raised when another user signs in
        /// </summary>
        public event EventHandler<EventArgs> OnUserChanged;

        /// <summary>
        /// Checks the user's session with the research service and signs the user in when it has none.
        /// </summary>
        /// <param name="showPreferences">whether the preferences are to be shown after signing in</param>
        /// <returns>whether the user is signed in</returns>
        public bool ExecuteValidateAndOpenForms(bool showPreferences)
        {
            try
            {
                Uri domain = new Uri(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CookieDomainUrl"));
                string[] tokens = CommonFunctions.GetTokens(CommonFunctions.GetRememberCookie(CookieHelper.GetUriCookieContainer(domain)));
                if (!string.IsNullOrEmpty(tokens[2]) && IsSessionValid(tokens))
                {
                    return true;
                }
                string signIn = SignIn(Environment.UserName);
                CookieHelper.SetCookie(domain, CommonFunctions.RememberCookieName, Uri.EscapeDataString(signIn));
                if (CommonFunctions.GetTokens(signIn)[3] != tokens[3] && OnUserChanged != null)
                {
                    OnUserChanged(this, EventArgs.Empty);
                }
                return true;
            }
            catch (WebException ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        private static string ServiceUrl
        {
            get { return TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LmoServiceUrl"); }
        }

        private static bool IsSessionValid(string[] tokens)
        {
            using (var client = new WebClient())
            {
                client.Headers.Add("X-LN-Session", tokens[2]);
                try
                {
                    client.DownloadString(ServiceUrl + "session");
                    return true;
                }
                catch (WebException ex)
                {
                    var response = ex.Response as HttpWebResponse;
                    if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        return false;
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// Signs the user in; the answer is the sign-in cookie's value
        /// </summary>
        private static string SignIn(string userName)
        {
            using (var client = new WebClient())
            {
                byte[] answer = client.UploadValues(ServiceUrl + "signin", new NameValueCollection { { "user", userName } });
                return Encoding.UTF8.GetString(answer);
            }
        }
    }
}
