/*
 * Mirrors the Win32 MINMAXINFO structure, so the POINT fields must stay in native order.
 */
using System.Windows;
using System.Windows.Controls;

namespace SimpleWizard.Applications.Common
{
    public struct MINMAXINFO
    {
        public POINT ptReserved;
        public POINT ptMaxSize;
        public POINT ptMaxPosition;
        public POINT ptMinTrackSize;
        public POINT ptMaxTrackSize;
    };
}
