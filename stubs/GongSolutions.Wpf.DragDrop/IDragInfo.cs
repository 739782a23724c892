// Stand-in for GongSolutions.Wpf.DragDrop (gong-wpf-dragdrop), not served as a package here.
// Written from its callers only (Lorsalix.App.UI.WPF.DragDrop.Gong): the members they call.
using System.Collections;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// What a drag source is asked to start dragging.
    /// </summary>
    public interface IDragInfo
    {
        /// <summary>
        /// The data dragged; the drag does not start while it is null.
        /// </summary>
        object Data { get; set; }

        /// <summary>
        /// Effects allowed; the drag does not start while it is None.
        /// </summary>
        DragDropEffects Effects { get; set; }

        /// <summary>
        /// The items under the mouse when the drag began.
        /// </summary>
        IEnumerable SourceItems { get; }
    }
}
