using Lorsalix.App.Common;

namespace Lorsalix.App.DALI.Logic
{
    /// <summary>
    /// The events a device manager may raise.
    /// </summary>
    public delegate void DeviceScanCompleteHandler(IDeviceManager sender);

    public delegate void DeviceScanErrorHandler(IDeviceManager sender, string reason);

    public delegate void DeviceRemovedHandler(IDALIDevice device);

    public delegate void DeviceSelectedHandler(IDALIDevice device);
}
