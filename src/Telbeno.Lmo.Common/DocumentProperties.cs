using System;

namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// The document or mail the pane belongs to
    /// </summary>
    public class DocumentProperties
    {
        public Guid DocumentId { get; set; }

        public OfficeAppType AppType { get; set; }

        /// <summary>
        /// The name of the document or the subject of the mail
        /// </summary>
        public string Name { get; set; }

        public string OfficeVersion { get; set; }

        /// <summary>
        /// What the user does with the document: "Background", a page id...
        /// </summary>
        public string CurrentOperation { get; set; }

        /// <summary>
        /// Whether the mail is being written (not read)
        /// </summary>
        public bool MailComposeMode { get; set; }
    }
}
