/*
 * Shows a non-modal message window near the top-right corner of the main window and keeps it there
 * while the main window moves or resizes. Show sets Message, makes the main window the owner,
 * attaches size and location handlers, positions the window and then shows it. Close detaches the
 * handlers and closes the view, while the close command detaches them and only hides the window
 * passed to it.
 */
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;

using System.Waf.Applications;

using Lorsalix.App.UI.WPF.Common;

using SimpleWizard.Applications.Common;
using SimpleWizard.Applications.Views;

namespace SimpleWizard.Applications.ViewModels
{
	[Export]
	public class FloatingMessageViewModel : AppViewModel<IFloatingMessageView>
	{
        #region Fields

        private string _message;

        private ICommand _closeWindowCommand;

        #endregion


        #region Constructors

        [ImportingConstructor]
        public FloatingMessageViewModel(IFloatingMessageView view)
            : base(view)
        {
            InitialiseProperties();
        }


        #endregion

        public string Message
        {
            get { return _message; }
            set { if (_message != value) { _message = value; RaisePropertyChanged(() => Message); } }
        }

		#region Commands

		public ICommand CloseWindowCommand
		{
			get { return _closeWindowCommand; }
			set { if (_closeWindowCommand != value) { _closeWindowCommand = value; RaisePropertyChanged(() => CloseWindowCommand); } }
		}

		#endregion


        private void InitialiseProperties()
        {
        }

        public void Show(string message)
        {
            this.Message = message;
            Window window = (Window)this.View;
            Window mainWindow = (Window)ViewModelFactory.DefaultInstance.MainView;
            window.Owner = mainWindow;
            // Each handler is removed before it is added, so repeated Show calls leave exactly one
            // subscription. Delegates to the same method on the same instance compare equal, so
            // the removal matches.
            mainWindow.SizeChanged -= new SizeChangedEventHandler(MainWindowSizeChanged);
            mainWindow.SizeChanged += new SizeChangedEventHandler(MainWindowSizeChanged);
            mainWindow.LocationChanged -= new System.EventHandler(MainWindowLocationChanged);
            mainWindow.LocationChanged += new System.EventHandler(MainWindowLocationChanged);
            PositionSelfInMainWindow(window, mainWindow);
            window.Show();
        }

        private void PositionSelfInMainWindow(Window self, Window mainWindow)
        {
            // When maximised, the position is measured from the screen origin. For example, an
            // ActualWidth of 1920 and a Width of 300 give Left 1595 and Top 60.
            if (mainWindow.WindowState == WindowState.Maximized)
            {
                // Width holds the restore size while maximised; ActualWidth is the size shown.
                self.Left = mainWindow.ActualWidth - self.Width - 25d;
                self.Top = 60.0;
            }
            else
            {
                // Otherwise the position is offset from the main window. For example, Left 100,
                // Width 1000 and a Width of 300 here give Left 785, and Top becomes the main
                // window's Top plus 60.
                self.Left = mainWindow.Left + mainWindow.Width - self.Width - 15d;
                self.Top = mainWindow.Top + 60.0;
            }
        }

        /// <summary>
        /// Both handlers ignore their arguments and re-read the view and main window from the
        /// factory before repositioning.
        /// </summary>
        private void MainWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Window window = (Window)this.View;
            Window mainWindow = (Window)ViewModelFactory.DefaultInstance.MainView;
            PositionSelfInMainWindow(window, mainWindow);
        }

        private void MainWindowLocationChanged(object sender, System.EventArgs e)
        {
            Window window = (Window)this.View;
            Window mainWindow = (Window)ViewModelFactory.DefaultInstance.MainView;
            PositionSelfInMainWindow(window, mainWindow);
        }

        public void Close()
        {
            // The main window handlers are detached, as in CloseWindow.
            Window mainWindow = (Window)ViewModelFactory.DefaultInstance.MainView;
            mainWindow.SizeChanged -= new SizeChangedEventHandler(MainWindowSizeChanged);
            mainWindow.LocationChanged -= new System.EventHandler(MainWindowLocationChanged);
            ViewCore.Close();
        }

		protected override void WireCommands()
		{
			_closeWindowCommand = new DelegateCommand(CloseWindow, CanCloseWindow);
		}

		#region Command handlers

		/// <summary>
		/// The handlers are detached only when the parameter is a Window. Hiding instead of closing
		/// leaves this window available for the next Show.
		/// </summary>
		public void CloseWindow(object param)
		{
			Window window = param as Window;
            if (window != null)
            {
                window.Hide();
                Window mainWindow = (Window)ViewModelFactory.DefaultInstance.MainView;
                mainWindow.SizeChanged -= new SizeChangedEventHandler(MainWindowSizeChanged);
                mainWindow.LocationChanged -= new System.EventHandler(MainWindowLocationChanged);
            }
		}

		protected bool CanCloseWindow(object param)
		{
			return true;
		}
		#endregion
	}
}
