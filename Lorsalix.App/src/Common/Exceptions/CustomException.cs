using System;

namespace Lorsalix.App.Common.Exceptions
{
    /// <summary>
    /// An exception whose message may be shown to the user as it is.
    /// </summary>
    public class CustomException : Exception
    {
        #region Constructors
        public CustomException(string message, bool containsUserFriendlyMessage)
            : base(message)
        {
            ContainsUserFriendlyMessage = containsUserFriendlyMessage;
        }
        #endregion

        #region Properties
        /// <summary>
        /// When false the message service logs the exception and shows a generic error instead.
        /// </summary>
        public bool ContainsUserFriendlyMessage { get; private set; }
        #endregion
    }
}
