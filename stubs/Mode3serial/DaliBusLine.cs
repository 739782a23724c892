// Stand-in (Mode3serial, see PSmodethree.cs): one DALI line of the supply with the devices on it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Mode3serial
{
    /// <summary>
    /// A DALI line: its state (short circuit, traffic from other masters) and its control gear and
    /// control devices. Frames sent on it reach every device they address; the reply holds the
    /// status in byte 0 (1 no answer, 2 one answer, 3 collision) and the answer in byte 3 (3 on a
    /// collision).
    /// </summary>
    public class DaliBusLine
    {
        #region Fields

        private readonly object _Lock = new object();
        private Timer _Cycle;
        private bool _CycleOn;

        #endregion

        #region Constructor

        public DaliBusLine()
        {
            ControlGears = new List<ControlGear>();
            ControlDevices = new List<ControlDevice>();
            Monitored = true;
        }

        #endregion

        #region Properties

        public bool Shorted { get; set; }

        /// <summary>
        /// Frames per monitoring period sent by other masters on the line.
        /// </summary>
        public int Traffic { get; set; }

        public IList<ControlGear> ControlGears { get; private set; }
        public IList<ControlDevice> ControlDevices { get; private set; }
        internal bool Monitored { get; set; }
        internal byte AddressingStatus { get; set; }
        internal int AddressingCount { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Sends a forward frame to the control gear; special command 0xA3 loads every DTR.
        /// </summary>
        internal byte[] SendToGear(byte address, byte opcode)
        {
            lock (_Lock)
            {
                if (Shorted)
                    return Reply(new int?[0]);
                if (address >= 0xA0 && address < 0xFE)
                {
                    if (address == 0xA3)
                        foreach (ControlGear gear in ControlGears) gear.Dtr = opcode;
                    return Reply(new int?[0]);
                }
                return Reply(ControlGears.Where(g => g.IsAddressed(address)).Select(g => g.Receive(address, opcode)).ToList());
            }
        }

        /// <summary>
        /// Sends an enhanced frame to the control devices at address (255 or below 0: all).
        /// </summary>
        internal byte[] SendToDevices(int address, Func<ControlDevice, int?> frame)
        {
            lock (_Lock)
            {
                if (Shorted)
                    return Reply(new int?[0]);
                return Reply(ControlDevices.Where(d => address < 0 || address == 255 || d.Address == address).Select(frame).ToList());
            }
        }

        /// <summary>
        /// Gives the devices without a short address the lowest free ones, gear in the order of their
        /// random address, and sets the addressing status bits.
        /// </summary>
        internal void StartAddressing()
        {
            lock (_Lock)
            {
                if (Shorted)
                {
                    AddressingStatus = 0x08;
                    return;
                }
                int found = 0;
                bool failed = false;
                foreach (ControlGear gear in ControlGears.Where(g => g.ShortAddress == 255).OrderBy(g => g.RandomAddress).ToList())
                {
                    gear.ShortAddress = FreeAddress(ControlGears.Select(g => g.ShortAddress));
                    if (gear.ShortAddress == 255) failed = true; else found++;
                }
                foreach (ControlDevice device in ControlDevices.Where(d => d.Address == 255).ToList())
                {
                    device.Address = FreeAddress(ControlDevices.Select(d => d.Address));
                    if (device.Address == 255) failed = true; else found++;
                }
                AddressingCount += found;
                AddressingStatus = (byte)(failed ? 0x40 : found > 0 ? 0x04 : 0x02);
            }
        }

        /// <summary>
        /// Starts or stops switching all gear between maximum and off every second.
        /// </summary>
        internal void Cycle(bool run)
        {
            lock (_Lock)
            {
                if (_Cycle != null) _Cycle.Dispose();
                _Cycle = run ? new Timer(o => SendToGear(0xFF, (byte)((_CycleOn = !_CycleOn) ? 0x05 : 0x00)), null, 0, 1000) : null;
            }
        }

        internal static byte[] Reply(IList<int?> answers)
        {
            List<int> given = answers.Where(a => a.HasValue).Select(a => a.Value).ToList();
            byte[] reply = new byte[4];
            reply[0] = (byte)Math.Min(given.Count + 1, 3);
            reply[3] = (byte)(given.Count == 1 ? given[0] : given.Count > 1 ? 3 : 0);
            return reply;
        }

        private static byte FreeAddress(IEnumerable<byte> used)
        {
            for (byte address = 0; address < 64; address++)
                if (!used.Contains(address)) return address;
            return 255;
        }

        #endregion
    }
}
