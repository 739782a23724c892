/*
 * Declares a switch device with its profiles, user sequences, LED colour, override sequence and a
 * linked slave switch.
 */
using System.Collections.Generic;

namespace Lorsalix.App.IO.Common
{
    /// <summary>
    /// A switch control device.
    /// </summary>
    public interface ICyvetiaSwitch : ICyvetiaDevice
    {
        IList<ICyvetiaSwitchProfile> Profiles { get; }

        IList<ICyvetiaSequence> UserSequences { get; }

        /// <summary>
        /// Held as a short, the same type as each profile's LEDColor.
        /// </summary>
        short LEDColor { get; set; }

        int OverrideSequence { get; set; }

        ICyvetiaSwitch SwitchSlave { get; set; }
    }
}
