using System;
using System.Runtime.CompilerServices;

namespace Telbeno.Lmo.Logger
{
    /// <summary>
    /// Traces the entry of a method when created and its exit when disposed
    /// </summary>
    public sealed class MethodEntryLogger : IDisposable
    {
        private readonly string m_methodName;

        public MethodEntryLogger([CallerMemberName] string methodName = "")
        {
            m_methodName = methodName;
            AddInTrace.LogMethodEntry(m_methodName);
        }

        public void Dispose()
        {
            AddInTrace.LogMethodExit(m_methodName);
        }
    }
}
