using System.ComponentModel;
using Lorsalix.App.Common;

namespace SimpleWizard.Applications.Common
{
    /// <summary>
    /// Interface for objects containing the execution progress status of an operation.
    /// </summary>
    public interface ITestResult
    {
        /// <summary>
        /// Used with IsIconAvailable, which tells the view whether to show the icon.
        /// </summary>
        string Icon { get; set; }

        bool IsIconAvailable { get; }

        /// <summary>
        /// Associated progress status of the operation.
        /// </summary>
        IProgressStatus CurrentProgressStatus { get; set; }

        bool IsOptional { get; }

        /// <summary>
        /// Read only when IsOptional is true. In the wiring step it decides whether the physical
        /// wiring check runs.
        /// </summary>
        bool IsSelectedForOptional { get; set; }

        /// <summary>
        /// Reports whether the result has changed since its last Reset.
        /// </summary>
        bool IsDirty { get; }

        /// <summary>
        /// Starts updating the progress of the operation and displaying the status.
        /// </summary>
        /// <param name="status">initial status</param>
        void StartProgressingAuto(string status);

        /// <summary>
        /// Completes the operation and updates the progress status.
        /// </summary>
        /// <param name="status">latest status</param>
        /// <param name="result">final result</param>
        void Complete(string status, ActionStatus result = ActionStatus.Successful);

        /// <summary>
        /// Resets all values associated with the progress status.
        /// </summary>
        void Reset();

        /// <summary>
        /// Raised when a property of the operation is changed.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;
    }
}
