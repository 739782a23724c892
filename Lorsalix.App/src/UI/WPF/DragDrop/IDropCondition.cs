using System.Windows;

namespace Lorsalix.App.UI.WPF.DragDrop
{
    /// <summary>
    /// A drag over or dropped on a destination.
    /// </summary>
    public interface IDropCondition
    {
        object Data { get; }

        object Destination { get; }

        /// <summary>
        /// The drag as it was started; null when it did not start here.
        /// </summary>
        IDragCondition DragConditionInfo { get; }

        /// <summary>
        /// None refuses the drop.
        /// </summary>
        DragDropEffects Effects { get; set; }
    }
}
