using System.ComponentModel.Composition;
using System.Windows.Controls;
using SimpleWizard.Applications.Views;

namespace SimpleWizard.Presentations.Views
{
    /// <summary>
    /// Interaction logic for ArcPowerEditorView.xaml
    /// </summary>
    [Export(typeof(IArcPowerEditorView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ArcPowerEditorView : UserControl, IArcPowerEditorView
    {
        /// <summary>
        /// NonShared, as the control gear panel holds six level editors, each with its own view.
        /// </summary>
        public ArcPowerEditorView()
        {
            InitializeComponent();
        }
    }
}
