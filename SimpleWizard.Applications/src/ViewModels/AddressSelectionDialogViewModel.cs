/*
 * Drives a modal dialog in which the user picks one integer address from a bound list, then
 * confirms or cancels. Show clears the OK flag and opens the view as a dialog owned by the main
 * window. When called from another thread, it first moves onto the window's dispatcher thread. The
 * Ok and Cancel commands both hide the window passed as their parameter, and only Ok sets the
 * flag. The caller then reads OkClicked and NewAddressComboValue to learn whether an address was
 * chosen and which one.
 */
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Waf.Applications;
using System.Windows;
using System.Windows.Input;
using Lorsalix.App.UI.WPF.Common;
using System.Windows.Threading;
using SimpleWizard.Applications.Views;
using SimpleWizard.Applications.Common;

namespace SimpleWizard.Applications.ViewModels
{
	[Export]
	public class AddressSelectionDialogViewModel : AppViewModel<IAddressSelectionDialogView>
	{
		// In order to use this property, we need a private reference to the view
		private readonly IAddressSelectionDialogView _view;

		private ICommand _cancelCommand;
		private ICommand _okCommand;
		
		private string _addressSelectionDialogTitle;
		private string _addressComboBoxLabel;

		private int _newAddressValue;
		private bool _okClicked;
		private List<int> _addressList;


		[ImportingConstructor]
		public AddressSelectionDialogViewModel(IAddressSelectionDialogView view)
			: base(view)
		{
			// In order to use this property, we need a private reference to the view
			_view = view;

			_newAddressValue = 0;
			_okClicked = false;

			_addressSelectionDialogTitle = "Please select the new address";
			_addressComboBoxLabel = "New Address";
		}


		public string AddressSelectionDialogTitle
		{
			get { return _addressSelectionDialogTitle; }
			set
			{
				if (_addressSelectionDialogTitle != value)
				{
					_addressSelectionDialogTitle = value;
					RaisePropertyChanged(() => AddressSelectionDialogTitle);
				}
			}
		}

		public string AddressComboBoxLabel
		{
			get { return _addressComboBoxLabel; }
			set
			{
				if (_addressComboBoxLabel != value)
				{
					_addressComboBoxLabel = value;
					RaisePropertyChanged(() => AddressComboBoxLabel);
				}
			}
		}



		public ICommand CancelCommand
		{
			get { return _cancelCommand; }
			set
			{
				if (_cancelCommand != value)
				{
					_cancelCommand = value;
					RaisePropertyChanged(() => CancelCommand);
				}
			}
		}

		public ICommand OkCommand
		{
			get { return _okCommand; }
			set
			{
				if (_okCommand != value)
				{
					_okCommand = value;
					RaisePropertyChanged(() => OkCommand);
				}
			}
		}


		public List<int> AllAddresses
		{
			get { return _addressList; }
			set
			{
				if (_addressList != value)
				{
					_addressList = value;
					RaisePropertyChanged(() => AllAddresses);
				}
			}
		}

		public int NewAddressComboValue
		{
			get { return _newAddressValue; }
			set
			{
				if (_newAddressValue != value)
				{
					_newAddressValue = value;
					RaisePropertyChanged(() => NewAddressComboValue);
				}
			}
		}

		public bool OkClicked
		{
			get { return _okClicked; }
			set
			{
				if (_okClicked != value)
				{
					_okClicked = value;
					RaisePropertyChanged(() => OkClicked);
				}
			}
		}

		private delegate void ShowDialogDelegate();

		public void Show()
		{
			// Writes the field rather than the property, so no change notification is raised. This
			// clears any result left from an earlier Show of the same instance.
			_okClicked = false;
			ShowDialogWithDelegate();
		
		}

		private void ShowDialogWithDelegate()
		{
			Window thisWindow = _view as Window;
			Window mainWindow = ViewModelFactory.DefaultInstance.MainView as Window;

			// CheckAccess is true only on the thread that owns the window. From any other thread,
			// the method re-invokes itself through Dispatcher.Invoke, which waits, so Show still
			// returns only after ShowDialog does, and the owner and position are set on the owning
			// thread.
			if (thisWindow.Dispatcher.CheckAccess())
			{
				thisWindow.Owner = mainWindow;
				// Manual placement is what makes the Top and Left values below take effect. For
				// example, a main window at Top 100, Left 50 opens the dialog at Top 300, Left
				// 250.
				thisWindow.WindowStartupLocation = WindowStartupLocation.Manual;

				thisWindow.Top = mainWindow.Top + 200;
				thisWindow.Left = mainWindow.Left + 200;
					

				thisWindow.ShowDialog();
			}
			else
			{
				thisWindow.Dispatcher.Invoke(new ShowDialogDelegate(ShowDialogWithDelegate));
			}

		}

		public void Close()
		{
			ViewCore.Close();
		}



		protected override void WireCommands()
		{
			// Assigned to the fields rather than the properties, so no PropertyChanged is raised
			// for them here; both commands can always execute.
			_cancelCommand = new DelegateCommand(CloseWindow, CanAlwaysExecute);
			_okCommand = new DelegateCommand(Ok, CanAlwaysExecute);
		}

		
		public void CloseWindow(object param)
		{
			// The command parameter is expected to be the dialog window itself. Any other value,
			// including null, leaves the window as it is.
			Window thewindow = param as Window;
			if (thewindow != null)
			{
				thewindow.Hide();
			}
		}
		
		public void Ok(object param)
		{
			// Set before hiding, so the flag is already true by the time the window goes away
			// through Ok. CloseWindow hides without touching it, leaving the false value set by
			// Show.
			_okClicked = true;
			Window thewindow = param as Window;
			if (thewindow != null)
			{
				thewindow.Hide();
			}
		}
		
		public bool CanAlwaysExecute(object param)
		{
			return true;
		}


	}
}
