// Stand-in for GongSolutions.Wpf.DragDrop (gong-wpf-dragdrop), not served as a package here.
// Written from its callers only (Lorsalix.App.UI.WPF.DragDrop.Gong): the members they call.
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// The data of a drag as a drop target sees it.
    /// </summary>
    internal class DropInfo : IDropInfo
    {
        /// <summary>
        /// Effects starts as None, so the target must accept the drop.
        /// </summary>
        public DropInfo(object data)
        {
            Data = data;
        }

        public object Data { get; private set; }

        public DragDropEffects Effects { get; set; }
    }
}
