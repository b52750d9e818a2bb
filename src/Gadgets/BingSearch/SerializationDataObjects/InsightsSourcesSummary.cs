namespace Bing
{
    using System;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Object that represents the insights source summary
    /// </summary>
    public class InsightsSourcesSummary
    {
        /// <summary>
        /// Gets or sets the shopping source count
        /// </summary>
        public int shoppingSourcesCount { get; set; }

        /// <summary>
        /// Gets or sets the recipe source count
        /// </summary>
        public int recipeSourcesCount { get; set; }
    }
}
