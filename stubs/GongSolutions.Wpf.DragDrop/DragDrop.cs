// Stand-in for GongSolutions.Wpf.DragDrop (gong-wpf-dragdrop), not served as a package here.
// Written from its callers only: the attached properties a view sets to route WPF drag and drop
// to an IDragSource and an IDropTarget.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// Attached properties: IsDragSource with DragHandler starts a drag of the item pressed on,
    /// IsDropTarget with DropHandler accepts it. Drags stay within the process.
    /// </summary>
    public static class DragDrop
    {
        #region Fields
        private const string DataFormat = "GongSolutions.Wpf.DragDrop.DragInfo";

        /// <summary>
        /// The drag pressed on but not yet started; one at a time, as there is one mouse.
        /// </summary>
        private static DragInfo _PendingDrag;
        private static Point _DragStartPosition;
        #endregion

        #region Attached Properties
        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached(
            "IsDragSource", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDragSourceChanged));

        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached(
            "IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDropTargetChanged));

        public static readonly DependencyProperty DragHandlerProperty = DependencyProperty.RegisterAttached(
            "DragHandler", typeof(IDragSource), typeof(DragDrop));

        public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached(
            "DropHandler", typeof(IDropTarget), typeof(DragDrop));

        public static bool GetIsDragSource(UIElement target)
        {
            return (bool)target.GetValue(IsDragSourceProperty);
        }

        public static void SetIsDragSource(UIElement target, bool value)
        {
            target.SetValue(IsDragSourceProperty, value);
        }

        public static bool GetIsDropTarget(UIElement target)
        {
            return (bool)target.GetValue(IsDropTargetProperty);
        }

        public static void SetIsDropTarget(UIElement target, bool value)
        {
            target.SetValue(IsDropTargetProperty, value);
        }

        public static IDragSource GetDragHandler(UIElement target)
        {
            return (IDragSource)target.GetValue(DragHandlerProperty);
        }

        public static void SetDragHandler(UIElement target, IDragSource value)
        {
            target.SetValue(DragHandlerProperty, value);
        }

        public static IDropTarget GetDropHandler(UIElement target)
        {
            return (IDropTarget)target.GetValue(DropHandlerProperty);
        }

        public static void SetDropHandler(UIElement target, IDropTarget value)
        {
            target.SetValue(DropHandlerProperty, value);
        }
        #endregion

        #region Drag Source
        private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.PreviewMouseLeftButtonDown -= DragSource_PreviewMouseLeftButtonDown;
            element.PreviewMouseMove -= DragSource_PreviewMouseMove;

            if ((bool)e.NewValue)
            {
                element.PreviewMouseLeftButtonDown += DragSource_PreviewMouseLeftButtonDown;
                element.PreviewMouseMove += DragSource_PreviewMouseMove;
            }
        }

        private static void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var element = (UIElement)sender;
            object item = GetItemUnder(element, e.OriginalSource as DependencyObject);

            // Pressing on no item (empty space, a scroll bar) starts nothing.
            _PendingDrag = item == null ? null : new DragInfo(item, element, GetDragHandler(element));
            _DragStartPosition = e.GetPosition(element);
        }

        /// <summary>
        /// Starts the drag once the mouse has moved past the system drag distance with the button
        /// held; the handler decides the data and the effects.
        /// </summary>
        private static void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var element = (UIElement)sender;
            DragInfo dragInfo = _PendingDrag;
            if (dragInfo == null || dragInfo.VisualSource != element || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            Vector moved = e.GetPosition(element) - _DragStartPosition;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            _PendingDrag = null;
            if (dragInfo.Handler == null)
            {
                return;
            }

            dragInfo.Handler.StartDrag(dragInfo);
            if (dragInfo.Data != null && dragInfo.Effects != DragDropEffects.None)
            {
                System.Windows.DragDrop.DoDragDrop(element, new DataObject(DataFormat, dragInfo), dragInfo.Effects);
            }
        }

        /// <summary>
        /// The item of the container pressed on in an ItemsControl, else the element's DataContext.
        /// </summary>
        private static object GetItemUnder(UIElement element, DependencyObject originalSource)
        {
            var itemsControl = element as ItemsControl;
            if (itemsControl == null)
            {
                var frameworkElement = element as FrameworkElement;
                return frameworkElement == null ? null : frameworkElement.DataContext;
            }

            DependencyObject container = originalSource == null ? null : ItemsControl.ContainerFromElement(itemsControl, originalSource);
            return container == null ? null : itemsControl.ItemContainerGenerator.ItemFromContainer(container);
        }
        #endregion

        #region Drop Target
        private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.DragEnter -= DropTarget_DragOver;
            element.DragOver -= DropTarget_DragOver;
            element.Drop -= DropTarget_Drop;

            element.AllowDrop = (bool)e.NewValue;
            if ((bool)e.NewValue)
            {
                element.DragEnter += DropTarget_DragOver;
                element.DragOver += DropTarget_DragOver;
                element.Drop += DropTarget_Drop;
            }
        }

        /// <summary>
        /// The handler's Effects decide the cursor and whether the drop is allowed; data from
        /// elsewhere is refused.
        /// </summary>
        private static void DropTarget_DragOver(object sender, DragEventArgs e)
        {
            IDropTarget handler = GetDropHandler((UIElement)sender);
            var dragInfo = e.Data.GetData(DataFormat) as DragInfo;
            e.Effects = DragDropEffects.None;

            if (handler != null && dragInfo != null)
            {
                var dropInfo = new DropInfo(dragInfo.Data);
                handler.DragOver(dropInfo);
                e.Effects = dropInfo.Effects;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Hands the drop to the target, then tells the source it was dropped.
        /// </summary>
        private static void DropTarget_Drop(object sender, DragEventArgs e)
        {
            IDropTarget handler = GetDropHandler((UIElement)sender);
            var dragInfo = e.Data.GetData(DataFormat) as DragInfo;

            if (handler != null && dragInfo != null)
            {
                var dropInfo = new DropInfo(dragInfo.Data);
                handler.Drop(dropInfo);
                dragInfo.Handler.Dropped(dropInfo);
            }

            e.Handled = true;
        }
        #endregion
    }
}
