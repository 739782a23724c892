// Stand-in for System.Waf.Applications.DelegateCommand (WPF Application Framework), not served as a
// package here. Written from its callers only: the four constructors the view models use and
// RaiseCanExecuteChanged, which CommandHelper calls.
using System.Windows.Input;

namespace System.Waf.Applications
{
    /// <summary>
    /// Command that runs a delegate; CanExecuteChanged is raised only by RaiseCanExecuteChanged.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        #region Fields
        private readonly Action<object> _Execute;
        private readonly Func<object, bool> _CanExecute;
        #endregion

        #region Constructors
        public DelegateCommand(Action execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action execute, Func<bool> canExecute)
            : this(p => execute(), canExecute == null ? null : new Func<object, bool>(p => canExecute()))
        {
        }

        public DelegateCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            _Execute = execute;
            _CanExecute = canExecute;
        }
        #endregion

        #region ICommand Members
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Without a canExecute delegate the command can always run.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return _CanExecute == null || _CanExecute(parameter);
        }

        /// <summary>
        /// Does nothing when CanExecute is false.
        /// </summary>
        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _Execute(parameter);
            }
        }
        #endregion

        /// <summary>
        /// Tells the bound controls to ask CanExecute again.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            EventHandler handler = CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
