using System.Linq;
using System.Xml.Linq;
using Telbeno.Lmo.Common;

namespace Telbeno.LMO.Manager.Client
{
    /// <summary>
    /// Prepares what the pane opens without asking the service
    /// </summary>
    public static class CommunicationHelper
    {
        /// <summary>
        /// The navigator over a document's citations, at the given page, for the citation chosen
        /// </summary>
        public static NavigatorReturnDtoEventArgs GetNavigator(ICitation citation, int pageNumber, int totalNumber)
        {
            return new NavigatorReturnDtoEventArgs
            {
                Start = pageNumber,
                End = totalNumber,
                TotalNumber = totalNumber,
                SignalId = -2,
                StoryType = 0,
                Url = citation.CiteUrl,
                SearchText = citation.Display
            };
        }

        /// <summary>
        /// The page as defined, with its icons, for a page opened without a search
        /// </summary>
        public static XDocument ResolveNewPageData(string pageId)
        {
            var manager = new PaneNotifierManager();
            XElement page = manager.ConfigurationDocument.Descendants("Page").FirstOrDefault(p => (string)p.Attribute("Id") == pageId);
            if (page == null)
            {
                return null;
            }
            foreach (XAttribute image in page.Descendants().Attributes("Image"))
            {
                image.Value = manager.GetStringEncodedImage(image.Value);
            }
            return new XDocument(page);
        }
    }
}
