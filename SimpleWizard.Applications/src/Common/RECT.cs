/*
 * Holds a rectangle's four edges in sequential layout, matching the native RECT for interop.
 */
using System.Runtime.InteropServices;

namespace SimpleWizard.Applications.Common
{
    /// <summary>
    /// The native RECT layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        /// <summary>
        /// Keep this field order, since sequential layout places fields by declaration order.
        /// </summary>
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
}
