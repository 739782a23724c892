using Lorsalix.App.UI.WPF.Common;

namespace SimpleWizard.Applications.Views
{
    /// <summary>
    /// Control gear configuration panel of step 6; hosts the level, fade and power-on editors.
    /// </summary>
    public interface IControlGearConfigurationView : IAppView
    {
    }
}
