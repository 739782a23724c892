using System.Runtime.InteropServices;

namespace SimpleWizard.Applications.Common
{
    /// <summary>
    /// The native POINT layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int x;
        public int y;
    }
}
