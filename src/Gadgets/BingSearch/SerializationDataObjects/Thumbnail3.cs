namespace Bing
{
    using System;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Object that represents the thumbnail
    /// </summary>
    public class Thumbnail3
    {
        /// <summary>
        /// Gets or sets the width
        /// </summary>
        public int width { get; set; }

        /// <summary>
        /// Gets or sets the height
        /// </summary>
        public int height { get; set; }
    }
}
