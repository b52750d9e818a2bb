/*
 * Appends one tab-separated line per logged use or error to Instrumentation.log in the per-user
 * folder. Each line starts with LOG or ERROR, followed by the fields of the data in order. A null
 * record is ignored, and any write failure is traced, not thrown.
 */
using System;
using System.IO;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Logger;

namespace Telbeno.Lmo.Diagnostics.Service
{
    /// <summary>
    /// One logged use or error of the pane
    /// </summary>
    public class InstrumentationData
    {
        public DateTime Time { get; set; }
        public string Functionality { get; set; }
        public string Category { get; set; }
        public string AppType { get; set; }
        public string Details { get; set; }
        public TimeSpan? Duration { get; set; }

        public override string ToString()
        {
            // A null Duration gives an empty field rather than dropping it, so the column count
            // stays the same. For example, 12.5 ms of duration prints as "12.5 ms", and the time
            // uses the round-trip format.
            return string.Join("\t", Time.ToString("o"), Functionality, Category, AppType, Duration.HasValue ? Duration.Value.TotalMilliseconds + " ms" : string.Empty, Details);
        }
    }

    /// <summary>
    /// Logs the uses and errors of the pane to the user's instrumentation log
    /// </summary>
    public class Instrumentation
    {
        private static readonly Instrumentation _current = new Instrumentation();
        private readonly object m_lock = new object();

        public static Instrumentation Current
        {
            get { return _current; }
        }

        /// <summary>
        /// The log file, in the user's folder
        /// </summary>
        public string LogPath
        {
            // Relies on TelbenoUserFolderPath ending with a separator and already existing; the
            // configuration's constructor ensures both.
            get { return TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + "Instrumentation.log"; }
        }

        public void InstrumentLog(InstrumentationData data)
        {
            Write("LOG", data);
        }

        public void InstrumentError(InstrumentationData data)
        {
            Write("ERROR", data);
        }

        private void Write(string kind, InstrumentationData data)
        {
            if (data == null)
            {
                return;
            }
            try
            {
                // The lock keeps threads using this instance from appending at the same time; it
                // does not coordinate other processes.
                lock (m_lock)
                {
                    File.AppendAllText(LogPath, kind + "\t" + data + Environment.NewLine);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
    }
}
