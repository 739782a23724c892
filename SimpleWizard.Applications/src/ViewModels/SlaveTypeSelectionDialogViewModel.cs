/*
 * Backs a modal dialog in which the user picks a switch slave type from a fixed list. The caller
 * sets AllowDisabled and OldSlaveType, calls Show (which blocks until the dialog is dismissed) and
 * then reads OkClicked and SelectedType. OK is enabled only when the selection differs from the
 * old type and, unless Disabled is allowed, is not Disabled. Every property that the OK rule
 * depends on re-queries the command when it changes. Both buttons hide the window rather than
 * close it, so the same exported view can be shown again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Waf.Applications;
using System.Windows;
using System.Windows.Input;
using Lorsalix.App.Common;
using Lorsalix.App.UI.WPF.Common;
using Lorsalix.App.UI.WPF.Helper;
using SimpleWizard.Applications.Common;
using SimpleWizard.Applications.Views;


namespace SimpleWizard.Applications.ViewModels
{
    [Export]
    public class SlaveTypeSelectionDialogViewModel : AppViewModel<ISlaveTypeSelectionDialogView>
    {
        private readonly ISlaveTypeSelectionDialogView _view;
        ICommand _cancelCommand;
        ICommand _okCommand;

        private SwitchSlaveType _selectedType;
        private bool _okClicked;

        /// <summary>
        /// Fixed choice list, in this order, with Disabled first; it is shared by every Show call.
        /// </summary>
        private readonly List<SwitchSlaveType> _slaveTypes = new List<SwitchSlaveType> { SwitchSlaveType.Disabled, SwitchSlaveType.Single, SwitchSlaveType.Dual, SwitchSlaveType.Rotary };

        private bool _allowDisabled;

        /// <summary>
        /// Type the slave already has; choosing it again does not enable OK, so confirming means a
        /// real change.
        /// </summary>
        private SwitchSlaveType _oldSlaveType;
        
        string _slaveTypeSelectionDialogTitle;

        [ImportingConstructor]
        public SlaveTypeSelectionDialogViewModel(ISlaveTypeSelectionDialogView view)
            : base(view)
        {
            _view = view;

            _selectedType = SwitchSlaveType.Disabled ;
            _okClicked = false;

            _slaveTypeSelectionDialogTitle = "Please select a slave type to continue";
        }

        public List<SwitchSlaveType> AvailableSlaveTypes
        {
            get { return _slaveTypes; }
        }

        public bool AllowDisabled
        {
            get { return _allowDisabled; }
            set
            {
                if (_allowDisabled != value)
                {
                    _allowDisabled = value;
                    RaisePropertyChanged(() => AllowDisabled);
                    // CanClickOk reads this flag, so the OK button's enabled state must be
                    // re-evaluated whenever it changes.
                    CommandHelper.RaiseCanExecuteChanged(_okCommand);
                }
            }
        }
        
        public SwitchSlaveType OldSlaveType
        {
            get { return _oldSlaveType; }
            set
            {
                if (_oldSlaveType != value)
                {
                    _oldSlaveType = value;
                    RaisePropertyChanged(() => OldSlaveType);
                    CommandHelper.RaiseCanExecuteChanged(_okCommand);
                }
            }
        }

        public string SlaveTypeSelectionDialogTitle
        {
            get { return _slaveTypeSelectionDialogTitle; }
            set
            {
                if (_slaveTypeSelectionDialogTitle != value)
                {
                    _slaveTypeSelectionDialogTitle = value;
                    RaisePropertyChanged(() => SlaveTypeSelectionDialogTitle);
                }
            }
        }

        #region Properties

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

        public SwitchSlaveType SelectedType
        {
            get { return _selectedType; }
            set
            {
                if (_selectedType != value)
                {
                    _selectedType = value;
                    RaisePropertyChanged(() => SelectedType);
                    // Each new selection can flip the OK rule, hence the CanExecute refresh.
                    CommandHelper.RaiseCanExecuteChanged(_okCommand);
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


        #endregion

        /// <summary>
        /// Show Dialog - should have a stop here
        /// </summary>
        public void Show()
        {
            // Resets the result before showing, so a dialog dismissed by Cancel reads as not
            // confirmed; the field is set directly, so no change notification is raised.
            _okClicked = false;

            ShowDialogWithDelegate();
        }

        /// <summary>
        /// Shows the view modally, owned by the main window and offset 200 units right and down
        /// from its top-left corner. When called off the UI thread, it re-enters itself through the
        /// view's dispatcher with a synchronous Invoke, so Show still blocks until the dialog ends.
        /// </summary>
        private void ShowDialogWithDelegate()
        {
            var myView = (Window)_view;
            var parentView = (Window)ViewModelFactory.DefaultInstance.MainView;
            if (myView.Dispatcher.CheckAccess())
            {
                myView.Owner = parentView;
                myView.WindowStartupLocation = WindowStartupLocation.Manual;
                myView.Top = parentView.Top + 200;
                myView.Left = parentView.Left + 200;
                myView.ShowDialog();
            }
            else
            {
                myView.Dispatcher.Invoke(new ShowDialogDelegate(ShowDialogWithDelegate));
            }
        }
        private delegate void ShowDialogDelegate();

        public void Close()
        {
            ViewCore.Close();
        }

        protected override void WireCommands()
        {
            _cancelCommand = new DelegateCommand(CloseWindow, CanAlwaysExecute);
            _okCommand = new DelegateCommand(Ok, CanClickOk);
        }

        public void CloseWindow(object param)
        {
            var window = param as Window;
            if (window != null)
            {
                // Hiding instead of closing keeps the window usable for a later Show; OkClicked
                // stays false.
                window.Hide();
            }
        }

        public void Ok(object param)
        {
            // Set before hiding so the result is in place when the blocking Show returns to the
            // caller.
            _okClicked = true;
            var window = param as Window;
            if (window != null)
            {
                window.Hide();
            }
        }

        /// <summary>
        /// OK is allowed only for a changed selection. For example, with OldSlaveType Single:
        /// choosing Dual gives true, and choosing Single gives false. Choosing Disabled gives true
        /// only when AllowDisabled is set.
        /// </summary>
        public bool CanClickOk(object param)
        {
            if (AllowDisabled)
            {
                if (SelectedType != OldSlaveType)
                {
                    return true;
                }
            }
            else
            {
                if (SelectedType != SwitchSlaveType.Disabled && SelectedType != OldSlaveType)
                {
                    return true;
                }
            }
            
            return false;
        }

        public bool CanAlwaysExecute(object param)
        {
            return true;
        }
    }
}
