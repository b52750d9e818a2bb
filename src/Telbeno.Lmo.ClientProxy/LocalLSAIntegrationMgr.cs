using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace Telbeno.Lmo.ClientProxy
{
    /// <summary>
    /// Client of the firm's local search service (the preference LsaFappUrl)
    /// </summary>
    public static class LocalLSAIntegrationMgr
    {
        /// <summary>
        /// The firm's documents found for the query: a page of itemsPerPage from startNumber (from 1),
        /// sorted ("field:a" or "field:d") and narrowed by the filters
        /// </summary>
        public static LocalLSASearchDocumentResponse GetLocalLSASearchResult(string query, int startNumber, int itemsPerPage, string sortBy, IEnumerable<AndPostFilters> filters)
        {
            var parameters = new Dictionary<string, string>
            {
                { "q", query ?? string.Empty },
                { "start", startNumber.ToString() },
                { "count", itemsPerPage.ToString() },
                { "sort", sortBy ?? string.Empty },
                // each field filtered with its values as alternatives: "field:value|value;field:value"
                { "filters", string.Join(";", (filters ?? Enumerable.Empty<AndPostFilters>()).Where(f => f.FilterDetailList != null && f.FilterDetailList.Count > 0)
                    .Select(f => f.FilterTitleValue + ":" + string.Join("|", f.FilterDetailList.Select(d => d.FilterDetailValue)))) }
            };
            return new JavaScriptSerializer().Deserialize<LocalLSASearchDocumentResponse>(Get("search", parameters));
        }

        /// <summary>
        /// The citations of each document
        /// </summary>
        public static LocalLSACiteScorecardList GetLocalLsaCitationScorecard(Collection<string> docIds)
        {
            string answer = Get("scorecard", new Dictionary<string, string> { { "docids", string.Join(";", docIds) } });
            return new JavaScriptSerializer().Deserialize<LocalLSACiteScorecardList>(answer);
        }

        /// <summary>
        /// The state of the local search (a name of LSAState)
        /// </summary>
        public static string GetLocalLsaState()
        {
            return Get("state", new Dictionary<string, string>()).Trim();
        }

        private static string Get(string path, Dictionary<string, string> parameters)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                foreach (var parameter in parameters)
                {
                    client.QueryString.Add(parameter.Key, parameter.Value);
                }
                return client.DownloadString(Helper.Preferences.Current.LsaFappUrl + path);
            }
        }
    }
}
