using System.Collections.Generic;

namespace Lorsalix.App.IO.Common
{
    /// <summary>
    /// A DALI group and the devices in it.
    /// </summary>
    public interface ICyvetiaGroup
    {
        int GroupId { get; set; }

        IList<ICyvetiaDevice> Devices { get; }

        int DeviceCount { get; }

        bool ContainDevice(int address, bool isExtended);

        bool AddDevice(ICyvetiaDevice device);

        bool RemoveDevice(ICyvetiaDevice device);
    }
}
