using Lorsalix.App.UI.WPF.Common;

namespace SimpleWizard.Applications.Views
{
    /// <summary>
    /// About window; the view model shows it modally as a Window and closes it.
    /// </summary>
    public interface IAboutView : IAppWindowView
    {
    }
}
