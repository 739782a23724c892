namespace Lorsalix.App.UI.WPF.DragDrop
{
    /// <summary>
    /// Handles the start of a drag.
    /// </summary>
    public delegate void DragConditionHandler(IDragCondition dragCondition);

    /// <summary>
    /// Handles a drag over, or a drop on, a destination.
    /// </summary>
    public delegate void DropConditionHandler(IDropCondition dropCondition);
}
