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
        #region ICheckShortCircuit

        public void StartTestShortCircuit(ITestResult testResult)
        {
            // A refused lock makes the call a no-op, and no result is reported.
            if (TryLock())
            {
                // (re)initiate cancellation
                if (_CancelTokenSource != null)
                {
                    _CancelTokenSource.Dispose();
                }
                _CancelTokenSource = new CancellationTokenSource();
                _CancelToken = _CancelTokenSource.Token;

                // The token given to StartNew means a cancellation made before the task starts
                // skips the whole check.
                _Task = Task.Factory.StartNew(() => CheckShortCircuit(testResult, _CancelToken), _CancelToken);
            }
        }

        private void CheckShortCircuit(ITestResult testResult, CancellationToken cancelToken)
        {
            try
            {
                testResult.StartProgressingAuto("Detecting..");

                if (!cancelToken.IsCancellationRequested)
                {
                    _LineACheck = true;
                    _PowerSupply.LineA.ShortCircuit = _CommsM3.IsLineShorted(0); // no safety net yet
                    _LineACheck = false;
                }

                if (!cancelToken.IsCancellationRequested)
                {
                    _LineBCheck = true;
                    _PowerSupply.LineB.ShortCircuit = _CommsM3.IsLineShorted(1); // no safety net yet
                    _LineBCheck = false;
                }

                // A shorted line outweighs a clean one: A shorted and B clean gives the Line A
                // failure, and only both flags false gives a pass. After a cancellation the flags
                // may still hold values from an earlier run, so they are not read.
                if (cancelToken.IsCancellationRequested)
                {
                    MarkAsFailed("Checking short circuit has terminated early", testResult);
                }
                else if (_PowerSupply.LineA.ShortCircuit && _PowerSupply.LineB.ShortCircuit)
                {
                    MarkAsFailed("Short circuit detected on both DALI lines", testResult);
                }
                else if (_PowerSupply.LineA.ShortCircuit)
                {
                    MarkAsFailed("Short circuit detected on Line A", testResult);
                }
                else if (_PowerSupply.LineB.ShortCircuit)
                {
                    MarkAsFailed("Short circuit detected on Line B", testResult);
                }
                else
                {
                    MarkAsComplete("No short circuit detected", testResult);
                }
            }
            catch (Exception e)
            {
                AppLoggerService.DefaultService.Error("Error on StartTestShortCircuit()", e);
                MarkAsFailed("Unknown error during short circuit check", testResult);
            }
        }

        public void StopTestShortCircuit()
        {
            // halt comms
            if (_LineACheck)
            {
                // Each line is halted only while its flag shows a query running. CancelTasks
                // afterwards cancels the source that the check polls.
                _CommsM3.Halt(0);
            }

            if (_LineBCheck)
            {
                _CommsM3.Halt(1);
            }

            // some clean-up details
            CancelTasks("StartTestShortCircuit()");
        }

        #endregion
    }
}
