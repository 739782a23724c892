namespace Lorsalix.App.Common.Exceptions
{
    /// <summary>
    /// An error of the application itself.
    /// </summary>
    public class AppException : CustomException
    {
        #region Constructors
        public AppException(string message, bool containsUserFriendlyMessage)
            : base(message, containsUserFriendlyMessage)
        {
        }
        #endregion
    }
}
