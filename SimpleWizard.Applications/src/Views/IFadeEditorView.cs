using Lorsalix.App.UI.WPF.Common;

namespace SimpleWizard.Applications.Views
{
    /// <summary>
    /// Editor of the fade time or fade rate; one view per editor (NonShared).
    /// </summary>
    public interface IFadeEditorView : IAppView
    {
    }
}
