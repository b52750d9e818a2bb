namespace Bing
{
    /// <summary>
    /// Object that represents the thumbnail of an image
    /// </summary>
    public class ImageThumbnail
    {
    }

    /// <summary>
    /// Object that represents a news article
    /// </summary>
    public class NewsArticle
    {
    }

    /// <summary>
    /// Object that represents a related search
    /// </summary>
    public class RelatedSearch
    {
    }
}
