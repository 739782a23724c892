/*
 * Runs the device-list scan step of the wizard. It scans Line A, Line B or both through an
 * ISimpleDeviceManager and keeps one DeviceDiscoveryResult per line for the view. Scan starts the
 * work on a background task, and the manager reports back through ScanLinesCompleted, which either
 * chains the Line B scan or ends the operation. Every change to CurrentOperationState refreshes
 * the stop text, re-queries both commands and re-syncs the per-line empty icons.
 */
using System;
using System.Windows.Input;
using System.ComponentModel.Composition;
using System.Collections.Generic;

using SimpleWizard.Applications.Views;
using Lorsalix.App.Common;
using Lorsalix.App.UI.WPF.Common;
using Lorsalix.App.UI.WPF.Helper;
using SimpleWizard.Applications.Logic;
using SimpleWizard.Applications.Common;


namespace SimpleWizard.Applications.ViewModels
{
#pragma warning disable 1591
    
    
    [Export]
    public class TestDeviceListViewModel : NavigableViewModel<ITestDeviceListView>
    {
        ICommand _ScanCommand;
        ICommand _StopScanCommand;

        string _StopActionText;
        OperationState _CurrentOperationState;
        DeviceDiscoveryResult _CurrentTestResult;
        /// <summary>
        /// Created with LineA and LineB entries only, and Both is never used as a key here.
        /// </summary>
        readonly IDictionary<DaliLine, DeviceDiscoveryResult> _DiscoveryResult;
        readonly ISimpleDeviceManager _DeviceMgr;
        /// <summary>
        /// True only from the start of a Both scan until Line A completes. ScanLinesCompleted
        /// clears it before chaining Line B, so Line B's completion ends the operation.
        /// </summary>
        bool _needToScanLineBAfterLineA;

        
        /// <summary>
        ///  Initializes a new instance of the TestDeviceListViewModel class.
        /// </summary>
        [ImportingConstructor]
        public TestDeviceListViewModel(ITestDeviceListView view) : base(view)
        {
            StopActionText = "Stop";
            CurrentOperationState = OperationState.NotStarted;
            _DiscoveryResult = new Dictionary<DaliLine, DeviceDiscoveryResult>()
                                    {
                                        { DaliLine.LineA, new DeviceDiscoveryResult("Line A") },
                                        { DaliLine.LineB, new DeviceDiscoveryResult("Line B") }
                                    };
            _DeviceMgr = new SimpleDeviceManager(WizardHelper.DefaultPowerSupply, WizardHelper.DefaultCommM3);
            // Each per-line scan reports back through this handler, the only caller of
            // MarkAsComplete and so the only path back to Completed.
            _DeviceMgr.ScanLinesCompleted += ScanLinesCompleted;
        }

        public IDictionary<DaliLine, DeviceDiscoveryResult> DiscoveryResult
        {
            get { return _DiscoveryResult; }
        }

        public ISimpleDeviceManager SimpleDeviceManager
        {
            get { return _DeviceMgr; }
        }

        public ICommand ScanCommand
        {
            get { return _ScanCommand; }
            set
            {
                if(_ScanCommand != value)
                {
                    _ScanCommand = value;
                    RaisePropertyChanged(() => ScanCommand);
                }
            }
        }

        public ICommand StopScanCommand
        {
            get { return _StopScanCommand; }
            set
            {
                if(_StopScanCommand != value)
                {
                    _StopScanCommand = value;
                    RaisePropertyChanged(() => StopScanCommand);
                }
            }
        }

        public string StopActionText
        {
            get { return _StopActionText; }
            protected set
            {
                if(_StopActionText != value)
                {
                    _StopActionText = value;
                    RaisePropertyChanged(() => StopActionText);
                }
            }
        }

        /// <summary>
        /// Private, and the only route that refreshes the stop text, the commands and the icons, so
        /// writing _CurrentOperationState directly would leave the buttons stale. For example,
        /// going from Started to Stopping shows "Stopping.." and disables Stop, since CanStopScan
        /// needs Started.
        /// </summary>
        OperationState CurrentOperationState
        {
            get { return _CurrentOperationState; }
            set
            {
                if(_CurrentOperationState != value)
                {
                    _CurrentOperationState = value;
                    RaisePropertyChanged(() => CurrentOperationState);
                    RefreshActionText();
                    UpdateCommandStates();
                }
            }
        }

        /// <summary>
        /// Points at the DiscoveryResult entry of the line being scanned, and is assigned from
        /// inside the background task.
        /// </summary>
        public DeviceDiscoveryResult CurrentTestResult
        {
            get { return _CurrentTestResult; }
            private set
            {
                if(_CurrentTestResult != value)
                {
                    _CurrentTestResult = value;
                    RaisePropertyChanged(() => CurrentTestResult);
                }
            }
        }

