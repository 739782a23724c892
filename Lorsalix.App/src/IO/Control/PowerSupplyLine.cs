using Lorsalix.App.IO.Common;
using Lorsalix.App.IO.Cyvetia;

namespace Lorsalix.App.IO.Control
{
    /// <summary>
    /// One DALI line of the power supply.
    /// </summary>
    public class PowerSupplyLine : IPowerSupplyLine
    {
        private readonly ICyvetiaDevices _Devices = new CyvetiaDevices();

        public ICyvetiaDevices Devices
        {
            get { return _Devices; }
        }

        public bool LineEmpty { get; set; }

        public bool ShortCircuit { get; set; }

        public bool Traffic { get; set; }

        /// <summary>
        /// A line passes when it is not shorted, not empty and free of foreign traffic.
        /// </summary>
        public bool LinePassed
        {
            get { return !ShortCircuit && !LineEmpty && !Traffic; }
        }
    }
}
