// Stand-in for GongSolutions.Wpf.DragDrop (gong-wpf-dragdrop), not served as a package here.
// Written from its callers only (Lorsalix.App.UI.WPF.DragDrop.Gong): the members they call.
namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// Handles drops on an element marked with DragDrop.IsDropTarget.
    /// </summary>
    public interface IDropTarget
    {
        /// <summary>
        /// Sets Effects to accept or refuse the data under the mouse.
        /// </summary>
        void DragOver(IDropInfo dropInfo);

        void Drop(IDropInfo dropInfo);
    }
}
