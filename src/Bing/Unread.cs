namespace Bing
{
    /// <summary>
    /// Object that represents the thumbnail of an image
    /// </summary>
    public class Thumbnail2
    {
    }

    /// <summary>
    /// Object that represents a news article
    /// </summary>
    public class Value3
    {
    }

    /// <summary>
    /// Object that represents a related search
    /// </summary>
    public class Value4
    {
    }
}
