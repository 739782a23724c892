// Stand-in for GongSolutions.Wpf.DragDrop (gong-wpf-dragdrop), not served as a package here.
// Written from its callers only (Lorsalix.App.UI.WPF.DragDrop.Gong): the members they call.
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// What a drop target is asked about while data is dragged over it or dropped on it.
    /// </summary>
    public interface IDropInfo
    {
        /// <summary>
        /// The data of the drag.
        /// </summary>
        object Data { get; }

        /// <summary>
        /// Set by the target; None refuses the drop.
        /// </summary>
        DragDropEffects Effects { get; set; }
    }
}
