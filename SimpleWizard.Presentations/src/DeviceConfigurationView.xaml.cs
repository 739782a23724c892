/*
 * Exports the step 6 device configuration page as a user control, with no NonShared policy, unlike
 * the editor views.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using SimpleWizard.Applications.Views;

namespace SimpleWizard.Presentations.Views
{
    /// <summary>
    /// Interaction logic for DeviceConfigurationView.xaml
    /// </summary>
    [Export(typeof(IDeviceConfigurationView))]
    public partial class DeviceConfigurationView : UserControl, IDeviceConfigurationView
    {
        public DeviceConfigurationView()
        {
            // Builds the page's content from its XAML.
            InitializeComponent();
        }
    }
}
