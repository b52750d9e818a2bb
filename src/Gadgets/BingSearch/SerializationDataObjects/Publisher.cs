namespace Bing
{
    using System;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Object that represents the publisher
    /// </summary>
    public class Publisher
    {
        /// <summary>
        /// Gets or sets the name
        /// </summary>
        public string name { get; set; }
    }
}
