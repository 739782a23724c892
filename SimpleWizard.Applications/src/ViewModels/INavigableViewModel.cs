using Lorsalix.App.UI.WPF.Common;

namespace SimpleWizard.Applications.ViewModels
{
    /// <summary>
    ///   Navigable view model interface.
    /// </summary>
    public interface INavigableViewModel : IAppViewModel
    {
        /// <summary>
        /// True when the view model is active.
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// True when the view model is qualified.
        /// </summary>
        bool IsQualified { get; }

        /// <summary>
        /// True when the view model is working.
        /// </summary>
        bool IsWorking { get; }

        /// <summary>
        /// Help topic ID associated with this view.
        /// </summary>
        int HelpTopicId { get; }

        /// <summary>
        ///   The title of the current navigable view model step.
        /// </summary>
        string StepTitle { get; }

        /// <summary>
        /// The next view model to navigate to.
        /// </summary>
        INavigableViewModel NextViewModel { get; set; }

        /// <summary>
        /// The previous view model to go back to.
        /// </summary>
        INavigableViewModel PreviousViewModel { get; set; }

        /// <summary>
        ///   Activate the view model.
        /// </summary>
        void Activate();

        /// <summary>
        ///   Activate the previous configuration step.
        /// </summary>
        /// <returns>True if there is an previous step to go to.</returns>
        bool ActivatePrevious();

        /// <summary>
        ///   Activate the next configuration step.
        /// </summary>
        /// <returns>True if there is a next step to go to.</returns>
        bool ActivateNext();

        /// <summary>
        ///   Deactivate the view model.
        /// </summary>
        /// <returns>True is the current step is successfully deactivated.</returns>
        bool Deactivate();
    }
}
