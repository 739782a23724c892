using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Waf.Applications;
using Lorsalix.App.Common;
using Lorsalix.App.UI.WPF.Common;
using Lorsalix.App.UI.WPF.Helper;
using SimpleWizard.Applications.Views;
using SimpleWizard.Applications.Common;
using SimpleWizard.Applications.Logic;

namespace SimpleWizard.Applications.ViewModels
{
    /// <summary>
    /// Represents the view model of <see cref="ITestWiringView"/>.
    /// </summary>
    [Export]
    public class TestWiringViewModel : NavigableViewModel<ITestWiringView>
    {
        #region Member Fields

        /// <summary>
        /// Shown on the start button. It is set to "Restart Test" on every state change except
        /// Stopping.
        /// </summary>
        private ICommand _TestCommand;
        private ICommand _StopTestCommand;
        /// <summary>
        /// One result per phase, created in the constructor. The keys are the only phases DoTest,
        /// StopTest and CancelFollowingTasks look up.
        /// </summary>
        private readonly IDictionary<WiringTestCheckList, ITestResult> _TestResults;
        private WiringTestCheckList _CurrentPhase;
        /// <summary>
        /// The order must match the numeric values of WiringTestCheckList. DoNextPhase uses
        /// (int)_CurrentPhase + 1 as an index into this array, and CancelFollowingTasks casts loop
        /// indexes back to the enum.
        /// </summary>
        private readonly WiringTestCheckList[] _Phases = { WiringTestCheckList.Communication, WiringTestCheckList.ShortCircuit, WiringTestCheckList.DeviceAvailability, WiringTestCheckList.Traffic, WiringTestCheckList.PhysicalWiring };
        private string _ActionText;
        private string _StopActionText;
        private OperationState _CurrentOperationState;
        /// <summary>
        /// Held while a start checks and sets the state, so two quick presses start one run.
        /// </summary>
        private readonly object _TestStartLock = new object();
        private readonly IWiringTestManager _WiringTestMgr;

        #endregion

        #region Constructor

        [ImportingConstructor]
        public TestWiringViewModel(ITestWiringView view)
            : base(view)
        {
            ActionText = "Start Test";
            StopActionText = "Stop";
            CurrentOperationState = OperationState.NotStarted;

            // Only the PhysicalWiring result is optional. ProceedToCheckDevices skips it unless
            // the user has selected it.
            _TestResults = new Dictionary<WiringTestCheckList, ITestResult>
                               {
                                   {_Phases[0], new WiringTestResult("1. Check Communication", false)},
                                   {_Phases[1], new WiringTestResult("2. Check Short Circuit Test", false)},
                                   {_Phases[2], new WiringTestResult("3. Check Devices", false)},
                                   {_Phases[3], new WiringTestResult("4. Check DALI Traffic", false)},
                                   {_Phases[4], new WiringTestResult("5. [Optional] Check Wiring", true)}
                               };

            _WiringTestMgr = new WiringTestManager(WizardHelper.DefaultPowerSupply, WizardHelper.DefaultCommM3);
            // The manager raises this after every phase, and the handler starts the next phase.
            // The phases therefore chain through this event, not through a loop.
            _WiringTestMgr.TestCompleted += WiringTestMgrTestCompleted;
        }

        #region Event Handler

        /// <summary>
        /// A successful phase starts the next one. Any other result ends the run, so later phases
        /// keep the state left by ResetAllTestResults.
        /// </summary>
        private void WiringTestMgrTestCompleted(ITestResult result)
        {
            if (result.CurrentProgressStatus.Result == ActionStatus.Successful)
            {
                DoNextPhase();
            }
            else
            {
                MarkAsComplete();
            }
        }
        #endregion

        #endregion

        #region Bound Properties

        /// <summary>
        /// A pair of ICommand and String properties work together to support a UI behavior of the command button.
        /// For example, a button will be called "Start Test" in the beginning and its command should be an action "start the test",
        /// however after the test is started, the button will be called "Stop Test" and its command should be an action "stop the test"
        /// So we have two properties, "TestCommand" and "StopTestCommand" hold the command
        /// and two properties, "ActionText" and "StopActionText" hold the text
        /// </summary>
        public ICommand TestCommand
        {
            get { return _TestCommand; }
            set
            {
                if (_TestCommand != value)
                {
                    _TestCommand = value;
                    RaisePropertyChanged(() => TestCommand);
                }
            }
        }

