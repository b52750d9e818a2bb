// Stand-in for the research web site (setting LCADomainUrl): search results, documents with the meta data the
// browser gadgets read, their tables of contents, about and legal analytics pages, Shepard's reports, the user's
// work folders, and the practical guidance modules, topics and landing pages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Xml.Linq;

namespace Telbeno.Lmo.Stubs
{
    public sealed class ResearchSite
    {
        public const string SitePath = "/lca/";

        private readonly StandInData m_data;

        public ResearchSite(StandInData data)
        {
            m_data = data;
        }

        public void Register(IDictionary<string, Func<HttpListenerRequest, Answer>> routes)
        {
            routes[SitePath + "search"] = Search;
            routes[SitePath + "document"] = OfDocument(Document);
            routes[SitePath + "getcontentview"] = OfDocument(Document);
            routes[SitePath + "shepards"] = Shepards;
            routes[BackEnd.ServicePath + "Shepards/GetShepardReport"] = Shepards;
            routes[SitePath + "gettableofcontents"] = OfDocument(TableOfContents);
            routes[SitePath + "aboutthisdocument"] = OfDocument(AboutThisDocument);
            routes[SitePath + "legalanalytics"] = OfDocument(LegalAnalytics);
            routes[SitePath + "workfolders"] = WorkFolders;
            routes[SitePath + "lpa/ModuleInfo"] = ModuleInfo;
            routes[SitePath + "lpa/DefaultModuleId"] = DefaultModuleId;
            routes[SitePath + "lpa/TopicTreeView"] = TopicTreeView;
            routes[SitePath + "lpa/TopicsLandingPage"] = TopicsLandingPage;
        }

        internal static Answer Html(string title, string head, string body)
        {
            return new Answer
            {
                ContentType = "text/html; charset=utf-8",
                Body = "<html><head><title>" + HttpUtility.HtmlEncode(title) + "</title>" + head + "</head><body>" + body + "</body></html>"
            };
        }

        private static string Meta(string id, string content)
        {
            return "<meta id=\"" + id + "\" name=\"" + id + "\" content=\"" + HttpUtility.HtmlAttributeEncode(content) + "\" />\n";
        }

        /// <summary>
        /// The document asked for: by its id, its full path (ending in its urn), or a citation's text (that of a report or of the firm's documents)
        /// </summary>
        private string DocumentId(HttpListenerRequest request)
        {
            string id = request.QueryString["id"] ?? request.QueryString["docfullpath"] ?? request.QueryString["q"] ?? string.Empty;
            XElement citation = m_data.Citations.FirstOrDefault(c => id.Contains((string)c.Attribute("Text")));
            return citation != null ? (string)citation.Attribute("DocumentId") : id.Substring(id.LastIndexOf(':') + 1);
        }

        /// <summary>
        /// A page of the site about a document, which opens in a tab of its own titled after the document
        /// </summary>
        private static string PageUrl(string site, string page, string id, string title)
        {
            return site + page + "?id=" + id + "&doctitle=" + Uri.EscapeDataString(title);
        }

        /// <summary>
        /// The Shepard's report of a document: a page of the back-end service (Shepards/GetShepardReport), titled after the case
        /// </summary>
        internal static string ReportUrl(HttpListenerRequest request, string id, string title)
        {
            return PageUrl(BackEnd.Server(request) + BackEnd.ServicePath, "Shepards/GetShepardReport", id, title);
        }

        /// <summary>
        /// A link to the page of a document
        /// </summary>
        private static string DocumentLink(string site, XElement document, string text)
        {
            return "<a href=\"" + HttpUtility.HtmlAttributeEncode(PageUrl(site, "getcontentview", (string)document.Attribute("Id"), (string)document.Attribute("Title"))) + "\">" + HttpUtility.HtmlEncode(text) + "</a>";
        }

