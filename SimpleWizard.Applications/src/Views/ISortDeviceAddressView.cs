using Lorsalix.App.UI.WPF.Common;

namespace SimpleWizard.Applications.Views
{
    /// <summary>
    /// Step 4: sort the control gear addresses; hosts the dial view.
    /// </summary>
    public interface ISortDeviceAddressView : IAppView
    {
    }
}
