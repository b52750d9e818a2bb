namespace Bing
{
    using System;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Object that represents the Value
    /// </summary>
    public class RankingItemValue
    {
        /// <summary>
        /// Gets or sets the id
        /// </summary>
        public string id { get; set; }
    }
}
