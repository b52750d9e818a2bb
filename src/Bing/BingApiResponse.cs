namespace Bing
{
    /// <summary>
    /// Object that represents the answer of the Bing Web Search API
    /// </summary>
    public class BingApiResponse
    {
        /// <summary>
        /// Gets or sets the web pages found
        /// </summary>
        public WebPages webPages { get; set; }
    }
}
