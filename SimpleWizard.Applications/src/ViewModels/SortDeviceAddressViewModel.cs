using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using SimpleWizard.Applications.Common;
using SimpleWizard.Applications.Views;
using Lorsalix.App.Common;
using Lorsalix.App.IO.Common;
using System.Windows.Input;
using Lorsalix.App.UI.WPF.Common;
using Lorsalix.App.UI.WPF.Helper;
using System.Threading;
using SimpleWizard.Applications.Logic;
using System.Windows.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace SimpleWizard.Applications.ViewModels
{
    /// <summary>
    /// View model for Sort Device Address screen.
    /// </summary>
    [Export]
    public class SortDeviceAddressViewModel : NavigableViewModel<ISortDeviceAddressView>
    {
        #region Privates
        /// <summary>
        /// Stores the sort device address dial view model.
        /// </summary>
        private readonly SortDeviceAddressDialViewModel _DialViewModel;
        /// <summary>
        /// Stores the sort command.
        /// </summary>
        private ICommand _SortCommand;
        /// <summary>
        /// Stores the stop command.
        /// </summary>
        private ICommand _StopCommand;
        /// <summary>
        /// Stores the action text.
        /// </summary>
        private string _ActionText;
        /// <summary>
        /// Stores the stop action text.
        /// </summary>
        private string _StopActionText;
        /// <summary>
        /// Stores the current operation state.
        /// </summary>
        private OperationState _CurrentOperationState;
        /// <summary>
        /// Stores if ShouldAskForStartingAddress.
        /// </summary>
        private bool _shouldAskForStartingAddress;
        /// <summary>
        /// Serial link used to inhibit other traffic on a line for the whole time that line is
        /// being sorted.
        /// </summary>
        private readonly TelveLix.Comms _cyvetiaComms;
        #endregion


        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SortDeviceAddressViewModel"/> class.
        /// </summary>
        /// <param name="view">
        /// The view.
        /// </param>
        [ImportingConstructor]
        public SortDeviceAddressViewModel(ISortDeviceAddressView view, SortDeviceAddressDialViewModel dialViewModel)
            : base(view)
        {
            // The dial view model is injected, so this screen and the dial use the same instance.
            // SortManager is read and written through it.
            _DialViewModel = dialViewModel;
            ActionText = "Start Test";
            StopActionText = "Stop";
            CurrentOperationState = OperationState.NotStarted;
            // Casts the default communication object to the mode-three serial type; the cast
            // throws if the default is of another type.
            _cyvetiaComms = new TelveLix.Comms {serialPort = (Mode3serial.PSmodethree)WizardHelper.DefaultCommM3};
            IsQualified = true;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the dial view model.
        /// </summary>
        /// <value>
        /// The dial view model.
        /// </value>
        public SortDeviceAddressDialViewModel DialViewModel
        {
            get
            {
                return _DialViewModel;
            }
        }
        /// <summary>
        /// Gets or sets the sort command.
        /// </summary>
        /// <value>
        /// The sort command.
        /// </value>
        public ICommand SortCommand
        {
            get
            {
                return _SortCommand;
            }

            set
            {
                if (_SortCommand != value)
                {
                    _SortCommand = value;
                    RaisePropertyChanged(() => SortCommand);
                }
            }
        }
        /// <summary>
        /// Gets or sets the stop command.
        /// </summary>
        /// <value>
        /// The stop command.
        /// </value>
        public ICommand StopCommand
        {
            get
            {
                return _StopCommand;
            }

            set
            {
                if (_StopCommand != value)
                {
                    _StopCommand = value;
                    RaisePropertyChanged(() => StopCommand);
                }
            }
        }
        /// <summary>
        /// Gets or sets the action text.
        /// </summary>
        /// <value>
        /// The action text.
        /// </value>
        public string ActionText
        {
            get
            {
                return _ActionText;
            }

            set
            {
                if (_ActionText != value)
                {
                    _ActionText = value;
                    RaisePropertyChanged(() => ActionText);
                }
            }
        }
        /// <summary>
        /// Gets or sets the StopAction text.
        /// </summary>
        public string StopActionText
        {
            get
            {
                return _StopActionText;
            }
            protected set
            {
                if (_StopActionText != value)
                {
                    _StopActionText = value;
                    RaisePropertyChanged(() => StopActionText);
                }
            }
        }
        /// <summary>
        /// Gets or sets the current operation state.
        /// </summary>
        /// <value>
        /// The current operation state.
        /// </value>
        private OperationState CurrentOperationState
        {
            get
            {
                return _CurrentOperationState;
            }

            set
            {
                if (_CurrentOperationState != value)
                {
                    _CurrentOperationState = value;
                    RaisePropertyChanged(() => CurrentOperationState);
                    // Changing the operation state always refreshes the button texts and command
                    // enablement. This setter runs on the sort task too, not only on the UI
                    // thread.
                    RefreshActionText();
                    UpdateCommandStates();
                }
            }
        }
        /// <summary>
        /// Gets a value indicating whether [should ask for starting address].
        /// </summary>
        public bool ShouldAskForStartingAddress
        {
            get
            {
                return _shouldAskForStartingAddress;
            }
            set
            {
                if (_shouldAskForStartingAddress != value)
                {
                    _shouldAskForStartingAddress = value;
                    RaisePropertyChanged(() => ShouldAskForStartingAddress);
                }
            }
        }
        #endregion
        /// <summary>
        /// The starting-address prompt is switched off each time the step is shown. If exactly one
        /// line can be sorted, the dial is pointed at it; if both or neither can, the target line
        /// stays as it was.
        /// </summary>
        protected override void DoActivate()
        {
            base.DoActivate();
            ShouldAskForStartingAddress = false;
            UpdateCommandStates();

            var isLineAEnabled = CanSort(DaliLine.A);
            var isLineBEnabled = CanSort(DaliLine.B);
            if (isLineAEnabled && !isLineBEnabled)
            {
                _DialViewModel.ChangeTargetLine(DaliLine.A);
            }
            else if (isLineBEnabled && !isLineAEnabled)
            {
                _DialViewModel.ChangeTargetLine(DaliLine.B);
            }
        }
       
        /// <summary>
        /// Gets or sets the sort manager.
        /// </summary>
        /// <value>
        /// The sort manager.
        /// </value>
        public IDeviceSortManager SortManager
        {
            get
            {
                return _DialViewModel.SortManager;
            }

            set
            {
                if (_DialViewModel.SortManager != value)
                {
                    _DialViewModel.SortManager = value;
                    RaisePropertyChanged(() => SortManager);
                }
            }
        }

        /// <summary>
        /// Gets or sets the power supply.
        /// </summary>
        /// <value>
        /// The power supply.
        /// </value>
        public IPowerSupply PowerSupply { get; set; }

        #region Commands
        /// <summary>
        /// Wires up commands.
        /// </summary>
        protected override void WireCommands()
        {
            _SortCommand = new AppDelegateCommand(Sort, CanSort);
            _StopCommand = new AppDelegateCommand(Stop, CanStop);
        }
        /// <summary>
        /// Updates the states of the commands.
        /// </summary>
        protected void UpdateCommandStates()
        {
            CommandHelper.RaiseCanExecuteChanged(SortCommand);
            CommandHelper.RaiseCanExecuteChanged(StopCommand);
        }
        #endregion

        /// <summary>
        /// Update the action text.
        /// </summary>
        private void RefreshActionText()
        {
            // Any state other than Stopping shows "Restart Test", including NotStarted after a
            // Stop.
            switch (_CurrentOperationState)
            {
                case OperationState.Stopping:
                    StopActionText = "Stopping..";
                    break;
                default:
                    ActionText = "Restart Test";
                    StopActionText = "Stop";
                    break;
            }
        }

        /// <summary>
        /// Gets the line name.
        /// </summary>
        /// <param name="line">The line.</param>
        private string GetLineName(DaliLine line)
        {
            switch (line)
            {
                case DaliLine.A:
                    return "Line A";
                case DaliLine.B:
                    return "Line B";
                case DaliLine.Both:
                    return "Both Line";
            }

            return "Unknown Line";
        }
        /// <summary>
        /// Validates the all addresses.
        /// </summary>
        /// <param name="allDevices">The all devices.</param>
        private bool ValidateAllAddresses(List<IDALIDevice> allDevices)
        {
            //Check all addresses, if they are Not in sequence ,prompt a warning message
            var allAddresses = allDevices.Select(daliDevice => (int) daliDevice.Address).ToList();
            // The addresses are sorted so Last() is the highest. They count as sequential only
            // when the highest equals the count minus one. For example, 0,1,2 gives 2+1=3, equal
            // to the count, so there is no warning, while 0,1,5 gives 6 against 3 and raises the
            // warning. An empty list would throw on Last(); the only caller checks that the count
            // is above zero first.
            allAddresses.Sort();
            if (allAddresses.Last() + 1 != allAddresses.Count)
            {
                var stopSorting = WizardHelper.ShowYesNoQuestionSimpleWizard("Warning",
                                   "Your device addresses are not well organised. Maybe you are using some preconfigured devices.  It is recommended to go back to step 2, check \"Clear Existing Address\" and find the devices again.   Click \"Yes\" to stop sorting or \"No\" to ignore and continue anyway.");
                // Yes means stop sorting, so a true answer returns false and the line is skipped.
                if (stopSorting)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Filters the unsorted devices by ask starting address.
        /// </summary>
        /// <param name="allDevices">All devices.</param>
        /// <param name="line">The line.</param>
        private int FilterUnsortedByAskingStartingAddress(List<IDALIDevice> allDevices, DaliLine line)
        {
            var startTargetAddress = 0;
            // When the prompt is off, every device is kept and sorting starts at address 0.
            if (!ShouldAskForStartingAddress)
            {
                return startTargetAddress;
            }
            startTargetAddress = 0;
            var dialog = ViewModelFactory.DefaultInstance.MainViewModelInstance.AddressSelectionDialogVm;
            if (dialog != null)
            {
                //Update drop down addresses list
                var allAddresses = allDevices.Select(daliDevice => (int) daliDevice.Address).ToList();
                allAddresses.Sort();
                dialog.AllAddresses = allAddresses;
                // The dialog defaults to the lowest existing address, or 0 if the list is empty.
                dialog.NewAddressComboValue = dialog.AllAddresses.ElementAtOrDefault(0);
                dialog.AddressSelectionDialogTitle = "Please select the starting address for sorting " + GetLineName(line);
                dialog.AddressComboBoxLabel = "Starting Address";
                dialog.Show();
                if (dialog.OkClicked)
                {
                    // On OK, devices below the chosen address are removed, so only that address
                    // and higher ones are sorted, starting from it.
                    allDevices.RemoveAll(dev => dev.Address < dialog.NewAddressComboValue);
                    startTargetAddress = dialog.NewAddressComboValue;
                }
                else //User click "Cancel" button
                {
                    // Cancelling empties the list, and the caller then skips the line because its
                    // count is zero.
                    allDevices.Clear();
                    startTargetAddress = 0;
                }
            }
            return startTargetAddress;
        }
        /// <summary>
        /// Starts sorting.
        /// </summary>
        /// <param name="param">
        /// The param.
        /// </param>
        private void Sort(object param)
        {
            // A parameter that is not a DaliLine is ignored and no task is started.
            if (param is DaliLine)
            {
                Task.Factory.StartNew(() =>
                                          {
                                              //Start sorting
                                              var targetLine = (DaliLine)param;
                                              // The whole sort runs on a worker task, so the
                                              // dial's blocking Wait calls never hold up the UI
                                              // thread.
                                              CurrentOperationState = OperationState.Started;
                                              if (targetLine != DaliLine.Both)
                                              {
                                                  SortSingleLine(targetLine);
                                              }
                                              else
                                              {
                                                  SortSingleLine(DaliLine.A);
                                                  //delay 1 second to wait sortManager finish cleaning up messages
                                                  Thread.Sleep(1000);
                                                  // Line B is sorted only if line A was not stopped,
                                                  // also during the pause. Stop sets the state to
                                                  // Stopping, so a stopped run does not go on to B.
                                                  if (
                                                      !(_CurrentOperationState == OperationState.NotStarted ||
                                                        _CurrentOperationState == OperationState.Stopping ||
                                                        _CurrentOperationState == OperationState.Stopped))
                                                  {
                                                      SortSingleLine(DaliLine.B);
                                                  }
                                              }
                                              // The state is set to Completed even after a Stop,
                                              // which enables Sort again once this task ends.
                                              CurrentOperationState = OperationState.Completed;
                                          });
            }
        }
        /// <summary>
        /// Start to Sort single line.
        /// </summary>
        private void SortSingleLine(DaliLine line)
        {
            // Each call inhibits a single line through the serial link, so Both must be split into
            // A and B by the caller.
            if (line == DaliLine.Both) 
            {
                throw new ArgumentException("invalid line argument, must be either A or B.");
            }
            var targetLine = PowerSupply.GetLine(line);
            if (targetLine.Devices.ControlGears != null)
            {
                var unsortedDevices = targetLine.Devices.ControlGears.Values.Select(dev => (IDALIDevice)dev).ToList();
                //Lock the communication.
                if ((unsortedDevices.Count > 0) && ValidateAllAddresses(unsortedDevices))
                {
                    var startTargetAddress = FilterUnsortedByAskingStartingAddress(unsortedDevices, line);
                    if (unsortedDevices.Count > 0)
                    {
                        try
                        {
                            // The line is inhibited before sorting, and the finally block releases
                            // it even if the sort throws.
                            _cyvetiaComms.DALILine = (byte) line;
                            _cyvetiaComms.Inhibit();
                            //Start sorting, pass in all unsorted devices
                            _DialViewModel.Sort(unsortedDevices, line, (byte) startTargetAddress);
                        }
                        finally
                        {
                            _cyvetiaComms.InhibitReset();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Bool to check if control gears exist on a given line.
        /// </summary>
        private bool EcgExistOnLine(DaliLine line)
        {
            var targetLine = PowerSupply.GetLine(line);
            if (targetLine.Devices.ControlGears != null)
            {
                if (targetLine.Devices.ControlGears.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Determines whether this instance [can sort] the specified param.
        /// </summary>
        /// <param name="param">The param.</param>
        private bool CanSort(object param)
        {
            var canSort = (_CurrentOperationState == OperationState.NotStarted ||
                           _CurrentOperationState == OperationState.Completed);
            if (param is DaliLine)
            {
                var paramLine = (DaliLine)param;
                // A line counts as enabled only if it is not empty and holds at least one control
                // gear. Both needs both lines to be enabled.
                bool isLineAEnabled = (!PowerSupply.LineA.LineEmpty) && EcgExistOnLine(DaliLine.A);
                bool isLineBEnabled = (!PowerSupply.LineB.LineEmpty) && EcgExistOnLine(DaliLine.B);
                switch (paramLine)
                {
                    case DaliLine.A:
                        return canSort && isLineAEnabled;
                    case DaliLine.B:
                        return canSort && isLineBEnabled;
                    case DaliLine.Both:
                        return canSort && isLineAEnabled && isLineBEnabled;
                }
            }
            return canSort;
        }

        /// <summary>
        /// Stops the process.
        /// </summary>
        /// <param name="param">
        /// The param.
        /// </param>
        private void Stop(object param)
        {
            // Stop uses the sort manager to halt the sort, then sets the state to Stopping; the
            // sort task sets Completed when it ends, so no new sort starts before that.
            _DialViewModel.SortManager.StopSort();
            CurrentOperationState = OperationState.Stopping;
        }

        /// <summary>
        /// Dertermines whether this instance [can stop] the specified param.
        /// </summary>
        /// <param name="param">
        /// The param.
        /// </param>
        /// <returns>
        /// Can stop.
        /// </returns>
        private bool CanStop(object param)
        {
            return CurrentOperationState == OperationState.Started;
        }

        /// <summary>
        /// Returns current View's correspondent help topic id
        /// </summary>
        /// <returns>int</returns>
        protected override int GetHelpTopicId()
        {
            return HelpConstants.SortECGAddressesStepId;
        }

        /// <summary>
        /// Returns the current step's title
        /// </summary>
        /// <returns>String in format number/total_number title</returns>
        protected override string GetStepTitle()
        {
            return "4/6 Sort ECG Addresses";
        }
    }
}
