/*
 * Handles only WM_GETMINMAXINFO. It finds the window's monitor, reads that monitor's full and work
 * rectangles, and writes the work area's size and offset into the MINMAXINFO that Windows passed,
 * so a maximized window fills the work area.
 */
using System;
using System.Runtime.InteropServices;

namespace WPFprototype
{
    /// <summary>
    /// Window hook that keeps a maximized WindowStyle=None window inside the work area of its
    /// monitor, so it doesn't cover the task bar.
    /// </summary>
    public static class WindowFix
    {
        private const int WM_GETMINMAXINFO = 0x0024;
        private const int MONITOR_DEFAULTTONEAREST = 2;

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X, Y;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left, Top, Right, Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MINMAXINFO
        {
            public POINT Reserved, MaxSize, MaxPosition, MinTrackSize, MaxTrackSize;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MONITORINFO
        {
            public int Size;
            public RECT Monitor, Work;
            public int Flags;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr hwnd, int flags);

        [DllImport("user32.dll")]
        private static extern bool GetMonitorInfo(IntPtr monitor, ref MONITORINFO info);

        public static IntPtr HookProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg != WM_GETMINMAXINFO)
            {
                return IntPtr.Zero;
            }

            // GetMonitorInfo needs Size set to the struct's byte size before the call.
            MONITORINFO info = new MONITORINFO { Size = Marshal.SizeOf<MONITORINFO>() };
            // Nearest monitor, so a window partly off screen still gets one.
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
            // If either call fails, the message passes through unchanged.
            if (monitor != IntPtr.Zero && GetMonitorInfo(monitor, ref info))
            {
                MINMAXINFO minMax = Marshal.PtrToStructure<MINMAXINFO>(lParam);
                // MaxPosition is relative to the monitor's own origin, not the virtual screen.
                // Example: a monitor at Left 1920 with a 48-pixel task bar on its left has
                // Work.Left 1968, giving X = 48.
                minMax.MaxPosition.X = info.Work.Left - info.Monitor.Left;
                minMax.MaxPosition.Y = info.Work.Top - info.Monitor.Top;
                minMax.MaxSize.X = info.Work.Right - info.Work.Left;
                minMax.MaxSize.Y = info.Work.Bottom - info.Work.Top;
                Marshal.StructureToPtr(minMax, lParam, false);
            }
            // handled stays false, so default processing still runs and reads the edited values.
            return IntPtr.Zero;
        }
    }
}
