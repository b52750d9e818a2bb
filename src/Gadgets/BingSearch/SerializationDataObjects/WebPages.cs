namespace Bing
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Object that represents the web page list
    /// </summary>
    public class WebPages
    {
        /// <summary>
        /// Gets or sets the web search url
        /// </summary>
        public string webSearchUrl { get; set; }

        /// <summary>
        /// Gets or sets the total esitmated match count
        /// </summary>
        public int totalEstimatedMatches { get; set; }

        /// <summary>
        /// Gets or sets the value
        /// </summary>
        public List<WebPage> value { get; set; }
    }
}
