namespace Lorsalix.App.UI.Common
{
    /// <summary>
    /// Asks the user for a line of text.
    /// </summary>
    public interface IPromptMessageService
    {
        /// <summary>
        /// Returns the answer, or null when the user cancels.
        /// </summary>
        string Prompt(object owner, string message);
    }
}
