using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;

namespace SimpleWizard.Applications.Common
{
    public static class SerialPortHelper
    {
        /// <summary>
        /// Names of the serial ports of this computer, in the order the system gives them.
        /// </summary>
        public static IList<string> GetAvailablePorts()
        {
            return SerialPort.GetPortNames().ToList();
        }
    }
}
