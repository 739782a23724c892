using Lorsalix.App.UI.WPF.Common;

namespace SimpleWizard.Applications.Views
{
    /// <summary>
    /// Editor of one arc power level; one view per editor (NonShared).
    /// </summary>
    public interface IArcPowerEditorView : IAppView
    {
    }
}
