/*
 * ShowDialog resets Answer and marks the prompt cancelled, then blocks in the view's modal
 * ShowDialog. Only OkCommand clears that mark before hiding the view. A caller can therefore read
 * IsUserCancelled and Answer once ShowDialog returns to learn what the user entered.
 */
using System.ComponentModel.Composition;
using System.Windows.Input;
using Lorsalix.App.UI.WPF.Common;
using Lorsalix.App.UI.WPF.Views;

namespace Lorsalix.App.UI.WPF.ViewModels
{
    /// <summary>
    /// The text prompt: shows Message and takes Answer. The prompt counts as cancelled unless it is
    /// left through OkCommand.
    /// </summary>
    [Export]
    public class UserPromptViewModel : AppViewModel<IUserPromptView>
    {
        #region Fields
        private string _Message;
        private string _Answer;
        /// <summary>
        /// Created in WireCommands, which the base constructor runs before this constructor's body,
        /// so it exists before the view is given its DataContext.
        /// </summary>
        private ICommand _OkCommand;
        #endregion

        #region Constructors
        [ImportingConstructor]
        public UserPromptViewModel(IUserPromptView view)
            : base(view)
        {
        }
        #endregion

        #region Properties
        public string Message
        {
            get { return _Message; }
            set
            {
                if (_Message != value)
                {
                    _Message = value;
                    RaisePropertyChanged(() => Message);
                }
            }
        }

        public string Answer
        {
            get { return _Answer; }
            set
            {
                if (_Answer != value)
                {
                    _Answer = value;
                    RaisePropertyChanged(() => Answer);
                }
            }
        }

        public bool IsUserCancelled { get; private set; }

        public ICommand OkCommand
        {
            get { return _OkCommand; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Shows the prompt with an empty answer and blocks until it is hidden.
        /// </summary>
        public void ShowDialog(object owner)
        {
            // Cleared on every showing so that an answer from an earlier showing does not carry
            // over into this one.
            Answer = string.Empty;
            // Set before showing, so leaving the window any way other than OkCommand leaves the
            // prompt cancelled.
            IsUserCancelled = true;
            ViewCore.ShowDialog(owner);
        }

        protected override void WireCommands()
        {
            _OkCommand = new AppDelegateCommand(Ok);
        }

        private void Ok()
        {
            // Cleared before Hide, so the flag is already false when the blocked ShowDialog
            // returns to its caller.
            IsUserCancelled = false;
            ViewCore.Hide();
        }
        #endregion
    }
}
