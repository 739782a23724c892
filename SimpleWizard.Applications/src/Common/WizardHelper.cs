/*
 * Shows wizard message boxes owned by the application's main window from any thread. The static
 * message helper captures the SynchronizationContext current when WizardHelper's static fields are
 * initialised. A later call from another context is sent to that context with Send, which blocks
 * until the dialog closes and then returns its result.
 */
using Lorsalix.App.IO.Common;
using System.Windows;
using System.Threading;

namespace SimpleWizard.Applications.Common
{
    public class WizardHelper
    {
        /// <summary>
        /// WPF resource path to a 76x76 placeholder image in the SimpleWizard.Presentations
        /// assembly.
        /// </summary>
        public static string EmptyIconPath = "/SimpleWizard.Presentations;Component/images/Empty76x76.png";

        private static readonly WizardMessageHelper MessageHelper = new WizardMessageHelper();

        /// <summary>
        /// Shared slots that callers set and read; nothing here assigns them.
        /// </summary>
        public static IPowerSupply DefaultPowerSupply{ get; set;}

        public static IPowerSupplyCommM3 DefaultCommM3{ get; set;}

        public static bool ShowYesNoQuestionSimpleWizard(string caption, string message)
        {
            // The direct cast throws if the message service's MainWindow is not a Window.
            var owner = (Window)Lorsalix.App.UI.Helper.MessageServiceHelper.DefaultService.MainWindow;

            return MessageHelper.ShowYesNoQuestionSimpleWizardHelper(owner, caption, message);
        }

        public static MessageBoxResult ShowMessageBoxSimpleWizard(string caption, MessageBoxButton button, string message)
        {
            var owner = (Window)Lorsalix.App.UI.Helper.MessageServiceHelper.DefaultService.MainWindow;

            return MessageHelper.ShowMessageBoxSimpleWizardHelper(owner, caption, button, message);
        }

        /// <summary>
        /// Runs dialogs on the context it captured, so callers on worker threads still get a result
        /// synchronously.
        /// </summary>
        private class WizardMessageHelper
        {
            private readonly SynchronizationContext _synchronizationContext;

            public WizardMessageHelper()
            {
                _synchronizationContext = SynchronizationContext.Current;
            }

            public bool ShowYesNoQuestionSimpleWizardHelper(object owner, string caption, string message)
            {
                // On the captured context already, so a Send would not be needed and the dialog is
                // shown directly.
                if (SynchronizationContext.Current == _synchronizationContext)
                {
                    return _ShowYesNoQuestionSimpleWizardHelper(owner, caption, message);
                }

                // Written inside the delegate; Send does not return until the delegate has run, so
                // reading it afterwards is ordered.
                bool result = false;

                _synchronizationContext.Send((obj) =>
                {
                    result = _ShowYesNoQuestionSimpleWizardHelper(owner, caption, message);
                }, null);

                return result;
            }

            private bool _ShowYesNoQuestionSimpleWizardHelper(object owner, string caption, string message)
            {
                MessageBoxResult result = Xceed.Wpf.Toolkit.MessageBox.Show(owner as Window,message, caption,
                    MessageBoxButton.YesNo, MessageBoxImage.None);

                // Any result other than Yes, such as closing the dialog, counts as false.
                return result == MessageBoxResult.Yes;
            }           

            public MessageBoxResult ShowMessageBoxSimpleWizardHelper(object owner, string caption, MessageBoxButton button,string message)
            {
                if (SynchronizationContext.Current == _synchronizationContext)
                {
                    return _ShowMessageBoxSimpleWizardHelper(owner, caption, button, message);
                }

                // Stays None only if the delegate never assigns it.
                MessageBoxResult result = MessageBoxResult.None;

                _synchronizationContext.Send((obj) =>
                {
                    result = _ShowMessageBoxSimpleWizardHelper(owner, caption, button, message);
                }, null);

                return result;
            }

            private MessageBoxResult _ShowMessageBoxSimpleWizardHelper(object owner, string caption, MessageBoxButton button, string message)
            {
                return Xceed.Wpf.Toolkit.MessageBox.Show(owner as Window, message, caption, button, MessageBoxImage.None);
            }           
        }
    }
}
