using Lorsalix.App.UI.WPF.Common;

namespace SimpleWizard.Applications.Views
{
    /// <summary>
    /// Navigation bar with the step title and the Help, About and Preferences buttons.
    /// </summary>
    public interface INavigationStepView : IAppView
    {
    }
}
