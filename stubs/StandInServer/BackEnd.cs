// Stand-in for the product's back-end service: sign-in and sessions, the pages' data for a search, citations and their context, saved preferences, and the research site's courier.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Script.Serialization;
using System.Xml.Linq;

namespace Telbeno.Lmo.Stubs
{
    public sealed class BackEnd
    {
        public const string ServicePath = "/lmo/";

        private readonly StandInData m_data;

        // session id -> user
        private readonly ConcurrentDictionary<string, string> m_sessions = new ConcurrentDictionary<string, string>();

        // user -> saved preferences
        private readonly ConcurrentDictionary<string, string> m_preferences = new ConcurrentDictionary<string, string>();

        // delivery job id -> the ids of the documents asked to be delivered
        private readonly ConcurrentDictionary<string, List<string>> m_jobs = new ConcurrentDictionary<string, List<string>>();

        // delivery job id -> the note to put on top of its documents
        private readonly ConcurrentDictionary<string, string> m_notes = new ConcurrentDictionary<string, string>();

        public BackEnd(StandInData data)
        {
            m_data = data;
        }

        public void Register(IDictionary<string, Func<HttpListenerRequest, Answer>> routes)
        {
            routes[ServicePath + "signin"] = SignIn;
            routes[ServicePath + "session"] = Session;
            routes[ServicePath + "contextdata"] = SignedIn(ContextData);
            routes[ServicePath + "citations"] = SignedIn(Citations);
            routes[ServicePath + "citationcontext"] = SignedIn(CitationContext);
            routes[ServicePath + "citationobject"] = SignedIn(CitationObject);
            routes[ServicePath + "preferences"] = SignedIn(SavePreferences);
            routes["/lca/courier"] = SignedIn(Courier);
            routes["/lca/courier/shepards"] = SignedIn(Courier);
            routes["/lca/courier/workfolder"] = SignedIn(Courier);
            routes["/lca/courier/status"] = SignedIn(CourierStatus);
        }

        internal static string Form(HttpListenerRequest request, string name)
        {
            return Form(request)[name];
        }

        internal static System.Collections.Specialized.NameValueCollection Form(HttpListenerRequest request)
        {
            return HttpUtility.ParseQueryString(Body(request));
        }