        /// <summary>
        /// A page about the document asked for; a document that is not there is answered 404
        /// </summary>
        private Func<HttpListenerRequest, Answer> OfDocument(Func<HttpListenerRequest, XElement, Answer> page)
        {
            return request =>
            {
                string id = DocumentId(request);
                XElement document = m_data.Documents.FirstOrDefault(d => (string)d.Attribute("Id") == id);
                return document == null ? Answer.Error(404, "No such document.") : page(request, document);
            };
        }

        private Answer Search(HttpListenerRequest request)
        {
            string query = request.QueryString["q"] ?? request.QueryString["searchstring"] ?? string.Empty;
            var found = m_data.Search(query);
            var body = new StringBuilder("<h3>" + found.Count + " results for " + HttpUtility.HtmlEncode(query) + "</h3><ol>");
            foreach (XElement document in found)
            {
                body.AppendFormat("<li>{0}<p>{1}</p></li>", DocumentLink(SitePath, document, (string)document.Attribute("Title")), HttpUtility.HtmlEncode(StandInData.Snippet(document, query)));
            }
            return Html("Search: " + query, string.Empty, body.Append("</ol>").ToString());
        }

        /// <summary>
        /// A document, with the meta data of its citation that the browser gadgets read, and the site's own delivery
        /// actions, which hand the job to the pane (window.external)
        /// </summary>
        private Answer Document(HttpListenerRequest request, XElement document)
        {
            string id = (string)document.Attribute("Id");
            string title = (string)document.Attribute("Title");
            XElement citation = m_data.Citations.FirstOrDefault(c => (string)c.Attribute("DocumentId") == id);
            string site = BackEnd.Site(request) + "/";
            string head = Meta("lmofulldocmeta", id)
                + Meta("titleId", title)
                + Meta("title", title)
                + Meta("publicUriId", site + "document?id=" + id)
                + Meta("permaUriId", site + "document?id=" + id)
                + Meta("deliveryUriId", site + "courier?docs=" + id)
                // the delivery address is the first pair of the query
                + Meta("deliveryuri", site + "deliveryoptions?" + site + "courier;docs=" + id + "&title=" + Uri.EscapeDataString(title))
                + Meta("tocUri", PageUrl(site, "gettableofcontents", id, title))
                + Meta("aboutthisdocumentUriId", site + "aboutthisdocument?id=" + id)
                + Meta("legalanalyticsUriId", site + "legalanalytics?id=" + id);
            if (citation != null)
            {
                head += Meta("citationId", (string)citation.Attribute("Text"))
                    + Meta("shepUriId", site + "shepards?id=" + id)
                    + Meta("shepUri", ReportUrl(request, id, (string)citation.Attribute("CaseName")))
                    + Meta("shepsignaltype", (string)citation.Attribute("Signal"));
            }
            string actions = "<script>function deliver(mode) { window.external.GetJobIdfromLCA('" + site + "courier', '{\"mode\":\"' + mode + '\",\"docs\":\"" + id + "\"}'); }</script>"
                + "<button onclick=\"deliver('Download')\">Download</button><button onclick=\"deliver('Email')\">Email</button><button onclick=\"deliver('Print')\">Print</button>";
            return Html(title, head, "<form data-pagename=\"FullDocView\">" + actions + "</form><h1>" + HttpUtility.HtmlEncode(title) + "</h1><p>" + HttpUtility.HtmlEncode((string)document.Attribute("Text")) + "</p>");
        }

