using System.Collections.Specialized;
using System.Xml.Linq;
using Telbeno.Lmo.Common;

namespace Telbeno.LMO.Manager.Client
{
    /// <summary>
    /// Asks the service what the pages show for a search: the page to open and the values of its placeholders
    /// </summary>
    public class DynamicUIManager
    {
        /// <summary>
        /// The service's data for the search: a root whose first attribute is the page to open, holding
        /// &lt;Data Page&gt; elements with a &lt;Datum Id&gt; or &lt;ReloadUrl Id&gt; for each placeholder of that page
        /// </summary>
        public XDocument GetContextBasedData(Context context, string searchText, string jurisdictionId, string pageId, string additionalParameters, string appType)
        {
            var form = new NameValueCollection
            {
                { "searchText", searchText ?? string.Empty },
                { "jurisdictionId", jurisdictionId ?? string.Empty },
                { "pageId", pageId ?? string.Empty },
                { "additionalParameters", additionalParameters ?? string.Empty },
                { "appType", appType ?? string.Empty },
                { "citations", context == null ? "0" : context.Citations.Count.ToString() }
            };
            return XDocument.Parse(ServiceRequest.Post("contextdata", form));
        }
    }
}
