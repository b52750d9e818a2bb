namespace Bing
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Object that represents the Mainline
    /// </summary>
    public class Mainline
    {
        /// <summary>
        /// Gets or sets the items
        /// </summary>
        public List<BingItem> items { get; set; }
    }
}
