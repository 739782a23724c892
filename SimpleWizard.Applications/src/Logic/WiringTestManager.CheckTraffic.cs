/*
 * Measures DALI traffic on each occupied line and fails the test when either line's reading is
 * above a fixed limit. StartTestTraffic takes the lock and runs CheckTraffic on a task with the
 * current cancellation token. CheckTraffic skips lines whose LineEmpty flag is set, so it relies
 * on the device availability check having filled those flags. StopTestTraffic halts the line being
 * monitored and cancels through CancelTasks.
 */
using System;
using System.Threading.Tasks;
using Lorsalix.App.Common;
using System.Threading;
using Lorsalix.App.Common.Loggers;
using SimpleWizard.Applications.Common;

namespace SimpleWizard.Applications.Logic
{
    public partial class WiringTestManager : LockableObject, IWiringTestManager
    {
        #region ICheckTraffic

        public void StartTestTraffic(ITestResult testResult)
        {
            // When the lock is refused nothing starts and no result is reported.
            if (TryLock())
            {
                // (re)initiate cancellation
                if (_CancelTokenSource != null)
                {
                    _CancelTokenSource.Dispose();
                }
                _CancelTokenSource = new CancellationTokenSource();
                _CancelToken = _CancelTokenSource.Token;

                _Task = Task.Factory.StartNew(() => CheckTraffic(testResult, _CancelToken), _CancelToken);
            }
        }

        private void CheckTraffic(ITestResult testResult, CancellationToken cancelToken)
        {
            try
            {
                testResult.StartProgressingAuto("Checking traffic..");

                // A reading counts as high traffic only when it is strictly above this limit:
                // MonitorLine returning 100 passes, and 101 fails.
                const int TrafficMaximumAllowed = 100;

                int monitorResult;

                if (!cancelToken.IsCancellationRequested)
                {
                    // The flag is reset before the emptiness test, so an empty line reports no
                    // traffic instead of a value left from an earlier run.
                    _PowerSupply.LineA.Traffic = false;
                    if (!_PowerSupply.LineA.LineEmpty)
                    {
                        _LineACheck = true;
                        monitorResult = _CommsM3.MonitorLine(0);    // no safety net yet
                        _PowerSupply.LineA.Traffic = monitorResult > TrafficMaximumAllowed;
                        _LineACheck = false;
                    }
                }

                if (!cancelToken.IsCancellationRequested)
                {
                    _PowerSupply.LineB.Traffic = false;
                    if (!_PowerSupply.LineB.LineEmpty)
                    {
                        _LineBCheck = true;
                        monitorResult = _CommsM3.MonitorLine(1);    // no safety net yet
                        _PowerSupply.LineB.Traffic = monitorResult > TrafficMaximumAllowed;
                        _LineBCheck = false;
                    }
                }

                // Cancellation overrides the readings. Otherwise, for example, A high and B low
                // gives the line A failure, and a pass needs both flags false.
                if (cancelToken.IsCancellationRequested)
                {
                    MarkAsFailed("Checking traffic has terminated early", testResult);
                }
                else if (_PowerSupply.LineA.Traffic && _PowerSupply.LineB.Traffic)
                {
                    MarkAsFailed("High DALI traffic on both DALI lines", testResult);
                }
                else if (_PowerSupply.LineA.Traffic)
                {
                    MarkAsFailed("High DALI traffic on DALI line A", testResult);
                }
                else if (_PowerSupply.LineB.Traffic)
                {
                    MarkAsFailed("High DALI traffic on DALI line B", testResult);
                }
                else
                {
                    MarkAsComplete("No or low DALI traffic found", testResult);
                }
            }
            catch (Exception e)
            {
                AppLoggerService.DefaultService.Error("Error on StartTestTraffic()", e);
                MarkAsFailed("Unknown error during traffic check", testResult);
            }
        }

        public void StopTestTraffic()
        {
            // halt comms
            if (_LineACheck)
            {
                // Halts go out before CancelTasks, so a line being monitored is told to stop
                // before the task is cancelled and waited on.
                _CommsM3.Halt(0);
            }

            if (_LineBCheck)
            {
                _CommsM3.Halt(1);
            }

            // some clean-up details
            CancelTasks("StartTestTraffic()");
        }

        #endregion
    }
}