        protected override void WireCommands()
        {
            _ScanCommand = new AppDelegateCommand(Scan, CanScan);
            _StopScanCommand = new AppDelegateCommand(StopScan, CanStopScan);
        }

        /// <summary>
        /// After re-querying both commands, keeps each line's icon in step with LineEmpty. An empty
        /// line is reset and shown with EmptyIconPath, and a populated line still showing that icon
        /// gets an empty string. For example, Line B empty at activation gets the empty icon, and
        /// once it is populated the next call clears it.
        /// </summary>
        void UpdateCommandStates()
        {
            CommandHelper.RaiseCanExecuteChanged(_ScanCommand);
            CommandHelper.RaiseCanExecuteChanged(_StopScanCommand);

            if(WizardHelper.DefaultPowerSupply.LineA.LineEmpty)
            {
                _DiscoveryResult[DaliLine.LineA].Reset();
                _DiscoveryResult[DaliLine.LineA].Icon = WizardHelper.EmptyIconPath;
            }
            else if (_DiscoveryResult[DaliLine.LineA].Icon.Equals(WizardHelper.EmptyIconPath))
	        {
                _DiscoveryResult[DaliLine.LineA].Icon = string.Empty;
	        }

            if(WizardHelper.DefaultPowerSupply.LineB.LineEmpty)
            {
                _DiscoveryResult[DaliLine.LineB].Reset();
                _DiscoveryResult[DaliLine.LineB].Icon = WizardHelper.EmptyIconPath;
            }
            else if (_DiscoveryResult[DaliLine.LineB].Icon.Equals(WizardHelper.EmptyIconPath))
            {
                _DiscoveryResult[DaliLine.LineB].Icon = string.Empty;
            }
        }


