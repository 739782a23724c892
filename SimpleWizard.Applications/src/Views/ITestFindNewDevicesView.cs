using Lorsalix.App.UI.WPF.Common;

namespace SimpleWizard.Applications.Views
{
    /// <summary>
    /// Step 2: find new devices.
    /// </summary>
    public interface ITestFindNewDevicesView : IAppView
    {
    }
}
