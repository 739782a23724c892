// Stand-in (Mode3serial, see PSmodethree.cs): one DALI control gear with the variables of IEC 62386-102.
namespace Mode3serial
{
    /// <summary>
    /// A DALI control gear (ballast, LED driver) on a line of the stand-in supply. It carries out the
    /// commands and answers the queries of IEC 62386-102 that reach it.
    /// </summary>
    public class ControlGear
    {
        #region Fields

        /// <summary>
        /// The lowest level the gear can give.
        /// </summary>
        public const byte PhysicalMinimum = 1;

        private readonly byte[] _Scenes = new byte[16];

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a gear in its reset state; 255 as short address means none.
        /// </summary>
        public ControlGear(byte shortAddress, int randomAddress, byte deviceType)
        {
            Reset();
            ShortAddress = shortAddress;
            RandomAddress = randomAddress;
            DeviceType = deviceType;
        }

        #endregion

        #region Properties

        public byte ShortAddress { get; set; }
        public int RandomAddress { get; set; }
        public byte DeviceType { get; private set; }
        public int Groups { get; private set; }
        public byte ActualLevel { get; private set; }
        public byte MaxLevel { get; private set; }
        public byte MinLevel { get; private set; }
        public byte PowerOnLevel { get; private set; }
        public byte SystemFailureLevel { get; private set; }
        public byte FadeTime { get; private set; }
        public byte FadeRate { get; private set; }
        public byte Dtr { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Whether a frame with this address byte reaches the gear: broadcast, its short address or
        /// one of its groups.
        /// </summary>
        internal bool IsAddressed(byte address)
        {
            if (address >= 0xFE)
                return true;
            if ((address & 0x80) == 0)
                return ShortAddress != 255 && (address >> 1) == ShortAddress;
            return (address & 0xE0) == 0x80 && (Groups & (1 << ((address >> 1) & 0x0F))) != 0;
        }

        /// <summary>
        /// Carries out a direct level (address bit 0 clear) or a command; returns the answer to a
        /// query, or null.
        /// </summary>
        internal int? Receive(byte address, byte opcode)
        {
            if ((address & 1) == 0)
            {
                if (opcode != 255)
                    ActualLevel = opcode == 0 ? (byte)0 : Limit(opcode, MinLevel, MaxLevel);
                return null;
            }
            int index = opcode & 0x0F;
            switch (opcode & 0xF0)
            {
                case 0x10:
                    if (_Scenes[index] != 255) ActualLevel = _Scenes[index];
                    return null;
                case 0x40: _Scenes[index] = Dtr; return null;
                case 0x50: _Scenes[index] = 255; return null;
                case 0x60: Groups |= 1 << index; return null;
                case 0x70: Groups &= ~(1 << index); return null;
                case 0xB0: return _Scenes[index];
            }
            switch (opcode)
            {
                case 0x00: ActualLevel = 0; break;
                case 0x05: ActualLevel = MaxLevel; break;
                case 0x06: ActualLevel = MinLevel; break;
                case 0x20: Reset(); break;
                case 0x21: Dtr = ActualLevel; break;
                case 0x2A: MaxLevel = Limit(Dtr, MinLevel, 254); break;
                case 0x2B: MinLevel = Limit(Dtr, PhysicalMinimum, MaxLevel); break;
                case 0x2C: SystemFailureLevel = Dtr; break;
                case 0x2D: PowerOnLevel = Dtr; break;
                case 0x2E: FadeTime = Limit(Dtr, 0, 15); break;
                case 0x2F: FadeRate = Limit(Dtr, 1, 15); break;
                case 0x80:
                    if (Dtr == 255) ShortAddress = 255;
                    else if ((Dtr & 0x81) == 0x01) ShortAddress = (byte)(Dtr >> 1);
                    break;
                case 0x91: return 0xFF;
                case 0x98: return Dtr;
                case 0x99: return DeviceType;
                case 0x9A: return PhysicalMinimum;
                case 0xA0: return ActualLevel;
                case 0xA1: return MaxLevel;
                case 0xA2: return MinLevel;
                case 0xA3: return PowerOnLevel;
                case 0xA4: return SystemFailureLevel;
                case 0xA5: return (FadeTime << 4) | FadeRate;
                case 0xC0: return Groups & 0xFF;
                case 0xC1: return Groups >> 8;
                case 0xC2: return (RandomAddress >> 16) & 0xFF;
                case 0xC3: return (RandomAddress >> 8) & 0xFF;
                case 0xC4: return RandomAddress & 0xFF;
            }
            return null;
        }

        /// <summary>
        /// The reset values of IEC 62386-102; the short address stays.
        /// </summary>
        private void Reset()
        {
            ActualLevel = PowerOnLevel = SystemFailureLevel = MaxLevel = 254;
            MinLevel = PhysicalMinimum;
            FadeTime = 0;
            FadeRate = 7;
            Groups = 0;
            RandomAddress = 0xFFFFFF;
            for (int i = 0; i < _Scenes.Length; i++) _Scenes[i] = 255;
        }

        private static byte Limit(byte value, byte low, byte high)
        {
            return value < low ? low : value > high ? high : value;
        }

        #endregion
    }
}
