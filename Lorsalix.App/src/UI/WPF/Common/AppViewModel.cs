using System;
using System.Windows.Threading;

namespace Lorsalix.App.UI.WPF.Common
{
    /// <summary>
    /// Base of the view models: takes its view and becomes the view's DataContext.
    /// </summary>
    /// <typeparam name="TView">The view contract.</typeparam>
    public abstract class AppViewModel<TView> : AppDataModel, IAppViewModel
        where TView : IAppView
    {
        #region Fields
        private readonly TView _View;
        #endregion

        #region Constructors
        /// <summary>
        /// WireCommands runs before the derived constructor's body. The view gets its DataContext
        /// once the dispatcher has finished the work at hand (the start-up, say), so its first
        /// bindings see what the derived constructor and the initialisation set in plain fields.
        /// </summary>
        protected AppViewModel(TView view)
        {
            _View = view;
            WireCommands();
            ((DispatcherObject)(object)view).Dispatcher.BeginInvoke(new Action(() => _View.DataContext = this));
        }
        #endregion

        #region Properties
        public object View
        {
            get { return _View; }
        }

        protected TView ViewCore
        {
            get { return _View; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Creates the view model's commands.
        /// </summary>
        protected virtual void WireCommands()
        {
        }
        #endregion
    }
}
