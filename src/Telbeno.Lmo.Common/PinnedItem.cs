using System;

namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// A document of the research site pinned to a Word document or a mail, with the user's note on it
    /// </summary>
    public class PinnedItem
    {
        public string PinId { get; set; }

        public string Title { get; set; }

        public Uri Url { get; set; }

        public DateTime PinDateTime { get; set; }

        /// <summary>
        /// The user who pinned the item
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// The first 250 characters of the note
        /// </summary>
        public string NotesPreview { get; set; }

        /// <summary>
        /// The kind of Office window of the document the item is pinned to
        /// </summary>
        public OfficeAppType AppType { get; set; }

        public LmoCitation Citation { get; set; }
    }
}
