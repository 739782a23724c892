/*
 * Exports the control gear configuration panel of step 6 as a WPF user control for composition.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using SimpleWizard.Applications.Views;

namespace SimpleWizard.Presentations.Views
{
    /// <summary>
    /// Interaction logic for ControlGearConfigurationView.xaml
    /// </summary>
    [Export(typeof(IControlGearConfigurationView))]
    public partial class ControlGearConfigurationView : UserControl, IControlGearConfigurationView
    {
        public ControlGearConfigurationView()
        {
            // Loads the XAML layout and bindings; without this call the panel stays empty.
            InitializeComponent();
        }
    }
}
