/*
 * A device group that raises property changes and holds an observable collection of device display
 * tags; AddDevice and RemoveDevice each return a bool.
 */
using System.ComponentModel;
using Lorsalix.App.IO.Common;
using Lorsalix.App.Common;

namespace SimpleWizard.Applications.Common.Device
{
    public interface IGroupDisplayTag : ICyvetiaGroup, INotifyPropertyChanged
    {
        string GroupName { get; }
        AsyncObservableCollection<IDeviceDisplayTag> DevicesCollection { get; }
        bool AddDevice(IDeviceDisplayTag deviceTag);
        bool RemoveDevice(IDeviceDisplayTag deviceTag);
    }
}
