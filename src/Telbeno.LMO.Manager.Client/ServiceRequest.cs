using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.ExceptionHandler;
using Telbeno.Lmo.Helper;

namespace Telbeno.LMO.Manager.Client
{
    /// <summary>
    /// Calls the product's back-end service (setting LmoServiceUrl) with the user's sign-in
    /// </summary>
    internal static class ServiceRequest
    {
        /// <summary>
        /// Posts the form to the service and returns its answer
        /// </summary>
        /// <exception cref="TelbenoAuthenticationException">the user is not signed in</exception>
        /// <exception cref="ServerException">the service failed on its side</exception>
        /// <exception cref="TelbenoServiceException">the service could not be reached or refused the request</exception>
        internal static string Post(string path, NameValueCollection form)
        {
            string[] tokens = CommonFunctions.GetTokens(CommonFunctions.GetRememberCookie(CookieHelper.GetUriCookieContainer(
                new Uri(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CookieDomainUrl")))));
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers.Add("X-LN-Request", tokens[0]);
                client.Headers.Add("X-LN-Application", tokens[1]);
                client.Headers.Add("X-LN-Session", tokens[2]);
                try
                {
                    byte[] answer = client.UploadValues(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LmoServiceUrl") + path, form);
                    return Encoding.UTF8.GetString(answer);
                }
                catch (WebException ex)
                {
                    var response = ex.Response as HttpWebResponse;
                    if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        throw new TelbenoAuthenticationException();
                    }
                    if (response != null && (int)response.StatusCode >= 500)
                    {
                        throw new ServerException("The service failed to answer " + path, ex);
                    }
                    throw new TelbenoServiceException("The service failed to answer " + path, ex);
                }
            }
        }
    }
}
