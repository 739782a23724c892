using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Xml.Serialization;
using Lorsalix.App.Common;
using Lorsalix.App.IO.Common;

namespace Lorsalix.App.IO.Cyvetia
{
    [Export(typeof(ICyvetiaDevices))]
    public class CyvetiaDevices : ICyvetiaDevices
    {
        /// <summary>
        /// Keyed by address; devices with IsExtended set go into ControlDevices, the rest into
        /// ControlGears, so the same address can exist in both.
        /// </summary>
        IDictionary<short, ICyvetiaDevice> _ControlGears;
        public IDictionary<short, ICyvetiaDevice> ControlGears
        {
            get { return _ControlGears; }
            set { _ControlGears = value; }
        }

        IDictionary<short, ICyvetiaDevice> _ControlDevices;
        public IDictionary<short, ICyvetiaDevice> ControlDevices
        {
            get { return _ControlDevices; }
            set { _ControlDevices=value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyvetiaDevices"/> class.
        /// </summary>
        public CyvetiaDevices()
        {
            ControlGears = new Dictionary<short, ICyvetiaDevice>();
            ControlDevices = new Dictionary<short, ICyvetiaDevice>();
        }

        /// <summary>
        /// Saves as XML.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="fileName">Name of the file.</param>
        public void SaveAsXml(ICyvetiaDevices device, string fileName)
        {
        }

        /// <summary>
        /// Loads the XML.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        public ICyvetiaDevices LoadXml(string fileName)
        {
            return null;
        }

        /// <summary>
        /// Adds the device.
        /// </summary>
        /// <param name="newDevice">The new device.</param>
        /// <returns></returns>
        public void AddDevice(ICyvetiaDevice newDevice)
        {
            // A device with an address already present replaces the old entry with no warning.
            if (newDevice.IsExtended)
            {
                if (ControlDevices.ContainsKey(newDevice.Address))
                {
                    ControlDevices[newDevice.Address] = newDevice;
                }
                else
                {
                    ControlDevices.Add(newDevice.Address, newDevice);
                }
            }
            else
            {
                if (ControlGears.ContainsKey(newDevice.Address))
                {
                    ControlGears[newDevice.Address] = newDevice;
                }
                else
                {
                    ControlGears.Add(newDevice.Address, newDevice);
                }
            }
        }

        /// <summary>
        /// Gets the device.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="isExtended">if set to <c>true</c> [is extended].</param>
        /// <returns></returns>
        public ICyvetiaDevice GetDevice(byte address, bool isExtended)
        {
            if (isExtended)
            {
                return ControlDevices.ContainsKey(address) ? ControlDevices[address] : null;
            }
            else
            {
                return ControlGears.ContainsKey(address) ? ControlGears[address] : null;
            }
        }

        /// <summary>
        /// Swaps the addresses of two devices.
        /// </summary>
        /// <param name="address1">The first address.</param>
        /// <param name="address2">The second address.</param>
        /// <param name="isExtended">if set to <c>true</c> [is extended].</param>
        public void SwapAddress(byte address1, byte address2, bool isExtended)
        {
            var devices = isExtended ? ControlDevices : ControlGears;
            DoSwapAddress(devices, address1, address2);
        }

        protected void DoSwapAddress(IDictionary<short, ICyvetiaDevice> collection, byte address1, byte address2)
        {
            ICyvetiaDevice device1 = null;
            ICyvetiaDevice device2 = null;

            // Both are taken out before either is put back, so a device never lands on a key that
            // is still held.
            if (collection.ContainsKey(address1))
            {
                device1 = collection[address1];
                collection.Remove(address1);
            }
            if (collection.ContainsKey(address2))
            {
                device2 = collection[address2];
                collection.Remove(address2);
            }

            // If only one address is in use, that device simply moves to the other one. If both
            // addresses are the same, the one device is taken out and put back unchanged.
            if (device1 != null)
            {
                device1.Address = address2; //swap here
                collection.Add(device1.Address, device1);
            }
            if (device2 != null)
            {
                device2.Address = address1; //swap here
                collection.Add(device2.Address, device2);
            }
        }


    }
}
