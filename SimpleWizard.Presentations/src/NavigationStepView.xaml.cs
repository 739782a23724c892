/*
 * Code-behind for a user control that MEF supplies wherever an INavigationStepView is imported.
 * Its one handler turns a click on a button into a toggle for that button's context menu, which
 * opens directly below the button.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using SimpleWizard.Applications.Views;
using Lorsalix.App.UI.WPF.Common;
using System.Windows.Controls.Primitives;
using System.Windows;

namespace SimpleWizard.Presentations.Views
{
    /// <summary>
    /// Interaction logic for NavigationStepView.xaml
    /// </summary>
    [Export(typeof(INavigationStepView))]
    public partial class NavigationStepView : UserControl, INavigationStepView
    {
        public NavigationStepView()
        {
            InitializeComponent();
        }

        private void NavButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender != null && sender is Button)
            {
                Button button = sender as Button;
                if (button.ContextMenu == null)
                    return;

                // A second click while the menu is open closes it, instead of opening it again.
                if (button.ContextMenu.IsOpen)
                {
                    button.ContextMenu.IsOpen = false;
                    return;
                }

                // The target and placement are set before IsOpen, so the menu opens anchored under
                // the clicked button. Buttons without a menu return above.
                button.ContextMenu.IsEnabled = true;
                button.ContextMenu.PlacementTarget = button;
                button.ContextMenu.Placement = PlacementMode.Bottom;
                button.ContextMenu.IsOpen = true;
            }
        }
    }
}
