using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Lorsalix.App.Common
{
    /// <summary>
    /// Base of the observable model objects: raises PropertyChanged for a property named by an
    /// expression or by name.
    /// </summary>
    public class BasePropertyAwareObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the property the expression reads, e.g. () => this.Address.
        /// </summary>
        protected void SendPropertyChanged<T>(Expression<Func<T>> property)
        {
            SendPropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        /// <summary>
        /// Raises PropertyChanged for the named property.
        /// </summary>
        protected void SendPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
