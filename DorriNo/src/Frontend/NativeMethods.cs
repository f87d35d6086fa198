/*
 * Exposes the user32 SetForegroundWindow function through P/Invoke, taking a native window handle.
 */
using System;
using System.Runtime.InteropServices;

namespace DorriNo.StandaloneApp.Frontend
{
    internal static class NativeMethods
    {
        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
