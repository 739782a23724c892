using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using SimpleWizard.Applications.Common;
using SimpleWizard.Applications.Views;
using Lorsalix.App.UI.WPF.Common;

namespace SimpleWizard.Presentations.Views
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    [Export(typeof(IMainView))]
    public partial class MainView : Window, IMainView
    {
        public MainView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Bound by element name to the root panel's ScaleTransform, so every change rescales all
        /// content. Until ScaleWindowForLargeDpi sets it, it holds the registered default.
        /// </summary>
        public static readonly DependencyProperty WindowScaleProperty = DependencyProperty.Register(
            "WindowScale", typeof(double), typeof(MainView));
        public double WindowScale
        {
            get { return (double)GetValue(WindowScaleProperty); }
            set { SetValue(WindowScaleProperty, value); }
        }
        
        /// <summary>
        /// Needs the window's HWND, so call it only once the presentation source exists. Without a
        /// source or composition target, nothing changes.
        /// </summary>
        private void ScaleWindowForLargeDpi()
        {
            HwndSource windowSource = PresentationSource.FromVisual(this) as HwndSource;
            if (windowSource != null && windowSource.CompositionTarget != null)
            {
                // M11 is device pixels per DIP. At 120 DPI it is 1.25, giving 0.8; at 96 DPI it is
                // 1, giving 1.
                double dpiScaling = 1 / windowSource.CompositionTarget.TransformToDevice.M11;

                // We need to reduce our default window size on high DPI settings
                if (dpiScaling < 1)
                {
                    // Screen heights are doubles, so they are compared within a tolerance. A
                    // further 0.9 turns 0.8 into 0.72.
                    if (Math.Abs(SystemParameters.VirtualScreenHeight - 576) < 0.001) // 576 = 720 * 0.8
                    {
                        dpiScaling *= 0.9;
                    }

                    WindowScale = dpiScaling;
                }
                // If the user is running default DPI, we may need to reduce the window size on 720 screens
                else if (Math.Abs(SystemParameters.VirtualScreenHeight - 720) < 0.001)
                {
                    WindowScale = 0.8;
                }
                else
                {
                    WindowScale = 1;
                }

                // Only a non-unit scale shrinks the 1024x768 minimum and size from the XAML. At
                // 0.8 this gives 819.2 x 614.4.
                if (Math.Abs(WindowScale - 1) > 0.001)
                {
                    MinWidth = 1024 * WindowScale;
                    MinHeight = 768 * WindowScale;

                    Width = MinWidth;
                    Height = MinHeight;

                    // Keeps the resized window's top-left corner from sitting off the left or top
                    // of the screen.
                    if (Left < 0)
                        Left = 0;

                    if (Top < 0)
                        Top = 0;
                }
            }
        }

        /// <summary>
        /// Runs once the HWND exists, which the DPI lookup needs.
        /// </summary>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            // If the user's screen size is low enough, start maximised.
            // User isn't resizable to smaller than default resolution as it's not supported.
            if (System.Windows.Forms.SystemInformation.VirtualScreen.Width <= 1366)
            {
                // This comes before scaling, so the Width and Height set afterwards become the
                // restore size.
                WindowState = WindowState.Maximized;
            }

            ScaleWindowForLargeDpi();
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            MaximiseButton.ToolTip = (WindowState == WindowState.Maximized) ? "Restore" : "Maximise";

            string imageName = (WindowState == WindowState.Maximized) ? "AppbarWindowRestore" : "AppbarWindowMaximize";
            // Both resource keys must resolve, since FindResource throws when a key is missing.
            MaximiseButtonImage.Content = FindResource(imageName);

            // If there's a dual monitor setup where the default screen is on the 'right', we can get off-screen window positions
            // when minimised and restored. This is a workaround to make sure the window is always shown back on screen when restored.
            if (WindowState == WindowState.Normal)
            {
                if (Left < 0)
                    Left = 0;

                if (Top < 0)
                    Top = 0;
            }
        }

        private void TitleBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // DragMove is only allowed while the left button is down, and a maximised window
                // is not dragged.
                if (e.ClickCount == 2)
                    MaximiseWindow();
                else if (WindowState != WindowState.Maximized)
                    DragMove();
            }
        }

        private void MinimiseButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void MaximiseButton_Click(object sender, RoutedEventArgs e)
        {
            MaximiseWindow();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            if (WizardHelper.ShowYesNoQuestionSimpleWizard("Simple Wizard", "Do you want to close the application?"))
            {
                // Only a mode-3 serial connection is switched back before closing. Any other
                // connection closes as it is.
                Mode3serial.PSmodethree psM3 = WizardHelper.DefaultCommM3 as Mode3serial.PSmodethree;
                if (psM3 != null)
                    psM3.SwitchMode3To1();

                Close();
            }
        }

        private void MaximiseWindow()
        {
            WindowState = (WindowState == WindowState.Maximized) ? WindowState.Normal : WindowState.Maximized;
        }


        #region IAppWindowView Members

        /// <summary>
        /// Forwards to the Window's own Show.
        /// </summary>
        void IAppWindowView.Show()
        {
            this.Show();
        }

        void IAppWindowView.Close()
        {
            this.Close();
        }

        #endregion
    }
}
