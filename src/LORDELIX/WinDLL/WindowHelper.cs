/*
 * Wraps user32 calls for MDI child windows and their contents. They test whether a handle is an
 * MDI child, whether it is maximized, and whether another maximized child hides it. They also
 * place an inner window under a top margin, strip a child's caption, and change a title with a
 * single repaint. Every method acts on window handles at once and keeps no state.
 */
using System;
using System.Runtime.InteropServices;

namespace LORDELIX.WinDLL
{
    public static class WindowHelper
    {
        private const int WS_CHILD = 0x40000000;
        private const int WS_EX_MDICHILD = 0x00000040;
        private const int GWL_STYLE = -16;
        private const int GWL_EXSTYLE = -20;
        private const int WM_MDIGETACTIVE = 0x229;
        private const int WS_MAXIMIZE = 0x1000000;

        private const uint SWP_NOZORDER = 0x0004;
        private const uint SWP_NOACTIVATE = 0x0010;
        private const uint SWP_FRAMECHANGED = 0x0020;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_NOSIZE = 0x0001;
        private const int WS_CAPTION = 0x00C00000;

        private const int WM_SETREDRAW = 0x0B;
        private const uint RDW_FRAME = 0x0400;
        private const uint RDW_INVALIDATE = 0x1;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr GetParent(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg,
                                                 IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        public static extern bool BringWindowToTop(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool RedrawWindow(IntPtr hWnd, IntPtr lprcUpdate,
                                                IntPtr hrgnUpdate, uint flags);


        /// <summary>
        /// All three tests must pass: a parent, the MDI-child extended style, and the WS_CHILD
        /// style. A zero handle returns false at once.
        /// </summary>
        public static bool IsMDIChild(IntPtr hWnd)
        {
            if (hWnd == IntPtr.Zero)
                return false;

            var p = GetParent(hWnd);
            if (p == IntPtr.Zero)
                return false;

            var ex = GetWindowLong(hWnd, GWL_EXSTYLE);
            if ((ex & WS_EX_MDICHILD) == 0)
                return false;

            var style = GetWindowLong(hWnd, GWL_STYLE);
            return (style & WS_CHILD) != 0;
        }

        public static bool IsMDIChildMaximized(IntPtr hWnd)
        {
            return IsMDIChild(hWnd) && WinDLL.IsZoomed(hWnd);
        }

        /// <summary>
        /// The MDI client replies to WM_MDIGETACTIVE with the active child's handle. The window
        /// counts as covered only when a different child is active and maximized. With no active
        /// child the handle is zero, GetWindowLong fails and returns 0, and the result is false.
        /// </summary>
        public static bool IsMDIChildCovered(IntPtr childHandle)
        {
            if (childHandle == IntPtr.Zero)
                return false;

            // The MDI client, the child's parent, answers WM_MDIGETACTIVE.
            var parent = GetParent(childHandle);
            if (parent == IntPtr.Zero)
                return false;

            IntPtr activeChildHandle =
                SendMessage(parent, WM_MDIGETACTIVE, IntPtr.Zero, IntPtr.Zero);

            return activeChildHandle != childHandle &&
                   (GetWindowLong(activeChildHandle, GWL_STYLE) & WS_MAXIMIZE) != 0;
        }


        /// <summary>
        /// The inner window fills the client area below the margin. A client of 800x600 with
        /// marginTop 30 puts it at (0,30) with size 800x570.
        /// </summary>
        public static void SetTopMargin(IntPtr mdiChildHandle,
                                        IntPtr innerWindowHandle,
                                        int marginTop)
        {
            if (mdiChildHandle == IntPtr.Zero || innerWindowHandle == IntPtr.Zero)
                return;

            if (WinDLL.GetClientRect(mdiChildHandle, out WinDLL.RECT lpParentRect))
            {
                int innerWndWidth = lpParentRect.Right - lpParentRect.Left;
                int innerWndHeight = (lpParentRect.Bottom - lpParentRect.Top) - marginTop;

                WinDLL.SetWindowPos(innerWindowHandle, IntPtr.Zero,
                                    0, marginTop,
                                    innerWndWidth, innerWndHeight,
                                    SWP_NOZORDER | SWP_NOACTIVATE);
            }
        }

        public static void RemoveTitleBar(IntPtr mdiChildHandle)
        {
            if (mdiChildHandle == IntPtr.Zero)
                return;

            // WS_CAPTION combines the border and dialog-frame bits, so clearing it removes both.
            int style = GetWindowLong(mdiChildHandle, GWL_STYLE);
            SetWindowLong(mdiChildHandle, GWL_STYLE, style & ~WS_CAPTION);

            // SWP_FRAMECHANGED makes Windows recompute the nonclient area for the new style;
            // without it the old caption stays until the next frame change. SWP_NOMOVE and
            // SWP_NOSIZE make the zero coordinates ignored.
            WinDLL.SetWindowPos(mdiChildHandle, IntPtr.Zero, 0, 0, 0, 0,
                                SWP_FRAMECHANGED | SWP_NOMOVE |
                                SWP_NOZORDER | SWP_NOSIZE);
        }
        public static void SetWindowTitle(IntPtr hWnd, string text)
        {
            // Drawing stays off while the text changes. The frame is then invalidated, so the
            // caption, which sits in the nonclient area, repaints once with the new text.
            SendMessage(hWnd, WM_SETREDRAW, IntPtr.Zero, IntPtr.Zero);
            WinDLL.SetWindowText(hWnd, text);
            SendMessage(hWnd, WM_SETREDRAW, new IntPtr(1), IntPtr.Zero);
            RedrawWindow(hWnd, IntPtr.Zero, IntPtr.Zero, RDW_FRAME | RDW_INVALIDATE);
        }
    }
}
