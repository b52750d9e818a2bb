using System.Net;
using System.Text;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.ExceptionHandler;

namespace Telbeno.Lmo.ClientProxy
{
    /// <summary>
    /// Client of the research service's document retrieval: the context of cited documents, as an Atom feed
    /// </summary>
    public class ERRDServiceClient
    {
        /// <summary>
        /// The Atom feed with an entry for each document: ids separated by ';' (each id may carry '|' and its chapter),
        /// or "GetChapterComment,&lt;id&gt;" for the data of one document
        /// </summary>
        public string GetCitationContext(string ids)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers.Add("X-LN-Session", Helper.Preferences.Current.LNSessionId);
                client.QueryString.Add("ids", ids ?? string.Empty);
                try
                {
                    return client.DownloadString(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LmoServiceUrl") + "citationcontext");
                }
                catch (WebException ex)
                {
                    var response = ex.Response as HttpWebResponse;
                    if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        throw new TelbenoAuthenticationException();
                    }
                    throw new TelbenoServiceException("The citation context could not be read", ex);
                }
            }
        }
    }
}
