using System;

namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// String functions the .NET Framework lacks
    /// </summary>
    public static class ExtensionFunctions
    {
        public static bool Contains(this string source, string value, StringComparison comparisonType)
        {
            return source.IndexOf(value, comparisonType) >= 0;
        }
    }
}
