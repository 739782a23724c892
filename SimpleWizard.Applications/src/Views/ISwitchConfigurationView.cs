using Lorsalix.App.UI.WPF.Common;

namespace SimpleWizard.Applications.Views
{
    /// <summary>
    /// Switch configuration panel of step 6.
    /// </summary>
    public interface ISwitchConfigurationView : IAppView
    {
    }
}
