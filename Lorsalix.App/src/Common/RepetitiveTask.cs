using System;
using System.Timers;
using System.Threading.Tasks;

using Lorsalix.App.Common.Loggers;

namespace Lorsalix.App.Common
{
    /// <summary>
    /// Runs an action now and then every Interval milliseconds on thread-pool threads, using
    /// System.Timers.Timer.
    /// </summary>
    public class RepetitiveTask : IRepetitiveTask
    {
        public Action TaskToExecute { get; protected set; }

        public int Interval { get; set; }

        public bool Running { get; protected set; }

        // Timer instance
        private Timer Timer = null;


        public RepetitiveTask(Action task, int interval)
        {
            TaskToExecute = task;
            Interval = interval;

            Timer = new Timer(interval);
            Timer.Elapsed += Timer_Elapsed;

            // Not enabling timer yet
            Running = false;
        }

        public void Start(bool immediate = true)
        {
            // Allow to run. Set before the pool task, so that a Stop made before it runs keeps
            // the timer off.
            Running = true;

            // The immediate run and the enabling of the timer happen on a pool thread, after Start
            // has returned.
            Task.Factory.StartNew(() =>
                {
                    // Special case: Execute the task immediately and start timer only after successful execution.
                    var success = true;
                    // Skipped when the timer is already enabled, so a repeated Start adds no extra
                    // run.
                    if (immediate && !Timer.Enabled)
                    {
                        // A failed run, whether from an exception or a null action, leaves the
                        // timer off, so the task never repeats.
                        success = ExecuteTask();
                    }

                    // Now enable (launch) the timer
                    if (success && Running)
                    {
                        // Running is checked again so that a Stop during the immediate run keeps
                        // the timer off.
                        Timer.Enabled = true;
                    }
                });  
        }

        public void Stop()
        {
            // Asks timer to stop
            Running = false;

            Timer.Enabled = false;
        }

        // Triggered by the internal timer
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // An Elapsed call already queued can arrive after Stop; this check drops it.
            if (Running)
            {
                ExecuteTask();
            }
        }

        private bool ExecuteTask()
        {
            try
            {
                if (TaskToExecute != null)
                {
                    TaskToExecute();
                    return true;
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed and the timer keeps running; only the stack trace is
                // logged.
                AppLoggerService.DefaultService.Trace(string.Format("Error when executing a repetitive task. Reason: {0}{1}", Environment.NewLine, ex.StackTrace));
            }

            // Default false if task is null or exception happens.
            return false;
        }
    }
}
