/*
 * Declares three user32 functions: getting the foreground window, copying its title into a
 * caller-sized StringBuilder, and getting the id of its owning process.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace QuataVik
{
    /// <summary>
    /// user32 imports for the foreground window.
    /// </summary>
    internal class WinApiProvider
    {
        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int count);

        [DllImport("user32.dll")]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int processId);
    }
}
