/*
 * Shows and toggles the remote desktop setting through RemoteDesktopManager. Show reads the IP
 * address, the user name, and whether the configuration is readable and writable, then fills the
 * status labels. It also starts a timer that refreshes those labels every five seconds while the
 * modal window is open, and Close and CloseWindow stop that timer. The readable and writable flags
 * gate the toggle and native-dialog commands and the view's non-administrator notice. Each action
 * builds a fresh manager and reports permission or launch failures in a message box.
 */
using System;
using System.Windows;
using System.Windows.Input;

using System.ComponentModel.Composition;

using System.Linq.Expressions;
using System.Windows.Threading;

using System.Waf.Applications;

using System.Timers;

using Lorsalix.App.UI.WPF.Common;
using Lorsalix.App.UI.WPF.Helper;

using NLog;

using SimpleWizard.Applications.Views;
using SimpleWizard.Applications.Common;
using SimpleWizard.Applications.Logic;

namespace SimpleWizard.Applications.ViewModels
{
	[Export]
	public class PreferencesViewModel : AppViewModel<IPreferencesView>
	{
		private IPreferencesView _View;
		private ICommand _CloseWindowCommand;

		private string _RemoteDesktopStatusLabel;
		private string _ToggleRemoteDesktopLabel;
		private ICommand _ToggleRemoteDesktopCommand;
		private ICommand _InvokeNativeRemoteDesktopDialogCommand;
		private Timer _RefreshTimer;

		private string _IPAddressLabel;
		private string _UserNameLabel;

		private bool _RemoteDesktopConfigReadable;
		private bool _RemoteDesktopConfigWritable;

		[ImportingConstructor]
		public PreferencesViewModel(IPreferencesView view)
			: base(view)
		{
			_View = view;

			InitialiseProperties();
		}

		public ICommand CloseWindowCommand
		{
			get { return _CloseWindowCommand; }
			set
			{
				if (_CloseWindowCommand != value)
				{
					_CloseWindowCommand = value;
					RaisePropertyChanged(() => CloseWindowCommand);
				}
			}
		}

		public ICommand ToggleRemoteDesktopCommand
		{
			get { return _ToggleRemoteDesktopCommand; }
			set
			{
				if (_ToggleRemoteDesktopCommand != value)
				{
					_ToggleRemoteDesktopCommand = value;
					RaisePropertyChanged(() => ToggleRemoteDesktopCommand);
				}
			}
		}

		public ICommand InvokeNativeRemoteDesktopDialogCommand
		{
			get { return _InvokeNativeRemoteDesktopDialogCommand; }
			set
			{
				if (_InvokeNativeRemoteDesktopDialogCommand != value)
				{
					_InvokeNativeRemoteDesktopDialogCommand = value;
					RaisePropertyChanged(() => InvokeNativeRemoteDesktopDialogCommand);
				}
			}
		}

		public string ToggleRemoteDesktopLabel
		{
			get { return _ToggleRemoteDesktopLabel; }
			set
			{
				if (_ToggleRemoteDesktopLabel != value)
				{
					_ToggleRemoteDesktopLabel = value;
					RaisePropertyChanged(() => ToggleRemoteDesktopLabel);
				}
			}
		}

		public string RemoteDesktopStatusLabel
		{
			get { return _RemoteDesktopStatusLabel; }
			set
			{
				if (_RemoteDesktopStatusLabel != value)
				{
					_RemoteDesktopStatusLabel = value;
					RaisePropertyChanged(() => RemoteDesktopStatusLabel);
				}
			}
		}
		public string IPAddressLabel
		{
			get { return _IPAddressLabel; }
			set
			{
				if (_IPAddressLabel != value)
				{
					_IPAddressLabel = value;
					RaisePropertyChanged(() => IPAddressLabel);
				}
			}
		}
		public string UserNameLabel
		{
			get { return _UserNameLabel; }
			set
			{
				if (_UserNameLabel != value)
				{
					_UserNameLabel = value;
					RaisePropertyChanged(() => UserNameLabel);
				}
			}
		}

		private void InitialiseProperties()
		{
		}

		public void Show()
		{
			LogManager.GetCurrentClassLogger().Debug("Show called");
			// The flags must be set before the refresh below, which uses them for the
			// non-administrator notice, and before the commands re-query CanExecute.
			InitialiseRemoteDesktopValues();

			RefreshRemoteDesktopValue();

			Window thisWindow = (Window)_View;
			Window mainWindow = (Window)ViewModelFactory.DefaultInstance.MainView;

			// Owning the dialog by the main window keeps it tied to that window while it is shown
			// modally.
			thisWindow.Owner = mainWindow;

			// The timer starts before ShowDialog because that call blocks until the window is
			// dismissed. Started afterwards, it would not tick while the dialog is visible.
			StartRefreshTimer();

			thisWindow.ShowDialog();
		}

		public void Close()
		{
			StopRefreshTimer();
			ViewCore.Close();
		}


		protected override void WireCommands()
		{
			_CloseWindowCommand = new DelegateCommand(CloseWindow, CanCloseWindow);
			_ToggleRemoteDesktopCommand = new DelegateCommand(ToggleRemoteDesktop, CanToggleRemoteDesktop);
			_InvokeNativeRemoteDesktopDialogCommand = new DelegateCommand(InvokeNativeRemoteDesktopDialog, CanInvokeNativeRemoteDesktopDialog);
		}


		public void CloseWindow(object param)
		{
			// The command parameter is expected to be the dialog window. Any other value leaves
			// both the window and the timer untouched.
			Window thewindow = param as Window;
			if (thewindow != null)
			{
				// Show starts the timer again.
				StopRefreshTimer();
				thewindow.Hide();
			}
		}

		protected bool CanCloseWindow(object param)
		{
			return true;
		}

