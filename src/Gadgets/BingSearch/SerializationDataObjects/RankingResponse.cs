namespace Bing
{
    using System;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Object that represents the Ranking Response
    /// </summary>
    public class RankingResponse
    {
        /// <summary>
        /// Gets or sets the mainline
        /// </summary>
        public Mainline mainline { get; set; }
    }
}
