using System.ComponentModel.Composition.Hosting;

namespace Lorsalix.App.UI.Helper
{
    /// <summary>
    /// Keeps the container the file selection service is to be composed from.
    /// </summary>
    public static class FileSelectionServiceHelper
    {
        #region Fields
        private static CompositionContainer _Container;
        #endregion

        #region Methods
        public static void Initialise(CompositionContainer container)
        {
            _Container = container;
        }
        #endregion
    }
}
