using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lorsalix.App.Common;
using System.Threading;
using Lorsalix.App.Common.Loggers;
using Mode3serial;
using SimpleWizard.Applications.Common;

namespace SimpleWizard.Applications.Logic
{
	public partial class WiringTestManager : LockableObject, IWiringTestManager
	{
		#region ICheckCommunication

		/// <summary>
		/// Does nothing if another test holds the lock; the lock is released by MarkAsComplete or
		/// MarkAsFailed at the end of the check.
		/// </summary>
		public void StartTestCommunication(ITestResult testResult)
		{
			if (TryLock())
			{
				// (re)initiate cancellation, before the task, so that a stop made at once cancels
				// this check
				if (_CancelTokenSource != null)
				{
					_CancelTokenSource.Dispose();
				}
				_CancelTokenSource = new CancellationTokenSource();
				_CancelToken = _CancelTokenSource.Token;

				Task.Factory.StartNew(() =>
				{
					// No token is passed, so the check always runs: it reports a stop made before
					// it starts and releases the lock.
					_Task = Task.Factory.StartNew(() => CheckCommunication(testResult, _CancelToken));
				});
			}
		}

		private string GetPsuFirmwareRevisionM3()
		{
			byte[] value;

			// Reads the major revision from reply byte 3; the minor revision comes from a second
			// query with add 0x15.
			if (_CommsM3.DaliSendM3(0x00, numbits: 0x05, line: 0x00, extData: 0x00, add: 0x14, setlink: false, wantback: true, result: out value))
			{
				int majorVersion = value[3];

				if (_CommsM3.DaliSendM3(0x00, numbits: 0x05, line: 0x00, extData: 0x00, add: 0x15, setlink: false, wantback: true, result: out value))
				{
					int minorVersion = value[3];

					// The minor part is padded to three digits, e.g. major 2 and minor 5 give
					// "2.005".
					return string.Format("{0:D}.{1:D3}", majorVersion, minorVersion);
				}
			}

			// An empty string means either query failed, and the caller then leaves the revision
			// out of the status.
			return string.Empty;
		}

		/// <summary>
		/// Returns true at the first port that answers as mode 3 and opens in mode 3; cancellation
		/// skips the remaining ports.
		/// </summary>
		private bool ScanPortM3(CancellationToken cancelToken)
		{
			IList<string> portNames = SerialPortHelper.GetAvailablePorts();
			logger.Debug("ScanPortM3 " + String.Join(",", portNames));
			foreach (string portName in portNames)
			{
				logger.Debug("ScanPortM3 - trying " + portName);
				if (!cancelToken.IsCancellationRequested && _CommsM3.IsMode3PS(portName)) 
				{
					if (!cancelToken.IsCancellationRequested && _CommsM3.OpenMode3(portName))
					{
						return true;
					}

				}
			}

			return false;
		}

		private bool ScanPortM1(CancellationToken cancelToken)
		{
			IList<string> portNames = SerialPortHelper.GetAvailablePorts();
			logger.Debug("ScanPortM1 " + String.Join(",", portNames));
			foreach (string portName in portNames)
			{
				// A port found in mode 1 is switched to mode 3 and must then answer the mode 3
				// probe before it is opened.
				if (!cancelToken.IsCancellationRequested && _CommsM3.IsMode1PS(portName) && !cancelToken.IsCancellationRequested)
				{
					// switch this port from mode 1 to mode 3
					_CommsM3.SwitchMode1to3(portName);

					// again because after the switch the device will send mode3 reply to M1 command, which results in an error
					_CommsM3.Close();

					// Gives the device time after the mode switch before it is probed again.
					Thread.Sleep(100);
					if (_CommsM3.IsMode3PS(portName))
					{
						return _CommsM3.OpenMode3(portName);
					}
				}
			}

			return false;
		}

		private bool ScanPortM2(CancellationToken cancelToken)
		{
			// A separate instance is used only to detect and switch a mode 2 port; the opened
			// connection is still _CommsM3.
			PSmodethree mode2Comms = new PSmodethree();

			IList<string> portNames = SerialPortHelper.GetAvailablePorts();
			logger.Debug("ScanPortM2 " + String.Join(",", portNames));
			foreach (string portName in portNames)
			{
				if (!cancelToken.IsCancellationRequested && mode2Comms.IsMode2Ps(portName) && !cancelToken.IsCancellationRequested)
				{
					// switch this port from mode 2 to mode 3
					mode2Comms.SwitchMode2To3(portName);

					mode2Comms.Close();

					Thread.Sleep(100);
					if (_CommsM3.IsMode3PS(portName))
					{
						return _CommsM3.OpenMode3(portName);
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Tries mode 3 first, then mode 1 and mode 2 with a switch to mode 3, so a port already in
		/// mode 3 is never switched.
		/// </summary>
		private void CheckCommunication(ITestResult testResult, CancellationToken cancelToken)
		{
			try
			{
				bool found = false;

				testResult.StartProgressingAuto("Scanning ports..");

				// close all other port including mode 1,2 (mode3)
				_CommsM3.Close();

				// try m3
				if (!cancelToken.IsCancellationRequested)
				{
					found = ScanPortM3(cancelToken);
				}

				// try m1 & switch to m3
				if (!cancelToken.IsCancellationRequested && !found)
				{
					found = ScanPortM1(cancelToken);
				}

				// try m2 & switch to m3
				if (!cancelToken.IsCancellationRequested && !found)
				{
					found = ScanPortM2(cancelToken);
				}

				if (cancelToken.IsCancellationRequested)
				{
					MarkAsFailed("Checking communication has terminated early", testResult);
				}
				else if (!found)
				{
					MarkAsFailed("No DALIcontrol interface found", testResult);
				}
				else
				{
					string status = "DALIcontrol interface found";

					// The revision is read only once a port is open in mode 3.
					string revisionStr = GetPsuFirmwareRevisionM3();

					if (!string.IsNullOrEmpty(revisionStr))
					{
						status += " (rev " + revisionStr + ")";
					}

					MarkAsComplete(status, testResult);
				}
			}
			catch (Exception e)
			{
				AppLoggerService.DefaultService.Error("Error on StartTestCommunication()", e);
				MarkAsFailed("Unknown error during communication check", testResult);
			}
		}

		public void StopTestCommunication()
		{
			// some clean-up details
			CancelTasks("StartTestCommunication()");
		}

		#endregion
	}
}