        /// <summary>
        /// Does nothing unless the parameter is a DaliLine. Setting Started first disables Scan and
        /// enables Stop before any device traffic begins.
        /// </summary>
        void Scan(object param)
        {
            if(param is DaliLine)
            {
                CurrentOperationState = OperationState.Started;       
                IsQualified = false;
                IsWorking = true;
                var line = (DaliLine)param;
                // Set before the task starts so that ScanLinesCompleted knows whether Line A's
                // completion must chain a Line B scan. The flag is only true when neither line is
                // empty.
                _needToScanLineBAfterLineA = line == DaliLine.Both && !WizardHelper.DefaultPowerSupply.LineA.LineEmpty &&
                                    !WizardHelper.DefaultPowerSupply.LineB.LineEmpty;
                // Starts at most one line, off the calling thread. The Line A branch returns, so
                // for Both, Line B is chained later by ScanLinesCompleted.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        if (line == DaliLine.Both || line == DaliLine.LineA)
                        {
                            if (!WizardHelper.DefaultPowerSupply.LineA.LineEmpty)
                            {
                                // Line A Selected
                                CurrentTestResult = _DiscoveryResult[DaliLine.LineA];
                                CurrentTestResult.Reset();
                                _DeviceMgr.StartScan(DaliLine.LineA, CurrentTestResult);
                                return;
                            }
                        }

                        // With Both and an empty Line A, control reaches here and Line B is
                        // scanned alone.
                        if (line == DaliLine.Both || line == DaliLine.LineB)
                        {
                            if (!WizardHelper.DefaultPowerSupply.LineB.LineEmpty)
                            {
                                // Line B Selected
                                CurrentTestResult = _DiscoveryResult[DaliLine.LineB];
                                CurrentTestResult.Reset();
                                _DeviceMgr.StartScan(DaliLine.LineB, CurrentTestResult);
                            }
                        }
                    });
            }
        }
        
        /// <summary>
        /// Scanning is allowed only in NotStarted or Completed, so Started, Stopping and Stopped
        /// all block it. A DaliLine parameter also needs its line populated. For example, Completed
        /// with Line A empty gives false for LineA and Both, and true for LineB when Line B is
        /// populated. Any other parameter gets only the state check.
        /// </summary>
        bool CanScan(object param)
        {
            var canScan = _CurrentOperationState == OperationState.NotStarted || _CurrentOperationState == OperationState.Completed;

            if(param is DaliLine)
            {
                var line = (DaliLine)param;
                switch(line)
                {
                    case DaliLine.LineA:
                        return canScan && !WizardHelper.DefaultPowerSupply.LineA.LineEmpty;
                    case DaliLine.LineB:
                        return canScan && !WizardHelper.DefaultPowerSupply.LineB.LineEmpty;
                    // Both needs both lines populated. A single populated line is scanned
                    // through its own LineA or LineB parameter.
                    case DaliLine.Both:
                        return canScan && !WizardHelper.DefaultPowerSupply.LineA.LineEmpty && !WizardHelper.DefaultPowerSupply.LineB.LineEmpty;
                }
            }

            return canScan;
        }


        /// <summary>
        /// Stopping disables Stop at once and changes its text. The state returns to Completed only
        /// when ScanLinesCompleted fires.
        /// </summary>
        void StopScan(object param)
        {
            CurrentOperationState = OperationState.Stopping;
            // Both is passed so that the stop covers whichever line is currently scanning.
            _DeviceMgr.StopScan(DaliLine.Both);
        }

        bool CanStopScan(object param)
        {
            return _CurrentOperationState == OperationState.Started;
        }

        /// <summary>
        /// Builds one warning from whichever of the ECG and ECD duplicate address strings are
        /// non-empty. For example, an ECG list of "3, 7" and an empty ECD list gives a single ECG
        /// line. When either is present, the result is marked Failure, which keeps IsQualified
        /// unset, the message box is shown and true is returned.
        /// </summary>
        bool ShowDuplicateMessage(DeviceDiscoveryResult result)
        {
            var duplicate = false;
            var message = "There are duplicate device addresses:\n";
            
            if(!string.IsNullOrEmpty(result.DuplicateEcgAddressList))
            {
                message += "ECG: " + result.DuplicateEcgAddressList + "\n";
                duplicate = true;
            }

            if(!string.IsNullOrEmpty(result.DuplicateEcdAddressList))
            {
                message += "ECD: " + result.DuplicateEcdAddressList + "\n";
                duplicate = true;
            }

            if(duplicate)
            {
                result.CurrentProgressStatus.Result = ActionStatus.Failure;
                message += "Please go back to Step 2, check 'Clear Existing Address' and find devices again before continuing";
                WizardHelper.ShowMessageBoxSimpleWizard("Warning", System.Windows.MessageBoxButton.OK, message);
            }

            return duplicate;
        }

        /// <summary>
        /// Runs once per finished line. For Both with both lines populated, a clean Line A
        /// completion finds the flag set, so after a one-second pause Line B is started and the
        /// handler returns. Line B's completion then finds the flag clear, sets IsQualified if
        /// Successful and marks the step complete.
        /// </summary>
        void ScanLinesCompleted(DeviceDiscoveryResult result)
        {
            // ShowDuplicateMessage is the left operand, so the duplicate check and its message box
            // run even when a stop is pending. Duplicates or a stop both cancel the Line B chain.
            if(ShowDuplicateMessage(result) || _CurrentOperationState == OperationState.Stopping || _CurrentOperationState == OperationState.Stopped)
            {
                _needToScanLineBAfterLineA = false;
            }

            if(_needToScanLineBAfterLineA)
            {
                _needToScanLineBAfterLineA = false;
                // Blocks the thread that raised the completion for one second before Line B is
                // started.
                System.Threading.Thread.Sleep(1000);
                // A stop pressed during the pause leaves Line B unscanned.
                if(_CurrentOperationState != OperationState.Stopping && _CurrentOperationState != OperationState.Stopped)
                {
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                        {
                            CurrentTestResult = _DiscoveryResult[DaliLine.LineB];
                            CurrentTestResult.Reset();
                            _DeviceMgr.StartScan(DaliLine.LineB, CurrentTestResult);
                        });
                    return;
                }
            }

            // For a chained Both scan this is Line B's result, so Line A's outcome counts only
            // through the duplicate check above.
            if(result.CurrentProgressStatus.Result == ActionStatus.Successful)
            {
                IsQualified = true;
            }

            // Also reached after a stop or after duplicates, which returns the state to Completed
            // and re-enables Scan.
            MarkAsComplete();
        }

        /// <summary>
        /// Re-syncs the commands and icons with the current LineEmpty values each time the step
        /// becomes active.
        /// </summary>
        protected override void DoActivate()
        {
            base.DoActivate();
            UpdateCommandStates();
        }

        void RefreshActionText()
        {
            switch (_CurrentOperationState)
            {
                case OperationState.Stopping:
                    StopActionText = "Stopping..";
                    break;
                default:
                    StopActionText = "Stop";
                    break;
            }
        }

        void MarkAsComplete()
        {
            IsWorking = false;
            CurrentOperationState = OperationState.Completed;
        }

        protected override int GetHelpTopicId()
        {
            return HelpConstants.CheckDeviceListStepId;
        }

        protected override string GetStepTitle()
        {
            return "3/6 Check Device List";
        }
    }

#pragma warning restore 1591
}
