using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using Lorsalix.App.UI.WPF.Views;
using Lorsalix.App.UI.WPF.Common;

namespace SimpleWizard.Presentations.Views
{
    /// <summary>
    /// Interaction logic for UserPromptView.xaml
    /// </summary>
    [Export(typeof(IUserPromptView))]
    public partial class UserPromptView : Window, IUserPromptView
    {
        public UserPromptView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// An owner that isn't a Window becomes a null owner, leaving CenterOwner nothing to center
        /// on. This call blocks until the dialog closes.
        /// </summary>
        public void ShowDialog(object owner)
        {
            this.Owner = owner as Window;
            this.ShowDialog();
        }

        /// <summary>
        /// Closing only hides, so the prompt can be shown again; the answer then counts as
        /// cancelled.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            this.Hide();
        }

        #region IUserPromptView Members

        /// <summary>
        /// Hides without closing, so the same instance can be shown again.
        /// </summary>
        void IUserPromptView.Hide()
        {
            this.Hide();
        }

        #endregion
    }
}
