using System.ComponentModel.Composition.Hosting;

namespace Lorsalix.App.UI.WPF.Common
{
    /// <summary>
    /// Hands out the view models composed by the MEF container.
    /// </summary>
    public class BaseViewModelFactory
    {
        #region Fields
        private readonly CompositionContainer _Container;
        #endregion

        #region Constructors
        protected BaseViewModelFactory(CompositionContainer container)
        {
            _Container = container;
        }
        #endregion

        #region Methods
        /// <summary>
        /// A shared export comes back as the same instance on every call, a NonShared one new.
        /// </summary>
        public T Get<T>() where T : IAppDataModel
        {
            T viewModel = _Container.GetExportedValue<T>();
            ApplyRule(viewModel);
            return viewModel;
        }

        /// <summary>
        /// Lets a factory adjust each view model it hands out; the base leaves it as it is.
        /// </summary>
        protected virtual void ApplyRule(IAppDataModel viewModel)
        {
        }
        #endregion
    }
}
