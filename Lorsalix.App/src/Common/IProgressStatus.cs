/*
 * Declares an observable progress contract: a title, status text, percent and result that
 * listeners follow through PropertyChanged, with methods to start, update and complete the task.
 */
using System.ComponentModel;

namespace Lorsalix.App.Common
{
    /// <summary>
    /// Observable progress of a task.
    /// </summary>
    public interface IProgressStatus : INotifyPropertyChanged
    {
        string TaskTitle { get; set; }

        string Status { get; set; }

        int PercentCompleted { get; set; }

        ActionStatus Result { get; set; }

        void Update(string status, int percentCompleted);

        /// <summary>
        /// A caller that gives no step count passes totalSteps as 0.
        /// </summary>
        void StartProgressing(string status, int percentCompleted, int totalSteps = 0);

        void StartProgressingAuto(string status);

        /// <summary>
        /// Without a result argument the task is completed as Success.
        /// </summary>
        void Complete(string message, ActionStatus result = ActionStatus.Success);
    }
}
