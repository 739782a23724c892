using System.Windows;

namespace Lorsalix.App.UI.WPF.DragDrop
{
    /// <summary>
    /// A drag being started: the handler reads the data and sets the allowed effects.
    /// </summary>
    public interface IDragCondition
    {
        object Data { get; }

        /// <summary>
        /// The object the drag comes from.
        /// </summary>
        object Origin { get; }

        /// <summary>
        /// None refuses the drag.
        /// </summary>
        DragDropEffects Effects { get; set; }
    }
}
