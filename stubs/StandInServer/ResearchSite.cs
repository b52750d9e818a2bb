// Stand-in for the research web site (setting LCADomainUrl): search results, documents with the meta data the
// browser gadgets read, Shepard's reports, and the practical guidance modules, topics and landing pages.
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
            routes[SitePath + "document"] = Document;
            routes[SitePath + "shepards"] = Shepards;
            routes[SitePath + "lpa/ModuleInfo"] = ModuleInfo;
            routes[SitePath + "lpa/DefaultModuleId"] = DefaultModuleId;
            routes[SitePath + "lpa/TopicTreeView"] = TopicTreeView;
            routes[SitePath + "lpa/TopicsLandingPage"] = TopicsLandingPage;
        }

        private static Answer Html(string title, string head, string body)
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

        private static string DocumentId(HttpListenerRequest request)
        {
            string id = request.QueryString["id"] ?? request.QueryString["docfullpath"] ?? string.Empty;
            return id.Substring(id.LastIndexOf(':') + 1);
        }

        private Answer Search(HttpListenerRequest request)
        {
            string query = request.QueryString["q"] ?? request.QueryString["searchstring"] ?? string.Empty;
            var found = m_data.Search(query);
            var body = new StringBuilder("<h3>" + found.Count + " results for " + HttpUtility.HtmlEncode(query) + "</h3><ol>");
            foreach (XElement document in found)
            {
                body.AppendFormat("<li><a href=\"{0}document?id={1}\">{2}</a><p>{3}</p></li>", SitePath, (string)document.Attribute("Id"),
                    HttpUtility.HtmlEncode((string)document.Attribute("Title")), HttpUtility.HtmlEncode(StandInData.Snippet(document, query)));
            }
            return Html("Search: " + query, string.Empty, body.Append("</ol>").ToString());
        }

        /// <summary>
        /// A document, with the meta data of its citation that the browser gadgets read
        /// </summary>
        private Answer Document(HttpListenerRequest request)
        {
            string id = DocumentId(request);
            XElement document = m_data.Documents.FirstOrDefault(d => (string)d.Attribute("Id") == id);
            if (document == null)
            {
                return Answer.Error(404, "No such document.");
            }
            XElement citation = m_data.Root.Element("Citations").Elements("Citation").FirstOrDefault(c => (string)c.Attribute("DocumentId") == id);
            string site = request.Url.GetLeftPart(UriPartial.Authority) + SitePath;
            string head = Meta("lmofulldocmeta", id)
                + Meta("titleId", (string)document.Attribute("Title"))
                + Meta("publicUriId", site + "document?id=" + id)
                + Meta("permaUriId", site + "document?id=" + id)
                + Meta("deliveryUriId", site + "courier?docs=" + id);
            if (citation != null)
            {
                head += Meta("citationId", (string)citation.Attribute("Text"))
                    + Meta("shepUriId", site + "shepards?id=" + id)
                    + Meta("shepsignaltype", (string)citation.Attribute("Signal"));
            }
            return Html((string)document.Attribute("Title"), head, "<h1>" + HttpUtility.HtmlEncode((string)document.Attribute("Title")) + "</h1><p>" + HttpUtility.HtmlEncode((string)document.Attribute("Text")) + "</p>");
        }

        /// <summary>
        /// The Shepard's report of a document: the documents that cite it
        /// </summary>
        private Answer Shepards(HttpListenerRequest request)
        {
            string id = DocumentId(request);
            XElement citation = m_data.Root.Element("Citations").Elements("Citation").FirstOrDefault(c => (string)c.Attribute("DocumentId") == id);
            if (citation == null)
            {
                return Answer.Error(404, "No report for this document.");
            }
            var citing = m_data.Documents.Where(d => ((string)d.Attribute("Text")).Contains((string)citation.Attribute("Text")));
            var body = new StringBuilder("<h1>Shepard's&reg; report: " + HttpUtility.HtmlEncode((string)citation.Attribute("CaseName")) + "</h1><p>Signal " + (string)citation.Attribute("Signal") + "</p><ul>");
            foreach (XElement document in citing)
            {
                body.AppendFormat("<li>{0}</li>", HttpUtility.HtmlEncode((string)document.Attribute("Title")));
            }
            return Html("Shepard's report", Meta("shepPageId", "shep"), body.Append("</ul>").ToString());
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
                IsSelected = (chosen == null ? i == 0 : c[0] == chosen) ? "true" : "false"
            }).ToList();
            string head = Meta("TopicTitle", (string)topic.Attribute("Title"))
                + Meta("SubTopicTitle", (string)subTopic.Attribute("Title"))
                + Meta("ContentTypeInfo", new JavaScriptSerializer().Serialize(contentTypes))
                + Meta("LpaAppliedFilters", "module:" + (string)topic.Parent.Attribute("Id"));
            return Html((string)topic.Attribute("Title"), head, "<h1>" + HttpUtility.HtmlEncode((string)subTopic.Attribute("Title")) + "</h1>");
        }
    }
}
