using Lorsalix.App.Common;
using Lorsalix.App.IO.Common;

namespace Lorsalix.App.DALI.Logic
{
    /// <summary>
    /// Sends commands to the control gear of one DALI line.
    /// </summary>
    public interface IDeviceManager
    {
        /// <summary>
        /// The line every command goes to.
        /// </summary>
        DaliLine Line { get; set; }

        /// <summary>
        /// Makes the device visible to the user, the way identificationType says.
        /// </summary>
        void Identify(IDALIDevice device, DeviceIndentification identificationType, bool forceOnceOff = false, bool hideOthers = true);

        void EndIdentify();

        /// <summary>
        /// Gives the device at oldAddress the short address newAddress.
        /// </summary>
        bool MoveAddress(byte oldAddress, byte newAddress, bool ignoreSelfIfMultiMode);

        /// <summary>
        /// Sends a DALI command to one short address, or to all when the address is 255.
        /// </summary>
        void SendCommand(byte address, byte command);

        /// <summary>
        /// A short address no control gear on the line uses.
        /// </summary>
        byte GetECGNextFreeAddress(bool ignoreSelf = true);
    }
}
