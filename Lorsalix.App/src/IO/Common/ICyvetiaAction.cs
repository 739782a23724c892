using System.ComponentModel;

namespace Lorsalix.App.IO.Common
{
    /// <summary>
    /// One press action code of a switch profile.
    /// </summary>
    public interface ICyvetiaAction : INotifyPropertyChanged
    {
        int Action { get; set; }
    }
}
