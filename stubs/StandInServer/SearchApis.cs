// Stand-in for the Bing Web Search API (v7) and the Google Custom Search API (v1),
// searching the documents of Data/StandInData.xml.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace Telbeno.Lmo.Stubs
{
    public sealed class SearchApis
    {
        public const string BingPath = "/bing/v7.0/search";
        public const string GooglePath = "/customsearch/v1";

        private readonly StandInData m_data;

        public SearchApis(StandInData data)
        {
            m_data = data;
        }

        public void Register(IDictionary<string, Func<HttpListenerRequest, Answer>> routes)
        {
            routes[BingPath] = Bing;
            routes[GooglePath] = Google;
        }

        private Answer Bing(HttpListenerRequest request)
        {
            if (request.Headers["Ocp-Apim-Subscription-Key"] != m_data.Key("Bing"))
            {
                return Answer.Error(401, "Access denied due to invalid subscription key.");
            }
            string query = request.QueryString["q"];
            if (string.IsNullOrWhiteSpace(query))
            {
                // Bing reports a missing q as an ErrorResponse with an errors array, not in this
                // error object with code and message.
                return Answer.Error(400, "Parameter q is missing.");
            }
            List<XElement> found = m_data.Search(query);
            int offset = Math.Max(0, StandInData.Number(request.QueryString["offset"], 0));
            // Here count has no upper limit, while Bing caps it at 50.
            int count = Math.Max(1, StandInData.Number(request.QueryString["count"], 10));
            var value = found.Skip(offset).Take(count).Select(d => new Dictionary<string, object>
            {
                { "id", (string)d.Attribute("Id") },
                { "name", (string)d.Attribute("Title") },
                { "url", (string)d.Attribute("Url") },
                { "displayUrl", new Uri((string)d.Attribute("Url")).Host + new Uri((string)d.Attribute("Url")).AbsolutePath },
                { "snippet", StandInData.Snippet(d, query) }
            }).ToList();
            var answer = new Dictionary<string, object> { { "_type", "SearchResponse" } };
            if (found.Count > 0)
            {
                answer["webPages"] = new Dictionary<string, object>
                {
                    { "webSearchUrl", BackEnd.Server(request) + BingPath + "?q=" + Uri.EscapeDataString(query) },
                    { "totalEstimatedMatches", found.Count },
                    { "value", value }
                };
            }
            return Answer.Json(answer);
        }

        private Answer Google(HttpListenerRequest request)
        {
            if (request.QueryString["key"] != m_data.Key("Google"))
            {
                return Answer.Error(400, "API key not valid. Please pass a valid API key.");
            }
            if (request.QueryString["cx"] != m_data.Key("GoogleCx"))
            {
                return Answer.Error(400, "Request contains an invalid argument: cx.");
            }
            string query = request.QueryString["q"];
            if (string.IsNullOrWhiteSpace(query))
            {
                return Answer.Error(400, "Missing query q.");
            }
            List<XElement> found = m_data.Search(query);
            // Here start has no upper limit; Google rejects requests that reach past the hundredth
            // result.
            int start = Math.Max(1, StandInData.Number(request.QueryString["start"], 1));
            int num = Math.Min(10, Math.Max(1, StandInData.Number(request.QueryString["num"], 10)));
            var items = found.Skip(start - 1).Take(num).Select(d => new Dictionary<string, object>
            {
                { "kind", "customsearch#result" },
                { "title", (string)d.Attribute("Title") },
                { "link", (string)d.Attribute("Url") },
                { "displayLink", new Uri((string)d.Attribute("Url")).Host },
                { "snippet", StandInData.Snippet(d, query) }
            }).ToList();
            var page = new Dictionary<string, object>
            {
                { "title", "Custom Search - " + query },
                { "totalResults", found.Count },
                { "searchTerms", query },
                { "count", items.Count },
                { "startIndex", start },
                { "inputEncoding", "utf8" },
                { "outputEncoding", "utf8" },
                { "safe", "off" },
                { "cx", request.QueryString["cx"] }
            };
            var queries = new Dictionary<string, object> { { "request", new[] { page } } };
            var answer = new Dictionary<string, object> { { "kind", "customsearch#search" }, { "queries", queries } };
            if (items.Count > 0)
            {
                answer["items"] = items;
            }
            return Answer.Json(answer);
        }
    }
}
