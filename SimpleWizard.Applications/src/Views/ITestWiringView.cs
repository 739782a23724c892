using Lorsalix.App.UI.WPF.Common;

namespace SimpleWizard.Applications.Views
{
    /// <summary>
    /// Step 1: wiring test.
    /// </summary>
    public interface ITestWiringView : IAppView
    {
    }
}
