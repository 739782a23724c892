/*
 * Runs the find-new-devices step, starting a device search on Line A, Line B or both through an
 * IWiringTestManager. When the clear option is set, existing addresses are cleared first, after a
 * yes/no confirmation. The search is started on the calling thread, and the manager receives the
 * whole per-line result dictionary. CurrentOperationState drives the stop text, command
 * availability and the per-line empty icons. For Both, Line A starts first and
 * WiringTestMgrTestCompleted starts Line B unless a stop was requested, and every completion that
 * ends the step leaves it qualified.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;

using Lorsalix.App.UI.WPF.Common;
using Lorsalix.App.UI.WPF.Helper;
using Lorsalix.App.Common;
using SimpleWizard.Applications.Views;
using SimpleWizard.Applications.Logic;
using SimpleWizard.Applications.Common;

namespace SimpleWizard.Applications.ViewModels
{
    [Export]
    public class TestFindNewDevicesViewModel : NavigableViewModel<ITestFindNewDevicesView>
    {
        ICommand _FindNewDevicesCommand;
        ICommand _StopCommand;

        string _StopActionText;
        OperationState _CurrentOperationState;
        /// <summary>
        /// Holds LineA and LineB entries only, and the whole dictionary is passed to
        /// StartFindNewDevices together with the line to run.
        /// </summary>
        readonly IDictionary<DaliLine, ITestResult> _TestResults;
        /// <summary>
        /// Read at every StartFindNewDevices call, including the chained Line B start, so the
        /// manager gets the value current at that moment. The confirmation is asked only once, in
        /// FindNewDevices.
        /// </summary>
        bool _ShouldClearExistingAddresses;
        readonly IWiringTestManager _WiringTestMgr;
        /// <summary>
        /// Set by StartFindNewDevices and cleared by the completion handler before Line B starts,
        /// so Line B's completion ends the operation.
        /// </summary>
        bool _needToScanLineBAfterLineA;

        /// <summary>
        ///  Initializes a new instance of the TestFindNewDevicesViewModel class.
        /// </summary>
        [ImportingConstructor]
        public TestFindNewDevicesViewModel(ITestFindNewDevicesView view) : base(view)
        {
            StopActionText = "Stop";
            CurrentOperationState = OperationState.NotStarted;
            _TestResults = new Dictionary<DaliLine, ITestResult>()
                                    {
                                        { DaliLine.LineA, new WiringTestResult("Line A", false) },
                                        { DaliLine.LineB, new WiringTestResult("Line B", false) }
                                    };
            _WiringTestMgr = new WiringTestManager(WizardHelper.DefaultPowerSupply, WizardHelper.DefaultCommM3);
            // Each finished line comes back through this handler, the only caller of
            // MarkAsComplete.
            _WiringTestMgr.FindNewDevicesTestCompleted += WiringTestMgrTestCompleted;
            // This step is always qualified
            IsQualified = true;
        }

        public IDictionary<DaliLine, ITestResult> TestResults
        {
            get { return _TestResults; }
        }

        /// <summary>
        /// Whether clear existing address before finding new devices
        /// </summary>
        public bool ShouldClearExistingAddresses
        {
            get { return _ShouldClearExistingAddresses; }
            set
            {
                if (_ShouldClearExistingAddresses != value)
                {
                    _ShouldClearExistingAddresses = value;
                    RaisePropertyChanged(() => ShouldClearExistingAddresses);
                }
            }
        }

        public ICommand FindNewDevicesCommand
        {
            get { return _FindNewDevicesCommand; }
            set
            {
                if(_FindNewDevicesCommand != value)
                {
                    _FindNewDevicesCommand = value;
                    RaisePropertyChanged(() => FindNewDevicesCommand);
                }
            }
        }

        public ICommand StopCommand
        {
            get { return _StopCommand; }
            set
            {
                if(_StopCommand != value)
                {
                    _StopCommand = value;
                    RaisePropertyChanged(() => StopCommand);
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
        /// Private, and the only path that refreshes the stop text, the commands and the icons.
        /// Writing _CurrentOperationState directly would leave the buttons stale.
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

        protected override void WireCommands()
        {
            _FindNewDevicesCommand = new AppDelegateCommand(FindNewDevices, CanFindNewDevices);
            _StopCommand = new AppDelegateCommand(Stop, CanStop);   
        }



        /// <summary>
        /// Re-queries both commands, then gives an empty line a reset result and EmptyIconPath. A
        /// populated line still showing that icon gets an empty string.
        /// </summary>
        void UpdateCommandStates()
        {
            CommandHelper.RaiseCanExecuteChanged(_FindNewDevicesCommand);
            CommandHelper.RaiseCanExecuteChanged(_StopCommand);

            if(WizardHelper.DefaultPowerSupply.LineA.LineEmpty)
            {
                _TestResults[DaliLine.LineA].Reset();
                _TestResults[DaliLine.LineA].Icon = WizardHelper.EmptyIconPath;
            }
            else if (_TestResults[DaliLine.LineA].Icon.Equals(WizardHelper.EmptyIconPath))
            {
                _TestResults[DaliLine.LineA].Icon = string.Empty;
            }

            if(WizardHelper.DefaultPowerSupply.LineB.LineEmpty)
                {
                _TestResults[DaliLine.LineB].Reset();
                _TestResults[DaliLine.LineB].Icon = WizardHelper.EmptyIconPath;
            }
            else if (_TestResults[DaliLine.LineB].Icon.Equals(WizardHelper.EmptyIconPath))
            {
                _TestResults[DaliLine.LineB].Icon = string.Empty;
            }
        }

        /// <summary>
        /// For Both with both lines populated, Line A's completion finds the flag set and no stop
        /// pending. After a one-second pause it resets Line B, starts it and returns. Line B's
        /// completion then finds the flag clear and ends the step.
        /// </summary>
        void WiringTestMgrTestCompleted(ITestResult result, DaliLine line, bool bothLines)
        {
            if(_CurrentOperationState == OperationState.Stopping || _CurrentOperationState == OperationState.Stopped)
            {
                _needToScanLineBAfterLineA = false;
            }
            
            if(_needToScanLineBAfterLineA)
            {
                _needToScanLineBAfterLineA = false;
                // Blocks the completion thread for one second, and Line B is then started on that
                // same thread rather than a new task.
                System.Threading.Thread.Sleep(1000);
                // A stop pressed during the pause leaves Line B unstarted.
                if(_CurrentOperationState != OperationState.Stopping && _CurrentOperationState != OperationState.Stopped)
                {
                    _TestResults[DaliLine.LineB].Reset();
                    _WiringTestMgr.StartFindNewDevices(DaliLine.LineB, _ShouldClearExistingAddresses, _TestResults);
                    return;
                }
            }

            // MarkAsComplete below also sets IsQualified to true, so the step ends qualified
            // whatever the result.
            if(result.CurrentProgressStatus.Result == ActionStatus.Successful)
            {
                IsQualified = true;
            }

            MarkAsComplete();
        }

        protected override void DoActivate()
        {
            base.DoActivate();
            UpdateCommandStates();
        }


        /// <summary>
        /// Ignores non-DaliLine parameters. With clearing checked, answering No returns before any
        /// state change, so nothing starts and the commands stay as they were.
        /// </summary>
        void FindNewDevices(object param)
        {
            if(param is DaliLine)
            {
                if (_ShouldClearExistingAddresses &&
                    !WizardHelper.ShowYesNoQuestionSimpleWizard("Warning", "You have checked 'Clear Existing Address and Configuration'.\nYou will not be able to undo this operation.\nDo you really want to clear all existing addresses and configurations?"))
                {
                    return;
                }
                CurrentOperationState = OperationState.Started;
                var line = (DaliLine)param;
                StartFindNewDevices(line);
            }
        }


        /// <summary>
        /// Starting is allowed only in NotStarted or Completed, and a DaliLine parameter also needs
        /// its line populated. For example, Completed with Line B empty gives false for LineB and
        /// Both, and true for LineA when Line A is populated.
        /// </summary>
        bool CanFindNewDevices(object param)
        {

            var canStart = _CurrentOperationState == OperationState.NotStarted || _CurrentOperationState == OperationState.Completed;

            if(param is DaliLine)
            {
                var line = (DaliLine)param;
                switch(line)
                {
                    case DaliLine.LineA:
                        return canStart && !WizardHelper.DefaultPowerSupply.LineA.LineEmpty;
                    case DaliLine.LineB:
                        return canStart && !WizardHelper.DefaultPowerSupply.LineB.LineEmpty;
                    // Both needs both lines populated. A single populated line is run through
                    // its own LineA or LineB parameter.
                    case DaliLine.Both:
                        return canStart && !WizardHelper.DefaultPowerSupply.LineA.LineEmpty && !WizardHelper.DefaultPowerSupply.LineB.LineEmpty;
                }
            }

            return canStart;
        }

        /// <summary>
        /// Stopping disables Stop at once and changes its text. The state returns to Completed only
        /// through the completion handler.
        /// </summary>
        void Stop()
        {
            CurrentOperationState = OperationState.Stopping;
            // Both is passed so that the stop covers whichever line is running.
            _WiringTestMgr.StopFindNewDevices(DaliLine.Both);
        }

        bool CanStop()
        {
            return _CurrentOperationState == OperationState.Started;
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

        /// <summary>
        /// Starts at most one line, on the calling thread. The Line A branch returns, so for Both,
        /// Line B is started later by the completion handler.
        /// </summary>
        void StartFindNewDevices(DaliLine selectedLines)
        {
            IsQualified = false;
            IsWorking = true;
            // Computed before the first line starts, so the completion handler knows whether to
            // chain Line B. It is only true for Both with both lines populated.
            _needToScanLineBAfterLineA = selectedLines == DaliLine.Both && !WizardHelper.DefaultPowerSupply.LineA.LineEmpty &&
                                        !WizardHelper.DefaultPowerSupply.LineB.LineEmpty;  
                                
            // Find new devices
            if(selectedLines == DaliLine.Both || selectedLines == DaliLine.LineA)
            {
                if(!WizardHelper.DefaultPowerSupply.LineA.LineEmpty)
                {
                    _TestResults[DaliLine.LineA].Reset();
                    _WiringTestMgr.StartFindNewDevices(DaliLine.LineA, _ShouldClearExistingAddresses, _TestResults);
                    return;
                }
            }

            // Reached for LineB, or for Both when Line A is empty, in which case Line B runs
            // alone.
            if(selectedLines == DaliLine.Both || selectedLines == DaliLine.LineB)
            {
                if(!WizardHelper.DefaultPowerSupply.LineB.LineEmpty)
                {
                    _TestResults[DaliLine.LineB].Reset();
                    _WiringTestMgr.StartFindNewDevices(DaliLine.LineB, _ShouldClearExistingAddresses, _TestResults);
                }
            }
        }

        /// <summary>
        /// Sets IsQualified back to true, keeping the constructor's rule that this step is always
        /// qualified. Completed re-enables FindNewDevices.
        /// </summary>
        void MarkAsComplete()
        {
            IsQualified = true;
            IsWorking = false;
            CurrentOperationState = OperationState.Completed;
        }

        protected override int GetHelpTopicId()
        {
            return HelpConstants.FindNewDevicesStepId;
        }

        protected override string GetStepTitle()
        {
            return "2/6 Find New Devices";
        }
    }
}
