using System;
using System.Collections.Specialized;
using System.IO;
using System.Xml.Linq;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Logger;

namespace Telbeno.LMO.Manager.Client
{
    /// <summary>
    /// The pages of the pane (Telbeno.Lmo.Pages.xml beside the add-in), their icons, and the citation service
    /// </summary>
    public class PaneNotifierManager
    {
        public const string PagesFileName = "Telbeno.Lmo.Pages.xml";

        /// <summary>
        /// The page definitions: a &lt;Page Id&gt; for each page, whose sections name the gadgets it shows
        /// </summary>
        public XDocument ConfigurationDocument
        {
            get
            {
                string folder = TelbenoConfiguration.TelbenoConfigurationInstance.AddInFolderPath;
                XDocument pages = XDocument.Load(Path.Combine(folder, PagesFileName));
                // a page's own icon reaches its tab encoded; the icons of its sections are encoded where the page is read
                foreach (XAttribute image in pages.Root.Elements("Page").Attributes("Image"))
                {
                    image.Value = GetStringEncodedImage(image.Value);
                }
                return pages;
            }
        }

        /// <summary>
        /// The icon of the content folder's Images as base64, or empty when there is none
        /// </summary>
        public string GetStringEncodedImage(string imageName)
        {
            try
            {
                string path = Path.Combine(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath, "Images", imageName ?? string.Empty);
                return File.Exists(path) ? Convert.ToBase64String(File.ReadAllBytes(path)) : string.Empty;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Sends the document's text to the citation service; the answer lists the citations found in it
        /// </summary>
        public static string GetCitationService(string document, string appId, string jurisdictionId, DocumentOperation operation, string dtCitesList)
        {
            var form = new NameValueCollection
            {
                { "document", document ?? string.Empty },
                { "appId", appId ?? string.Empty },
                { "jurisdictionId", jurisdictionId ?? string.Empty },
                { "operation", operation.ToString() },
                { "citesList", dtCitesList ?? string.Empty }
            };
            return ServiceRequest.Post("citations", form);
        }
    }
}
