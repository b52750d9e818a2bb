namespace Bing
{
    using System;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Object that represents the about
    /// </summary>
    public class About2
    {
        /// <summary>
        /// Gets or sets the read link
        /// </summary>
        public string readLink { get; set; }

        /// <summary>
        /// Gets or sets the name
        /// </summary>
        public string name { get; set; }
    }
}
