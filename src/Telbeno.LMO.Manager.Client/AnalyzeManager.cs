using System.Collections.Specialized;
using Telbeno.Lmo.Common;

namespace Telbeno.LMO.Manager.Client
{
    /// <summary>
    /// Asks the service for the page of a cited document
    /// </summary>
    public class AnalyzeManager
    {
        /// <summary>
        /// The address of the page of the document that a citation of the context names
        /// </summary>
        public string CreateCitationObject(Context context, string documentId, string citation, string caseName, string court)
        {
            var form = new NameValueCollection
            {
                { "documentId", documentId },
                { "citation", citation },
                { "caseName", caseName },
                { "court", court },
                { "citations", context == null ? "0" : context.Citations.Count.ToString() }
            };
            return ServiceRequest.Post("citationobject", form).Trim();
        }
    }
}