        private static string Body(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// The stand-in server's address as the client sees it
        /// </summary>
        internal static string Server(HttpListenerRequest request)
        {
            return request.Url.GetLeftPart(UriPartial.Authority);
        }

        /// <summary>
        /// The research site's address as the client sees it
        /// </summary>
        internal static string Site(HttpListenerRequest request)
        {
            return Server(request) + "/lca";
        }

        private static Answer Xml(XElement root)
        {
            return new Answer { ContentType = "application/xml; charset=utf-8", Body = root.ToString() };
        }

        /// <summary>
        /// Answers only the requests of a signed-in user
        /// </summary>
        private Func<HttpListenerRequest, Answer> SignedIn(Func<HttpListenerRequest, Answer> route)
        {
            return request => User(request) == null ? Answer.Error(401, "Sign in first.") : route(request);
        }

        private static readonly XNamespace _atom = "http://www.w3.org/2005/Atom";
        private static readonly XNamespace _data = "urn:telbeno:atom";

        /// <summary>
        /// The address of the cited document on the research site; it opens in a tab titled after the case
        /// </summary>
        private static string DocumentUrl(string site, XElement citation)
        {
            return site + "/getcontentview?docfullpath=" + Uri.EscapeDataString(DocumentPath(citation)) + "&doctitle=" + Uri.EscapeDataString((string)citation.Attribute("CaseName"));
        }

        /// <summary>
        /// The cited document's full path, as the service of this adaptation (USA) names it: the site's content type
        /// (legislation under statutes-legislation) and the document's urn
        /// </summary>
        private static string DocumentPath(XElement citation)
        {
            string kind = (string)citation.Attribute("Kind");
            return "/shared/document/" + (kind == "legislation" ? "statutes-legislation" : kind) + "/urn:contentItem:" + (string)citation.Attribute("DocumentId");
        }

        /// <summary>
        /// An Atom entry for each document asked for ("id;id|chapter;..." or "GetChapterComment,id"):
        /// the passage of the document about the query's words, and the document's citation data
        /// </summary>
        private Answer CitationContext(HttpListenerRequest request)
        {
            string ids = request.QueryString["ids"] ?? string.Empty;
            if (ids.StartsWith("GetChapterComment,", StringComparison.OrdinalIgnoreCase))
            {
                ids = ids.Substring("GetChapterComment,".Length);
            }
            var feed = new XElement(_atom + "feed", new XAttribute(XNamespace.Xmlns + "atom", _atom), new XAttribute(XNamespace.Xmlns + "lnatom", _data));
            foreach (string id in ids.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(i => i.Split('|')[0].Trim()))
            {
                string documentId = id.Substring(id.LastIndexOf(':') + 1);
                XElement document = m_data.Documents.FirstOrDefault(d => (string)d.Attribute("Id") == documentId);
                if (document == null)
                {
                    continue;
                }
                XElement citation = m_data.Citations.FirstOrDefault(c => (string)c.Attribute("DocumentId") == documentId);
                feed.Add(new XElement(_atom + "entry",
                    new XElement(_atom + "id", id),
                    new XElement(_atom + "title", (string)document.Attribute("Title")),
                    new XElement(_atom + "summary", StandInData.Snippet(document, citation == null ? string.Empty : (string)citation.Attribute("CaseName"))),
                    citation == null ? null : new XElement(_data + "document",
                        new XAttribute("citation", (string)citation.Attribute("Text")),
                        new XAttribute("casename", (string)citation.Attribute("CaseName")),
                        new XAttribute("court", (string)citation.Attribute("Court")))));
            }
            feed.Add(new XElement(_data + "filters"));
            return new Answer { ContentType = "application/atom+xml; charset=utf-8", Body = feed.ToString() };
        }

        private Answer SavePreferences(HttpListenerRequest request)
        {
            string preferences = Form(request, "preferences");
            XDocument.Parse(preferences);
            m_preferences[User(request)] = preferences;
            return new Answer { ContentType = "text/plain", Body = "saved" };
        }

        /// <summary>
        /// The courier: a POST naming documents to deliver (in its address or any of its fields) makes a job and answers its id,
        /// or, asked for XML, the address where to ask for the job (a note posted goes on top of the documents);
        /// a GET with the job id answers the delivered documents. A browser (the pane's delivery window) gets the delivery page.
        /// </summary>
        private Answer Courier(HttpListenerRequest request)
        {
            string posted = request.HttpMethod == "POST" ? Body(request) : string.Empty;
            if (request.AcceptTypes != null && !request.AcceptTypes.Contains("application/xml"))
            {
                return DeliveryPage(request, request.Url.AbsolutePath + request.Url.Query + "&" + posted);
            }
            if (request.HttpMethod == "POST")
            {
                var ids = Named(request.Url.Query + "&" + posted);
                if (ids.Count == 0)
                {
                    return Answer.Error(400, "Nothing to deliver.");
                }
                string newJob = "job-" + Guid.NewGuid().ToString("N").Substring(0, 12);
                m_jobs[newJob] = ids;
                m_notes[newJob] = HttpUtility.ParseQueryString(posted)["notes"] ?? string.Empty;
                return request.AcceptTypes != null
                    ? Xml(new XElement("refreshURL", Site(request) + "/courier/status?jobid=" + newJob))
                    : new Answer { ContentType = "text/plain", Body = newJob };
            }
            List<string> asked;
            string job = request.QueryString["jobid"] ?? string.Empty;
            if (!m_jobs.TryGetValue(job, out asked))
            {
                // a document's own delivery address names its documents in the path (courier;docs=...&mode=...)
                asked = Named(request.Url.AbsolutePath);
                if (asked.Count == 0)
                {
                    return Answer.Error(404, "No such job.");
                }
                job = asked[0];
            }
            string note;
            var html = new System.Text.StringBuilder("<html><body>");
            if (m_notes.TryGetValue(job, out note) && note.Length > 0)
            {
                html.AppendFormat("<p>Note: {0}</p><hr/>", HttpUtility.HtmlEncode(note));
            }
            foreach (string id in asked)
            {
                XElement document = m_data.Documents.FirstOrDefault(d => (string)d.Attribute("Id") == id);
                if (document != null)
                {
                    html.AppendFormat("<h1>{0}</h1><p>{1}</p>", HttpUtility.HtmlEncode((string)document.Attribute("Title")), HttpUtility.HtmlEncode((string)document.Attribute("Text")));
                }
            }
            return new Answer { ContentType = "text/html; charset=utf-8", Body = html.Append("</body></html>").ToString(), FileName = job + ".htm" };
        }

        /// <summary>
        /// The site's delivery page for the documents and the mode asked for: it hands them to the pane (window.external),
        /// which asks the courier for the job and delivers it
        /// </summary>
        private Answer DeliveryPage(HttpListenerRequest request, string asked)
        {
            List<string> ids = Named(asked);
            if (ids.Count == 0)
            {
                return Answer.Error(400, "Nothing to deliver.");
            }
            string mode = Regex.Match(HttpUtility.UrlDecode(asked), @"\bmode=(\w+)").Groups[1].Value;
            string job = new JavaScriptSerializer().Serialize(new Dictionary<string, string> { { "mode", mode }, { "docs", string.Join(";", ids) } });
            string courier = Server(request) + request.Url.AbsolutePath.Split(';', '&')[0];
            var titles = m_data.Documents.Where(d => ids.Contains((string)d.Attribute("Id"))).Select(d => (string)d.Attribute("Title"));
            return ResearchSite.Html("Delivery", string.Empty, "<p>" + mode + ": " + HttpUtility.HtmlEncode(string.Join("; ", titles)) + "</p><script>window.external.GetJobIdfromLCA('"
                + HttpUtility.JavaScriptStringEncode(courier) + "', '" + HttpUtility.JavaScriptStringEncode(job) + "');</script>");
        }

        /// <summary>
        /// The documents a delivery names
        /// </summary>
        private List<string> Named(string text)
        {
            string named = HttpUtility.UrlDecode(text);
            return m_data.Documents.Select(d => (string)d.Attribute("Id")).Where(id => Regex.IsMatch(named, @"\b" + Regex.Escape(id) + @"\b")).ToList();
        }

        /// <summary>
        /// Where to fetch the documents of a delivery job: named after its first document
        /// </summary>
        private Answer CourierStatus(HttpListenerRequest request)
        {
            List<string> asked;
            string job = request.QueryString["jobid"] ?? string.Empty;
            if (!m_jobs.TryGetValue(job, out asked))
            {
                return Answer.Error(404, "No such job.");
            }
            string title = (string)m_data.Documents.First(d => (string)d.Attribute("Id") == asked[0]).Attribute("Title");
            return Xml(new XElement("downloadURL", Site(request) + "/courier?jobid=" + job + "&fileName=" + Uri.EscapeDataString(title)));
        }

        /// <summary>
        /// The address of the document that a citation names
        /// </summary>
        private Answer CitationObject(HttpListenerRequest request)
        {
            var form = Form(request);
            XElement citation = m_data.Citations.FirstOrDefault(c =>
                (string)c.Attribute("DocumentId") == form["documentId"] || (string)c.Attribute("Text") == form["citation"]);
            return citation == null
                ? Answer.Error(404, "No such citation.")
                : new Answer { ContentType = "text/plain", Body = DocumentUrl(Site(request), citation) };
        }

        /// <summary>
        /// The values of the page's placeholders for the search
        /// </summary>
        private Answer ContextData(HttpListenerRequest request)
        {
            var form = Form(request);
            string pageId = form["pageId"];
            if (string.IsNullOrEmpty(pageId))
            {
                return Answer.Error(400, "No page.");
            }
            XElement page = m_data.Root.Element("Pages").Elements("Page").FirstOrDefault(p =>
                (string)p.Attribute("Id") == pageId || ((string)p.Attribute("For") ?? string.Empty).Split(';').Contains(pageId));
            if (page != null)
            {
                pageId = (string)page.Attribute("Id");
            }
            var root = new XElement("ContextData", new XAttribute("Page", pageId));
            if (page != null)
            {
                // the operation asked for (e.g. LpaFormsSearch), or the criteria of a precedent search (nvp=%name%;value~...)
                string additional = form["additionalParameters"] ?? string.Empty;
                Func<XElement, string> url = e => ((string)e.Attribute("Url"))
                    .Replace("{site}", Site(request))
                    .Replace("{q}", Uri.EscapeDataString(form["searchText"] ?? string.Empty))
                    .Replace("{jurisdiction}", Uri.EscapeDataString(form["jurisdictionId"] ?? string.Empty))
                    .Replace("{criteria}", Criteria(additional));
                // a placeholder's value for the operation asked for, else its value for any operation
                var data = page.Elements().Where(e => e.Attribute("Id") != null).GroupBy(e => (string)e.Attribute("Id"))
                    .Select(g => g.FirstOrDefault(e => (string)e.Attribute("Operation") == additional) ?? g.FirstOrDefault(e => e.Attribute("Operation") == null))
                    .Where(e => e != null);
                root.Add(new XElement("Data", new XAttribute("Page", pageId),
                    data.Select(e => new XElement(e.Name, new XAttribute("Id", (string)e.Attribute("Id")), url(e)))));
            }
            return Xml(root);
        }

        /// <summary>
        /// The criteria of a precedent search as the query of the site's search: &amp;name=value for each %name%;value of its nvp
        /// </summary>
        private static string Criteria(string additional)
        {
            string pairs = additional.StartsWith("nvp=", StringComparison.Ordinal) ? HttpUtility.ParseQueryString(additional)["nvp"] : null;
            if (string.IsNullOrEmpty(pairs))
            {
                return string.Empty;
            }
            return string.Concat(pairs.Split('~').Select(pair => pair.Split(new[] { ';' }, 2)).Where(pair => pair.Length == 2 && pair[0].Trim('%').Length > 0)
                .Select(pair => "&" + pair[0].Trim('%').ToLowerInvariant() + "=" + Uri.EscapeDataString(HttpUtility.UrlDecode(pair[1]))));
        }

        /// <summary>
        /// The citations found in the document's text, in the order they stand, with their signals and addresses
        /// </summary>
        private Answer Citations(HttpListenerRequest request)
        {
            var form = Form(request);
            string text = form["document"] ?? string.Empty;
            string site = Site(request);
            var found = m_data.Citations
                .SelectMany(c => Regex.Matches(text, Regex.Escape((string)c.Attribute("Text"))).Cast<Match>().Select(m => new { c, m }))
                .OrderBy(x => x.m.Index)
                .Select((x, i) => new XElement("Citation",
                    new XAttribute("Start", i + 1),
                    new XAttribute("Display", (string)x.c.Attribute("CaseName") + ", " + (string)x.c.Attribute("Text")),
                    new XAttribute("CaseNameForDelivery", (string)x.c.Attribute("CaseName")),
                    new XAttribute("DocumentId", (string)x.c.Attribute("DocumentId")),
                    new XAttribute("ContentComponentId", "cc-" + (string)x.c.Attribute("DocumentId")),
                    new XAttribute("ShepardId", "shep-" + (string)x.c.Attribute("DocumentId")),
                    new XAttribute("Signal", (string)x.c.Attribute("Signal")),
                    new XAttribute("HrefMulti", DocumentPath(x.c)),
                    new XAttribute("CiteUrl", DocumentUrl(site, x.c)),
                    new XAttribute("ShepardReportUrl", ResearchSite.ReportUrl(request, (string)x.c.Attribute("DocumentId"), (string)x.c.Attribute("CaseName"))),
                    new XAttribute("Offset", x.m.Index),
                    new XAttribute("Length", x.m.Length),
                    new XAttribute("Story", 1)));
            return Xml(new XElement("Citations", new XAttribute("Operation", form["operation"] ?? string.Empty), found));
        }

        /// <summary>
        /// The user of the request's session (in its header or its sign-in cookie), or null when it has none
        /// </summary>
        internal string User(HttpListenerRequest request)
        {
            string user;
            Cookie remember = request.Cookies["LNRememberMe"];
            string session = request.Headers["X-LN-Session"] ?? (remember == null ? null : Uri.UnescapeDataString(remember.Value).Split('|').ElementAtOrDefault(2));
            return session != null && m_sessions.TryGetValue(session, out user) ? user : null;
        }

        /// <summary>
        /// Any user signs in; the answer is the sign-in cookie: request|application|session|user|version
        /// </summary>
        private Answer SignIn(HttpListenerRequest request)
        {
            if (request.HttpMethod != "POST")
            {
                return Answer.Error(405, "Sign in with POST.");
            }
            string user = Form(request, "user");
            if (string.IsNullOrWhiteSpace(user))
            {
                return Answer.Error(400, "No user.");
            }
            string session = Guid.NewGuid().ToString("N");
            m_sessions[session] = user;
            return new Answer { ContentType = "text/plain", Body = string.Join("|", "1000516", "LMO", session, user, m_data.Key("Version")) };
        }

        private Answer Session(HttpListenerRequest request)
        {
            string user = User(request);
            return user == null ? Answer.Error(401, "No session.") : new Answer { ContentType = "text/plain", Body = user };
        }
    }
}
