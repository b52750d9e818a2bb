/*
 * Declares the Win32 calls and constants the add-in uses, and an extension that makes a window a
 * child window. ConvertToChildWindow reads the window's style with GetWindowLong, clears the popup
 * bit, sets the child bit and writes the style back with SetWindowLong.
 */
using System;
using System.Runtime.InteropServices;

namespace Telbeno.Lmo.Helper
{
    /// <summary>
    /// The Win32 functions the add-in calls
    /// </summary>
    internal static class NativeMethods
    {
        internal const int GWL_STYLE = -16;
        internal const int WS_CHILD = 0x40000000;
        /// <summary>
        /// 0x80000000 is outside the int range, so unchecked is needed to keep its top bit, which
        /// gives a negative int.
        /// </summary>
        internal const int WS_POPUP = unchecked((int)0x80000000);

        [DllImport("gdi32.dll")]
        internal static extern IntPtr CreateRectRgn(int left, int top, int right, int bottom);

        [DllImport("user32.dll")]
        internal static extern int SetWindowRgn(IntPtr hWnd, IntPtr hRgn, bool redraw);

        /// <summary>
        /// MarshalAs Bool maps the four-byte Win32 BOOL to a .NET bool.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);

        [DllImport("user32.dll")]
        internal static extern int GetWindowLong(IntPtr hWnd, int index);

        [DllImport("user32.dll")]
        internal static extern int SetWindowLong(IntPtr hWnd, int index, int value);

        [DllImport("user32.dll")]
        internal static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        /// <summary>
        /// Each icon handle that ExtractIconEx puts into the arrays must later be released with
        /// DestroyIcon.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        internal static extern uint ExtractIconEx(string file, int index, IntPtr[] largeIcons, IntPtr[] smallIcons, uint icons);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool DestroyIcon(IntPtr icon);

        /// <summary>
        /// Sequential layout keeps the four ints in the order of the Win32 RECT, so GetWindowRect
        /// fills each field correctly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }
    }
}

namespace Telbeno.Lmo.Helper
{
    /// <summary>
    /// Functions of window handles
    /// </summary>
    public static class WindowHandleExtensions
    {
        /// <summary>
        /// Makes the window a child window, so that Office can place it in its task pane
        /// </summary>
        public static void ConvertToChildWindow(this IntPtr handle)
        {
            int style = NativeMethods.GetWindowLong(handle, NativeMethods.GWL_STYLE);
            // A window cannot be both a popup and a child, so the popup bit is cleared first. For
            // example, a style of 0x80CF0000 becomes 0x40CF0000.
            NativeMethods.SetWindowLong(handle, NativeMethods.GWL_STYLE, (style & ~NativeMethods.WS_POPUP) | NativeMethods.WS_CHILD);
        }
    }
}
