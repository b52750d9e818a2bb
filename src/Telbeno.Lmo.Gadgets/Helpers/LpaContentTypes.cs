namespace Telbeno.Lmo.Gadgets.Helpers
{
    /// <summary>
    /// Class to assign content type.
    /// </summary>
    public class LpaContentTypes
    {
        /// <summary>Gets or sets the content type.</summary>
        /// <value>The content type.</value>
        public string ContentType { get; set; }
        /// <summary>Gets or sets the display text.</summary>
        /// <value>The display text.</value>
        public string DisplayText { get; set; }
        /// <summary>Gets or sets the sub topic identifier.</summary>
        /// <value>The sub topic identifier.</value>
        public string SubTopicId { get; set; }
        /// <summary>Gets or sets the module identifier.</summary>
        /// <value>The module identifier.</value>
        public string ModuleId { get; set; }
        /// <summary>Gets or sets the is selected.</summary>
        /// <value>The is selected.</value>
        public string IsSelected { get; set; }
    }

}
