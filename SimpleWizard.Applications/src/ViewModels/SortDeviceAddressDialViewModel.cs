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
using System.ComponentModel;
using SimpleWizard.Applications.Logic;
using System.Windows.Threading;
using System.Windows;

namespace SimpleWizard.Applications.ViewModels
{
    /// <summary>
    /// Dial view model shared by the sort step. It implements the message service the sort manager
    /// calls back into: each Check method blocks its calling thread on the wait event until the
    /// installer answers or the sort is cancelled. NonShared gives every importer its own instance,
    /// so the waiter and the last answer are never shared between screens.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class SortDeviceAddressDialViewModel : AppViewModel<ISortDeviceAddressDialView>, IDeviceSortingMessageService
    {
        #region Privates
        /// <summary>
        /// Waiting event.
        /// </summary>
        private readonly WaitEvent _Waiter;
        /// <summary>
        /// The answer yes command.
        /// </summary>
        private ICommand _AnswerYesCommand;
        /// <summary>
        /// The answer no command.
        /// </summary>
        private ICommand _AnswerNoCommand;
        /// <summary>
        /// The confirm command.
        /// </summary>
        private ICommand _ConfirmCommand;
        /// <summary>
        /// The restart command.
        /// </summary>
        private ICommand _RestartCommand;
        /// <summary>
        /// Current device sorting state.
        /// </summary>
        private DeviceSortingState _SortingState;
        /// <summary>
        /// Stores the sort manager used for sorting addresses.
        /// </summary>
        private IDeviceSortManager _SortManager;
        /// <summary>
        /// Stores the last answer assigned from yes/no event.
        /// </summary>
        private bool? _Answer;
        /// <summary>
        /// Stores the last test result from the message.
        /// </summary>
        private SortTestResult _CurrentTestResult;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SortDeviceAddressDialViewModel"/> class.
        /// </summary>
        /// <param name="view">
        /// The view.
        /// </param>
        [ImportingConstructor]
        public SortDeviceAddressDialViewModel(ISortDeviceAddressDialView view)
            : base(view)
        {
            // The wait event is created before anything can call Wait, so CheckIfTargetOn and
            // CancelSort never see a null waiter.
            _Waiter = new WaitEvent();
            // Command enablement depends on IsWaiting, so every change of the waiter re-queries
            // all four commands. The weak listener lets this view model be collected without first
            // unhooking from the waiter.
            AddWeakEventListener(_Waiter, OnWaitEventPropertyChanged);
            // The sort manager gets this same instance in Sort. ChangeTargetLine writes into it,
            // so the field must not be null before either of them runs.
            _CurrentTestResult = new SortTestResult();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the answer yes command.
        /// </summary>
        /// <value>
        /// The answer yes command.
        /// </value>
        public ICommand AnswerYesCommand
        {
            get
            {
                return _AnswerYesCommand;
            }

            set
            {
                if (_AnswerYesCommand != value)
                {
                    _AnswerYesCommand = value;
                    RaisePropertyChanged(() => AnswerYesCommand);
                }
            }
        }
        /// <summary>
        /// Gets or sets the answer no command.
        /// </summary>
        /// <value>
        /// The answer no command.
        /// </value>
        public ICommand AnswerNoCommand
        {
            get
            {
                return _AnswerNoCommand;
            }

            set
            {
                if (_AnswerNoCommand != value)
                {
                    _AnswerNoCommand = value;
                    RaisePropertyChanged(() => AnswerNoCommand);
                }
            }
        }
        /// <summary>
        /// Gets or sets the confirm command.
        /// </summary>
        /// <value>
        /// The confirm command.
        /// </value>
        public ICommand ConfirmCommand
        {
            get
            {
                return _ConfirmCommand;
            }

            set
            {
                if (_ConfirmCommand != value)
                {
                    _ConfirmCommand = value;
                    RaisePropertyChanged(() => ConfirmCommand);
                }
            }
        }
        /// <summary>
        /// Gets or sets the restart command.
        /// </summary>
        /// <value>
        /// The restart command.
        /// </value>
        public ICommand RestartCommand
        {
            get
            {
                return _RestartCommand;
            }

            set
            {
                if (_RestartCommand != value)
                {
                    _RestartCommand = value;
                    RaisePropertyChanged(() => RestartCommand);
                }
            }
        }
        /// <summary>
        /// Gets or sets the sorting state.
        /// </summary>
        /// <value>
        /// The sorting state.
        /// </value>
        public DeviceSortingState SortingState
        {
            get
            {
                return _SortingState;
            }

            set
            {
                if (_SortingState != value)
                {
                    _SortingState = value;
                    RaisePropertyChanged(() => SortingState);
                }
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
                return _SortManager;
            }

            set
            {
                if (_SortManager != value)
                {
                    _SortManager = value;
                    RaisePropertyChanged(() => SortManager);
                }
            }
        }
        /// <summary>
        /// Gets or sets the current test result.
        /// </summary>
        /// <value>
        /// The current test result.
        /// </value>
        public SortTestResult CurrentTestResult
        {
            get
            {
                return _CurrentTestResult;
            }

            set
            {
                if (_CurrentTestResult != value)
                {
                    _CurrentTestResult = value;
                    RaisePropertyChanged(() => CurrentTestResult);
                }
            }
        }
        #endregion

        /// <summary>
        /// Wires up commands.
        /// </summary>
        protected override void WireCommands()
        {
            // Yes and No are enabled only on the on/off screen. Confirm and Restart reuse
            // AnswerYes and AnswerNo but are enabled only on the addressing screen, so each
            // screen's buttons map to true and false in the same way.
            _AnswerYesCommand = new AppDelegateCommand(AnswerYes, CanAnswer);
            _AnswerNoCommand = new AppDelegateCommand(AnswerNo, CanAnswer);
            _ConfirmCommand = new AppDelegateCommand(AnswerYes, CanConfirm);
            _RestartCommand = new AppDelegateCommand(AnswerNo, CanConfirm);
        }
        /// <summary>
        /// Updates the states of the commands.
        /// </summary>
        protected void UpdateCommandStates()
        {
            // These fields are assigned in WireCommands rather than through the properties, so no
            // PropertyChanged fires for them. Re-raising CanExecuteChanged here is what refreshes
            // the buttons.
            CommandHelper.RaiseCanExecuteChanged(_AnswerYesCommand);
            CommandHelper.RaiseCanExecuteChanged(_AnswerNoCommand);
            CommandHelper.RaiseCanExecuteChanged(_ConfirmCommand);
            CommandHelper.RaiseCanExecuteChanged(_RestartCommand);
        }
        #region Message Answers
        /// <summary>
        /// Answers yes.
        /// </summary>
        protected void AnswerYes()
        {
            // The answer is set before releasing the waiter, so the blocked Check method reads
            // this value and not the null it started with.
            _Answer = true;
            _Waiter.StopWaiting();
        }
        /// <summary>
        /// Answers no.
        /// </summary>
        protected void AnswerNo()
        {
            _Answer = false;
            _Waiter.StopWaiting();
        }
        /// <summary>
        /// Determines if been waiting for an answer.
        /// </summary>
        /// <returns>Returns true if currently listening for response.</returns>
        protected bool CanAnswer()
        {
            // Both conditions are needed: the state alone stays set after an answer, and waiting
            // alone does not say which screen is showing.
            return _Waiter.IsWaiting && _SortingState == DeviceSortingState.WaitingForOnOffConfirmation;
        }
        /// <summary>
        /// Determines if can confirm.
        /// </summary>
        /// <returns>Returns true if can confirm.</returns>
        protected bool CanConfirm()
        {
            return _Waiter.IsWaiting && _SortingState == DeviceSortingState.WaitingForAddressingConfirmation;
        }
        #endregion

        #region IDeviceSortingMessageService Members
        /// <summary>
        /// Show the first check screen to see if the target is off.
        /// </summary>
        /// <returns>
        /// If the target is off return true, if the target is off and the user does not
        /// want to sort that target anymore return false and if the user hit 'stop' then return null.
        /// </returns>
        public bool? CheckIfTargetOn()
        {
            // The answer is reset before waiting, so if CancelSort releases the waiter without an
            // answer the caller gets null, which means stop.
            _Answer = null;

            // The state is switched before blocking, so the screen and the enabled buttons are in
            // place by the time the thread waits.
            ShowYesNoScreen();
            // This blocks the calling thread, so it must not run on the UI dispatcher, or the Yes
            // and No commands could never run to release it.
            _Waiter.Wait();

            return _Answer;
        }
        /// <summary>
        /// Clears the message box.
        /// </summary>
        public void ShowEmpty()
        {
            SortingState = DeviceSortingState.Normal;
        }
        /// <summary>
        /// Shows the second check screen to see if the target device is assigned correctly.
        /// </summary>
        /// <returns>
        /// If the target device is fixed/correctly proggramed return true, if the target device 
        /// is off and the user does not want to keep sorting anymore return false and if the 
        /// user hit the 'stop sorting' return null.
        /// </returns>
        public bool? CheckIfTargetCorrectlyAddressed()
        {
            // Same pattern as CheckIfTargetOn: reset the answer, show the screen, then block, so
            // that a cancel with no answer returns null.
            _Answer = null;
            ShowConfirmScreen();
            _Waiter.Wait();
            return _Answer;
        }
        /// <summary>
        /// Shows the first screen.
        /// </summary>
        protected void ShowYesNoScreen()
        {
            SortingState = DeviceSortingState.WaitingForOnOffConfirmation;
        }
        /// <summary>
        /// Shows the second screen.
        /// </summary>
        protected void ShowConfirmScreen()
        {
            SortingState = DeviceSortingState.WaitingForAddressingConfirmation;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Called when wait event property changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="propertyChangedEventArgs">
        /// The property changed event args.
        /// </param>
        private void OnWaitEventPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // The waiter may report other properties; only IsWaiting affects whether the commands
            // can run.
            if (propertyChangedEventArgs.PropertyName == "IsWaiting")
            {
                UpdateCommandStates();
            }
        }
        #endregion
        /// <summary>
        /// Hands the devices to the sort manager with the shared test result, so its callbacks and
        /// ChangeTargetLine work on the same object. startTargetAddress defaults to 0, meaning
        /// sorting starts from the lowest address. SortManager must already be set before this is
        /// called.
        /// </summary>
        public void Sort(IList<IDALIDevice> unsortedDevices, DaliLine line, byte startTargetAddress = 0)
        {
            if (unsortedDevices == null)
            {
                throw new ArgumentNullException("unsortedDevices");
            }

            // Focus is moved through a command executed via CommandHelper before the long-running
            // sort begins.
            CommandHelper.Execute(new AppDelegateCommand(() => ViewCore.PutFocus()), null);

            // This call runs synchronously and returns only when the manager has finished with
            // every device. While it runs, the manager calls back into the Check methods.
            _SortManager.Sort(line, unsortedDevices, _CurrentTestResult, startTargetAddress);
        }
        public void CancelSort()
        {
            // The waiter is released only while it is waiting, so a cancel with no prompt open has
            // no effect. The released Check method returns null, because its answer was reset
            // before it waited.
            if (_Waiter.IsWaiting)
            {
                _Waiter.StopWaiting();
            }
        }

        public void ChangeTargetLine(DaliLine line)
        {
            // This writes into the existing result object rather than replacing it, so a sort
            // manager already holding that reference sees the new line.
            CurrentTestResult.TargetLine = line;
        }
    }
}
