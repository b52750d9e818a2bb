/*
 * Declares two data contracts, Page and Item, which a data-contract serializer fills by matching
 * each DataMember Name against the incoming keys; the Name, not the property name, must match, so
 * renaming a property is harmless but changing a Name breaks the mapping.
 */
namespace Telbeno.Lmo.Gadgets {
    using System.Runtime.Serialization;

    [DataContractAttribute()]
    public class Page {

        [DataMemberAttribute(Name = "title")]
        public string Title { get; set; }
        /// <summary>
        /// Held as long rather than int, so totals above 2,147,483,647 still deserialize.
        /// </summary>
        [DataMemberAttribute(Name = "totalResults")]
        public long TotalResults { get; set; }

        [DataMemberAttribute(Name = "searchTerms")]
        public string SearchTerms { get; set; }

        [DataMemberAttribute(Name = "count")]
        public int Count { get; set; }

        [DataMemberAttribute(Name = "startIndex")]
        public int StartIndex { get; set; }
       
        [DataMemberAttribute(Name = "inputEncoding")]
        public string InputEncoding { get; set; }

        [DataMemberAttribute(Name = "outputEncoding")]
        public string OutputEncoding { get; set; }
      

        [DataMemberAttribute(Name = "safe")]
        public string Safe { get; set; }
        
        /// <summary>
        /// The key "cx" maps to the property CX, so the property's casing plays no part in
        /// matching.
        /// </summary>
        [DataMemberAttribute(Name = "cx")]
        public string CX { get; set; }       
    }


    
    [DataContractAttribute()]
    public class Item {
        [DataMemberAttribute( Name = "kind")]
        public string Kind { get; set; }
        
        [DataMemberAttribute(Name= "title")]
        public string Title { get; set; }
        
        /// <summary>
        /// The html-prefixed members are plain strings; this contract neither strips nor decodes
        /// their markup.
        /// </summary>
        [DataMemberAttribute( Name = "htmlTitle")]
        public string HtmlTitle { get; set; }
        
        [DataMemberAttribute( Name = "link")]
        public string Link { get; set; }
 
        [DataMemberAttribute( Name = "displayLink")]
        public string DisplayLink { get; set; }
        
        [DataMemberAttribute( Name = "snippet")]
        public string Snippet { get; set; }
        
        [DataMemberAttribute( Name = "htmlSnippet")]
        public string HtmlSnippet { get; set; }
        
        [DataMemberAttribute( Name = "cacheId")]
        public string CacheId { get; set; }
    }
}
#pragma warning restore 1591