        public ICommand StopTestCommand
        {
            get { return _StopTestCommand; }
            set
            {
                if (_StopTestCommand != value)
                {
                    _StopTestCommand = value;
                    RaisePropertyChanged(() => StopTestCommand);
                }
            }
        }
        public IDictionary<WiringTestCheckList, ITestResult> TestResults
        {
            get
            {
                return _TestResults;
            }
        }

        public string ActionText
        {
            get { return _ActionText; }
            protected set
            {
                if (_ActionText != value)
                {
                    _ActionText = value;
                    RaisePropertyChanged(() => ActionText);
                }
            }
        }

        public string StopActionText
        {
            get { return _StopActionText; }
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
        /// The setter also refreshes button texts and command states, so only assign here, never to
        /// the field.
        /// </summary>
        private OperationState CurrentOperationState
        {
            get { return _CurrentOperationState; }
            set
            {
                if (_CurrentOperationState != value)
                {
                    _CurrentOperationState = value;
                    RaisePropertyChanged(() => CurrentOperationState);
                    RefreshActionText();
                    UpdateCommandStates();
                }
            }
        }

        #endregion

        #region Method overrides

        /// <summary>
        /// We overriding this method to drive our command instances instead of using the default ones in base
        /// 
        /// Declaring command method
        /// </summary>
        protected override void WireCommands()
        {
            // Assigned to the fields directly, so no PropertyChanged is raised for the initial
            // commands.
            _TestCommand = new AppDelegateCommand(Test, CanTest);
            _StopTestCommand = new AppDelegateCommand(StopTest, CanStopTest);
        }

        private void UpdateCommandStates()
        {
            CommandHelper.RaiseCanExecuteChanged(_TestCommand);
            CommandHelper.RaiseCanExecuteChanged(_StopTestCommand);
        }

        /// <summary>
        /// update the text we display on button based on the test status
        /// </summary>
        private void RefreshActionText()
        {
            // Every state except Stopping, including NotStarted, resets the texts. Stopping
            // changes only the stop text.
            switch (_CurrentOperationState)
            {
                default:
                    {
                        ActionText = "Restart Test";
                        StopActionText = "Stop";
                    }
                    break;
                case OperationState.Stopping:
                    {
                        StopActionText = "Stopping..";
                    }
                    break;
            }
        }

        #endregion

        #region Business Methods

        private void ResetAllTestResults()
        {
            // Each stored value must be a TestResult, or this cast throws.
            foreach (TestResult testResult in _TestResults.Values)
            {
                testResult.Reset();
            }
        }

        /// <summary>
        /// Entry for test process.
        /// </summary>
        private void Test()
        {
            // Runs off the UI thread, so CanTest is checked again inside the task. Every phase and
            // its completion handlers then run away from the UI thread.
            Task.Factory.StartNew(() =>
                {
                    lock (_TestStartLock)
                    {
                        if (CanTest())
                        {
                            ResetAllTestResults();
                            // Each run starts from the first phase, whatever phase the last run
                            // stopped in.
                            _CurrentPhase = WiringTestCheckList.Communication;
                            CurrentOperationState = OperationState.Started;
                            DoTest();
                            UpdateCommandStates();
                        }
                    }
                });
        }

        private bool CanTest()
        {
            return CurrentOperationState == OperationState.NotStarted ||
                   CurrentOperationState == OperationState.Completed;
        }

        private void StopTest()
        {
            // The state is set before the stop call. When the stopped phase reports success,
            // DoTest sees Stopping and cancels the remaining phases instead of starting one.
            CurrentOperationState = OperationState.Stopping;
            switch (_CurrentPhase)
            {
                case WiringTestCheckList.Communication:
                    _WiringTestMgr.StopTestCommunication();
                    break;
                case WiringTestCheckList.ShortCircuit:
                    _WiringTestMgr.StopTestShortCircuit();
                    break;
                case WiringTestCheckList.DeviceAvailability:
                    _WiringTestMgr.StopTestDeviceAvailability();
                    break;
                case WiringTestCheckList.Traffic:
                    _WiringTestMgr.StopTestTraffic();
                    break;
                case WiringTestCheckList.PhysicalWiring:
                    _WiringTestMgr.StopTestPhysicalWiring();
                    break;
            }
        }

        private bool CanStopTest()
        {
            return CurrentOperationState == OperationState.Started;
        }

        private void DoNextPhase()
        {
            // After PhysicalWiring, next is 5, which equals _Phases.Length, so nothing more
            // starts.
            var next = (int)_CurrentPhase + 1;
            if (next < _Phases.Length)
            {
                _CurrentPhase = _Phases[next];
                // A one-second pause between phases, on the thread that raised TestCompleted.
                System.Threading.Thread.Sleep(1000);
                DoTest();
            }
        }

        /// <summary>
        /// Depending on the current phase, we call their corrsponding test method. 
        /// We also access the respective test result to pass to the test so it can update when done
        /// </summary>
        private void DoTest()
        {
            // _CurrentPhase has already moved on. Example: a stop during ShortCircuit (1) that
            // then completes successfully makes phase 2 current, and phases 2, 3 and 4 are marked
            // skipped.
            if (CurrentOperationState == OperationState.Stopping)
            {
                CancelFollowingTasks();
            }
            else
            {
                // A new phase clears qualification, so the wizard cannot move on until the run
                // finishes well.
                IsQualified = false; // invalidate the wizard after we start testing again

                switch (_CurrentPhase)
                {
                    case WiringTestCheckList.Communication:
                        _WiringTestMgr.StartTestCommunication(_TestResults[WiringTestCheckList.Communication]);
                        break;
                    case WiringTestCheckList.ShortCircuit:
                        _WiringTestMgr.StartTestShortCircuit(_TestResults[WiringTestCheckList.ShortCircuit]);
                        break;
                    case WiringTestCheckList.DeviceAvailability:
                        _WiringTestMgr.StartTestDeviceAvailability(_TestResults[WiringTestCheckList.DeviceAvailability]);
                        break;
                    case WiringTestCheckList.Traffic:
                        _WiringTestMgr.StartTestTraffic(_TestResults[WiringTestCheckList.Traffic]);
                        break;
                    case WiringTestCheckList.PhysicalWiring:
                        // The optional phase needs a user answer, so it does not start through the
                        // manager like the others.
                        ProceedToCheckDevices();
                        break;
                }
            }
        }
        private void ProceedToCheckDevices()
        {
            ITestResult phaseResult = _TestResults[WiringTestCheckList.PhysicalWiring];
            if (phaseResult.IsSelectedForOptional)
            {
                _WiringTestMgr.StartTestPhysicalWiring(_TestResults[WiringTestCheckList.PhysicalWiring]);
                PromptUserToValidateCheckDevices();
            }
            else
            {
                // Skipping the optional check still qualifies the step.
                IsQualified = true; // proceed to next test page
                phaseResult.Complete("Skipped. User has chosen to skip wiring check.");
                MarkAsComplete();
            }
        }

        /// <summary>
        /// When "Check Devices" - operation is running, we prompt a message for user to validate whether all devices are flashing
        /// </summary>
        private void PromptUserToValidateCheckDevices()
        {
            //this will wait until user has responded
            var userResponse = WizardHelper.ShowYesNoQuestionSimpleWizard("Checking Wiring", "Are all devices flashing?");
            // The wiring test is stopped only after the answer, so the devices keep flashing while
            // the question is open.
            _WiringTestMgr.StopTestPhysicalWiring();

            ITestResult phaseResult = _TestResults[WiringTestCheckList.PhysicalWiring];
            if (userResponse)
            {
                IsQualified = true;
                phaseResult.Complete("Passed.");
            }
            else
            {
                IsQualified = false;
                phaseResult.Complete("Failed. Please check your wiring then restart the test.", ActionStatus.Error);
            }
            MarkAsComplete();
        }

        /// <summary>
        /// Do actions after test is complete (either successful or stopped)
        /// </summary>
        private void MarkAsComplete()
        {
            // Completed lets CanTest allow a restart, and the setter relabels the button "Restart
            // Test".
            CurrentOperationState = OperationState.Completed;
            UpdateCommandStates();
        }

        /// <summary>
        /// When user stop the test, we have to cancel testing for following phases by calling this method
        /// </summary>
        private void CancelFollowingTasks()
        {
            // Starts at the current phase, inclusive, and runs to the last one. Each of these is
            // recorded as an error.
            for (var i = (int)_CurrentPhase; i < _Phases.Length; i++)
            {
                TestResults[(WiringTestCheckList)i].Complete("Skipped. Test has been cancelled.", ActionStatus.Error);
            }

            MarkAsComplete();
        }
        #endregion

        #region Help Methods

        protected override int GetHelpTopicId()
        {
            return HelpConstants.TestWiringStepId;
        }

        protected override string GetStepTitle()
        {
            // Six wizard stages, matching the six CommissioningStage values.
            return "1/6 Test Wiring";
        }
        #endregion
    }
}
