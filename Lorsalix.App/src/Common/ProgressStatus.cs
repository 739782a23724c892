using System;
using System.ComponentModel;

using Lorsalix.App.Common.Loggers;
using System.Threading;

namespace Lorsalix.App.Common
{
	/// <summary>
	/// Observable progress tracker. Reads and the public methods take _SyncRoot. PropertyChanged is
	/// raised on whichever thread changes the value, including the timer thread during auto
	/// progress.
	/// </summary>
	public class ProgressStatus : IProgressStatus
	{
		private const int MinProgressValue = 0;
		private const int MaxProgressValue = 100;
		private const int IncrementValue = 20;

		private readonly object _SyncRoot = new object();

		private string _TaskTitle;
		private string _Message;
		private DateTime _MessageLastUpdated;
		private string _Status;
		private int _PercentCompleted;
		private bool _IsProgressing;
		private bool _IsInterruptible;
		private bool _IsInterrupted;
		private ActionStatus _Result;
		private double? _ProgressIncrement;
		private double _ProgressValue;
		private readonly RepetitiveTask _AutoIncrementTask;

		public ProgressStatus() : this("") { }

		public ProgressStatus(string taskTitle)
		{
			_TaskTitle = taskTitle;
			_Message = string.Empty;
			_Status = string.Empty;
			_PercentCompleted = MinProgressValue;
			_IsProgressing = false;
			_IsInterrupted = false;
			_Result = ActionStatus.None;

			// Auto progress adds 20 every 500 ms and wraps past 100 to 0: 0, 20, 40, 60, 80, 100,
			// 0, 20.
			_AutoIncrementTask = new RepetitiveTask(() =>
				{
					// Lock happens here.
					lock (_SyncRoot)
					{
						// A step that waited on the lock while Complete stopped the task adds
						// nothing.
						if (!_AutoIncrementTask.Running)
						{
							return;
						}

						var updatedValue = _PercentCompleted + IncrementValue;
						// Goes through the property so the change is raised. The lock is
						// re-entrant, so the setter can take it again on this thread.
						PercentCompleted = updatedValue > MaxProgressValue ? MinProgressValue : updatedValue;
					}
				}, 500);
		}

		#region Public Properties

		/// <summary>
		/// Dialog's title
		/// </summary>
		public string TaskTitle
		{
			get
			{
				lock (_SyncRoot)
				{
					return _TaskTitle;
				}
			}

			set
			{
				if (_TaskTitle != value)
				{
					_TaskTitle = value;
					RaisePropertyChanged("TaskTitle");
				}
			}
		}

		/// <summary>
		/// Dialog's message
		/// </summary>
		public string Message
		{
			get
			{
				lock (_SyncRoot)
				{
					return _Message;
				}
			}

			protected set
			{
				if (_Message != value)
				{
					_Message = value;
					RaisePropertyChanged("Message");

					// Stamped with local time only when the text actually changes.
					this.MessageLastUpdated = DateTime.Now;
				}
			}
		}

		public DateTime MessageLastUpdated
		{
			get
			{
				return _MessageLastUpdated;
			}
			protected set
			{
				if (_MessageLastUpdated != value)
				{
					_MessageLastUpdated = value;
					RaisePropertyChanged("MessageLastUpdated");
				}
			}
		}

		/// <summary>
		/// Progress status
		/// </summary>
		public string Status
		{
			get
			{
				lock (_SyncRoot)
				{
					return _Status;
				}
			}

			set
			{
				// While interrupted, new status text is dropped and the current text stays. This
				// holds until IsProgressing becomes true or IsInterrupted is cleared.
				if (!_IsInterrupted && _Status != value)
				{
					_Status = value;
					RaisePropertyChanged("Status");
				}
			}
		}

