/*
 * Runs DALI addressing for newly connected devices on line A, line B or both, optionally after
 * wiping the existing configuration. StartFindNewDevices takes the lock and starts an outer task
 * that calls FindNewDevices for each selected line. Each call starts its own task, which clears
 * the line if asked, starts addressing in the power supply and hands over to a RepetitiveTask that
 * polls the addressing status. The poll reports the line's result and stops itself. The outer and
 * per-line tasks are kept in _WiringTestTasks, so StopFindNewDevices can cancel and wait for them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lorsalix.App.Common;
using Lorsalix.App.Common.Loggers;
using Lorsalix.App.IO.Common;
using Lorsalix.App.IO.Helper;
using Mode3serial;
using SimpleWizard.Applications.Common;

namespace SimpleWizard.Applications.Logic
{
	public partial class WiringTestManager : LockableObject, IWiringTestManager
	{
		#region IFindNewDevices

		public void StartFindNewDevices(DaliLine selectedLines, bool clearExistingLine, IDictionary<DaliLine, ITestResult> testResults)
		{
			// If any test holds the lock the request is dropped, and no result is reported for it.
			if (TryLock())
			{
				// (re)initiate cancellation
				if (_CancelTokenSource != null)
				{
					_CancelTokenSource.Dispose();
				}
				_CancelTokenSource = new CancellationTokenSource();
				_CancelToken = _CancelTokenSource.Token;

				// clear bag before execution
				while (_WiringTestTasks.TryTake(out _Task)) {}

				// track task via ConcurrentBag<> _WiringTestTasks
				_Task = Task.Factory.StartNew(() =>
				{
					// bothLines is true only for LineAAndB and is passed on to the completion
					// event of each line.
					bool bothLines = selectedLines == DaliLine.LineAAndB;

					if (selectedLines == DaliLine.LineAAndB || selectedLines == DaliLine.LineA)
					{
						// testResults must hold an entry for each selected line, because it is
						// indexed here without a check.
						FindNewDevices(DaliLine.LineA, clearExistingLine, testResults[DaliLine.LineA], _CancelToken, bothLines);
					}

					if (selectedLines == DaliLine.LineAAndB || selectedLines == DaliLine.LineB)
					{
						FindNewDevices(DaliLine.LineB, clearExistingLine, testResults[DaliLine.LineB], _CancelToken, bothLines);
					}

					// FindNewDevices returns once the line's task is started, so this Unlock can
					// run while clearing and addressing are still going. The MarkAs calls made
					// later from those tasks release the lock again.
					Unlock();
				}, _CancelToken);
				// The outer task goes into the bag so that StopFindNewDevices and CancelTasks wait
				// for it.
				_WiringTestTasks.Add(_Task);
			}
		}

		/// <summary>
		/// Steps run per line in this order: reset gears, factory-reset control devices, clear
		/// stored addresses, then remove gears from all groups. A cancellation skips every
		/// remaining step but does not undo steps already done.
		/// </summary>
		private void ClearLine(DaliLine line, CancellationToken cancelToken)
		{
			if (line == DaliLine.LineAAndB || line == DaliLine.LineA)
			{
				if (!cancelToken.IsCancellationRequested) ResetControlGears(DaliLine.LineA, cancelToken);
				if (!cancelToken.IsCancellationRequested) ResetControlDevices(DaliLine.LineA, cancelToken);
				if (!cancelToken.IsCancellationRequested) ClearAddresses(DaliLine.LineA);
				if (!cancelToken.IsCancellationRequested) ClearGroups(DaliLine.LineA, cancelToken);
			}

			if (line == DaliLine.LineAAndB || line == DaliLine.LineB)
			{
				if (!cancelToken.IsCancellationRequested) ResetControlGears(DaliLine.LineB, cancelToken);
				if (!cancelToken.IsCancellationRequested) ResetControlDevices(DaliLine.LineB, cancelToken);
				if (!cancelToken.IsCancellationRequested) ClearAddresses(DaliLine.LineB);
				if (!cancelToken.IsCancellationRequested) ClearGroups(DaliLine.LineB, cancelToken);
			}
		}

        private void ClearAddresses(DaliLine line)
        {
            _CommsM3.ClearECG((byte)line);
            _CommsM3.ClearECD((byte)line);
        }

        private void ClearGroups(DaliLine line, CancellationToken cancelToken)
        {
            // Groups 0 to 15 are each emptied by a broadcast removal 50 ms apart, so a pass that
            // is not cancelled takes about 800 ms.
            for (byte group = 0; group < 16; group++)
            {
                if (cancelToken.IsCancellationRequested) return;

                _CommsM3.ECGRemoveFromGroup((byte)line, DtiBroadcast.All, group);
                Thread.Sleep(50);
            }
        }

		private void ResetControlDevices(DaliLine line, CancellationToken cancelToken)
		{
			// clear control devices
			for (byte address = 0; address < 64; address++)
			{
				if (cancelToken.IsCancellationRequested) return;
				// The second query runs only if the first gets no answer, which gives each address
				// two tries. Each answering address costs a reset plus a one-second wait, so 64
				// answering devices take at least 64 seconds.
				if (_CommsM3.QueryECDAddress((byte)line, address) || _CommsM3.QueryECDAddress((byte)line, address))
				{
                    _CommsM3.FactoryReset((byte)line, address);
                    Thread.Sleep(1000);                    // this is necessary..otherwise will not work!
				}
			}    
		}

		/// <summary>
		/// The token is not checked inside this loop, so once started it sends both broadcast
		/// resets, which takes about two seconds.
		/// </summary>
		private void ResetControlGears(DaliLine line, CancellationToken cancelToken)
		{
			// broadcast reset command twice (non addressed)
			for (int i = 0; i < 2; i++)
			{
				byte[] reply;

                byte broadcastAddress = _CommsM3.MakeDALIShortAddress(DtiBroadcast.All, 1);
                // The command goes to the broadcast short address built above, so every gear on
                // the line is reset without needing its own address.
                _CommsM3.DaliSendM3((byte)line, 3, 0, broadcastAddress, Actions.CMD_RESET, true, false, out reply);

                Thread.Sleep(1000);   // this is very important..otherwise will not work!
				}
		}

		private void FindNewDevices(DaliLine line, bool clearExistingLine, ITestResult testResult, CancellationToken cancelToken, bool bothLines)
		{
			try
			{
				// Returns without marking the result or raising an event.
				if (line == DaliLine.LineAAndB)
				{
					return;			// should not happen
				}

				// LineEmpty comes from the device availability check. An empty line fails at once,
				// without any command to the bus.
				if (line == DaliLine.LineA && _PowerSupply.LineA.LineEmpty)
				{
					MarkAsFailed("No devices found", testResult, line, bothLines);
					return;
				}

				if (line == DaliLine.LineB && _PowerSupply.LineB.LineEmpty)
				{
					MarkAsFailed("No devices found", testResult, line, bothLines);
					return;
				}

				// The inner task is added to the bag so StopFindNewDevices waits for it; errors
				// inside it are reported by its own catch. It is kept in a local, since the outer
				// task of StartFindNewDevices is still being stored in _Task.
				var lineTask = Task.Factory.StartNew(() =>
				{
					try
					{
						testResult.StartProgressingAuto("Processing..");

						// Clear line
						if (clearExistingLine)
						{
							testResult.CurrentProgressStatus.Status = "Clearing current addresses and configurations..";
							ClearLine(line, cancelToken);
						}

						// Initiate full address searching process for the chosen line
						testResult.CurrentProgressStatus.Status = "Addressing line..";
						// InitiateFindNewDevices returns after starting the poller, so this task
						// ends while addressing continues. The line's result comes only from
						// MonitorAddressingStatus.
						InitiateFindNewDevices(line, testResult, cancelToken, bothLines);
					}
					catch (Exception e)
					{
						AppLoggerService.DefaultService.Error("Error on FindNewDevices()", e);
						MarkAsFailed("Unknown error on find new devices", testResult, line, bothLines);
					}
				}, cancelToken);
				_WiringTestTasks.Add(lineTask);
			}
			catch (Exception e)
			{
				AppLoggerService.DefaultService.Error("Error on FindNewDevices()", e);
				MarkAsFailed("Unknown error on find new devices", testResult, line, bothLines);
			}
		}

		private void InitiateFindNewDevices(DaliLine line, ITestResult testResult, CancellationToken cancelToken, bool bothLines)
		{
			// The power supply gets its counters cleared and addressing started, with a 50 ms
			// pause after each command.
			_CommsM3.ClearAddressingCounts((byte)line);
			Thread.Sleep(50);

			// start
			_CommsM3.StartAddressing((byte)line);
			Thread.Sleep(50);

			// switch off monitor mode before addressing status is checked
			PSmodethree comms = _CommsM3 as PSmodethree;
			// Monitor mode is switched only when the comms object is a PSmodethree. Each ending
			// branch of the poll switches it back on with the same test.
			if (comms != null)
			{
				comms.SelectMonitorFunctionForLine(false, (byte)line);
			}

			// spawn line addressing status monitoring task
			_MonitoringTasks[line] = new RepetitiveTask(() => MonitorAddressingStatus(line, testResult, cancelToken, bothLines), 1000);
			_MonitoringTasks[line].Start(true);			// run immediately
		}

		private void MonitorAddressingStatus(DaliLine line, ITestResult testResult, CancellationToken cancelToken, bool bothLines)
		{
			string addressingResult;

			// Cancellation is only seen on the next poll, so after StopFindNewDevices the line
			// fails within one interval, with the text GetAddressingResult gives for status 8.
			if (cancelToken.IsCancellationRequested)
			{
				addressingResult = Mode3Helper.GetAddressingResult(8);
				testResult.CurrentProgressStatus.Status = addressingResult;

				// switch back on monitor mode!
				PSmodethree comms = _CommsM3 as PSmodethree;
				if (comms != null)
				{
					comms.SelectMonitorFunctionForLine(true, (byte)line);
				}

				// cancel status monitoring task
				if (_MonitoringTasks[line] != null)
				{
					_MonitoringTasks[line].Stop();
				}

				MarkAsFailed(addressingResult, testResult, line, bothLines);
				return;
			}

			byte addressingStatus = _CommsM3.GetAddressingStatus((byte)line);
			addressingResult = Mode3Helper.GetAddressingResult(addressingStatus);
			testResult.CurrentProgressStatus.Status = addressingResult;

			// A status above 1 ends the run as a pass with the helper's text, and 0 ends it as a
			// communication error. A status of 1 matches no branch, so the poller keeps running
			// for another round.
			if (addressingStatus > 1)
			{
				// switch back on monitor mode!		
				PSmodethree comms = _CommsM3 as PSmodethree;
				if (comms != null)
				{
					comms.SelectMonitorFunctionForLine(true, (byte)line);
				}

				// cancel status monitoring task
				if (_MonitoringTasks[line] != null)
				{
					_MonitoringTasks[line].Stop();
				}

				MarkAsComplete(addressingResult, testResult, line, bothLines);
			}
			else if (addressingStatus == 0)
			{
				addressingResult = "Communication error";
				testResult.CurrentProgressStatus.Status = addressingResult;

				// switch back on monitor mode!
				PSmodethree comms = _CommsM3 as PSmodethree;
				if (comms != null)
				{
					comms.SelectMonitorFunctionForLine(true, (byte)line);
				}

				// cancel status monitoring task
				if (_MonitoringTasks[line] != null)
				{
					_MonitoringTasks[line].Stop();
				}

				MarkAsFailed(addressingResult, testResult, line, bothLines);
			}
		}

		/// <summary>
		/// Unlike most other Stop methods, this one sends no Halt: addressing already started in
		/// the power supply is not stopped here, and the pollers end on their next run because the
		/// token is cancelled.
		/// </summary>
		public void StopFindNewDevices(DaliLine selectedLines)
		{
			// cancel
			_CancelTokenSource.Cancel();

			// wait for tasks to finish before continuing
			try
			{
				// wait for tasks execution
				Task.WaitAll(_WiringTestTasks.ToArray());
			}
			catch (AggregateException ae)
			{
				// A TaskCanceledException appears for any bagged task whose token was cancelled
				// before it started, because the token was passed to StartNew. These are only
				// logged here.
				AppLoggerService.DefaultService.Error("AggregateException thrown cancelling StartFindNewDevices() tasks with following inner exceptions:");
				foreach (var ex in ae.InnerExceptions)
				{
					if (ex is TaskCanceledException)
					{
						string message = string.Format("    TaskCanceledException: Task {0}", ((TaskCanceledException)ex).Task.Id);
						AppLoggerService.DefaultService.Error(message);
					}
					else
					{
						string message = string.Format("    Exception: {0}", ex.GetType().Name);
						AppLoggerService.DefaultService.Error(message);
					}
				}
			}

			// clear bag after execution
			while (_WiringTestTasks.TryTake(out _Task)) { }
		}
		#endregion
	}
}
