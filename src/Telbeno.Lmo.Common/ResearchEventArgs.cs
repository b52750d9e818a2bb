namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// A research document to open in a new page
    /// </summary>
    public class ResearchEventArgs : BrowserGadgetEventArgs
    {
        /// <param name="documentId">the document, or empty for the one the arguments name</param>
        /// <param name="title">the title of the page, or empty for the search text of the arguments</param>
        /// <param name="args">what the request for the document holds</param>
        public ResearchEventArgs(string documentId, string title, BrowserGadgetEventArgs args)
        {
            foreach (var property in typeof(BrowserGadgetEventArgs).GetProperties())
            {
                if (property.CanWrite)
                {
                    property.SetValue(this, property.GetValue(args));
                }
            }
            if (!string.IsNullOrEmpty(documentId))
            {
                DocumentId = documentId;
            }
            if (!string.IsNullOrEmpty(title))
            {
                SearchText = title;
            }
        }
    }
}
