using Lorsalix.App.UI.WPF.Common;

namespace SimpleWizard.Applications.Views
{
    /// <summary>
    /// Step 5: sort the control device addresses.
    /// </summary>
    public interface ISortControlDeviceView : IAppView
    {
    }
}
