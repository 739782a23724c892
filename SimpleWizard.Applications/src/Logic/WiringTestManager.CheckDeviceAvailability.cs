using System;
using System.Linq;
using System.Threading.Tasks;
using Lorsalix.App.Common;
using System.Threading;
using Lorsalix.App.Common.Loggers;
using SimpleWizard.Applications.Common;

namespace SimpleWizard.Applications.Logic
{
    public partial class WiringTestManager : LockableObject, IWiringTestManager
    {
        #region ICheckDeviceAvailability

        /// <summary>
        /// Does nothing when TryLock fails, so a start made while another test holds the lock is
        /// ignored and no result is reported for it.
        /// </summary>
        public void StartTestDeviceAvailability(ITestResult testResult)
        {
            if (TryLock())
            {
                // (re)initiate cancellation
                if (_CancelTokenSource != null)
                {
                    _CancelTokenSource.Dispose();
                }
                _CancelTokenSource = new CancellationTokenSource();
                _CancelToken = _CancelTokenSource.Token;

                // The lambda reads the _CancelToken field when the task runs. The token is also
                // given to StartNew, so a cancellation made before the task starts keeps
                // CheckDeviceAvailability from running at all.
                _Task = Task.Factory.StartNew(() => CheckDeviceAvailability(testResult, _CancelToken), _CancelToken);
            }
        }

        private void CheckDeviceAvailability(ITestResult testResult, CancellationToken cancelToken)
        {
            try
            {
                testResult.StartProgressingAuto("Checking availability..");

                if (!cancelToken.IsCancellationRequested)
                {
                    _LineACheck = true;
                    _PowerSupply.LineA.LineEmpty = _CommsM3.IsLineEmpty(0);
                    _LineACheck = false;
                }

                if (!cancelToken.IsCancellationRequested)
                {
                    _LineBCheck = true;
                    _PowerSupply.LineB.LineEmpty = _CommsM3.IsLineEmpty(1);
                    _LineBCheck = false;
                }

                // Any cancellation reports failure, even one that arrives after both lines were
                // queried. Otherwise a line counts as found when its LineEmpty is false: A empty
                // and B occupied gives the line B message, and only both empty fails.
                if (cancelToken.IsCancellationRequested)
                {
                    MarkAsFailed("Checking device availability has terminated early", testResult);
                }
                else if (!_PowerSupply.LineA.LineEmpty && !_PowerSupply.LineB.LineEmpty)
                {
                    MarkAsComplete(_ecgDescriptionFromResource + " found on both DALI lines", testResult);
                }
                else if (!_PowerSupply.LineA.LineEmpty)
                {
                    MarkAsComplete(_ecgDescriptionFromResource + " found on DALI line A", testResult);
                }
                else if (!_PowerSupply.LineB.LineEmpty)
                {
                    MarkAsComplete(_ecgDescriptionFromResource + " found on DALI line B", testResult);
                }
                else
                {
                    MarkAsFailed("No " + _ecgDescriptionFromResource + " found", testResult);
                }

                #region Clear control devices from line
                // This runs after the result is reported, so the lock is already released and
                // TestCompleted already raised. It empties the device and gear lists of each line
                // that WizardHelper.DefaultPowerSupply marks empty, and it does so after a
                // cancelled check too, using whatever flags it holds.
                if (WizardHelper.DefaultPowerSupply.LineA.LineEmpty)
                {
                    WizardHelper.DefaultPowerSupply.GetLine(DaliLine.LineA).Devices.ControlDevices.Clear();
                    WizardHelper.DefaultPowerSupply.GetLine(DaliLine.LineA).Devices.ControlGears.Clear();
                }

                if (WizardHelper.DefaultPowerSupply.LineB.LineEmpty)
                {
                    WizardHelper.DefaultPowerSupply.GetLine(DaliLine.LineB).Devices.ControlDevices.Clear();
                    WizardHelper.DefaultPowerSupply.GetLine(DaliLine.LineB).Devices.ControlGears.Clear();
                }
                #endregion
            }
            catch (Exception e)
            {
                // MarkAsFailed also releases the lock, so an exception still frees the manager for
                // the next test.
                AppLoggerService.DefaultService.Error("Error on CheckDeviceAvailability()", e);
                MarkAsFailed("Unknown error on device availability check", testResult);
            }
        }

        public void StopTestDeviceAvailability()
        {
            // halt comms
            if (_LineACheck)
            {
                _CommsM3.Halt(0);
            }

            if (_LineBCheck)
            {
                _CommsM3.Halt(1);
            }

            // some clean-up details
            CancelTasks("StartTestDeviceAvailability()");
        }

        #endregion
    }
}
