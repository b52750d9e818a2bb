using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using Telbeno.Lmo.Logger;

namespace Telbeno.Lmo.Services
{
    /// <summary>
    /// Asks the research site's courier for a document of a pinned item, as the signed-in user
    /// </summary>
    public class ServiceClient
    {
        private static readonly ServiceClient _current = new ServiceClient();

        public static ServiceClient Current
        {
            get { return _current; }
        }

        /// <summary>
        /// Asks for the delivery of the document, with the note to put on it
        /// </summary>
        /// <returns>the courier's answer: a refreshURL element giving where to ask for the document; empty when it fails</returns>
        public string PostDeliveryUrl(string url, string notes)
        {
            return Call(url, client => Encoding.UTF8.GetString(client.UploadValues(url, new NameValueCollection { { "notes", notes ?? string.Empty } })));
        }

        /// <summary>
        /// Asks whether the delivered document is ready
        /// </summary>
        /// <returns>the courier's answer: a downloadURL element giving where to fetch the document; empty when it fails</returns>
        public string GetDownloadXml(string url)
        {
            return Call(url, client => client.DownloadString(url));
        }

        private static string Call(string url, Func<WebClient, string> call)
        {
            try
            {
                using (var client = new WebClient())
                {
                    client.Headers.Add("X-LN-Session", Helper.Preferences.Current.LNSessionId);
                    client.Headers.Add(HttpRequestHeader.Accept, "application/xml");
                    return call(client);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return string.Empty;
            }
        }
    }
}
