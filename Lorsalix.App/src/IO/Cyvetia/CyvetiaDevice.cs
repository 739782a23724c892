using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Text;
using System.Xml.Serialization;
using Lorsalix.App.Common;
using Lorsalix.App.IO.Common;

namespace Lorsalix.App.IO.Cyvetia
{
    [Export(typeof(ICyvetiaDevice))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CyvetiaDevice : BasePropertyAwareObject, ICyvetiaDevice, IDALIDevice
    {
        protected bool _IsExtended;
        protected IList<int> _Groups;
        protected short _Address;
        protected short _Line;
        protected int _DeviceType;
        protected int _FirmwareRevision;
        protected long? _Gtin;
        protected bool _IsMaster;
        protected SwitchSlaveType _SlaveType;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is extended.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is extended; otherwise, <c>false</c>.
        /// </value>
        public bool IsExtended
        {
            get => _IsExtended;
            set 
            { 
                if (_IsExtended != value)
                {
                    _IsExtended = value;
                    SendPropertyChanged(() => IsExtended);
                }
            }
        }

        /// <summary>
        /// Gets or sets the groups.
        /// </summary>
        /// <value>
        /// The groups.
        /// </value>
        public IList<int> Groups
        {
            get => _Groups;
            protected set
            {
                if (_Groups != value)
                {
                    _Groups = value;
                    SendPropertyChanged(() => Groups);
                }
            }
        }

        /// <summary>
        /// Gets or sets the device address.
        /// </summary>
        /// <value>
        /// The address.
        /// </value>
        public short Address
        {
            get => _Address;
            set
            {
                if (_Address != value)
                {
                    _Address = value;
                    SendPropertyChanged(() => Address);
                }
            }
        }

        /// <summary>
        /// Gets or sets the line, whether control line 1, control line 2, or both.
        /// </summary>
        /// <value>
        /// The line.
        /// </value>
        public short Line
        {
            get => _Line;
            set
            {
                if (_Line != value)
                {
                    _Line = value;
                    SendPropertyChanged(() => Line);
                }
            }
        }

        /// <summary>
        /// Gets or sets the type of the device.
        /// </summary>
        /// <value>
        /// The type of the device.
        /// </value>
        public int DeviceType
        {
            get => _DeviceType;
            set
            {
                if (_DeviceType != value)
                {
                    _DeviceType = value;
                    SendPropertyChanged(() => DeviceType);
                }
            }
        }

        /// <summary>
        /// Gets or sets the firmware revision.
        /// </summary>
        /// <value>
        /// The firmware revision.
        /// </value>
        public int FirmwareRevision
        {
            get { return _FirmwareRevision; }
            set
            {
                if (_FirmwareRevision != value)
                {
                    _FirmwareRevision = value;
                    SendPropertyChanged(() => FirmwareRevision);
                }
            }
        }

        /// <summary>
        /// Gets or sets Global Trade Item Number, or EAN/UPC GTIN-12 barcode number.
        /// </summary>
        /// <value>
        /// The GTIN.
        /// </value>
        public long? Gtin
        {
            get => _Gtin;
            set 
            {
                // Compares value and presence separately, so null and 0 count as different and
                // each change is reported.
                if (_Gtin.GetValueOrDefault() != value.GetValueOrDefault() || _Gtin.HasValue != value.HasValue)
                {
                    _Gtin = value;
                    SendPropertyChanged(() => Gtin);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is master.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is master; otherwise, <c>false</c>.
        /// </value>
        public bool IsMaster
        {
            get => _IsMaster;
            set
            {
                if (_IsMaster != value)
                {
                    _IsMaster = value;
                    SendPropertyChanged(() => IsMaster);
                }
            }
        }

        /// <summary>
        /// Gets or sets the type of the slave, wether stateful, stateless, or non-empty.
        /// Sequence is LINKS/RECHTS
        /// </summary>
        /// <value>
        /// The type of the slave.
        /// </value>
        public SwitchSlaveType SlaveType
        {
            get => _SlaveType;
            set 
            {
                if (_SlaveType != value)
                {
                    _SlaveType = value;
                    SendPropertyChanged(() => SlaveType);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyvetiaDevice"/> class.
        /// </summary>
        public CyvetiaDevice()
        {
            _Groups = new List<int>();
        }


        /// <summary>
        /// Decodes the group.
        /// </summary>
        /// <param name="encodedGroups">The encoded groups.</param>
        public void DecodeGroup(int encodedGroups)
        {
            // BitConverter follows the machine's byte order; on little-endian hardware bit 0 of
            // the int is group 0.
            byte[] bytes = BitConverter.GetBytes(encodedGroups);
            BitArray bits = new BitArray(bytes);

            // The list is cleared in place, so holders of the list see the new groups but no
            // Groups change event is raised.
            this.Groups.Clear();
            // Only the low 16 bits are read; anything above group 15 in the int is ignored.
            for (byte i = 0; i < 16; ++i)
            {
                if (bits[i])
                    this.Groups.Add(i);
            }
        }

        /// <summary>
        /// Determines whether the DALI device support dimmer.
        /// </summary>
        /// <returns></returns>
        public virtual bool IsDC0402()
        {
            return false;
        }
    }
}
