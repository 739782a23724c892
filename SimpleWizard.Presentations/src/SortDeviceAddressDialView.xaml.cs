/*
 * Code-behind for a user control that MEF supplies as an ISortDeviceAddressDialView. Its NonShared
 * creation policy gives each import its own new instance.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using SimpleWizard.Applications.Views;

namespace SimpleWizard.Presentations.Views
{
    /// <summary>
    /// Interaction logic for SortDeviceAddressDialView.xaml
    /// </summary>
    [Export(typeof(ISortDeviceAddressDialView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SortDeviceAddressDialView : UserControl, ISortDeviceAddressDialView
    {
        public SortDeviceAddressDialView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lets a caller move keyboard focus onto the addressing panel.
        /// </summary>
        public void PutFocus()
        {
            AddressingPanel.Focus();
        }
    }
}
