using System.ComponentModel;

namespace Lorsalix.App.UI.WPF.Common
{
    /// <summary>
    /// A model the views bind to.
    /// </summary>
    public interface IAppDataModel : INotifyPropertyChanged
    {
    }
}
