/*
 * Filters trace messages by a level that can be changed and writes each one that passes as a
 * single line to System.Diagnostics.Trace under the category "Telbeno.Lmo", prefixed with the
 * local time in round-trip format and the level. Every public method funnels into Write, and the
 * entry and exit helpers log at Verbose.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Telbeno.Lmo.Logger
{
    /// <summary>
    /// Writes the add-in's trace messages through System.Diagnostics.Trace
    /// </summary>
    public static class AddInTrace
    {
        /// <summary>
        /// Messages above this level are not written
        /// </summary>
        public static TraceLevel Level { get; set; } = TraceLevel.Info;

        public static void WriteException(Exception ex)
        {
            // A null exception writes nothing.
            if (ex != null)
            {
                Write(TraceLevel.Error, ex.ToString());
            }
        }

        public static void WriteError(string message)
        {
            Write(TraceLevel.Error, message);
        }

        public static void WriteInfo(string message)
        {
            Write(TraceLevel.Info, message);
        }

        public static void WriteInfo(string message, TraceLevel level)
        {
            Write(level, message);
        }

        public static void WriteLine(string message)
        {
            Write(TraceLevel.Info, message);
        }

        public static void LogMethodEntry([CallerMemberName] string methodName = "")
        {
            Write(TraceLevel.Verbose, "Entering " + methodName);
        }

        public static void LogMethodExit([CallerMemberName] string methodName = "")
        {
            Write(TraceLevel.Verbose, "Leaving " + methodName);
        }

        /// <summary>
        /// This extension form prefixes the caller's runtime type name and a dot to the member
        /// name.
        /// </summary>
        public static void LogMethodEntry(this object caller, [CallerMemberName] string methodName = "")
        {
            LogMethodEntry(caller.GetType().Name + "." + methodName);
        }

        public static void LogMethodExit(this object caller, [CallerMemberName] string methodName = "")
        {
            LogMethodExit(caller.GetType().Name + "." + methodName);
        }

        private static void Write(TraceLevel level, string message)
        {
            // TraceLevel runs Off=0, Error=1, Warning=2, Info=3, Verbose=4, so under Level Info a
            // Verbose (4) message is dropped. Off messages are dropped whatever the Level, and
            // Level Off drops everything.
            if (level > Level || level == TraceLevel.Off)
            {
                return;
            }
            Trace.WriteLine(string.Format("{0:O} [{1}] {2}", DateTime.Now, level, message), "Telbeno.Lmo");
        }
    }
}
