using System.Collections.Generic;
using Lorsalix.App.Common;

namespace Lorsalix.App.IO.Common
{
    /// <summary>
    /// A device on a DALI line: control gear, or an extended control device.
    /// </summary>
    public interface ICyvetiaDevice : IDALIDevice
    {
        bool IsExtended { get; set; }

        IList<int> Groups { get; }

        short Line { get; set; }

        int DeviceType { get; set; }

        int FirmwareRevision { get; set; }

        long? Gtin { get; set; }

        bool IsMaster { get; set; }

        SwitchSlaveType SlaveType { get; set; }

        /// <summary>
        /// Sets Groups from a 16-bit group mask.
        /// </summary>
        void DecodeGroup(int encodedGroups);
    }
}
