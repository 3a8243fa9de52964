/*
 * Sets the process DPI awareness mode and reads the DPI of a window or of the screen, choosing the
 * newest Windows API the running system exports. The static constructor looks up the newer user32
 * functions by name and keeps them as delegates, and a null delegate sends each public method to
 * an older call. EnsureDpiAwareness and AvoidDpiAwareness change process-wide state.
 * GetDpiForWindowOrSystem falls back to GetSystemDpi, which in turn falls back to GDI device caps.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace LORDELIX.WinDLL
{
    public static class DPIHelper
    {
        /// <summary>
        /// This public extern binds on its first call, so on a system without the export the call
        /// throws; the class itself uses the delegate resolved in the static constructor instead.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern uint GetDpiForWindow(IntPtr hWnd);

        [DllImport("shcore.dll")]
        private static extern int SetProcessDpiAwareness(PROCESS_DPI_AWARENESS awareness);
        [DllImport("user32.dll")]
        private static extern bool SetProcessDPIAware();

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr GetModuleHandle(string lpModuleName);

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string procName);

        [DllImport("user32.dll")]
        private static extern uint GetDpiForSystem();

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        /// <summary>
        /// Stays null when user32 lacks SetProcessDpiAwarenessContext; the awareness methods then
        /// use the older shcore or user32 calls.
        /// </summary>
        private static SetProcessDpiAwarenessContextDelegate _setProcessDpiAwarenessContext;
        /// <summary>
        /// These are the pseudo-handle values Windows defines for awareness contexts, passed as
        /// IntPtr.
        /// </summary>
        private static readonly IntPtr DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2 = new IntPtr(-4);
        private static readonly IntPtr DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE = new IntPtr(-3);
        private static readonly IntPtr DPI_AWARENESS_CONTEXT_SYSTEM_AWARE = new IntPtr(-2);
        private static readonly IntPtr DPI_AWARENESS_CONTEXT_UNAWARE = new IntPtr(-1);

        /// <summary>
        /// Index for GetDeviceCaps that asks for horizontal pixels per logical inch.
        /// </summary>
        private const int LOGPIXELSX = 88;

        private static GetDpiForWindowDelegate _getDpiForWindow;

        /// <summary>
        /// Resolving by name lets the type load on systems without these exports, where the
        /// delegate stays null. GetModuleHandle does not load a module, so if user32 is not loaded
        /// yet, both delegates stay null.
        /// </summary>
        static DPIHelper()
        {
            IntPtr user32 = GetModuleHandle("user32.dll");
            if (user32 != IntPtr.Zero)
            {
                IntPtr proc = GetProcAddress(user32, "GetDpiForWindow");
                if (proc != IntPtr.Zero)
                {
                    _getDpiForWindow = (GetDpiForWindowDelegate)Marshal.GetDelegateForFunctionPointer(
                        proc, typeof(GetDpiForWindowDelegate));
                }
            }
            // Try to get SetProcessDpiAwarenessContext (Windows 10+)
            IntPtr hModule = GetModuleHandle("user32.dll");
            if (hModule != IntPtr.Zero)
            {
                IntPtr proc = GetProcAddress(hModule, "SetProcessDpiAwarenessContext");
                if (proc != IntPtr.Zero)
                {
                    _setProcessDpiAwarenessContext =
                        (SetProcessDpiAwarenessContextDelegate)Marshal.GetDelegateForFunctionPointer(
                            proc, typeof(SetProcessDpiAwarenessContextDelegate));
                }
            }
        }

        /// <summary>
        /// Ensures proper DPI awareness for the application
        /// </summary>
        public static void EnsureDpiAwareness()
        {
            // A process can set its awareness only once, and every return value here is discarded,
            // so this must run before any window exists; a failed call leaves the earlier mode in
            // place.
            if (_setProcessDpiAwarenessContext != null)
            {
                // Windows 10 1703+ - Per Monitor V2
                _setProcessDpiAwarenessContext(DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2);
            }
            else if (Environment.OSVersion.Version >= new Version(6, 3))
            {
                // Windows 8.1+ - Per Monitor
                SetProcessDpiAwareness(PROCESS_DPI_AWARENESS.PROCESS_PER_MONITOR_DPI_AWARE);
            }
            else
            {
                // Older Windows - System DPI aware
                SetProcessDPIAware();
            }
        }

        /// <summary>
        /// Disables DPI awareness (forces 96 DPI)
        /// </summary>
        public static void AvoidDpiAwareness()
        {
            // No branch covers older systems, because SetProcessDPIAware has no inverse.
            if (_setProcessDpiAwarenessContext != null)
            {
                _setProcessDpiAwarenessContext(DPI_AWARENESS_CONTEXT_UNAWARE);
            }
            else if (Environment.OSVersion.Version >= new Version(6, 3))
            {
                SetProcessDpiAwareness(PROCESS_DPI_AWARENESS.PROCESS_DPI_UNAWARE);
            }
            // For older Windows, can't be truly DPI unaware
        }

        /// <summary>
        /// Gets DPI for window or system (works on all Windows versions)
        /// </summary>
        public static uint GetDpiForWindowOrSystem(IntPtr hwnd)
        {
            // Gives the DPI of the window's monitor: 96 at 100% scaling, 144 at 150%.
            if (_getDpiForWindow != null)
            {
                return _getDpiForWindow(hwnd);
            }
            else
            {
                // Windows 10 1607 - Get system DPI

                if (Environment.OSVersion.Version.Major >= 10)
                {
                    // The system DPI does not follow the monitor hwnd is on.
                    return GetSystemDpi();
                }
                else
                {
                    // Old Windows - use screen DPI
                    using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
                    {
                        // GetHdc locks the Graphics, so ReleaseHdc must come before the using
                        // block disposes it, with no Graphics calls in between.
                        IntPtr hdc = graphics.GetHdc();
                        int dpi = GetDeviceCaps(hdc, LOGPIXELSX);
                        graphics.ReleaseHdc(hdc);
                        return (uint)dpi;
                    }
                }
            }
        }
        /// <summary>
        /// The export is checked on every call instead of being cached.
        /// </summary>
        public static uint GetSystemDpi()
        {
            // Windows 10 1607+ - Use GetDpiForSystem
            if (GetProcAddress(GetModuleHandle("user32.dll"), "GetDpiForSystem") != IntPtr.Zero)
            {
                return GetDpiForSystem();
            }
            else
            {
                // Fallback to old method
                using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
                {
                    IntPtr hdc = graphics.GetHdc();
                    int dpi = GetDeviceCaps(hdc, LOGPIXELSX);
                    graphics.ReleaseHdc(hdc);
                    return (uint)dpi;
                }
            }
        }
        // Delegate for the function pointer
        private delegate uint GetDpiForWindowDelegate(IntPtr hWnd);

        // Enum for DPI awareness levels
        private enum PROCESS_DPI_AWARENESS
        {
            PROCESS_DPI_UNAWARE = 0,
            PROCESS_SYSTEM_DPI_AWARE = 1,
            PROCESS_PER_MONITOR_DPI_AWARE = 2
        }

        /// <summary>
        /// The bool it returns is ignored by both callers.
        /// </summary>
        private delegate bool SetProcessDpiAwarenessContextDelegate(IntPtr dpiFlag);
    }
}
