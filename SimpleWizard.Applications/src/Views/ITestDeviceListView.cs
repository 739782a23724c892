using Lorsalix.App.UI.WPF.Common;

namespace SimpleWizard.Applications.Views
{
    /// <summary>
    /// Step 3: check the device list.
    /// </summary>
    public interface ITestDeviceListView : IAppView
    {
    }
}
