using System.Waf.Applications;
using System.Windows.Input;
using System.Threading;

namespace Lorsalix.App.UI.WPF.Helper
{
    public class CommandHelper
    {
        static private SynchronizationContext _synchronizationContext;

        /// <summary>
        /// Initialise the synchronization context
        /// </summary>
        /// <param name="uiContext"></param>
        static public void Initialise(SynchronizationContext uiContext)
        {
            _synchronizationContext = uiContext;
        }

        /// <summary>
        /// Execute the CanExecuteChanged event on a command to ensure that it is called on the UI thread
        /// </summary>
        /// <param name="command"></param>
        static public void RaiseCanExecuteChanged(ICommand command)
        {
            // Only WAF DelegateCommand instances can raise the event; other commands are ignored.
            if(!(command is DelegateCommand)) return;
            
            var delegateCommand = (DelegateCommand)command;

            // Nothing happens before Initialise is called with the UI context.
            if (_synchronizationContext != null) // UI context
            {
                if (SynchronizationContext.Current == _synchronizationContext) // are we on the UI thread
                {                    
                    delegateCommand.RaiseCanExecuteChanged();
                }
                else
                {
                    // Post is asynchronous, so the caller does not block on the UI thread.
                    _synchronizationContext.Post(obj => delegateCommand.RaiseCanExecuteChanged(), null);
                }
            }
        }

        static public void Execute(ICommand command, object param = null)
        {
            // Off the UI thread the command is posted and runs later; without an initialised
            // context it runs inline on the current thread.
            if (_synchronizationContext != null && SynchronizationContext.Current != _synchronizationContext) // we are not on the UI thread
            {
                _synchronizationContext.Post(
                   new SendOrPostCallback(obj =>
                   {
                       command.Execute(param);
                   }), null);
            }
            else
            {
                command.Execute(param);
            }
                       
        }

        /// <summary>
        /// Send blocks until the action has run on the UI thread; with no context the action is
        /// never run.
        /// </summary>
        static public void Execute(System.Action functionToExecute)
        {
            if (_synchronizationContext != null) // UI context
            {
                _synchronizationContext.Send(
                   new SendOrPostCallback(obj =>
                   {
                       functionToExecute();
                   }), null);
            }            
        }
    }
}
