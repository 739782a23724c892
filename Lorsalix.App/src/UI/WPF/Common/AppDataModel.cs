using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Lorsalix.App.UI.WPF.Common
{
    /// <summary>
    /// Base of the models the views bind to: property change notification and weak listening to
    /// other models.
    /// </summary>
    public abstract class AppDataModel : IAppDataModel
    {
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Methods
        /// <summary>
        /// Raises PropertyChanged with the plain name of the property read by the expression,
        /// e.g. RaisePropertyChanged(() => IsWorking) raises "IsWorking".
        /// </summary>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            RaisePropertyChanged(((MemberExpression)propertyExpression.Body).Member.Name);
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Listens to every property change of the source without the source keeping this model
        /// alive. The handler runs on the thread that raises the change.
        /// </summary>
        protected void AddWeakEventListener(INotifyPropertyChanged source, PropertyChangedEventHandler handler)
        {
            PropertyChangedEventManager.AddHandler(source, ToEventHandler(handler), string.Empty);
        }

        protected void RemoveWeakEventListener(INotifyPropertyChanged source, PropertyChangedEventHandler handler)
        {
            PropertyChangedEventManager.RemoveHandler(source, ToEventHandler(handler), string.Empty);
        }

        /// <summary>
        /// Same target and method as the handler, so a later remove finds what was added and the
        /// weak reference is to the listening model itself.
        /// </summary>
        private static EventHandler<PropertyChangedEventArgs> ToEventHandler(PropertyChangedEventHandler handler)
        {
            return (EventHandler<PropertyChangedEventArgs>)Delegate.CreateDelegate(
                typeof(EventHandler<PropertyChangedEventArgs>), handler.Target, handler.Method);
        }
        #endregion
    }
}
