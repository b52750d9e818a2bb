using System;
using System.Collections.Generic;
using System.Linq;

namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// String functions the .NET Framework lacks, and those the pane shares
    /// </summary>
    public static class ExtensionFunctions
    {
        public static bool Contains(this string source, string value, StringComparison comparisonType)
        {
            return source.IndexOf(value, comparisonType) >= 0;
        }

        /// <summary>
        /// Escapes a value for a query string or posted form data
        /// </summary>
        public static string Encode(this string value)
        {
            return Uri.EscapeDataString(value ?? string.Empty);
        }

        /// <summary>
        /// Joins the values with the separator, each escaped when asked
        /// </summary>
        public static string MergeString(this IEnumerable<string> values, char separator, bool encode)
        {
            return string.Join(separator.ToString(), (values ?? Enumerable.Empty<string>()).Select(v => encode ? v.Encode() : v));
        }

        /// <summary>
        /// Reads "true"/"false" or "1"/"0"; anything else is false
        /// </summary>
        public static bool ToBool(this string value)
        {
            bool result;
            return bool.TryParse(value, out result) ? result : value == "1";
        }
    }
}
