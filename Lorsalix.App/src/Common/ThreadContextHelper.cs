using System.Threading;

namespace Lorsalix.App.Common
{
    /// <summary>
    /// Holds the user-interface thread's context, set once by the start of the application.
    /// </summary>
    public static class ThreadContextHelper
    {
        /// <summary>
        /// Null until the start sets it; read by collections and helpers that marshal to the UI.
        /// </summary>
        public static SynchronizationContext UserInterfaceContext { get; set; }
    }
}
