using Lorsalix.App.UI.WPF.Common;

namespace SimpleWizard.Applications.Views
{
    /// <summary>
    /// Modal dialog picking a switch slave type; it must be a Window.
    /// </summary>
    public interface ISlaveTypeSelectionDialogView : IAppWindowView
    {
    }
}
