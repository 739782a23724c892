using GongSolutions.Wpf.DragDrop;

namespace Lorsalix.App.UI.WPF.DragDrop
{
    /// <summary>
    /// Drag source and drop target of one list, handing the drag and drop to the delegates set.
    /// </summary>
    public interface IDragDropViewModel : IDragSource, IDropTarget
    {
        /// <summary>
        /// The object dragged from; the origin of its drags.
        /// </summary>
        object Source { get; set; }

        object DropDestination { get; set; }

        DragConditionHandler OnStartDrag { get; set; }

        DropConditionHandler OnDragOver { get; set; }

        DropConditionHandler OnDrop { get; set; }
    }
}
