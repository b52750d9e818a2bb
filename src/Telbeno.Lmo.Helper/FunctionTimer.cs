/*
 * Measures the time from construction to Dispose, so it is meant to wrap a block in using, and
 * traces the result as an error past the seconds limit or otherwise at verbose level.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Telbeno.Lmo.Logger;

namespace Telbeno.Lmo.Helper
{
    /// <summary>
    /// Traces how long a block of code took, as a warning when it took longer than the given seconds
    /// </summary>
    public sealed class FunctionTimer : IDisposable
    {
        private readonly Stopwatch m_watch = Stopwatch.StartNew();
        private readonly int m_warningSeconds;
        private readonly string m_name;

        public FunctionTimer([CallerMemberName] string name = "")
            : this(int.MaxValue, name)
        {
        }

        public FunctionTimer(int warningSeconds, [CallerMemberName] string name = "")
        {
            m_warningSeconds = warningSeconds;
            m_name = name;
        }

        public void Dispose()
        {
            m_watch.Stop();
            string message = m_name + " took " + m_watch.ElapsedMilliseconds + " ms";
            // The test is strictly greater: with a limit of 2, a block taking 2.4 s traces as an
            // error, and the default int.MaxValue limit keeps every run verbose.
            if (m_watch.Elapsed.TotalSeconds > m_warningSeconds)
            {
                AddInTrace.WriteError(message);
            }
            else
            {
                // Under AddInTrace's default Info level, this verbose line is dropped.
                AddInTrace.WriteInfo(message, TraceLevel.Verbose);
            }
        }
    }
}
