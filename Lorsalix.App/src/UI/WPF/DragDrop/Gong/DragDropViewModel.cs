/*
 * Adapts Gong drag-and-drop callbacks into the handler properties set by the owner. A drag start
 * wraps the drag info in a DragCondition kept in a static field. Later DragOver, Drop and Dropped
 * calls pass that condition inside a DropCondition, together with DropDestination or Source. A
 * callback whose handler is null notifies no one, and Dropped also clears the stored condition.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using GongSolutions.Wpf.DragDrop;

namespace Lorsalix.App.UI.WPF.DragDrop.Gong
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IDragDropViewModel))]
    public class DragDropViewModel : IDragDropViewModel
    {
        #region Fields
        /// <summary>
        /// Static, so a drag started in one instance is visible to the drop target in another, even
        /// though instances are NonShared.
        /// </summary>
        protected static DragCondition DragConditionInfo;
        #endregion
        #region Properties
        public object Source { get; set; }
        public object DropDestination { get; set; }

        public DragConditionHandler OnStartDrag { get; set; }
        public DropConditionHandler OnDropped { get; set; }
        public DropConditionHandler OnDragOver { get; set; }
        public DropConditionHandler OnDrop { get; set; }
        #endregion
        #region Methods
        #region IDragSource Members

        void IDragSource.StartDrag(IDragInfo dragInfo)
        {
            if (this.OnStartDrag != null)
            {
                int itemCount = dragInfo.SourceItems.Cast<object>().Count();

                // A single dragged item is unwrapped into Data; with two or more items, Data is
                // left as Gong set it.
                if (itemCount == 1)
                {
                    dragInfo.Data = dragInfo.SourceItems.Cast<object>().First();
                }

                DragConditionInfo = new DragCondition(dragInfo, this.Source);
                OnStartDrag(DragConditionInfo);
            }
        }

        void IDragSource.Dropped(IDropInfo dropInfo)
        {
            if (this.OnDropped != null)
            {
                var conditionInfo = new DropCondition(dropInfo, this.Source, DragConditionInfo);
                OnDropped(conditionInfo);
            }

            // Cleared even when there is no handler, so later DragOver or Drop calls see null
            // until the next StartDrag that has an OnStartDrag handler.
            DragConditionInfo = null;
        }
        #endregion

        #region IDropTarget Members

        void IDropTarget.DragOver(IDropInfo dropInfo)
        {
            if (this.OnDragOver != null)
            {
                var conditionInfo = new DropCondition(dropInfo, this.DropDestination, DragConditionInfo);
                OnDragOver(conditionInfo);
            }
        }

        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            if (this.OnDrop != null)
            {
                var conditionInfo = new DropCondition(dropInfo, this.DropDestination, DragConditionInfo);
                OnDrop(conditionInfo);
            }
        }
        #endregion
        #endregion
    }
}
