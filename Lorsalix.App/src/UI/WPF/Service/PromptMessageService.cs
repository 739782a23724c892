namespace Lorsalix.App.UI.WPF.Service
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using Lorsalix.App.UI.Common;
    using Lorsalix.App.UI.WPF.ViewModels;

    /// <summary>
    /// Defines an interface for showing messages.
    /// </summary>
    [Export(typeof(IPromptMessageService))]
    public class PromptMessageService : IPromptMessageService
    {
        #region Fields
        private readonly UserPromptViewModel _UserPromptVm;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="PromptMessageService" /> class.
        /// </summary>
        /// <param name="userPromptViewModel">The user prompt view model.</param>
        [ImportingConstructor]
        public PromptMessageService(UserPromptViewModel userPromptViewModel)
        {
            _UserPromptVm = userPromptViewModel;
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// Gets or sets the main window.
        /// </summary>
        /// <value>
        /// The main window.
        /// </value>
        public object MainWindow { get; set; }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Prompts the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        public string Prompt(string message)
        {
            return this.Prompt(MainWindow, message);
        }

        /// <summary>
        /// Prompts the specified owner.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        public string Prompt(object owner, string message)
        {
            // The single prompt view model is reused, so each call overwrites the message of the
            // last one.
            if (_UserPromptVm != null)
            {
                _UserPromptVm.Message = message;
                _UserPromptVm.ShowDialog(owner);
                // Returns null when the user cancels, unlike MessageService, which returns an
                // empty string when no prompt service exists.
                return !_UserPromptVm.IsUserCancelled ? _UserPromptVm.Answer : null;
            }

            return null;
        }
        #endregion Methods
    }
}
