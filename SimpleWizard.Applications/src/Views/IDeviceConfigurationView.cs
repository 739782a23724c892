using Lorsalix.App.UI.WPF.Common;

namespace SimpleWizard.Applications.Views
{
    /// <summary>
    /// Step 6: device configuration; hosts the active configuration panel.
    /// </summary>
    public interface IDeviceConfigurationView : IAppView
    {
    }
}
