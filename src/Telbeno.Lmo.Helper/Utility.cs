using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Telbeno.Lmo.Helper
{
    /// <summary>
    /// The name of the calling method
    /// </summary>
    public static class Utility
    {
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