		/// <summary>
		/// Actual progress value achieved (in % between 0 - 100)
		/// </summary>
		public int PercentCompleted
		{
			get
			{
				lock (_SyncRoot)
				{
					return _PercentCompleted;
				}
			}

			set
			{
				// Out-of-range values are clamped to 0..100 and logged as warnings, not rejected.
				if (value > MaxProgressValue)
				{
					AppLoggerService.DefaultService.Warn(string.Format("Progress bar value exceeded max: {0}.", value));
					value = MaxProgressValue;
				}

				if (value < MinProgressValue)
				{
					AppLoggerService.DefaultService.Warn(string.Format("Progress bar value below min: {0}.", value));
					value = MinProgressValue;
				}

				lock (_SyncRoot)
				{
					// Raised only on a real change, and raised while the lock is held, so handlers
					// run under _SyncRoot.
					if (_PercentCompleted != value)
					{
						_PercentCompleted = value;
						RaisePropertyChanged("PercentCompleted");
					}
				}
			}
		}

		/// <summary>
		/// Indicates that progress is running
		/// </summary>
		public bool IsProgressing
		{
			get
			{
				lock (_SyncRoot)
				{
					return _IsProgressing;
				}
			}

			set
			{
				if (_IsProgressing != value)
				{
					_IsProgressing = value;
					RaisePropertyChanged("IsProgressing");
					// Starting progress clears any earlier interruption.
					if (_IsProgressing)
					{
						IsInterrupted = false;
					}
				}
			}
		}

