/*
 * Starts and stops the physical wiring check, which sends broadcast cycles on both DALI lines
 * while the progress text waits for the user's response. StartTestPhysicalWiring takes the lock,
 * sends the broadcasts on a task and releases the lock once they have been sent. No pass is
 * reported here, only a failure when sending throws. StopTestPhysicalWiring waits for that task,
 * takes the lock again and halts both lines.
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
        #region ICheckPhysicalWiring

        public void StartTestPhysicalWiring(ITestResult testResult)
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

                // The lock is released as soon as CheckPhysicalWiring returns, which lets
                // StopTestPhysicalWiring take it again to halt the lines.
                _Task = Task.Factory.StartNew(() => { CheckPhysicalWiring(testResult); Unlock(); });
            }
        }

        private void CheckPhysicalWiring(ITestResult testResult)
        {
            try
            {
                testResult.StartProgressingAuto("Waiting for user response..");

                _CommsM3.BroadCastCycle(0);
                _CommsM3.BroadCastCycle(1);
            }
            catch (Exception e)
            {
                AppLoggerService.DefaultService.Error("Error on StartTestPhysicalWiring()", e);
                MarkAsFailed("Unknown error during physical wiring check", testResult);
            }
        }

        public void StopTestPhysicalWiring()
        {
            // Waits for the start task, so that a stop made while it still holds the lock halts
            // the cycles too. Halts only if the lock can be taken.
            _Task?.Wait();
            if (TryLock())
            {
                try
                {
                    // halt comms
                    try
                    {
                        _CommsM3.Halt(0);
                        _CommsM3.Halt(1);
                    }
                    catch (Exception e)
                    {
                        AppLoggerService.DefaultService.Error("Error on StopTestPhysicalWiring()", e);
                    }
                }
                finally
                {
                    Unlock();
                }
            }
        }

        #endregion
    }
}
