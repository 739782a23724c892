/*
 * Code-behind for a user control with no logic of its own. It is exported so MEF can supply it
 * wherever an ISwitchConfigurationView is imported.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using SimpleWizard.Applications.Views;
using Lorsalix.App.UI.WPF.Common;

namespace SimpleWizard.Presentations.Views
{
    /// <summary>
    /// Interaction logic for SwitchConfigurationView.xaml
    /// </summary>
    [Export(typeof(ISwitchConfigurationView))]
    public partial class SwitchConfigurationView : UserControl, ISwitchConfigurationView
    {
        public SwitchConfigurationView()
        {
            InitializeComponent();
        }

    }
}
