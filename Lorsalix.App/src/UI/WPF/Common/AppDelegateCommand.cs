/*
 * Each constructor passes its actions unchanged to the WAF DelegateCommand; with a parameterless
 * Action the command parameter is ignored.
 */
using System;
using System.Waf.Applications;

namespace Lorsalix.App.UI.WPF.Common
{
    /// <summary>
    /// The view models' command. It is a DelegateCommand, so CommandHelper.RaiseCanExecuteChanged
    /// refreshes it.
    /// </summary>
    public class AppDelegateCommand : DelegateCommand
    {
        #region Constructors
        public AppDelegateCommand(Action execute)
            : base(execute)
        {
        }

        public AppDelegateCommand(Action<object> execute)
            : base(execute)
        {
        }

        /// <summary>
        /// Without a canExecute function the command stays enabled; with one, the command is
        /// disabled whenever it returns false.
        /// </summary>
        public AppDelegateCommand(Action execute, Func<bool> canExecute)
            : base(execute, canExecute)
        {
        }

        public AppDelegateCommand(Action<object> execute, Func<object, bool> canExecute)
            : base(execute, canExecute)
        {
        }
        #endregion
    }
}
