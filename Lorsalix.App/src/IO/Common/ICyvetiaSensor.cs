/*
 * Declares a sensor device with its profiles, a lux-following value and a linked switch device.
 */
using System.Collections.Generic;

namespace Lorsalix.App.IO.Common
{
    /// <summary>
    /// A sensor control device.
    /// </summary>
    public interface ICyvetiaSensor : ICyvetiaDevice
    {
        IList<ICyvetiaSensorProfile> Profiles { get; }

        int LuxFollowing { get; set; }

        ICyvetiaSwitch SwitchDevice { get; set; }
    }
}
