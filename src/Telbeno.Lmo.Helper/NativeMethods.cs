using System;
using System.Runtime.InteropServices;

namespace Telbeno.Lmo.Helper
{
    /// <summary>
    /// The Win32 functions the add-in calls
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("gdi32.dll")]
        internal static extern IntPtr CreateRectRgn(int left, int top, int right, int bottom);

        [DllImport("user32.dll")]
        internal static extern int SetWindowRgn(IntPtr hWnd, IntPtr hRgn, bool redraw);
    }
}
