using System.Collections.Generic;

namespace Lorsalix.App.IO.Common
{
    /// <summary>
    /// The devices of one line by address: control gear and control devices.
    /// </summary>
    public interface ICyvetiaDevices
    {
        IDictionary<short, ICyvetiaDevice> ControlGears { get; }

        IDictionary<short, ICyvetiaDevice> ControlDevices { get; }

        /// <summary>
        /// Adds the device, replacing any device at its address.
        /// </summary>
        void AddDevice(ICyvetiaDevice newDevice);

        ICyvetiaDevice GetDevice(byte address, bool isExtended);
    }
}
