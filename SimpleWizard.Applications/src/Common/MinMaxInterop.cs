using System.Runtime.InteropServices;

namespace SimpleWizard.Applications.Common
{
    /// <summary>
    /// Helper static class for WPF Window maximize to avoid covering task bar
    /// </summary>
    public static class MinMaxInterop
    {
        [DllImport("user32",EntryPoint="GetMonitorInfo")]
        public static extern bool GetMonitorInfo(System.IntPtr hMonitor, MONITORINFO lpmi);

        /// <summary>
        /// flags is passed unchanged to the native MonitorFromWindow.
        /// </summary>
        [DllImport("User32",EntryPoint = "MonitorFromWindow")]
        public static extern System.IntPtr MonitorFromWindow(System.IntPtr handle, int flags);

    }
}
