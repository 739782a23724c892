using Lorsalix.App.UI.WPF.Common;

namespace SimpleWizard.Applications.Views
{
    /// <summary>
    /// Preferences window contract; the presenter decides whether the remote-session warning and
    /// the notice for users without admin rights appear.
    /// </summary>
    public interface IPreferencesView : IAppWindowView
    {
        /// <summary>
        /// Displays or hides the Remote Desktop warning, if the warning is displayed it will be colored.
        /// </summary>
        /// <param name="enable">Whether the warning will be shown.</param>
        void EnableRemoteDesktopInformation(bool enable);
        /// <summary>
        /// Shows or hides the notice shown to users without admin rights.
        /// </summary>
        void ShowNonAdministratorLabel(bool show);
    }
}
