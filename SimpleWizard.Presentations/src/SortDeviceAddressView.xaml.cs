/*
 * Code-behind for a user control with no logic of its own. It is exported so MEF can supply it
 * wherever an ISortDeviceAddressView is imported.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using SimpleWizard.Applications.Views;
using Lorsalix.App.UI.WPF.Common;

namespace SimpleWizard.Presentations.Views
{
    /// <summary>
    /// Interaction logic for SortDeviceAddressView.xaml
    /// </summary>
    [Export(typeof(ISortDeviceAddressView))]
    public partial class SortDeviceAddressView : UserControl, ISortDeviceAddressView
    {
        public SortDeviceAddressView()
        {
            InitializeComponent();
        }

    }
}
