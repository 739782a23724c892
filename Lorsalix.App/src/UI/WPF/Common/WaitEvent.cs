using System.ComponentModel;
using System.Threading;

namespace Lorsalix.App.UI.WPF.Common
{
    /// <summary>
    /// Blocks a worker thread until another thread stops the wait; IsWaiting is observable.
    /// </summary>
    public class WaitEvent : INotifyPropertyChanged
    {
        #region Fields
        private readonly ManualResetEvent _Released = new ManualResetEvent(false);
        private bool _IsWaiting;
        #endregion

        #region Properties
        public bool IsWaiting
        {
            get { return _IsWaiting; }
            private set
            {
                if (_IsWaiting != value)
                {
                    _IsWaiting = value;
                    PropertyChangedEventHandler handler = PropertyChanged;
                    if (handler != null)
                    {
                        handler(this, new PropertyChangedEventArgs("IsWaiting"));
                    }
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Blocks until StopWaiting; a StopWaiting that came before this call is not remembered.
        /// </summary>
        public void Wait()
        {
            _Released.Reset();
            IsWaiting = true;
            _Released.WaitOne();
            IsWaiting = false;
        }

        /// <summary>
        /// Releases the thread blocked in Wait, if any.
        /// </summary>
        public void StopWaiting()
        {
            _Released.Set();
        }
        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
