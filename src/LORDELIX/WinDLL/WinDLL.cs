/*
 * Declares the user32 window functions the window helpers call through P/Invoke, plus a RECT laid
 * out like the Win32 structure so those calls can fill it directly.
 */
using System;
using System.Runtime.InteropServices;

namespace LORDELIX.WinDLL
{
    /// <summary>
    /// user32 imports shared by the window helpers.
    /// </summary>
    public static class WinDLL
    {
        /// <summary>
        /// Sequential layout keeps the fields in Win32 order: Left, Top, Right, Bottom. Reordering
        /// them would make GetWindowRect and GetClientRect fill the wrong edges.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            /// <summary>
            /// Width and Height are derived from the edges. For example, Left 100 and Right 740
            /// give a Width of 640.
            /// </summary>
            public int Width { get { return Right - Left; } }
            public int Height { get { return Bottom - Top; } }
        }

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool GetClientRect(IntPtr hWnd, out RECT lpRect);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool SetWindowText(IntPtr hWnd, string lpString);

        [DllImport("user32.dll")]
        public static extern bool IsZoomed(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);
    }
}
