using System;
using System.Runtime.InteropServices;

namespace PTAnalyzer.Interops
{
    /// <summary>
    /// Window messages to the host platform's window. Without a host window (IntPtr.Zero) there is
    /// nobody to tell, so nothing is sent.
    /// </summary>
    public static class NativeInterops
    {
        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        private static extern bool PostMessageNative(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessageNative(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        public static bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            return hWnd != IntPtr.Zero && PostMessageNative(hWnd, msg, wParam, lParam);
        }

        public static int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam)
        {
            return hWnd == IntPtr.Zero ? 0 : (int)SendMessageNative(hWnd, msg, (IntPtr)wParam, (IntPtr)lParam);
        }
    }
}
