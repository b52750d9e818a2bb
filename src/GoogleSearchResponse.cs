/*
 * JSON data contracts for the search response: each DataMember maps a lowercase JSON key such as
 * items or nextPage onto a property, so changing a Name stops that field from being filled.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telbeno.Lmo.Gadgets
{
    [DataContract]
    public class GoogleSearchResponse
    {
        [DataMember(Name = "kind")]
        public string Kind { get; set; }
        [DataMember(Name = "url")]
        public Url Url { get; set; }
        [DataMember(Name = "queries")]
        public Queries Queries { get; set; }
        /// <summary>
        /// Properties whose key is absent from the JSON stay null, so readers must check Items and
        /// Queries before use.
        /// </summary>
        [DataMember(Name="items")]
        public List<Item> Items { get; set; }
    }
    [DataContract]
    public class Url
    {
        [DataMember(Name = "type")]
        public string Type { get; set; }
        [DataMember(Name = "template")]
        public string Template { get; set; }
    }
    [DataContract]
    public class Queries
    {
        [DataMember(Name="nextPage")]
        public List<Page> NextPage { get; set; }
        [DataMember(Name = "previousPage")]
        public List<Page> PreviousPage { get; set; }
        [DataMember(Name = "request")]
        public List<Page> Request { get; set; }
    }
}
