/*
 * Code-behind for a user control without logic of its own. MEF supplies it wherever an
 * ITestDeviceListView is imported, and InitializeComponent loads its markup.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using SimpleWizard.Applications.Views;
using Lorsalix.App.UI.WPF.Common;

namespace SimpleWizard.Presentations.Views
{
    /// <summary>
    /// Interaction logic for TestDeviceListView.xaml
    /// </summary>
    [Export(typeof(ITestDeviceListView))]
    public partial class TestDeviceListView : UserControl, ITestDeviceListView
    {
        public TestDeviceListView()
        {
            InitializeComponent();
        }

    }
}
