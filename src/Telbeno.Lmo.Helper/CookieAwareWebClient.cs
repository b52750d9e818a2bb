using System;
using System.Net;

namespace Telbeno.Lmo.Helper
{
    /// <summary>
    /// A web client that sends the cookies the research service set for the user (its sign-in among them)
    /// </summary>
    public class CookieAwareWebClient : WebClient
    {
        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            HttpWebRequest httpRequest = request as HttpWebRequest;
            if (httpRequest != null)
            {
                httpRequest.CookieContainer = CookieHelper.GetUriCookieContainer(address);
            }
            return request;
        }
    }
}
