using Lorsalix.App.UI.WPF.Common;

namespace SimpleWizard.Applications.Views
{
    /// <summary>
    /// Modal dialog asking for a DALI short address; it must be a Window.
    /// </summary>
    public interface IAddressSelectionDialogView : IAppWindowView
    {
    }
}
