/*
 * Code-behind for a user control with no logic of its own. It is exported so MEF can supply it
 * wherever an ISensorConfigurationView is imported, and InitializeComponent loads its markup.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using SimpleWizard.Applications.Views;
using Lorsalix.App.UI.WPF.Common;

namespace SimpleWizard.Presentations.Views
{
    /// <summary>
    /// Interaction logic for SensorConfigurationView.xaml
    /// </summary>
    [Export(typeof(ISensorConfigurationView))]
    public partial class SensorConfigurationView : UserControl, ISensorConfigurationView
    {
        public SensorConfigurationView()
        {
            InitializeComponent();
        }

    }
}
