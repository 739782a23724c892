using System.Windows;
using GongSolutions.Wpf.DragDrop;

namespace Lorsalix.App.UI.WPF.DragDrop.Gong
{
    /// <summary>
    /// Wrapper on in to the Gong's <see cref="GongSolutions.Wpf.DragDrop.IDropInfo"/> interface.
    /// </summary>
    public class DropCondition : IDropCondition
    {
        #region #Fields (3)
        /// <summary>
        /// Effects set through this wrapper go straight to the Gong drop info and decide the drop
        /// cursor and whether dropping is allowed.
        /// </summary>
        private readonly IDropInfo _DropInfo;
        private readonly object _Destination;
        /// <summary>
        /// Carries the drag condition from the drag start so drop handlers can see the origin and
        /// data of the drag.
        /// </summary>
        private readonly IDragCondition _DragConditionInfo;
        #endregion #Fields
        #region #Constructors (1)
        /// <summary>
        /// Initializes a new instance of the <see cref="DropCondition" /> class.
        /// </summary>
        /// <param name="dropInfo">The drop info.</param>
        /// <param name="destination">The destination.</param>
        /// <param name="dragConditionInfo">The drag condition info.</param>
        public DropCondition(IDropInfo dropInfo, object destination, IDragCondition dragConditionInfo)
        {
            // Any argument may be null; only Data and Effects dereference the drop info.
            _DropInfo = dropInfo;
            _Destination = destination;
            _DragConditionInfo = dragConditionInfo;
        }
        #endregion #Constructors

        #region IDropCondition Members

        public object Data
        {
            get { return _DropInfo.Data; }
        }

        public object Destination
        {
            get { return _Destination; }
        }

        public IDragCondition DragConditionInfo
        {
            get { return _DragConditionInfo; }
        }

        public DragDropEffects Effects
        {
            get
            {
                return _DropInfo.Effects;
            }
            set
            {
                _DropInfo.Effects = value;
            }
        }
        #endregion
    }
}
