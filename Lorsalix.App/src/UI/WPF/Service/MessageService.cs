namespace Lorsalix.App.UI.WPF.Service
{
    using System;
    using System.ComponentModel.Composition;
    using System.Threading;
    using System.Windows;
    using Lorsalix.App.Common.Loggers;
    using Lorsalix.App.UI.Common;

    /// <summary>
    /// Defines an interface for showing messages.
    /// </summary>
    [Export(typeof(IMessageService))]
    public class MessageService : IMessageService
    {
        #region Fields
        /// <summary>
        /// Only ShowQuestion honours this flag; when false it shows the dialog on the calling
        /// thread.
        /// </summary>
        protected bool ShouldBeRunOnContext;

        protected object _MainWindow;

        private readonly IPromptMessageService _PromptMessageService;
        /// <summary>
        /// Captures the context of the thread that builds the service, so it must be created on the
        /// UI thread.
        /// </summary>
        private readonly SynchronizationContext _SynchronizationContext = SynchronizationContext.Current;        
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="MessageService" /> class.
        /// </summary>
        /// <param name="promptMessageService">The prompt message service.</param>
        [ImportingConstructor]
        public MessageService(IPromptMessageService promptMessageService)
        {
            _PromptMessageService = promptMessageService;
            ShouldBeRunOnContext = true;
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// Gets or sets the main window.
        /// </summary>
        /// <value>The main window.</value>
        public object MainWindow
        {
            get
            {
                return _MainWindow;
            }

            set
            {
                _MainWindow = value;
            }
        }

        #endregion Properties

        #region Methods
        /// <summary>
        /// Shows the warning.
        /// </summary>
        /// <param name="message">The message.</param>
        public void ShowWarning(string message)
        {
            this.ShowWarning(_MainWindow, message);
        }

        /// <summary>
        /// Shows the warning.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="message">The message.</param>
        public void ShowWarning(object owner, string message)
        {
            if (SynchronizationContext.Current == _SynchronizationContext)
            {
                this._ShowWarning(owner, message);
            }
            else
            {
                // Warnings, errors and messages are posted and return at once; questions below use
                // Send because they need a result.
                _SynchronizationContext.Post(obj => this._ShowWarning(owner, message), null);
            }           
        }

        protected virtual void _ShowWarning(object owner, string message)
        {
            Xceed.Wpf.Toolkit.MessageBox.Show(owner as Window, message, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Shows the error.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="message">The message.</param>
        public void ShowError(object owner, string message)
        {
            if (SynchronizationContext.Current == _SynchronizationContext)
            {
                this._ShowError(owner, message); 
            }
            else
            {
                _SynchronizationContext.Post(obj => this._ShowError(owner, message), null);
            }                  
        }

        protected virtual void _ShowError(object owner, string message)
        {
            MessageBox.Show(owner as Window, message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        

        /// <summary>
        /// Shows the message.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="message">The message.</param>
        public void ShowMessage(object owner, string message)
        {
            if (SynchronizationContext.Current == _SynchronizationContext)
            {
                this._ShowMessage(owner, message);
            }
            else
            {
                _SynchronizationContext.Post(obj => this._ShowMessage(owner, message), null);
            }
        }

        /// <summary>
        /// Shows the message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void ShowMessage(string message)
        {
            this.ShowMessage(_MainWindow, message);
        }

        protected virtual void _ShowMessage(object owner, string message)
        {
            Xceed.Wpf.Toolkit.MessageBox.Show(owner as Window, message, string.Empty, MessageBoxButton.OK);
        }

        /// <summary>
        /// Shows the question.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        public string ShowStringQuestion(object owner, string message)
        {
            if (SynchronizationContext.Current == _SynchronizationContext)
            {
                return this._ShowStringQuestion(owner, message);
            }

            string result = null;
            // Send blocks the calling thread until the prompt closes on the UI thread, so the
            // answer can be returned.
            _SynchronizationContext.Send(obj => result = this._ShowStringQuestion(owner, message), null);

            return result;
        }

        /// <summary>
        /// Show a prompt with the question
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public string ShowStringQuestion(string message)
        {
            return this.ShowStringQuestion(_MainWindow, message);
        }

        protected virtual string _ShowStringQuestion(object owner, string message)
        {
            // With no prompt service an empty string comes back instead of null.
            return _PromptMessageService != null ? _PromptMessageService.Prompt(owner, message) : string.Empty;
        }

        /// <summary>
        /// Shows the question.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        public bool? ShowQuestion(object owner, string message)
        {
            if (!ShouldBeRunOnContext || SynchronizationContext.Current == _SynchronizationContext)
            {
                return this._ShowQuestion(owner, message);
            }

            bool? result = null;
            _SynchronizationContext.Send(obj => result = this._ShowQuestion(owner, message), null);

            return result;
        }

        /// <summary>
        /// Show a prompt with the question
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool? ShowQuestion(string message)
        {
            return this.ShowQuestion(_MainWindow, message);
        }

        protected virtual bool? _ShowQuestion(object owner, string message)
        {
            // Cancel maps to null, Yes to true and No to false.
            MessageBoxResult result = Xceed.Wpf.Toolkit.MessageBox.Show(owner as Window, message, string.Empty, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            if (result == MessageBoxResult.Cancel)
            {
                return null;
            }

            return result == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Shows a 'yes/no' question.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        public bool ShowYesNoQuestion(string message)
        {
            return this.ShowYesNoQuestion(_MainWindow, message);
        }

        /// <summary>
        /// Shows a 'yes/no' question.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        public bool ShowYesNoQuestion(object owner, string message)
        {
            if (SynchronizationContext.Current == _SynchronizationContext)
            {
                return this._ShowYesNoQuestion(owner, message);
            }

            // Defaults to false if the dialog cannot supply a result.
            bool result = false;
            _SynchronizationContext.Send(obj => result = this._ShowYesNoQuestion(owner, message), null);

            return result;
        }

        protected virtual bool _ShowYesNoQuestion(object owner, string message)
        {
            MessageBoxResult result = Xceed.Wpf.Toolkit.MessageBox.Show(owner as Window, message, string.Empty, MessageBoxButton.YesNo, MessageBoxImage.Question);
            return result == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Shows the error.
        /// </summary>
        /// <param name="message">The message.</param>
        public void ShowError(string message)
        {
            this.ShowError(_MainWindow, message);
        }
        #endregion Methods

        #region Methods
        /// <summary>
        /// Shows the error.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="ex">The ex.</param>
        public void ShowError(object owner, Exception ex)
        {
            // Only custom exceptions flagged as user friendly show their own text; everything else
            // is logged and shown as a generic error.
            var customEx = ex as Lorsalix.App.Common.Exceptions.CustomException;
            // Is the exception a custom one?
            if(customEx != null && customEx.ContainsUserFriendlyMessage)
            {
                this.ShowError(owner, ex.Message); // If so display whatever the message is
            }
            else
            {
                AppLoggerService.DefaultService.Error("Generic Error.", ex);
                this.ShowError(owner, "Unknown Error");
            }
        }

        /// <summary>
        /// Shows the error.
        /// </summary>
        /// <param name="ex">The ex.</param>
        public void ShowError(Exception ex)
        {
            this.ShowError(_MainWindow, ex);
        }
        #endregion Methods
    }
}
