namespace Lorsalix.App.UI.WPF.Common
{
    /// <summary>
    /// A view; any WPF FrameworkElement implements it through its own DataContext.
    /// </summary>
    public interface IAppView
    {
        /// <summary>
        /// Set by the view model to itself, so the view binds to it.
        /// </summary>
        object DataContext { get; set; }
    }
}
