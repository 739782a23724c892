/*
 * Sequential, auto-charset mirror of the Win32 MONITORINFO structure, with cbSize preset to its
 * own marshalled size.
 */
using System.Runtime.InteropServices;

namespace SimpleWizard.Applications.Common
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public class MONITORINFO
    {
        public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));

        public RECT rcMonitor = new RECT();

        public RECT rcWork = new RECT();

        public int dwFlags;
    }
}
