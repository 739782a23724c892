/*
 * Code-behind for a user control with no logic of its own. It is exported so MEF can supply it
 * wherever an ITestFindNewDevicesView is imported.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using SimpleWizard.Applications.Views;
using Lorsalix.App.UI.WPF.Common;

namespace SimpleWizard.Presentations.Views
{
    /// <summary>
    /// Interaction logic for TestFindNewDevicesView.xaml
    /// </summary>
    [Export(typeof(ITestFindNewDevicesView))]
    public partial class TestFindNewDevicesView : UserControl, ITestFindNewDevicesView
    {
        public TestFindNewDevicesView()
        {
            InitializeComponent();
        }

    }
}
