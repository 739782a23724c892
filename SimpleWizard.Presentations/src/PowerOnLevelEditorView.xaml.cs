using System.ComponentModel.Composition;
using System.Windows.Controls;
using SimpleWizard.Applications.Views;

namespace SimpleWizard.Presentations.Views
{
    /// <summary>
    /// Interaction logic for PowerOnLevelEditorView.xaml
    /// </summary>
    [Export(typeof(IPowerOnLevelEditorView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class PowerOnLevelEditorView : UserControl, IPowerOnLevelEditorView
    {
        /// <summary>
        /// NonShared like its view model, so every editor gets its own view.
        /// </summary>
        public PowerOnLevelEditorView()
        {
            InitializeComponent();
        }
    }
}
