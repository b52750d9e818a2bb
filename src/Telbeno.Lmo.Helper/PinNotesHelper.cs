using System;
using System.Web;
using System.Windows.Forms;

namespace Telbeno.Lmo.Helper
{
    /// <summary>
    /// Reads the data of pinned items and notes from the research pages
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
    }
}
