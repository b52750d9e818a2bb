namespace Bing
{
    using System;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Object that represents the image
    /// </summary>
    public class Image
    {
        /// <summary>
        /// Gets or sets the content url
        /// </summary>
        public string contentUrl { get; set; }

        /// <summary>
        /// Gets or sets the thumbnail
        /// </summary>
        public ImageThumbnail thumbnail { get; set; }
    }
}