		protected bool CanToggleRemoteDesktop(object param)
		{
			LogManager.GetCurrentClassLogger().Debug("CanToggleRemoteDesktop called");
			// This is false until Show has run InitialiseRemoteDesktopValues, so the toggle stays
			// disabled before the first Show and whenever the configuration can't be written.
			return _RemoteDesktopConfigWritable;
		}

		protected bool CanInvokeNativeRemoteDesktopDialog(object param)
		{
			// Like the toggle, this stays disabled before the first Show and whenever the
			// configuration is not readable.
			return _RemoteDesktopConfigReadable;
		}

		private void StartRefreshTimer()
		{
			// The timer is created and subscribed only once and then reused, so repeated Show
			// calls never attach OnRefreshTimerEvent a second time, which would double the
			// refreshes.
			if (_RefreshTimer == null)
			{
				_RefreshTimer = new Timer();
				_RefreshTimer.Elapsed += new ElapsedEventHandler(OnRefreshTimerEvent);
			}
			// The interval is in milliseconds, so 5000 gives one refresh every five seconds.
			_RefreshTimer.Interval = 5000;
			_RefreshTimer.Start();
		}

		private void StopRefreshTimer()
		{
			// Close and CloseWindow stop the timer; Show starts it again.
			_RefreshTimer.Stop();
		}

		private void OnRefreshTimerEvent(Object source, ElapsedEventArgs e)
		{
			// Re-reads the current state so that changes made outside this dialog, such as through
			// the native dialog, appear within about five seconds.
			RefreshRemoteDesktopValue();
		}

		private void InitialiseRemoteDesktopValues()
		{
			// A new manager is built for each call, so no manager state is held between Show calls
			// or refreshes.
			RemoteDesktopManager manager = new RemoteDesktopManager();
			IPAddressLabel = manager.GetIPAddress();
			UserNameLabel = manager.GetUserName();

			_RemoteDesktopConfigReadable = manager.IsRemoteDesktopConfigReadable();
			_RemoteDesktopConfigWritable = manager.IsRemoteDesktopConfigWritable();

			LogManager.GetCurrentClassLogger().Debug("checked registry. Readable=" + _RemoteDesktopConfigReadable + ", Writable=" + _RemoteDesktopConfigWritable);

			// re-evaluate the CanEecute
			CommandHelper.RaiseCanExecuteChanged(_ToggleRemoteDesktopCommand);
			CommandHelper.RaiseCanExecuteChanged(_InvokeNativeRemoteDesktopDialogCommand);
		}

		private void RefreshRemoteDesktopValue()
		{
			RemoteDesktopManager manager = new RemoteDesktopManager();

			// The notice shows when either flag is false. The non-short-circuit | gives the same
			// result as || here, since both operands are plain booleans. For example, readable but
			// not writable still shows it.
			_View.ShowNonAdministratorLabel( !_RemoteDesktopConfigReadable | !_RemoteDesktopConfigWritable);

			// Both enabled branches set the button caption to Disable, and only the status text
			// differs by NLA. Because the setters ignore equal values, a timer tick that finds no
			// change raises no PropertyChanged.
			if (manager.IsRemoteDesktopEnabled())
			{
				if (manager.IsRemoteDesktopNLAEnabled())
				{
					RemoteDesktopStatusLabel = "Remote Desktop is currently enabled (NLA only).";
					ToggleRemoteDesktopLabel = "Disable";
				}
				else
				{
					RemoteDesktopStatusLabel = "Remote Desktop is currently enabled.";
					ToggleRemoteDesktopLabel = "Disable";
				}
				_View.EnableRemoteDesktopInformation(true);
			}
			else
			{
				RemoteDesktopStatusLabel = "Remote Desktop is currently disabled.";
				ToggleRemoteDesktopLabel = "Enable";
				_View.EnableRemoteDesktopInformation(false);
			}
		}

		private void ToggleRemoteDesktop(object param)
		{
			RemoteDesktopManager manager = new RemoteDesktopManager();
			// The state is read at click time rather than taken from the label, so the action
			// matches the setting even if it changed since the last refresh.
			if (manager.IsRemoteDesktopEnabled())
			{
				try
				{
					manager.DisableRemoteDesktop();
				}
				catch (System.Security.SecurityException ex)
				{
					// Only SecurityException is caught here. Any other exception from the manager
					// leaves this method before the refresh below runs.
					DisplayError("Insufficient permissions to disable remote desktop.\n\n" + ex.GetType().Name + ": " + ex.Message);
				}
			}
			else
			{
				try
				{
					manager.EnableRemoteDesktop();
				}
				catch (System.Security.SecurityException ex)
				{
					DisplayError("Insufficient permissions to enable remote desktop.\n\n" + ex.GetType().Name + ": " + ex.Message);
				}
			}
			// Runs after a success or after a caught SecurityException, so the labels show
			// whatever state actually resulted.
			RefreshRemoteDesktopValue();
		}

		private void InvokeNativeRemoteDesktopDialog(object param)
		{
			try
			{
				RemoteDesktopManager manager = new RemoteDesktopManager();
				manager.InvokeNativeDialog();
			}
			catch (System.ComponentModel.Win32Exception ex)
			{
				// C# requires the more specific Win32Exception to be caught before the general
				// Exception. Its message is shown without the type name.
				DisplayError("Could not launch the native dialog.\n\n" + ex.Message);
			}
			catch (System.Exception ex)
			{
				DisplayError("Could not launch the native dialog.\n\n" + ex.GetType().Name + ": " + ex.Message);
			}
		}

		private void DisplayError(string message)
		{
			// Every error uses this same caption, and the call blocks until the user dismisses the
			// box.
			MessageBox.Show(message, "Unexpected Error");
		}
	}
}
