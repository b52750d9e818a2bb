// Stand-in server: the data file it answers from (Data/StandInData.xml).
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Telbeno.Lmo.Stubs
{
    public sealed class StandInData
    {
        public StandInData(string path)
        {
            Root = XDocument.Load(path).Root;
        }

        public XElement Root { get; private set; }

        public string Key(string name)
        {
            return (string)Root.Element("Keys").Attribute(name);
        }

        public IEnumerable<XElement> Documents
        {
            get { return Root.Element("Documents").Elements("Document"); }
        }

        public IEnumerable<XElement> Citations
        {
            get { return Root.Element("Citations").Elements("Citation"); }
        }

        /// <summary>
        /// The words of a query, in lower case
        /// </summary>
        public static string[] Words(string text)
        {
            return Regex.Matches(text ?? string.Empty, @"[\p{L}\p{N}]+").Cast<Match>().Select(m => m.Value.ToLowerInvariant()).Distinct().ToArray();
        }

        /// <summary>
        /// The documents whose title or text holds every word of the query, in the file's order
        /// </summary>
        public List<XElement> Search(string query)
        {
            string[] words = Words(query);
            if (words.Length == 0)
            {
                return new List<XElement>();
            }
            return Documents.Where(d =>
            {
                var own = new HashSet<string>(Words((string)d.Attribute("Title") + " " + (string)d.Attribute("Text")));
                return words.All(own.Contains);
            }).ToList();
        }

        /// <summary>
        /// The sentence of the document's text that holds the first word of the query
        /// </summary>
        public static string Snippet(XElement document, string query)
        {
            string text = (string)document.Attribute("Text");
            string first = Words(query).FirstOrDefault() ?? string.Empty;
            return Sentences(text).FirstOrDefault(s => Words(s).Contains(first)) ?? text;
        }

        public static string[] Sentences(string text)
        {
            return Regex.Split(text, @"(?<=\.)\s+");
        }

        public static int Number(string value, int fallback)
        {
            int number;
            return int.TryParse(value, out number) ? number : fallback;
        }

        /// <summary>
        /// The citations the service recognises in a text
        /// </summary>
        public List<XElement> CitedIn(string text)
        {
            return Citations.Where(c => text.Contains((string)c.Attribute("Text"))).ToList();
        }
    }
}
