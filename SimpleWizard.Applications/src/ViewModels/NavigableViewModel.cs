using Lorsalix.App.UI.WPF.Common;
using SimpleWizard.Applications.Common;

namespace SimpleWizard.Applications.ViewModels
{
    /// <summary>
    /// Base for wizard steps chained through NextViewModel and PreviousViewModel; moving between
    /// steps deactivates the current step before activating the target.
    /// </summary>
    public abstract class NavigableViewModel<T> : AppViewModel<T>, INavigableViewModel where T : IAppView
    {
        #region Fields
        private bool _IsQualified;
        private bool _IsWorking;
        #endregion

        protected NavigableViewModel(T view) : base(view)
        {
            IsWorking = false;
        }

        #region Properties

        /// <summary>
        /// Returns a value indicating whether this view model is currently active or not.
        /// </summary>
        public bool IsActive { get; protected set; }

        /// <summary>
        /// Getter and Setter for IsQualified property.
        /// Indicates whether this current view model is qualified for step navigation.
        /// </summary>
        public bool IsQualified
        {
            get { return _IsQualified; }
            set 
            { 
                if (_IsQualified != value) 
                { 
                    _IsQualified = value;
                    RaisePropertyChanged(() => IsQualified);
                }
            }
        }

        public bool IsWorking
        {
            get { return _IsWorking; }
            set { if (_IsWorking != value) { _IsWorking = value; RaisePropertyChanged(() => IsWorking); } }
        }


        /// <summary>
        /// Get the help topic ID for the current view model.
        /// </summary>
        public int HelpTopicId
        {
            get { return GetHelpTopicId(); }
        }

        /// <summary>
        /// Get step title for the current view model.
        /// </summary>
        public string StepTitle
        {
            get { return GetStepTitle(); }

        }
        #endregion

        #region INavigableViewModel Implementation
        /// <summary>
        /// Automatically activates the next step view model
        /// </summary>
        public INavigableViewModel NextViewModel { get; set; }

        /// <summary>
        /// Automatically activates the previous step view model
        /// </summary>
        public INavigableViewModel PreviousViewModel { get; set; }

        /// <summary>
        /// Activates this view model
        /// </summary>
        public void Activate()
        {
            // Order matters: DoPreActivate sees IsActive still false, and DoActivate and
            // DoPostActivate see it true.
            DoPreActivate();

            IsActive = true;

            // call derived goes here
            DoActivate();

            DoPostActivate();
        }

        /// <summary>
        /// Deactivates this view model
        /// </summary>
        /// <returns>True if the deactivate succeeded</returns>
        public virtual bool Deactivate()
        {
            // A derived DoPreDeactivate that returns false vetoes leaving the step, and IsActive
            // stays true.
            if (DoPreDeactivate())
            {
                IsActive = false;

                // call derived goes here
                DoDeactivate();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Deactivates this view model and activates the previous
        /// view model, if one is defined.
        /// </summary>
        /// <returns>True if deactivate succeeded, false if no previous
        /// view model or if the current one failed to deactivate.</returns>
        public bool ActivatePrevious()
        {
            // The null check comes first, so a step with no neighbour is never deactivated.
            if (PreviousViewModel != null && Deactivate())
            {
                PreviousViewModel.Activate();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Deactivates this view model and activates the next
        /// view model, if one is defined.
        /// </summary>
        /// <returns>True if deactivate succeeded, false if no next
        /// view model or if the current one failed to deactivate.</returns>
        public bool ActivateNext()
        {
            if (NextViewModel != null && Deactivate())
            {
                NextViewModel.Activate();

                return true;
            }

            return false;
        }
        #endregion

        #region Derived Calls

        /// <summary>
        /// Code to be executed BEFORE IsActive is set to true
        /// </summary>
        protected virtual void DoPreActivate()
        {
        }

        /// <summary>
        /// Code to be executed after IsActive is set to true
        /// </summary>
        protected virtual void DoActivate()
        {
        }

        /// <summary>
        /// Code to be executed AFTER IsActive is set to true
        /// </summary>
        protected virtual void DoPostActivate()
        {
        }

        /// <summary>
        /// Code to be executed BEFORE IsActive is set to false
        /// </summary>
        protected virtual bool DoPreDeactivate()
        {
            return true;
        }

        /// <summary>
        /// Code to be executed after IsActive is set to false
        /// </summary>
        protected virtual void DoDeactivate()
        {
        }

        /// <summary>
        /// Get the help topic ID. To be overriden by derived classes.
        /// </summary>
        protected virtual int GetHelpTopicId()
        {
            // Default help topic for steps that do not override this.
            return HelpConstants.IntroductionId;
        }

        /// <summary>
        /// Get Step Title. To be overriden by derived classes.
        /// </summary>
        protected virtual string GetStepTitle()
        {
            return "";
        }
        #endregion
    }
}
