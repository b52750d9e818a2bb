namespace Bing
{
    using System;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Object that represents the provider
    /// </summary>
    public class Provider
    {
        /// <summary>
        /// Gets or sets the type
        /// </summary>
        public string _type { get; set; }

        /// <summary>
        /// Gets or sets the name
        /// </summary>
        public string name { get; set; }
    }
}