        /// <summary>
        /// The Shepard's report of a document: the documents that cite it
        /// </summary>
        private Answer Shepards(HttpListenerRequest request)
        {
            string id = DocumentId(request);
            XElement citation = m_data.Citations.FirstOrDefault(c => (string)c.Attribute("DocumentId") == id);
            if (citation == null)
            {
                return Answer.Error(404, "No report for this document.");
            }
            string site = BackEnd.Site(request) + "/";
            var citing = m_data.Documents.Where(d => ((string)d.Attribute("Text")).Contains((string)citation.Attribute("Text")));
            var body = new StringBuilder("<form data-pagename=\"Shepards\"></form><h1>Shepard's&reg; report: " + HttpUtility.HtmlEncode((string)citation.Attribute("CaseName")) + "</h1><p>Signal " + (string)citation.Attribute("Signal") + "</p><ul>");
            foreach (XElement document in citing)
            {
                body.AppendFormat("<li>{0}</li>", DocumentLink(site, document, (string)document.Attribute("Title")));
            }
            string head = Meta("shepPageId", "shep")
                + Meta("title", (string)citation.Attribute("CaseName"))
                + Meta("deliveryuri", site + "courier/shepards;docs=" + id)
                + Meta("printpreviewuri", ReportUrl(request, id, (string)citation.Attribute("CaseName")));
            return Html("Shepard's report", head, body.Append("</ul>").ToString());
        }

        /// <summary>
        /// The table of contents of a document: a link to each of its sentences
        /// </summary>
        private Answer TableOfContents(HttpListenerRequest request, XElement document)
        {
            string site = BackEnd.Site(request) + "/";
            var body = new StringBuilder("<h3>" + HttpUtility.HtmlEncode((string)document.Attribute("Title")) + "</h3><ol>");
            foreach (string sentence in StandInData.Sentences((string)document.Attribute("Text")))
            {
                body.AppendFormat("<li>{0}</li>", DocumentLink(site, document, sentence));
            }
            return Html("Table of contents", string.Empty, body.Append("</ol>").ToString());
        }

        /// <summary>
        /// About a document: its title, the citation, court and kind of what it cites
        /// </summary>
        private Answer AboutThisDocument(HttpListenerRequest request, XElement document)
        {
            var body = new StringBuilder("<h3>" + HttpUtility.HtmlEncode((string)document.Attribute("Title")) + "</h3><ul>");
            foreach (XElement citation in m_data.CitedIn((string)document.Attribute("Text")))
            {
                body.AppendFormat("<li>{0}, {1} ({2}, {3})</li>", HttpUtility.HtmlEncode((string)citation.Attribute("CaseName")), HttpUtility.HtmlEncode((string)citation.Attribute("Text")),
                    HttpUtility.HtmlEncode((string)citation.Attribute("Court")), (string)citation.Attribute("Kind"));
            }
            return Html("About this document", string.Empty, body.Append("</ul>").ToString());
        }

        /// <summary>
        /// Legal analytics of a document: how many documents cite what it cites, by kind
        /// </summary>
        private Answer LegalAnalytics(HttpListenerRequest request, XElement document)
        {
            var cited = m_data.CitedIn((string)document.Attribute("Text"));
            var body = new StringBuilder("<h3>Legal analytics</h3><ul>");
            foreach (var kind in cited.GroupBy(c => (string)c.Attribute("Kind")))
            {
                int citing = m_data.Documents.Count(d => kind.Any(c => ((string)d.Attribute("Text")).Contains((string)c.Attribute("Text"))));
                body.AppendFormat("<li>{0}: {1} cited, in {2} documents</li>", kind.Key, kind.Count(), citing);
            }
            return Html("Legal analytics", string.Empty, body.Append("</ul>").ToString());
        }

        /// <summary>
        /// The user's work folders and the documents saved in each
        /// </summary>
        private Answer WorkFolders(HttpListenerRequest request)
        {
            string site = BackEnd.Site(request) + "/";
            var body = new StringBuilder("<h3>Work Folders</h3><ul>");
            foreach (XElement folder in m_data.Root.Element("WorkFolders").Elements("Folder"))
            {
                body.AppendFormat("<li>{0}<ul>", HttpUtility.HtmlEncode((string)folder.Attribute("Name")));
                foreach (XElement document in m_data.Documents.Where(d => ((string)folder.Attribute("Documents")).Split(';').Contains((string)d.Attribute("Id"))))
                {
                    body.AppendFormat("<li>{0}</li>", DocumentLink(site, document, (string)document.Attribute("Title")));
                }
                body.Append("</ul></li>");
            }
            return Html("Work Folders", string.Empty, body.Append("</ul>").ToString());
        }