		/// <summary>
		/// Successful result
		/// </summary>
		public ActionStatus Result
		{
			get
			{
				lock (_SyncRoot)
				{
					return _Result;
				}
			}

			set
			{
				if (_Result != value)
				{
					_Result = value;
					RaisePropertyChanged("Result");
				}
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Update the progress status.
		/// </summary>
		public void Update(string status, int percentCompleted)
		{
			// Lock happens here.
			lock (_SyncRoot)
			{
				Status = status;
				PercentCompleted = percentCompleted;
			}
		}

		/// <summary>
		/// Update the progress status and advance 1 step.
		/// </summary>
		public void UpdateAndAdvance(string status)
		{
			// Lock happens here.
			lock (_SyncRoot)
			{
				Status = status;
				if (_ProgressIncrement.HasValue)
				{
					// The exact value is kept apart, so no fraction is lost between steps. With 3
					// steps the value goes 0, 33, 67, 100.
					_ProgressValue += _ProgressIncrement.Value;
					PercentCompleted = (int)Math.Round(_ProgressValue);
				}
			}
		}

		/// <summary>
		/// Start progress. The progress bar is shown when progress starts.
		/// </summary>
		/// <param name="status">Progress status text</param>
		/// <param name="percentCompleted">Initial progress value</param>
		/// <param name="totalSteps">Total steps. Optional, should be provided if want to advance 1 step according to this. Otherwise progress value must be updated manually to increase progress.</param>
		public void StartProgressing(string status, int percentCompleted, int totalSteps = 0)
		{
			// Lock happens here.
			lock (_SyncRoot)
			{
				Message = string.Empty;

				Status = status;
				PercentCompleted = percentCompleted;
				_ProgressValue = percentCompleted;
				IsProgressing = true;

				// Zero steps means no step advancing; UpdateAndAdvance then changes only the
				// status.
				if (totalSteps == 0)
				{
					_ProgressIncrement = null;
				}
				else
				{
					// For example, 4 steps gives 25 per UpdateAndAdvance.
					_ProgressIncrement = 100.0 / totalSteps;
				}
			}
		}

		/// <summary>
		/// Start auto reporting progress. The progress bar is shown when progress starts and increased 20% each 0.5s.
		/// </summary>
		/// <param name="status">Progress status text</param>
		public void StartProgressingAuto(string status)
		{
			// Lock happens here.
			lock (_SyncRoot)
			{
				Message = string.Empty;

				Status = status;
				IsProgressing = true;

				_ProgressIncrement = null;
				// Reset before starting the timer. The immediate first run then shows 20.
				PercentCompleted = MinProgressValue;

				// Start returns at once; the first increment happens on a worker thread.
				_AutoIncrementTask.Start(immediate: true);
			}
		}

		/// <summary>
		/// Complete progress and hide the dialog.
		/// </summary>
		public void Complete(string message, ActionStatus result = ActionStatus.Success)
		{
			// Hide completed message if no message is provided.
			if (message == string.Empty)
			{
				result = ActionStatus.None;
			}

			// Result is raised before Message changes, so listeners reacting to Result still see
			// the previous message.
			Complete(result);
			Message = message;
		}

		/// <summary>
		/// Complete progress and hide the dialog.
		/// </summary>
		/// <param name="result">Result of the progress</param>
		public void Complete(ActionStatus result = ActionStatus.None)
		{
			// Lock happens here.
			lock (_SyncRoot)
			{
				// Cleared first, because the Status setter ignores writes while interrupted.
				IsInterrupted = false;

				Status = string.Empty;
				IsProgressing = false;

				PercentCompleted = MinProgressValue;

				_AutoIncrementTask.Stop();

				Result = result;
			}
		}

		/// <summary>
		/// Sets the event handler to be run, when the Status is changed
		/// </summary>
		/// <param name="onStatusChanged">Event handler</param>
		public void OnStatusChanged(ProgressStatusChangedHandler onStatusChanged)
		{
			// Replaces any handler set earlier rather than adding to it.
			this.OnProgressStatusChanged = onStatusChanged;
		}

		/// <summary>
		/// Sets the event handler to be run, when the Percent Completed is changed
		/// </summary>
		/// <param name="onPercentCompletedChanged">Event handler</param>
		public void OnPercentCompletedChanged(ProgressPercentCompletedChangedHandler onPercentCompletedChanged)
		{
			this.OnProgressPercentCompletedChanged = onPercentCompletedChanged;
		}

		/// <summary>
		/// Sets the event handler to be run, when the running status is changed
		/// </summary>
		/// <param name="onRunningChanged">Event handler</param>
		public void OnRunningChanged(ProgressRunningChangedHandler onRunningChanged)
		{
			this.OnProgressRunningChanged = onRunningChanged;
		}

		#endregion

		#region Event Handlers
		/// <summary>
		/// Sets the event handler to be run, when the Status is changed
		/// </summary>
		protected ProgressStatusChangedHandler OnProgressStatusChanged = null;

		/// <summary>
		/// Sets the event handler to be run, when the Percent Completed is changed
		/// </summary>
		protected ProgressPercentCompletedChangedHandler OnProgressPercentCompletedChanged = null;

		/// <summary>
		/// Sets the event handler to be run, when running status is changed
		/// </summary>
		protected ProgressRunningChangedHandler OnProgressRunningChanged = null;
		#endregion

		#region NotifyPropertyChanged Members

		PropertyChangedEventHandler propertyChanged;
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				propertyChanged += value;
			}
			remove
			{
				propertyChanged -= value;
			}
		}

		protected void RaisePropertyChanged(string propertyName)
		{
			OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}

		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (propertyChanged != null)
			{
				propertyChanged(this, e);
			}
		}
		#endregion

		public bool IsInterruptible
		{
			get
			{
				lock (_SyncRoot)
				{
					return _IsInterruptible;
				}
			}

			set
			{
				if (_IsInterruptible != value)
				{
					_IsInterruptible = value;
					RaisePropertyChanged("IsInterruptible");
				}
			}
		}

		public bool IsInterrupted
		{
			get
			{
				lock (_SyncRoot)
				{
					return _IsInterrupted;
				}
			}

			set
			{
				if (_IsInterrupted != value)
				{
					_IsInterrupted = value;
					RaisePropertyChanged("IsInterrupted");
				}
			}
		}

		/// <summary>
		/// Only sets the flag and status text. It does not stop the auto-increment timer or the
		/// job; the job must poll IsInterrupted.
		/// </summary>
		public void Interrupt()
		{
			// Lock happens here.
			lock (_SyncRoot)
			{
				// Status must be set before the flag, because the Status setter ignores writes
				// once interrupted.
				Status = "Stopping..";
				IsInterrupted = true;
			}
		}
	}
}
