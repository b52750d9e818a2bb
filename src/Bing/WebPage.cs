namespace Bing
{
    /// <summary>
    /// Object that represents a web page found
    /// </summary>
    public class WebPage
    {
        /// <summary>
        /// Gets or sets the title
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Gets or sets the url
        /// </summary>
        public string url { get; set; }

        /// <summary>
        /// Gets or sets the url to show
        /// </summary>
        public string displayUrl { get; set; }

        /// <summary>
        /// Gets or sets the snippet
        /// </summary>
        public string snippet { get; set; }
    }
}
