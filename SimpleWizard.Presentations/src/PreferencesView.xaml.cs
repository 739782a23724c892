using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Media;
using SimpleWizard.Applications.Views;

namespace SimpleWizard.Presentations.Views
{
    /// <summary>
    /// Interaction logic for PreferencesView.xaml
    /// </summary>
    [Export(typeof(IPreferencesView))]
    public partial class PreferencesView : Window, IPreferencesView
    {
        public PreferencesView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The view model shows this same window again, so closing it only hides it.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }

        #region IPreferencesView Members

        /// <summary>
        /// Colours the Remote Desktop status while it is enabled. The refresh timer calls this off
        /// the UI thread, as it does ShowNonAdministratorLabel.
        /// </summary>
        public void EnableRemoteDesktopInformation(bool enable)
        {
            Dispatcher.BeginInvoke(new Action(() => RemoteDesktopStatus.Foreground = enable ? Brushes.Red : SystemColors.ControlTextBrush));
        }

        public void ShowNonAdministratorLabel(bool show)
        {
            Dispatcher.BeginInvoke(new Action(() => NonAdministratorLabel.Visibility = show ? Visibility.Visible : Visibility.Collapsed));
        }

        #endregion
    }
}
