using Lorsalix.App.UI.WPF.Common;

namespace SimpleWizard.Applications.Views
{
    /// <summary>
    /// Main window: MainViewModel shows and closes it; the other view models cast it to a Window to own their dialogs.
    /// </summary>
    public interface IMainView : IAppWindowView
    {
    }
}
