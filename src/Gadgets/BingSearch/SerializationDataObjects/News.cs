namespace Bing
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Object that represents the news
    /// </summary>
    public class News
    {
        /// <summary>
        /// Gets or sets the id
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// Gets or sets the read link
        /// </summary>
        public string readLink { get; set; }

        /// <summary>
        /// Gets or sets the value
        /// </summary>
        public List<NewsArticle> value { get; set; }
    }
}
