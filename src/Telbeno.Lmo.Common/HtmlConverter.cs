using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// Builds the HTML the pane shows for a document's citations and for the entities found in it
    /// </summary>
    public static class HtmlConverter
    {
        private const string PageStart = "<html><head><meta charset='utf-8'/><style>body{font-family:Calibri,Arial;font-size:13px;color:#333333} .selected{background-color:#FFF2B2} td{padding:2px 6px;vertical-align:top}</style></head><body>";
        private const string PageEnd = "</body></html>";

        /// <summary>
        /// The list of citations, numbered from start + 1, each with its signal icon and a link to the cited document.
        /// </summary>
        /// <param name="citations">the citations (ICitation) in the order to show</param>
        /// <param name="start">the number of citations before the first one</param>
        /// <param name="signalId">the signal chosen (-2 for all), named over the list</param>
        /// <param name="analysisIndex">the index of the analysis chosen in the navigator</param>
        /// <param name="storyType">the story the citations stand in (0 for all)</param>
        /// <param name="narrowBy">0 for all citations, 1 for cases, 2 for legislation</param>
        /// <param name="alphabetical">whether the list is sorted by name</param>
        /// <param name="current">the citation to mark as selected</param>
        public static string ConvertCitationsToHtml(Array citations, int start, int signalId, int analysisIndex, int storyType, int narrowBy, bool alphabetical, ICitation current = null)
        {
            // the page's form tells the browser that a list is no document: its bar shows no table of contents or report
            var html = new StringBuilder(PageStart + "<form data-pagename='Search'></form>");
            string heading = signalId == 0 ? "All Citations" : SignalList.GetTitle(signalId);
            html.AppendFormat("<h4>{0} ({1}){2}</h4><table>", HttpUtility.HtmlEncode(heading), citations == null ? 0 : citations.Length, alphabetical ? " - sorted by name" : string.Empty);
            int number = start;
            foreach (ICitation citation in (citations ?? new ICitation[0]).Cast<ICitation>())
            {
                number++;
                string image = SignalList.GetImageLocation(citation.Signal);
                html.AppendFormat("<tr{0} id='cite{1}'><td>{2}.</td><td>{3}</td><td><a id='CurrentCitationNumber:{2}:{6}:{7}:{8}:{9}:{10}:{11}' href=\"{4}\">{5}</a></td></tr>",
                    current != null && current.Start == citation.Start ? " class='selected'" : string.Empty,
                    citation.Start,
                    number,
                    string.IsNullOrEmpty(image) ? string.Empty : "<img src=\"" + TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath + image + "\" alt=\"" + HttpUtility.HtmlAttributeEncode(SignalList.GetTitle(citation.Signal)) + "\"/>",
                    HttpUtility.HtmlAttributeEncode(citation.CiteUrl ?? string.Empty),
                    HttpUtility.HtmlEncode(citation.Display),
                    // what the pane's click handler reads back: position, signal, analysis, story, index, narrow by, sorted
                    signalId, analysisIndex, storyType, number - 1, narrowBy, alphabetical ? 1 : 0);
            }
            return html.Append("</table>").Append(PageEnd).ToString();
        }

        public static string ConvertCompanyToHtml(Entity company)
        {
            return EntityPage(company, "Company", true);
        }

        public static string ConvertNZCompanyToHtml(Entity company)
        {
            return EntityPage(company, "Company", false);
        }

        public static string ConvertOrganizationToHtml(Entity organization)
        {
            return EntityPage(organization, "Organization", true);
        }

        /// <summary>
        /// The companies of the same name: their names, ABNs and addresses are listed with commas in one entity
        /// </summary>
        public static string ConvertAUDuplicateCompanyToHtml(Entity company)
        {
            return DuplicatesPage(company, "Companies");
        }

        public static string ConvertAUDuplicateOrganizationsToHtml(Entity organization)
        {
            return DuplicatesPage(organization, "Organizations");
        }

        private static string EntityPage(Entity entity, string kind, bool withAbn)
        {
            var html = new StringBuilder(PageStart);
            html.AppendFormat("<h3>{0}</h3><table><tr><td>{1}</td><td>{2}</td></tr>", HttpUtility.HtmlEncode(entity.DisplayName ?? entity.Display), kind, HttpUtility.HtmlEncode(entity.Display));
            if (withAbn && !string.IsNullOrEmpty(entity.ABN))
            {
                html.AppendFormat("<tr><td>ABN</td><td>{0}</td></tr>", HttpUtility.HtmlEncode(entity.ABN));
            }
            if (!string.IsNullOrEmpty(entity.CompanyURL))
            {
                html.AppendFormat("<tr><td>Web site</td><td><a href=\"{0}\">{1}</a></td></tr>", HttpUtility.HtmlAttributeEncode(Link(entity.CompanyURL)), HttpUtility.HtmlEncode(entity.CompanyURL));
            }
            return html.Append("</table>").Append(PageEnd).ToString();
        }

        private static string DuplicatesPage(Entity entity, string kind)
        {
            List<string> names = Split(entity.DisplayName);
            List<string> abns = Split(entity.ABN);
            List<string> urls = Split(entity.CompanyURL);
            var html = new StringBuilder(PageStart);
            html.AppendFormat("<h3>{0} named {1}</h3><table><tr><th>Name</th><th>ABN</th><th>Web site</th></tr>", kind, HttpUtility.HtmlEncode(entity.Display));
            for (int i = 0; i < names.Count; i++)
            {
                string url = i < urls.Count ? urls[i] : string.Empty;
                html.AppendFormat("<tr><td>{0}</td><td>{1}</td><td>{2}</td></tr>",
                    HttpUtility.HtmlEncode(names[i]),
                    HttpUtility.HtmlEncode(i < abns.Count ? abns[i] : string.Empty),
                    url.Length == 0 ? string.Empty : "<a href=\"" + HttpUtility.HtmlAttributeEncode(Link(url)) + "\">" + HttpUtility.HtmlEncode(url) + "</a>");
            }
            return html.Append("</table>").Append(PageEnd).ToString();
        }

        private static List<string> Split(string values)
        {
            return (values ?? string.Empty).Split(',').Select(v => v.Trim()).Where(v => v.Length > 0).ToList();
        }

        private static string Link(string url)
        {
            return url.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? url : "http://" + url;
        }
    }
}
