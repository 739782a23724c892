/*
 * Defines a view contract extending IAppView with one parameterless focus-related method.
 */
using Lorsalix.App.UI.WPF.Common;

namespace SimpleWizard.Applications.Views
{
    public interface ISortDeviceAddressDialView : IAppView
    {
        void PutFocus();
    }
}
