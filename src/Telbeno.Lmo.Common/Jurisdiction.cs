using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// A jurisdiction or a group of jurisdictions (U.S. Federal, the States, ...)
    /// </summary>
    public class Jurisdiction
    {
        public string Id { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// The name of the group in searches, where it differs from the title
        /// </summary>
        public string HeaderName { get; set; }

        /// <summary>
        /// The id of the group it belongs to
        /// </summary>
        public string Parent { get; set; }

        /// <summary>
        /// The jurisdictions it holds, or null for one that holds none (or is taken whole)
        /// </summary>
        public List<Jurisdiction> Jurisdictions { get; set; }

        public override string ToString()
        {
            return Title;
        }

        internal static Jurisdiction FromXml(XElement element, string parent)
        {
            var jurisdiction = new Jurisdiction
            {
                Id = (string)element.Attribute("id"),
                Title = (string)element.Attribute("title"),
                HeaderName = (string)element.Attribute("headername") ?? (string)element.Attribute("title"),
                Parent = parent
            };
            if (element.Elements("jurisdiction").Any())
            {
                jurisdiction.Jurisdictions = element.Elements("jurisdiction").Select(e => FromXml(e, jurisdiction.Id)).ToList();
            }
            return jurisdiction;
        }
    }
}
