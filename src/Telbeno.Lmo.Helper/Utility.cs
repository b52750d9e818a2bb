using System.Collections.Specialized;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Web;

namespace Telbeno.Lmo.Helper
{
    /// <summary>
    /// Encoding of URLs, HTML and script text, and the name of the calling method
    /// </summary>
    public static class Utility
    {
        public static string UrlEncode(string value)
        {
            return HttpUtility.UrlEncode(value);
        }

        public static string UrlDecode(string value)
        {
            return HttpUtility.UrlDecode(value);
        }

        public static string HtmlEncode(string value)
        {
            return HttpUtility.HtmlEncode(value);
        }

        public static string HtmlDecode(string value)
        {
            return HttpUtility.HtmlDecode(value);
        }

        public static string HtmlAttributeEncode(string value)
        {
            return HttpUtility.HtmlAttributeEncode(value);
        }

        public static string JavaScriptStringEncode(string value)
        {
            return HttpUtility.JavaScriptStringEncode(value);
        }

        public static NameValueCollection ParseQueryString(string query)
        {
            return HttpUtility.ParseQueryString(query ?? string.Empty);
        }

        /// <summary>
        /// The name of the method that calls this one
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string MethodName()
        {
            var method = new StackFrame(1, false).GetMethod();
            return method == null ? string.Empty : method.DeclaringType.Name + "." + method.Name;
        }
    }
}
