namespace Lorsalix.App.UI.WPF.Common
{
    /// <summary>
    /// A view that is a window of its own.
    /// </summary>
    public interface IAppWindowView : IAppView
    {
        void Show();

        void Close();
    }
}
