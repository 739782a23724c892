// Stand-in (Mode3serial, see PSmodethree.cs): the DALI power supply on a serial port, its mode and
// its two lines, read from Mode3serial.xml beside the assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Mode3serial
{
    /// <summary>
    /// A power supply as found on a serial port. The supplies are shared by every connection in the
    /// process, looked up by port name.
    /// </summary>
    public class DaliSupply
    {
        #region Fields

        private static readonly Dictionary<string, DaliSupply> _Supplies = new Dictionary<string, DaliSupply>(StringComparer.OrdinalIgnoreCase);
        private static readonly Random _Random = new Random();

        #endregion

        #region Constructor

        static DaliSupply()
        {
            Register(Load(Path.Combine(Path.GetDirectoryName(typeof(DaliSupply).Assembly.Location), "Mode3serial.xml")));
        }

        /// <summary>
        /// A supply in mode 3 with two empty lines.
        /// </summary>
        public DaliSupply(string portName)
        {
            PortName = portName;
            Mode = 3;
            Lines = new[] { new DaliBusLine(), new DaliBusLine() };
        }

        #endregion

        #region Properties

        public string PortName { get; private set; }
        public int Mode { get; set; }
        public byte VersionMajor { get; set; }
        public byte VersionMinor { get; set; }
        public DaliBusLine[] Lines { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Puts the supply on its port, in place of the one there.
        /// </summary>
        public static void Register(DaliSupply supply)
        {
            lock (_Supplies) _Supplies[supply.PortName] = supply;
        }

        internal static DaliSupply Find(string portName)
        {
            DaliSupply supply;
            lock (_Supplies) _Supplies.TryGetValue(portName ?? string.Empty, out supply);
            return supply;
        }

        /// <summary>
        /// Reads the device file; without one the supply is on COM1 in mode 1 with both lines empty.
        /// </summary>
        private static DaliSupply Load(string path)
        {
            XElement root = File.Exists(path) ? XDocument.Load(path).Root : new XElement("Mode3serial");
            DaliSupply supply = new DaliSupply((string)root.Attribute("port") ?? "COM1") { Mode = (int?)root.Attribute("mode") ?? 1 };
            byte[] version = Version(root);
            supply.VersionMajor = version[0];
            supply.VersionMinor = version[1];
            int index = 0;
            foreach (XElement element in root.Elements("Line").Take(2))
            {
                DaliBusLine line = supply.Lines[index++];
                line.Shorted = (bool?)element.Attribute("shorted") ?? false;
                line.Traffic = (int?)element.Attribute("traffic") ?? 0;
                foreach (XElement gear in element.Elements("ECG"))
                    line.ControlGears.Add(new ControlGear((byte)((int?)gear.Attribute("address") ?? 255),
                        (int?)gear.Attribute("random") ?? _Random.Next(0x1000000), (byte)((int?)gear.Attribute("type") ?? 6)));
                foreach (XElement ecd in element.Elements("ECD"))
                {
                    ControlDevice device = new ControlDevice((byte)(int)ecd.Attribute("type"), (byte)((int?)ecd.Attribute("address") ?? 255));
                    device.Gtin = (long?)ecd.Attribute("gtin") ?? 0;
                    version = Version(ecd);
                    device.SetVersion(version[0], version[1]);
                    line.ControlDevices.Add(device);
                }
            }
            return supply;
        }

        /// <summary>
        /// The version attribute, "major.minor", as two bytes.
        /// </summary>
        private static byte[] Version(XElement element)
        {
            return ((string)element.Attribute("version") ?? "0.0").Split('.').Select(byte.Parse).ToArray();
        }

        #endregion
    }
}
