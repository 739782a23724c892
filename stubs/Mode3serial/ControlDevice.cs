// Stand-in (Mode3serial, see PSmodethree.cs): one control device (switch, sensor) on the enhanced
// command blocks 221 (switch, general) and 222 (sensor).
using System.Collections.Generic;

namespace Mode3serial
{
    /// <summary>
    /// A control device: device type, short address, a register file per command block and memory
    /// bank 0 (GTIN at offset 3 to 8, firmware version at 9 and 10).
    /// </summary>
    public class ControlDevice
    {
        #region Fields

        private readonly Dictionary<long, byte> _Registers = new Dictionary<long, byte>();
        private readonly byte[] _Bank0 = new byte[16];
        private byte _ByteSelect;
        private byte _Bank;
        private byte _Offset;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a device; 255 as address means none.
        /// </summary>
        public ControlDevice(byte deviceType, byte address)
        {
            DeviceType = deviceType;
            Address = address;
        }

        #endregion

        #region Properties

        public byte DeviceType { get; private set; }
        public byte Address { get; set; }

        /// <summary>
        /// Set by a press on the device's button, cleared by a selection clear.
        /// </summary>
        public bool Selected { get; set; }

        /// <summary>
        /// Set by an identify command.
        /// </summary>
        public bool Identifying { get; private set; }

        /// <summary>
        /// The GTIN in memory bank 0, most significant byte first.
        /// </summary>
        public long Gtin
        {
            set
            {
                for (int i = 0; i < 6; i++) _Bank0[8 - i] = (byte)(value >> (8 * i));
            }
        }

        /// <summary>
        /// The firmware version in memory bank 0: major, then minor.
        /// </summary>
        public void SetVersion(byte major, byte minor)
        {
            _Bank0[9] = major;
            _Bank0[10] = minor;
        }

        #endregion

        #region Methods

        /// <summary>
        /// An enhanced set: a few commands act, every other one writes register cmd.
        /// </summary>
        internal void Set(byte cmd, byte block, int data)
        {
            if (block == 221)
            {
                switch (cmd)
                {
                    case 128:
                        if (data == 0xFF) Address = 255;
                        else if ((data & 1) == 1) Address = (byte)((data & 0xFF) >> 1);
                        return;
                    case 162: Identifying = true; return;
                    case 164: Selected = false; return;
                    case 0x9D: _Bank = (byte)data; return;
                    case 0x9E: _Offset = (byte)data; return;
                    case 0x29:
                        if (data == 0x52) _Registers.Clear();
                        return;
                }
            }
            else if (cmd == 199)
            {
                // Picks the byte of a 16-bit setting that the next access reaches.
                _ByteSelect = (byte)data;
                return;
            }
            _Registers[Key(cmd, block)] = (byte)data;
        }

        /// <summary>
        /// An enhanced query: 254 reads register data; returns null where the device does not answer.
        /// </summary>
        internal int? Query(byte cmd, byte block, int data)
        {
            if (cmd == 254)
            {
                byte value;
                _Registers.TryGetValue(Key((byte)data, block), out value);
                return value;
            }
            if (block != 221)
                return null;
            switch (cmd)
            {
                case 145: return 0xFF;
                case 153: return DeviceType;
                case 163: return Selected ? 0x80 | (Address << 1) | 1 : (int?)null;
                case 0xC5: return _Bank == 0 && _Offset < _Bank0.Length ? _Bank0[_Offset++] : (int?)null;
            }
            return null;
        }

        /// <summary>
        /// Register 0x24 is indexed by profile slot 0x22 and index 0x23; in block 222 the byte
        /// select picks the high byte once.
        /// </summary>
        private long Key(byte register, byte block)
        {
            long key = (block << 8) | register;
            if (block == 221 && register == 0x24)
            {
                byte slot, index;
                _Registers.TryGetValue(Key(0x22, 221), out slot);
                _Registers.TryGetValue(Key(0x23, 221), out index);
                key |= ((long)slot << 16) | ((long)index << 24);
            }
            else if (block == 222)
            {
                key |= (long)_ByteSelect << 32;
                _ByteSelect = 0;
            }
            return key;
        }

        #endregion
    }
}
