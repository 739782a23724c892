using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using SimpleWizard.Applications.Views;

namespace SimpleWizard.Presentations.Views
{
    /// <summary>
    /// Interaction logic for FloatingMessageView.xaml
    /// </summary>
    [Export(typeof(IFloatingMessageView))]
    public partial class FloatingMessageView : Window, IFloatingMessageView
    {
        public FloatingMessageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The view model shows this same window again, so closing it only hides it.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
