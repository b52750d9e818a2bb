namespace Bing
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Object that represents the related searches
    /// </summary>
    public class RelatedSearches
    {
        /// <summary>
        /// Gets or sets the id
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// Gets or sets the value
        /// </summary>
        public List<RelatedSearch> value { get; set; }
    }
}
