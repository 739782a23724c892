/*
 * Holds the state shared by all wiring tests: the power supply model, the Mode 3 comms interface,
 * one cancellation source, the running tasks and the two completion events. Each Start method
 * takes the inherited lock, replaces _CancelTokenSource and runs its check on a task. The lock is
 * released when a MarkAs method reports the result or, for the physical wiring check, when its
 * task ends. Most Stop methods cancel the current source and wait, through CancelTasks, for the
 * tasks held in _WiringTestTasks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Lorsalix.App.Common;
using Lorsalix.App.Common.Loggers;
using Lorsalix.App.IO.Common;
using Lorsalix.App.IO.Helper;
using Mode3serial;
using SimpleWizard.Applications.Common;
using System.Collections;
using NLog;

namespace SimpleWizard.Applications.Logic
{
	public partial class WiringTestManager : LockableObject, IWiringTestManager
	{
		#region Declarations

		private static Logger logger = LogManager.GetCurrentClassLogger();

		private readonly IPowerSupply _PowerSupply;

		private readonly IPowerSupplyCommM3 _CommsM3;

		// M3 addressing status monitoring
		private readonly IDictionary<DaliLine, RepetitiveTask> _MonitoringTasks = new Dictionary<DaliLine, RepetitiveTask>() { { DaliLine.LineA, null }, { DaliLine.LineB, null } };

		/// <summary>
		/// Holds the last task stored by a Start method. It is also overwritten whenever the bag is
		/// drained, because TryTake writes into it.
		/// </summary>
		private Task _Task;

		/// <summary>
		/// Only StartFindNewDevices and FindNewDevices add to this bag. CancelTasks waits on
		/// whatever it holds.
		/// </summary>
		private readonly ConcurrentBag<Task> _WiringTestTasks;

		/// <summary>
		/// Replaced by every Start method. The constructor creates one, so a Stop called before any
		/// Start still has a source to cancel.
		/// </summary>
		private CancellationTokenSource _CancelTokenSource { get; set; }
		
		private CancellationToken _CancelToken { get; set; }

		/// <summary>
		/// True only while a blocking per-line query of a check is running; the Stop methods read
		/// it to decide which line to Halt.
		/// </summary>
		private bool _LineACheck;

		private bool _LineBCheck;

		/// <summary>
		/// Used in the device availability messages.
		/// </summary>
		private string _ecgDescriptionFromResource;

		#endregion

		#region Instantiation

		/// <summary>
		/// Initialise with power supply and communication interface
		/// </summary>
		/// <param name="powerSupply"></param>
		/// <param name="comms"></param>
		public WiringTestManager(IPowerSupply powerSupply, IPowerSupplyCommM3 comms)
		{
			_PowerSupply = powerSupply;
			_CommsM3 = comms;

			_CancelTokenSource = new CancellationTokenSource();
			_CancelToken = _CancelTokenSource.Token;

			_WiringTestTasks = new ConcurrentBag<Task>();

			// for advanced tests
			try
			{
				// When no WPF Application is running, or FindResource throws for a missing key,
				// the fixed text is used. A resource that is not a string leaves the field null.
				if (Application.Current != null)
				{
					_ecgDescriptionFromResource = Application.Current.FindResource("EcgWithDesc") as string;
				}
				else
				{
					_ecgDescriptionFromResource = "ECG (Electronic Control Gear, ballasts, LED drivers etc)";
				}
			}
			catch (Exception)
			{
				_ecgDescriptionFromResource = "ECG (Electronic Control Gear, ballasts, LED drivers etc)";
			}
		}
		#endregion

		#region Events
		public event TestCompletedHandler TestCompleted;
		public event FindNewDevicesTestCompletedHandler FindNewDevicesTestCompleted;
		#endregion

		/// <summary>
		/// Cancels the shared source, then blocks until the bagged tasks end. It does not empty the
		/// bag, and tasks of checks other than find-new-devices are not in it, so for those checks
		/// it only cancels.
		/// </summary>
		private void CancelTasks(string testName)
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
				AppLoggerService.DefaultService.Error(string.Format("AggregateException thrown cancelling {0} tasks with following inner exceptions:", testName));
				foreach (var ex in ae.InnerExceptions)
				{
					if (ex is TaskCanceledException)
					{
						string message = string.Format("    TaskCanceledException: Task {0}", ((TaskCanceledException)ex).Task.Id.ToString(CultureInfo.InvariantCulture));
						AppLoggerService.DefaultService.Error(message);
					}
					else
					{
						string message = string.Format("    Exception: {0}", ex.GetType().Name);
						AppLoggerService.DefaultService.Error(message);
					}
				}
			}
		}
	}
}
