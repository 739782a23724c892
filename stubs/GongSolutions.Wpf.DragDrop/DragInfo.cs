// Stand-in for GongSolutions.Wpf.DragDrop (gong-wpf-dragdrop), not served as a package here.
// Written from its callers only (Lorsalix.App.UI.WPF.DragDrop.Gong): the members they call.
using System.Collections;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// A drag pressed on one item of a drag source.
    /// </summary>
    internal class DragInfo : IDragInfo
    {
        #region Constructors
        /// <summary>
        /// Data starts as the item itself; Effects starts as None.
        /// </summary>
        public DragInfo(object item, UIElement visualSource, IDragSource handler)
        {
            Data = item;
            SourceItems = new[] { item };
            VisualSource = visualSource;
            Handler = handler;
        }
        #endregion

        #region Properties
        public object Data { get; set; }

        public DragDropEffects Effects { get; set; }

        public IEnumerable SourceItems { get; private set; }

        /// <summary>
        /// The element the mouse was pressed on.
        /// </summary>
        public UIElement VisualSource { get; private set; }

        public IDragSource Handler { get; private set; }
        #endregion
    }
}
