// Stand-in for Xceed.Wpf.Toolkit.MessageBox (Extended WPF Toolkit), not served as a package here.
// Written from its callers only (MessageService, WizardHelper): the two Show overloads they call,
// handed on to System.Windows.MessageBox.
using System.Windows;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Message box shown over an owner window.
    /// </summary>
    public static class MessageBox
    {
        /// <summary>
        /// A null owner shows the box without an owner.
        /// </summary>
        public static MessageBoxResult Show(Window owner, string messageText, string caption, MessageBoxButton button)
        {
            return Show(owner, messageText, caption, button, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(Window owner, string messageText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return owner == null
                ? System.Windows.MessageBox.Show(messageText, caption, button, icon)
                : System.Windows.MessageBox.Show(owner, messageText, caption, button, icon);
        }
    }
}
