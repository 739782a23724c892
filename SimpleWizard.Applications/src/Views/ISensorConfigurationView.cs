using Lorsalix.App.UI.WPF.Common;

namespace SimpleWizard.Applications.Views
{
    /// <summary>
    /// Sensor configuration panel of step 6.
    /// </summary>
    public interface ISensorConfigurationView : IAppView
    {
    }
}
