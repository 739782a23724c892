using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using SimpleWizard.Applications.Views;

namespace SimpleWizard.Presentations.Views
{
    /// <summary>
    /// Interaction logic for SlaveTypeSelectionDialogView.xaml
    /// </summary>
    [Export(typeof(ISlaveTypeSelectionDialogView))]
    public partial class SlaveTypeSelectionDialogView : Window, ISlaveTypeSelectionDialogView
    {
        public SlaveTypeSelectionDialogView()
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
