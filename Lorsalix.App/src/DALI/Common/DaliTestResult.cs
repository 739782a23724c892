/*
 * Holds one DALI test step's state for data binding: an icon path, whether the step is optional
 * and selected, and an IProgressStatus. The progress methods forward to that status object, so
 * callers start it, update CurrentProgressStatus while running, then call Complete; Reset clears
 * the icon and status text for reuse.
 */
using System.ComponentModel.Composition;
using System.Linq.Expressions;

namespace Lorsalix.App.DALI.Common
{
    /// <summary>
    /// Non-shared creation gives each import its own instance, so two steps never share one
    /// progress status.
    /// </summary>
    [Export(typeof(IDaliTestResult))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DaliTestResult : Lorsalix.App.Common.BasePropertyAwareObject, IDaliTestResult
    {
        private string _Icon;
        private readonly bool _IsOptional;
        private Lorsalix.App.Common.IProgressStatus _CurrentProgressStatus;

        /// <summary>
        /// Every constructor sets IsSelectedForOptional to true; only the two-argument constructor
        /// can make the step optional, and that flag is fixed from then on.
        /// </summary>
        public DaliTestResult()
        {
            this._CurrentProgressStatus = new Lorsalix.App.Common.ProgressStatus();
            this._IsOptional = false;
            this.IsSelectedForOptional = true;
        }

        public DaliTestResult(string taskTitle)
        {
            this._CurrentProgressStatus = new Lorsalix.App.Common.ProgressStatus(taskTitle);
            this._IsOptional = false;
            this.IsSelectedForOptional = true;
        }

        public DaliTestResult(string taskTitle, bool optional)
        {
            this._CurrentProgressStatus = new Lorsalix.App.Common.ProgressStatus(taskTitle);
            this._IsOptional = optional;
            this.IsSelectedForOptional = true;
        }

        #region IDaliTestResult Members

        public string Icon
        {
            get
            {

                if (string.IsNullOrEmpty(this._Icon))
                {
                    // With no icon set, the getter returns a transparent image path, so it never
                    // returns an empty string.
                    return "pack://application:,,,/Lorsalix.App;component/resources/images/Transparent48x48.png";
                }

                return this._Icon;
            }
            set
            {
                if (this._Icon != value)
                {
                    this._Icon = value;

                    // IsIconAvailable is computed from _Icon, so its change is raised along with
                    // Icon's.
                    this.SendPropertyChanged(() => this.IsIconAvailable);
                    this.SendPropertyChanged(() => this.Icon);
                }
            }
        }

        public bool IsIconAvailable
        {
            get
            {
                return !string.IsNullOrEmpty(_Icon);
            }
        }

        public bool IsOptional
        {
            get
            {
                return _IsOptional;
            }
        }

        public bool IsSelectedForOptional
        {
            get;
            set;
        }

        public Lorsalix.App.Common.IProgressStatus CurrentProgressStatus
        {
            get
            {
                return _CurrentProgressStatus;
            }
            set
            {
                // Notification is raised only when a different status object is assigned, not when
                // the current one changes internally.
                if (this._CurrentProgressStatus != value)
                {
                    _CurrentProgressStatus = value;
                    this.SendPropertyChanged(() => this.CurrentProgressStatus);
                }
            }
        }

        /// <summary>
        /// Starts the testing process and tell the users to have the test devices ready.
        /// </summary>
        public virtual void StartProgressing(string status, int progress)
        {
            // The progress argument is not passed on; the status always starts with 0 and 0.
            _CurrentProgressStatus.StartProgressing(status, 0, 0);
        }

        public virtual void StartProgressingAuto(string status)
        {
            _CurrentProgressStatus.StartProgressingAuto(status);
        }

        /// <summary>
        /// Complete the test with results
        /// </summary>
        public virtual void Complete(string status, Lorsalix.App.Common.ActionStatus result = Lorsalix.App.Common.ActionStatus.Success)
        {
            _CurrentProgressStatus.Complete(status, result);
            // Status is written again after Complete, with the same text.
            _CurrentProgressStatus.Status = status;
        }

        public virtual void Reset()
        {
            // Clearing the icon makes Icon return the transparent fallback and IsIconAvailable
            // false; the progress values are left as they are.
            Icon = string.Empty;
            _CurrentProgressStatus.Status = string.Empty;
        }

        #endregion
    }
}