        private IEnumerable<XElement> Modules
        {
            get { return m_data.Root.Element("Modules").Elements("Module"); }
        }

        private Answer ModuleInfo(HttpListenerRequest request)
        {
            return new Answer { Body = new JavaScriptSerializer().Serialize(Modules.ToDictionary(m => (string)m.Attribute("Id"), m => (string)m.Attribute("Name"))) };
        }

        private Answer DefaultModuleId(HttpListenerRequest request)
        {
            XElement module = Modules.FirstOrDefault(m => (string)m.Attribute("Default") == "true");
            return new Answer { ContentType = "text/plain", Body = module == null ? string.Empty : (string)module.Attribute("Id") };
        }

        private Answer TopicTreeView(HttpListenerRequest request)
        {
            XElement module = Modules.FirstOrDefault(m => (string)m.Attribute("Id") == request.QueryString["moduleid"]);
            if (module == null)
            {
                return Answer.Error(404, "No such module.");
            }
            var body = new StringBuilder("<h3>" + HttpUtility.HtmlEncode((string)module.Attribute("Name")) + "</h3><ul>");
            foreach (XElement topic in module.Elements("Topic"))
            {
                body.AppendFormat("<li>{0}<ul>", HttpUtility.HtmlEncode((string)topic.Attribute("Title")));
                foreach (XElement subTopic in topic.Elements("SubTopic"))
                {
                    body.AppendFormat("<li><a href=\"{0}lpa/TopicsLandingPage?topicId={1}&subtopicid={2}&moduleid={3}\">{4}</a></li>", SitePath,
                        (string)topic.Attribute("Id"), (string)subTopic.Attribute("Id"), (string)module.Attribute("Id"), HttpUtility.HtmlEncode((string)subTopic.Attribute("Title")));
                }
                body.Append("</ul></li>");
            }
            return Html((string)module.Attribute("Name"), string.Empty, body.Append("</ul>").ToString());
        }

        /// <summary>
        /// The landing page of a topic: its titles and the content types of the subtopic, in meta tags
        /// </summary>
        private Answer TopicsLandingPage(HttpListenerRequest request)
        {
            XElement topic = Modules.Elements("Topic").FirstOrDefault(t => (string)t.Attribute("Id") == request.QueryString["topicId"]);
            if (topic == null)
            {
                return Answer.Error(404, "No such topic.");
            }
            XElement subTopic = topic.Elements("SubTopic").FirstOrDefault(s => (string)s.Attribute("Id") == request.QueryString["subtopicid"]) ?? topic.Elements("SubTopic").First();
            string chosen = request.QueryString["contentType"];
            var contentTypes = ((string)subTopic.Attribute("ContentTypes")).Split(';').Select(c => c.Split(':')).Select((c, i) => new
            {
                ContentType = c[0],
                DisplayText = c[1],
                SubTopicId = (string)subTopic.Attribute("Id"),
                ModuleId = (string)topic.Parent.Attribute("Id"),
                IsSelected = (chosen == null ? i == 0 : c[0] == chosen) ? "True" : "False"
            }).ToList();
            string head = Meta("TopicTitle", (string)topic.Attribute("Title"))
                + Meta("SubTopicTitle", (string)subTopic.Attribute("Title"))
                + Meta("ContentTypeInfo", new JavaScriptSerializer().Serialize(contentTypes))
                + Meta("LpaAppliedFilters", "module:" + (string)topic.Parent.Attribute("Id"));
            return Html((string)topic.Attribute("Title"), head, "<h1>" + HttpUtility.HtmlEncode((string)subTopic.Attribute("Title")) + "</h1>");
        }
    }
}
