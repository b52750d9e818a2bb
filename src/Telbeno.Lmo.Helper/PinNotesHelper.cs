using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows.Forms;
using Microsoft.Win32;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Server;

namespace Telbeno.Lmo.Helper
{
    /// <summary>
    /// Reads the data of pinned items and notes from the research pages, and writes the list of pinned items in a mail
    /// </summary>
    public static class PinNotesHelper
    {
        /// <summary>
        /// The text of a page's meta data, unescaped as the page's own script does, and its HTML entities decoded
        /// </summary>
        public static string UnEscape(string value, HtmlDocument document)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            object unescaped = null;
            try
            {
                unescaped = document == null ? null : document.InvokeScript("unescape", new object[] { value });
            }
            catch (Exception)
            {
                // a page without script: unescaped here
            }
            return HttpUtility.HtmlDecode(unescaped as string ?? Uri.UnescapeDataString(value));
        }

        /// <summary>
        /// Whether Outlook is installed, and whether the add-in is registered in it
        /// </summary>
        public static OutlookTelbenoStatus CheckIfOutlookAndLmoExist()
        {
            bool outlook = Type.GetTypeFromProgID("Outlook.Application") != null;
            bool lmo = new[] { Registry.CurrentUser, Registry.LocalMachine }.Any(hive =>
            {
                using (RegistryKey addIns = hive.OpenSubKey(@"Software\Microsoft\Office\Outlook\Addins"))
                {
                    return addIns != null && addIns.GetSubKeyNames().Any(name => name.StartsWith("Telbeno", StringComparison.OrdinalIgnoreCase));
                }
            });
            if (outlook)
            {
                return lmo ? OutlookTelbenoStatus.OutlookAvailableLMOAvailable : OutlookTelbenoStatus.OutlookAvailableLMONotAvailable;
            }
            return lmo ? OutlookTelbenoStatus.OutlookNotAvailableLMOAvailable : OutlookTelbenoStatus.OutlookNotAvailableLMONotAvailable;
        }

        /// <summary>
        /// The start of the mail's HTML body, up to the list of pinned items
        /// </summary>
        public static string GetHeader()
        {
            return "<html><body><p>Pinned items from " + HttpUtility.HtmlEncode(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("TelbenoTabLabel")) + ":</p><ol>";
        }

        /// <summary>
        /// The list of pinned items as links, each with its whole note, in the mail's font
        /// </summary>
        public static string GetBody(string fontColor, string font, Collection<PinnedItem> pinnedItems, IUserStorageAreaProvider userStorageArea)
        {
            string style = string.Format(CultureInfo.InvariantCulture, " style=\"color:{0};font-family:{1}\"", HttpUtility.HtmlAttributeEncode(fontColor), HttpUtility.HtmlAttributeEncode(font));
            var body = new StringBuilder();
            foreach (PinnedItem item in pinnedItems)
            {
                string note = !string.IsNullOrEmpty(item.NotesPreview) && item.NotesPreview.Length > 249 ? userStorageArea.GetNote(new Guid(item.PinId)) : item.NotesPreview;
                body.AppendFormat(CultureInfo.InvariantCulture, "<li{0}><a href=\"{1}\">{2}</a> (pinned {3:d})", style,
                    item.Url == null ? string.Empty : HttpUtility.HtmlAttributeEncode(item.Url.AbsoluteUri), HttpUtility.HtmlEncode(item.Title), item.PinDateTime);
                if (!string.IsNullOrEmpty(note))
                {
                    body.Append("<br/>Note: " + HttpUtility.HtmlEncode(note));
                }
                body.Append("</li>");
            }
            return body.ToString();
        }

        /// <summary>
        /// The end of the mail's HTML body
        /// </summary>
        public static string GetFooter()
        {
            return "</ol></body></html>";
        }
    }
}
