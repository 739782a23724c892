using Lorsalix.App.UI.WPF.Common;

namespace SimpleWizard.Applications.Views
{
    /// <summary>
    /// Non-modal message window kept near the top right of the main window; it must be a Window.
    /// </summary>
    public interface IFloatingMessageView : IAppWindowView
    {
    }
}
