/*
 * Wraps one NLog logger behind a shared instance: callers write through DefaultService, and each
 * level method passes its message straight to the matching NLog call.
 */
using System;
using NLog;

namespace Lorsalix.App.Common.Loggers
{
    /// <summary>
    /// The application log, written through NLog.
    /// </summary>
    public class AppLoggerService
    {
        /// <summary>
        /// Built once by the static initializer; DefaultService always returns this same object.
        /// </summary>
        private static readonly AppLoggerService _DefaultService = new AppLoggerService();
        /// <summary>
        /// The logger name decides which NLog rules and targets these messages reach.
        /// </summary>
        private readonly Logger _Logger = LogManager.GetLogger("Lorsalix.App");

        /// <summary>
        /// Gets the application log.
        /// </summary>
        public static AppLoggerService DefaultService
        {
            get { return _DefaultService; }
        }

        public void Trace(string message)
        {
            _Logger.Trace(message);
        }

        public void Debug(string message)
        {
            _Logger.Debug(message);
        }

        public void Info(string message)
        {
            _Logger.Info(message);
        }

        public void Warn(string message)
        {
            _Logger.Warn(message);
        }

        public void Error(string message)
        {
            _Logger.Error(message);
        }

        public void Error(string message, Exception exception)
        {
            // NLog takes the exception before the message, so the two arguments are passed in the
            // opposite order from this method's parameters.
            _Logger.Error(exception, message);
        }
    }
}
