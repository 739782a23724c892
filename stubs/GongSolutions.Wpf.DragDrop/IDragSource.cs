// Stand-in for GongSolutions.Wpf.DragDrop (gong-wpf-dragdrop), not served as a package here.
// Written from its callers only (Lorsalix.App.UI.WPF.DragDrop.Gong): the members they call.
namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// Handles drags started from an element marked with DragDrop.IsDragSource.
    /// </summary>
    public interface IDragSource
    {
        /// <summary>
        /// Sets Data and Effects to start the drag.
        /// </summary>
        void StartDrag(IDragInfo dragInfo);

        /// <summary>
        /// Called once the data has been dropped on a target.
        /// </summary>
        void Dropped(IDropInfo dropInfo);
    }
}
