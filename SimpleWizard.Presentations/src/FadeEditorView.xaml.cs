using System.ComponentModel.Composition;
using System.Windows.Controls;
using SimpleWizard.Applications.Views;

namespace SimpleWizard.Presentations.Views
{
    /// <summary>
    /// Interaction logic for FadeEditorView.xaml
    /// </summary>
    [Export(typeof(IFadeEditorView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FadeEditorView : UserControl, IFadeEditorView
    {
        /// <summary>
        /// NonShared, as the control gear panel holds two fade editors, each with its own view.
        /// </summary>
        public FadeEditorView()
        {
            InitializeComponent();
        }
    }
}
