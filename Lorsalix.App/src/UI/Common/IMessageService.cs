namespace Lorsalix.App.UI.Common
{
    /// <summary>
    /// Shows messages to the user over the main window.
    /// </summary>
    public interface IMessageService
    {
        /// <summary>
        /// The owner of the messages shown without one.
        /// </summary>
        object MainWindow { get; set; }

        void ShowWarning(string message);
    }
}
