/*
 * Builds InstrumentationData records for three kinds of log entry: usage, with its optional
 * details joined into one pipe-separated text; errors, under the fixed category "Error"; and
 * performance, with a duration. Usage and error records are stamped with the current local time,
 * and performance records with the given end.
 */
using System;
using Telbeno.Lmo.Diagnostics.Service;

namespace Telbeno.Lmo.Helper
{
    /// <summary>
    /// Prepares the data of the instrumentation log
    /// </summary>
    public static class InstrumentationHelper
    {
        /// <summary>
        /// The start of the operation whose duration is logged next
        /// </summary>
        public static DateTime startTime;

        /// <summary>
        /// The version of the Office host, logged with each entry
        /// </summary>
        public static string OfficeVersion { get; set; }

        /// <summary>
        /// string.Join writes a null as empty, so missing arguments leave empty fields: details
        /// "open" with nothing else set gives "open|||||", six fields ending in OfficeVersion, and
        /// userAction true adds "user:True".
        /// </summary>
        public static InstrumentationData PrepareInstrumentationData(string functionality, string category, string appType, string details = null,
            bool? userAction = null, string searchText = null, string url = null, string logInformation = null)
        {
            return new InstrumentationData
            {
                Time = DateTime.Now,
                Functionality = functionality,
                Category = category,
                AppType = appType,
                Details = string.Join("|", new[] { details, userAction.HasValue ? "user:" + userAction.Value : null, searchText, url, logInformation, OfficeVersion })
            };
        }

        /// <summary>
        /// Newlines in the stack trace become spaces so that Details stays on one line; a null
        /// stack trace leaves the message followed by a bare "|".
        /// </summary>
        public static InstrumentationData PrepareFunctionalityErrorData(string errorCategory, string message, string stackTrace, string appType)
        {
            return new InstrumentationData
            {
                Time = DateTime.Now,
                Functionality = errorCategory,
                Category = "Error",
                AppType = appType,
                Details = message + "|" + (stackTrace ?? string.Empty).Replace(Environment.NewLine, " ")
            };
        }

        /// <summary>
        /// Duration is end minus start and comes out negative if start is later than end.
        /// </summary>
        public static InstrumentationData PreparePerformanceInstrumentationData(string functionality, string category, string appType, DateTime start, DateTime end)
        {
            return new InstrumentationData
            {
                Time = end,
                Functionality = functionality,
                Category = category,
                AppType = appType,
                Duration = end - start
            };
        }
    }
}
