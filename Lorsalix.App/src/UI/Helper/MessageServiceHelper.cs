using System.ComponentModel.Composition.Hosting;
using Lorsalix.App.UI.Common;

namespace Lorsalix.App.UI.Helper
{
    /// <summary>
    /// Gives access to the application's message service.
    /// </summary>
    public static class MessageServiceHelper
    {
        #region Properties
        /// <summary>
        /// Null until Initialise has run.
        /// </summary>
        public static IMessageService DefaultService { get; private set; }
        #endregion

        #region Methods
        /// <summary>
        /// Composes the message service on the calling thread, whose context it keeps, so call it
        /// on the UI thread; the main window becomes the owner of its messages.
        /// </summary>
        public static void Initialise(object mainWindowView, CompositionContainer container)
        {
            DefaultService = container.GetExportedValue<IMessageService>();
            DefaultService.MainWindow = mainWindowView;
        }
        #endregion
    }
}
