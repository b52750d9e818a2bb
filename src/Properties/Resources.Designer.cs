namespace Telbeno.Lmo.Gadgets.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The add-in's resources (Resources.resx): its messages and the WordprocessingML templates
    /// of the citations put into a document
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                return _resourceManager ?? (_resourceManager = new ResourceManager("Telbeno.Lmo.Gadgets.Properties.Resources", typeof(Resources).Assembly));
            }
        }

        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// The start of a Word document and of its body, up to the text of its first paragraph
        /// </summary>
        internal static string XmlHeader
        {
            get { return ResourceManager.GetString("XmlHeader", Culture); }
        }

        /// <summary>
        /// The end of the last paragraph and of the document
        /// </summary>
        internal static string XmlFooter
        {
            get { return ResourceManager.GetString("XmlFooter", Culture); }
        }

        /// <summary>
        /// A citation (%CITATION%) in its own paragraph, linked to its document (%URL%)
        /// </summary>
        internal static string BodyTemplate
        {
            get { return ResourceManager.GetString("BodyTemplate", Culture); }
        }

        /// <summary>
        /// A citation (%CITATION%) in its own paragraph
        /// </summary>
        internal static string BodyTemplateWithoutLinks
        {
            get { return ResourceManager.GetString("BodyTemplateWithoutLinks", Culture); }
        }
    }
}
