using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using Lorsalix.App.Common;
using System.Collections.ObjectModel;

namespace Lorsalix.App.IO.Common
{
    /// <summary>
    /// NonShared makes the container hand out a new group on every request, so groups never share a
    /// device list.
    /// </summary>
    [Export(typeof(ICyvetiaGroup))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CyvetiaGroup : BasePropertyAwareObject, ICyvetiaGroup
    {
        private int _GroupId;
        /// <summary>
        /// Gets or sets the group id.
        /// </summary>
        /// <value>
        /// The group id.
        /// </value>
        public int GroupId
        {
            get => _GroupId;
            set 
            { 
                // Unlike the other setters, this one raises the event even when the value is
                // unchanged.
                _GroupId = value;
                SendPropertyChanged(() => GroupId);
            }
        }

        private IList<ICyvetiaDevice> _Devices;
        /// <summary>
        /// Gets or sets the devices.
        /// </summary>
        /// <value>
        /// The devices.
        /// </value>
        public IList<ICyvetiaDevice> Devices
        {
            get => _Devices;
            protected set 
            { 
                // DeviceCount reads from this list, so a change is raised for it too; setting null
                // would make DeviceCount throw.
                _Devices = value;
                SendPropertyChanged(() => Devices);
                SendPropertyChanged(() => DeviceCount);
            }
        }

        /// <summary>
        /// Gets the count of devices.
        /// </summary>
        /// <value>
        /// The devices.
        /// </value>
        public int DeviceCount => _Devices.Count;

        /// <summary>
        /// Initializes a new instance of the <see cref="CyvetiaGroup"/> class.
        /// </summary>
        [ImportingConstructor]
        public CyvetiaGroup()
        {
            //The constructor is created to assign property
            _Devices = new ObservableCollection<ICyvetiaDevice>();
        }

        /// <summary>
        /// Checks whether exist device with specified address and type.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="isExtended">if set to <c>true</c> [is extended].</param>
        /// <returns></returns>
        public bool ContainDevice(int address, bool isExtended)
        {
            // A device counts as a match by address and kind only, so two different objects with
            // the same address and kind are treated as the same device.
            return Devices.Any(dev => (dev.Address == address && dev.IsExtended == isExtended));
        }

        /// <summary>
        /// Adds the device safely, that mean checking exist first.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>If it is newly added return true, otherwise false.</returns>
        public bool AddDevice(ICyvetiaDevice device)
        {
            // A duplicate address of the same kind is refused, not replaced, and no change event
            // is raised.
            if (!ContainDevice(device.Address, device.IsExtended))
            {
                Devices.Add(device);
                SendPropertyChanged(() => DeviceCount);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Removes the device.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>Whether the device is removed.</returns>
        public bool RemoveDevice(ICyvetiaDevice device)
        {
            // Remove goes by the list's equality, not by address, so an equal-address object that
            // is a different instance may not be removed.
            if (this.Devices.Remove(device))
            {
                SendPropertyChanged(() => DeviceCount);
                return true;
            }
            else
                return false;
        }


    }
}
