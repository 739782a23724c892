/*
 * Drives a device-address sorting dialog and answers the sort manager's questions through
 * IDeviceSortingMessageService. Sort hands the device list, line, start address and the shared
 * CurrentTestResult to SortManager. During sorting, CheckIfTargetOn and
 * CheckIfTargetCorrectlyAddressed set SortingState to a waiting screen and then wait on _Waiter.
 * The view's commands record a reply in _Answer and stop the waiter, and the question method then
 * returns that reply. A change of the waiter's IsWaiting re-evaluates which commands are enabled,
 * and CancelSort releases a pending wait without a reply.
 */
namespace Lorsalix.App.UI.WPF.DALI.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq.Expressions;
    using System.Windows.Input;
    using Lorsalix.App.Common;
    using Lorsalix.App.DALI.Common;
    using Lorsalix.App.DALI.Logic;
    using Lorsalix.App.IO.Common;
    using Lorsalix.App.UI.WPF.Common;
    using Lorsalix.App.UI.WPF.DALI.Common;
    using Lorsalix.App.UI.WPF.DALI.Views;
    using Lorsalix.App.UI.WPF.Helper;

    /// <summary>
    /// NonShared gives each importer its own instance, so each dialog has its own waiter, state and
    /// test result.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class SortDeviceAddressDialViewModel :
        AppViewModel<ISortDeviceAddressDialView>,
        IDeviceSortingMessageService
    {
        #region Fields
        /// <summary>
        /// The question methods wait on it, while the answer commands and CancelSort stop it; its
        /// IsWaiting also gates every command.
        /// </summary>
        private readonly WaitEvent _Waiter;

        private ICommand _AnswerYesCommand;
        private ICommand _AnswerNoCommand;
        private ICommand _ConfirmCommand;
        private ICommand _RestartCommand;
        private DeviceSortingState _SortingState;
        private IDaliDeviceSortManager _SortManager;
        /// <summary>
        /// Holds the reply to the current question: true for yes or confirm, false for no or
        /// restart, null when released without a reply.
        /// </summary>
        private bool? _Answer;
        private DaliSortTestResult _CurrentTestResult;
        #endregion
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SortDeviceAddressDialViewModel" /> class.
        /// </summary>
        [ImportingConstructor]
        public SortDeviceAddressDialViewModel(ISortDeviceAddressDialView view) :
            base(view)
        {
            _Waiter = new WaitEvent();
            // Listens for the waiter's property changes, so a change of IsWaiting refreshes the
            // commands' enabled state.
            this.AddWeakEventListener(_Waiter, OnWaitEventPropertyChanged);

            // Created once here and passed into every Sort call; ChangeTargetLine changes its
            // TargetLine in place.
            _CurrentTestResult = new DaliSortTestResult();
        }       
        #endregion

        public ICommand AnswerYesCommand
        {
            get
            {
                return _AnswerYesCommand;
            }
            set
            {
                if (this._AnswerYesCommand != value)
                {
                    this._AnswerYesCommand = value;
                    this.RaisePropertyChanged(() => this.AnswerYesCommand);
                }
            }
        }
        public ICommand AnswerNoCommand
        {
            get
            {
                return _AnswerNoCommand;
            }
            set
            {
                if (this._AnswerNoCommand != value)
                {
                    this._AnswerNoCommand = value;
                    this.RaisePropertyChanged(() => this.AnswerNoCommand);
                }
            }
        }
        public ICommand ConfirmCommand
        {
            get
            {
                return _ConfirmCommand;
            }
            set
            {
                if (this._ConfirmCommand != value)
                {
                    this._ConfirmCommand = value;
                    this.RaisePropertyChanged(() => this.ConfirmCommand);
                }
            }
        }
        public ICommand RestartCommand
        {
            get
            {
                return _RestartCommand;
            }
            set
            {
                if (this._RestartCommand != value)
                {
                    this._RestartCommand = value;
                    this.RaisePropertyChanged(() => this.RestartCommand);
                }
            }
        }
        public DeviceSortingState SortingState
        {
            get
            {
                return _SortingState;
            }
            set
            {
                if (this._SortingState != value)
                {
                    this._SortingState = value;
                    this.RaisePropertyChanged(() => this.SortingState);
                }
            }
        }
        public IDaliDeviceSortManager SortManager
        {
            get
            {
                return _SortManager;
            }
            set
            {
                if (this._SortManager != value)
                {
                    this._SortManager = value;
                    this.RaisePropertyChanged(() => this.SortManager);
                }
            }
        }
        public DaliSortTestResult CurrentTestResult
        {
            get
            {
                return _CurrentTestResult;
            }
            set
            {
                if (this._CurrentTestResult != value)
                {
                    this._CurrentTestResult = value;
                    this.RaisePropertyChanged(() => this.CurrentTestResult);
                }
            }
        }

        #region Protected Methods
        protected override void WireCommands()
        {
            // Assigned to the fields directly, so no PropertyChanged is raised. Confirm reuses
            // AnswerYes and Restart reuses AnswerNo; each pair differs only in which waiting
            // screen enables it.
            _AnswerYesCommand = new AppDelegateCommand(this.AnswerYes, this.CanAnswer);
            _AnswerNoCommand = new AppDelegateCommand(this.AnswerNo, this.CanAnswer);
            _ConfirmCommand = new AppDelegateCommand(this.AnswerYes, this.CanConfirm);
            _RestartCommand = new AppDelegateCommand(this.AnswerNo, this.CanConfirm);
        }

        /// <summary>
        /// CommandHelper raises CanExecuteChanged at once on the UI context and posts it there from
        /// other threads; it does nothing for commands that are not DelegateCommand or when no
        /// context was set.
        /// </summary>
        protected void UpdateCommandStates()
        {
            CommandHelper.RaiseCanExecuteChanged(_AnswerYesCommand);
            CommandHelper.RaiseCanExecuteChanged(_AnswerNoCommand);

            CommandHelper.RaiseCanExecuteChanged(_ConfirmCommand);
            CommandHelper.RaiseCanExecuteChanged(_RestartCommand);
        }
        /// <summary>
        /// Sets _Answer before stopping the waiter, so the question method has the reply once its
        /// wait ends.
        /// </summary>
        protected void AnswerYes()
        {
            _Answer = true;
            _Waiter.StopWaiting();
        }

        protected void AnswerNo()
        {
            _Answer = false;
            _Waiter.StopWaiting();
        }

        /// <summary>
        /// Both conditions must hold. For example, on the addressing screen with the waiter active,
        /// CanAnswer is false and CanConfirm is true, so only Confirm and Restart are enabled.
        /// </summary>
        protected bool CanAnswer()
        {
            return this._Waiter.IsWaiting && this._SortingState == DeviceSortingState.WaitingForOnOffConfirmation;
        }

        protected bool CanConfirm()
        {
            return this._Waiter.IsWaiting && this._SortingState == DeviceSortingState.WaitingForAddressingConfirmation;
        }
        #endregion
        #region IDeviceSortingMessageService Members
        public bool? CheckIfTargetOn()
        {
            // Reset first, so a wait released by CancelSort returns null rather than the previous
            // reply.
            _Answer = null;
            // The state is set before waiting, so when IsWaiting changes, CanAnswer already sees
            // the on/off screen.
            this.ShowYesNoScreen();
            _Waiter.Wait(0);
            return _Answer;
        }

        public void ShowEmpty()
        {
            // Leaving both waiting states makes CanAnswer and CanConfirm false, which disables all
            // four commands.
            this.SortingState = DeviceSortingState.Normal;
        }

        public bool? CheckIfTargetCorrectlyAddressed()
        {
            _Answer = null;
            this.ShowConfirmScreen();
            _Waiter.Wait(0);
            return _Answer;
        }
        #endregion
        #region Screens
        protected void ShowYesNoScreen()
        {
            this.SortingState = DeviceSortingState.WaitingForOnOffConfirmation;
        }
        protected void ShowConfirmScreen()
        {
            this.SortingState = DeviceSortingState.WaitingForAddressingConfirmation;
        }
        #endregion

        #region Event Handlers
        private void OnWaitEventPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only IsWaiting is handled here; a change of SortingState alone does not refresh the
            // commands.
            if (propertyChangedEventArgs.PropertyName == "IsWaiting")
            {
                UpdateCommandStates();
            }
        }
        #endregion

        #region #Methods (1)
        /// <summary>
        /// SortManager must be assigned before this is called; startTargetAddress defaults to 0 and
        /// is passed through unchanged.
        /// </summary>
        public void Sort(IList<IDALIDevice> unsortedDevices, DaliLine line, byte startTargetAddress = 0)
        {
            if (unsortedDevices == null)
            {
                throw new ArgumentNullException("unsortedDevices");
            }

            // CommandHelper.Execute runs PutFocus directly on the UI thread or when no context is
            // set, and posts it to the UI context otherwise.
            CommandHelper.Execute(new AppDelegateCommand(ViewCore.PutFocus));

            _SortManager.Sort(line, unsortedDevices, _CurrentTestResult, startTargetAddress);
        }

        public void CancelSort()
        {
            // Stops only a pending wait and leaves _Answer null, so the waiting question returns
            // null.
            if (_Waiter.IsWaiting)
            {
                _Waiter.StopWaiting();
            }
        }

        public void ChangeTargetLine(DaliLine line)
        {
            // Changes the object held in CurrentTestResult, the same instance that Sort passes to
            // the sort manager.
            CurrentTestResult.TargetLine = line;
        }
        #endregion #Methods 
    }
}
