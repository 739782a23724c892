using GongSolutions.Wpf.DragDrop;
using System.Windows;

namespace Lorsalix.App.UI.WPF.DragDrop.Gong
{
    /// <summary>
    /// Wrapper on in to the Gong's <see cref="GongSolutions.Wpf.DragDrop.IDragInfo"/> interface.
    /// </summary>
    public class DragCondition : IDragCondition
    {
        #region #Fields (2)
        /// <summary>
        /// Reads and writes pass straight through to the Gong drag info, so setting Data or Effects
        /// here changes the live drag.
        /// </summary>
        private readonly IDragInfo _DragInfo;
        private readonly object _Origin;
        #endregion #Fields
        #region #Constructors (1)
        /// <summary>
        /// Initializes a new instance of the <see cref="DragCondition" /> class.
        /// </summary>
        /// <param name="dragInfo">The drag info.</param>
        /// <param name="origin">The origin.</param>
        public DragCondition(IDragInfo dragInfo, object origin)
        {
            // The origin is kept apart because the Gong drag info has no slot for the caller's
            // source object.
            _DragInfo = dragInfo;
            _Origin = origin;
        }
        #endregion #Constructors

        #region IDragCondition Members

        public object Data
        {
            get { return _DragInfo.Data; }
            set { _DragInfo.Data = value; }
        }

        public object Origin
        {
            get { return _Origin; }
        }
        public DragDropEffects Effects
        {
            get
            {
                return _DragInfo.Effects;
            }
            set
            {
                _DragInfo.Effects = value;
            }
        }
        #endregion
    }
}
