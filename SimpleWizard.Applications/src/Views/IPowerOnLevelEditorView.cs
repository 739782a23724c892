using Lorsalix.App.UI.WPF.Common;

namespace SimpleWizard.Applications.Views
{
    /// <summary>
    /// Editor of the power-on level; one view per editor (NonShared).
    /// </summary>
    public interface IPowerOnLevelEditorView : IAppView
    {
    }
}
