using Lorsalix.App.UI.WPF.Common;

namespace Lorsalix.App.UI.WPF.Views
{
    /// <summary>
    /// The window that asks the user for a line of text.
    /// </summary>
    public interface IUserPromptView : IAppView
    {
        /// <summary>
        /// Shows the window modally over the owner; returns once it is hidden.
        /// </summary>
        void ShowDialog(object owner);

        /// <summary>
        /// Hides the window without closing it, so it can be shown again.
        /// </summary>
        void Hide();
    }
}
