/*
 * Exports the step 5 page, where control device addresses are sorted, as a user control for
 * composition.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using SimpleWizard.Applications.Views;

namespace SimpleWizard.Presentations.Views
{
    /// <summary>
    /// Interaction logic for SortControlDeviceView.xaml
    /// </summary>
    [Export(typeof(ISortControlDeviceView))]
    public partial class SortControlDeviceView : UserControl, ISortControlDeviceView
    {
        public SortControlDeviceView()
        {
            // Builds the page's content from its XAML.
            InitializeComponent();
        }
    }
}
