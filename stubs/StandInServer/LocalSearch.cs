// Stand-in for the firm's local search service: a search over the firm's documents of Data/StandInData.xml,
// with sorting, paging and filters, the documents themselves, the citations of each document counted by kind,
// and the state of the service.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Telbeno.Lmo.Stubs
{
    public sealed class LocalSearch
    {
        public const string ServicePath = "/lsa/";

        private static readonly string[] _fields = { "client", "matter", "type", "author" };

        private readonly StandInData m_data;

        public LocalSearch(StandInData data)
        {
            m_data = data;
        }

        public void Register(IDictionary<string, Func<HttpListenerRequest, Answer>> routes)
        {
            routes[ServicePath + "search"] = Search;
            routes[ServicePath + "scorecard"] = Scorecard;
            routes[ServicePath + "state"] = request => new Answer { ContentType = "text/plain", Body = (string)m_data.Root.Element("FirmDocuments").Attribute("State") };
            routes[ServicePath + "document"] = Document;
        }

        private IEnumerable<XElement> Documents
        {
            get { return m_data.Root.Element("FirmDocuments").Elements("FirmDocument"); }
        }

        private static string Field(XElement document, string field)
        {
            return (string)document.Attribute(char.ToUpperInvariant(field[0]) + field.Substring(1)) ?? string.Empty;
        }

        /// <summary>
        /// Whether the document answers the query: "field:value" for a field, else every word in its title or text
        /// </summary>
        private static bool Matches(XElement document, string query)
        {
            Match field = Regex.Match(query, @"^(client|matter|type|author):(.+)$", RegexOptions.IgnoreCase);
            if (field.Success)
            {
                return string.Equals(Field(document, field.Groups[1].Value.ToLowerInvariant()), field.Groups[2].Value.Trim(), StringComparison.OrdinalIgnoreCase);
            }
            var own = new HashSet<string>(StandInData.Words((string)document.Attribute("Title") + " " + (string)document.Attribute("Text")));
            string[] words = StandInData.Words(query);
            return words.Length > 0 && words.All(own.Contains);
        }

        private Answer Search(HttpListenerRequest request)
        {
            string query = request.QueryString["q"] ?? string.Empty;
            if (query.Trim().Length == 0)
            {
                return Answer.Error(400, "No query.");
            }
            int start = Math.Max(1, StandInData.Number(request.QueryString["start"], 1));
            int count = Math.Max(1, StandInData.Number(request.QueryString["count"], 10));
            List<XElement> found = Documents.Where(d => Matches(d, query)).ToList();
            // every field filtered must match, with any of its values ("field:value|value;field:value")
            foreach (string filter in (request.QueryString["filters"] ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = filter.Split(new[] { ':' }, 2);
                found = found.Where(d => parts.Length == 2 && parts[1].Split('|').Contains(Field(d, parts[0]), StringComparer.OrdinalIgnoreCase)).ToList();
            }
            string[] sort = (request.QueryString["sort"] ?? "relevance:d").Split(':');
            if (sort[0] == "date" || sort[0] == "title")
            {
                found = (sort.Length > 1 && sort[1] == "a" ? found.OrderBy(d => Field(d, sort[0])) : found.OrderByDescending(d => Field(d, sort[0]))).ToList();
            }
            var rows = found.Skip(start - 1).Take(count).Select((d, i) => new
            {
                props = new
                {
                    num = start + i,
                    title = new
                    {
                        titletext = (string)d.Attribute("Title"),
                        docid = (string)d.Attribute("Id"),
                        vinaurl = BackEnd.Server(request) + ServicePath + "document?id=" + (string)d.Attribute("Id"),
                        htmlurl = BackEnd.Server(request) + ServicePath + "document?format=html&id=" + (string)d.Attribute("Id")
                    },
                    teaser = StandInData.Snippet(d, query),
                    client = Field(d, "client"),
                    matter = Field(d, "matter"),
                    type = Field(d, "type"),
                    author = Field(d, "author"),
                    date = Field(d, "date"),
                    clientQuery = "client:" + Field(d, "client"),
                    matterQuery = "matter:" + Field(d, "matter"),
                    typeQuery = "type:" + Field(d, "type"),
                    authorQuery = "author:" + Field(d, "author")
                }
            }).ToList();
            int page = (start - 1) / count + 1;
            int pages = Math.Max(1, (found.Count + count - 1) / count);
            var pagination = new
            {
                props = new
                {
                    display = found.Count == 0 ? "0 of 0" : start + " - " + (start + rows.Count - 1) + " of " + found.Count,
                    currentpage = page,
                    prevenabled = page > 1,
                    nextenabled = page < pages,
                    pages = Enumerable.Range(Math.Max(1, page - 2), Math.Min(pages, page + 2) - Math.Max(1, page - 2) + 1).ToList()
                }
            };
            var pods = _fields.Select(f => new
            {
                props = new { title = char.ToUpperInvariant(f[0]) + f.Substring(1), value = f },
                collections = new { poditems = found.Select(d => Field(d, f)).Distinct().OrderBy(v => v).Select(v => new { props = new { display = v, value = v } }).ToList() }
            }).ToList();
            return Answer.Json(new
            {
                props = new { resultcount = found.Count, searchterms = query },
                collections = new
                {
                    results = new { collections = new { rows, pagination = new[] { pagination } } },
                    postfilters = new { collections = new { pods } }
                }
            });
        }

        /// <summary>
        /// A firm document, as text or as HTML (format=html)
        /// </summary>
        private Answer Document(HttpListenerRequest request)
        {
            XElement document = Documents.FirstOrDefault(d => (string)d.Attribute("Id") == request.QueryString["id"]);
            if (document == null)
            {
                return Answer.Error(404, "No such document.");
            }
            string title = (string)document.Attribute("Title");
            string text = (string)document.Attribute("Text");
            return request.QueryString["format"] == "html"
                ? ResearchSite.Html(title, string.Empty, "<h1>" + System.Web.HttpUtility.HtmlEncode(title) + "</h1><p>" + System.Web.HttpUtility.HtmlEncode(text) + "</p>")
                : new Answer { ContentType = "text/plain; charset=utf-8", Body = title + "\r\n\r\n" + text };
        }

        /// <summary>
        /// The citations in each document's text, counted by kind
        /// </summary>
        private Answer Scorecard(HttpListenerRequest request)
        {
            var ids = (request.QueryString["docids"] ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            var list = Documents.Where(d => ids.Contains((string)d.Attribute("Id"))).Select(d =>
            {
                string text = (string)d.Attribute("Text");
                var cited = m_data.CitedIn(text);
                return new
                {
                    DocId = (string)d.Attribute("Id"),
                    CitationTotalCount = cited.Count,
                    CitationsList = cited.GroupBy(c => (string)c.Attribute("Kind")).Select(g => new
                    {
                        DocId = (string)d.Attribute("Id"),
                        Name = g.Key,
                        CitationCount = g.Count(),
                        LsaCitationList = g.Select(c => (string)c.Attribute("Text")).ToList()
                    }).ToList()
                };
            }).ToList();
            return Answer.Json(new { CiteScoreList = list });
        }
    }
}
