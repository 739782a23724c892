/*
 * Wraps one device as a bindable list entry and holds the display state the lists change: name,
 * icon, group and slave flags. Each setter raises a change notice for its own property and also
 * for the derived properties that read it, so bindings to ColourCode, TargetTooltip and SlaveType
 * update as well. The static helpers turn a SwitchSlaveType into a long or a short text. The short
 * text feeds SlaveType, and through it IconTooltip.
 */
using DeviceInfo;
using Lorsalix.App.Common;
using Lorsalix.App.IO.Common;

namespace SimpleWizard.Applications.Common.Device
{
    /// <summary>
    /// Shows one device, or the slave channel of one device, in the configuration lists.
    /// </summary>
    public class BaseDeviceDisplayTag : BasePropertyAwareObject, IDeviceDisplayTag
    {
        #region Fields

        /// <summary>
        /// The device is fixed at construction; every other field is display state set from
        /// outside.
        /// </summary>
        private readonly ICyvetiaDevice _Device;
        private string _Name;
        private string _Icon;
        private bool _IsUsed;
        private int _GroupAddress;
        private bool _IsSlave;

        #endregion

        public BaseDeviceDisplayTag(ICyvetiaDevice device)
        {
            _Device = device;
            // The default name is the address padded to two digits: address 5 gives "05" and
            // address 12 gives "12".
            _Name = string.Format("{0:D2}", device.Address);
        }

        #region IDeviceDisplayTag Members

        public ICyvetiaDevice Device
        {
            get { return _Device; }
        }

        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                SendPropertyChanged(() => Name);
            }
        }

        public string Icon
        {
            get { return _Icon; }
            set
            {
                _Icon = value;
                SendPropertyChanged(() => Icon);
            }
        }

        /// <summary>
        /// The device type, or the slave type for a slave channel.
        /// </summary>
        public string IconTooltip
        {
            get
            {
                if (IsSlave)
                {
                    return SlaveType;
                }
                // An extended device is named by casting its type code to SimpleWizardDeviceType;
                // any other device shows as ECG.
                return _Device.IsExtended ? DeviceType.GetDeviceTypeName((DeviceType.SimpleWizardDeviceType)_Device.DeviceType) : "ECG";
            }
        }

        /// <summary>
        /// A used device is in a group and cannot be dragged into another from the list.
        /// </summary>
        public bool IsUsed
        {
            get { return _IsUsed; }
            set
            {
                _IsUsed = value;
                SendPropertyChanged(() => IsUsed);
                // ColourCode is derived from IsUsed, so without this notice the colour shown would
                // not change.
                SendPropertyChanged(() => ColourCode);
            }
        }

        /// <summary>
        /// No picture stands for a target.
        /// </summary>
        public string TargetIcon
        {
            get { return null; }
        }

        public string TargetTooltip
        {
            // Group addresses start at 0 but are shown from 1, so GroupAddress 0 gives "Group G01"
            // and 15 gives "Group G16". An unused tag shows "Broadcast" whatever its GroupAddress
            // holds.
            get { return IsUsed ? string.Format("Group G{0:00}", GroupAddress + 1) : "Broadcast"; }
        }

        public int GroupAddress
        {
            get { return _GroupAddress; }
            set
            {
                _GroupAddress = value;
                SendPropertyChanged(() => GroupAddress);
                // TargetTooltip reads GroupAddress, so its text has to be refreshed here too.
                SendPropertyChanged(() => TargetTooltip);
            }
        }

        public bool IsSlave
        {
            get { return _IsSlave; }
            set
            {
                _IsSlave = value;
                SendPropertyChanged(() => IsSlave);
                // SlaveType reads IsSlave, so turning the flag on or off changes its text.
                SendPropertyChanged(() => SlaveType);
            }
        }

        /// <summary>
        /// Used devices are greyed out.
        /// </summary>
        public string ColourCode
        {
            get { return IsUsed ? "Gray" : "Black"; }
        }

        public string SlaveType
        {
            // This is empty for a tag that is not a slave. It is also empty for a slave whose type
            // has no short name.
            get { return IsSlave ? GetSlaveTypeShortName(_Device.SlaveType) : string.Empty; }
        }

        #endregion

        #region Slave type names

        /// <summary>
        /// Null for a slave type that was not read (None).
        /// </summary>
        public static string GetSlaveType(SwitchSlaveType slaveType)
        {
            switch (slaveType)
            {
                case SwitchSlaveType.Disabled:
                    return "Disabled Slave";
                case SwitchSlaveType.Single:
                    return "Single Rocker Slave";
                case SwitchSlaveType.Dual:
                    return "Dual Rocker Slave";
                case SwitchSlaveType.Rotary:
                    return "Rotary Slave";
                case SwitchSlaveType.AudioSpeaker:
                    return "Audio Speaker";
            }
            // Any value not listed above falls through to null.
            return null;
        }

        public static string GetSlaveTypeShortName(SwitchSlaveType slaveType)
        {
            switch (slaveType)
            {
                case SwitchSlaveType.Disabled:
                    return "Disabled";
                case SwitchSlaveType.Single:
                    return "Single";
                case SwitchSlaveType.Dual:
                    return "Dual";
                case SwitchSlaveType.Rotary:
                    return "Rotary";
                case SwitchSlaveType.AudioSpeaker:
                    return "Speaker";
            }
            // An unlisted value gives an empty string here, unlike GetSlaveType, so SlaveType and
            // a slave's IconTooltip never get null from this method.
            return string.Empty;
        }

        #endregion
    }
}
