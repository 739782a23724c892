using System.Collections.Generic;
using Lorsalix.App.Common;
using Lorsalix.App.IO.Common;
using SimpleWizard.Applications.Common;

namespace SimpleWizard.Applications.Logic
{
    /// <summary>
    /// Raised with the two devices whose addresses were exchanged during sorting.
    /// </summary>
    public delegate void DeviceAddressSwappedHandler(IDALIDevice deviceA, IDALIDevice deviceB);

    /// <summary>
    /// Interface to managing the sorting process in a DALI network.
    /// </summary>
    public interface IDeviceSortManager
    {
        /// <summary>
        /// Peforms sorting of device addresses starting from the specified target address on all devices provided.
        /// </summary>
        /// <param name="line">DALI line where the devices reside</param>
        /// <param name="unsortedDevices">list of unsorted devices to be sorted</param>
        /// <param name="testResult">Object that stores the result of the sorting operation</param>
        /// <param name="startTargetAddress">start of the target device addresses</param>
        void Sort(DaliLine line, IList<IDALIDevice> unsortedDevices, SortTestResult testResult, byte startTargetAddress = 0);

        /// <summary>
        /// Stop the current sort opeation.
        /// </summary>
        void StopSort();
    }
}
