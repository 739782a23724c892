using System.ComponentModel.Composition.Hosting;

namespace Lorsalix.App.Common
{
    /// <summary>
    /// Hands out objects from the MEF container.
    /// </summary>
    public class ObjectComposer
    {
        private readonly CompositionContainer _Container;

        /// <summary>
        /// Gets or sets the composer the application uses.
        /// </summary>
        public static ObjectComposer DefaultInstance { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectComposer"/> class.
        /// </summary>
        /// <param name="container">The container.</param>
        public ObjectComposer(CompositionContainer container)
        {
            _Container = container;
        }

        /// <summary>
        /// Gets the export of T: a new object for a NonShared part; null when there is none.
        /// </summary>
        public T Get<T>()
        {
            return _Container.GetExportedValueOrDefault<T>();
        }
    }
}
