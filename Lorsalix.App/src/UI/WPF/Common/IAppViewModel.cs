namespace Lorsalix.App.UI.WPF.Common
{
    /// <summary>
    /// A data model that owns a view.
    /// </summary>
    public interface IAppViewModel : IAppDataModel
    {
        /// <summary>
        /// The view this model is the DataContext of.
        /// </summary>
        object View { get; }
    }
}
