namespace Bing
{
    using System;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Object that represents the Item
    /// </summary>
    public class BingItem
    {
        /// <summary>
        /// Gets or sets the answer type
        /// </summary>
        public string answerType { get; set; }

        /// <summary>
        /// Gets or sets the result index
        /// </summary>
        public int resultIndex { get; set; }

        /// <summary>
        /// Gets or sets the value
        /// </summary>
        public RankingItemValue value { get; set; }
    }
}
