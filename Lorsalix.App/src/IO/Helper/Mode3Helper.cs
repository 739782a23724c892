using System;
using System.Linq;
using Lorsalix.App.IO.Common;
using Lorsalix.App.Common;
using NLog;
using Lorsalix.App.IO.Control;

namespace Lorsalix.App.IO.Helper
{
    /// <summary>
    /// Drives the identify flashing of one device at a time through the power supply link.
    /// </summary>
    public class Mode3Helper
    {
        private readonly IPowerSupplyCommM3 _CommM3;
        private readonly RepetitiveTask _FlashIdentificationTask;
        private ICyvetiaDevice _IdentifiedDevice;
        private bool _FlashIsOn;

        /// <summary>
        /// Initializes a new instance of the <see cref="Mode3Helper"/> class.
        /// </summary>
        /// <param name="commM3">The comm M3.</param>
        /// <exception cref="System.ArgumentNullException">commM3</exception>
        public Mode3Helper(IPowerSupplyCommM3 commM3)
        {
            if (commM3 == null)
                throw new ArgumentNullException("commM3");
            this._CommM3 = commM3;

            // Calls the flash step every 1000 units; each call flips the lamp, so one on-off cycle
            // takes two calls.
            _FlashIdentificationTask = new RepetitiveTask(DoFlashIdentification, 1000);

        }

        /// <summary>
        /// Identifies the specified device.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="identificationType">Type of the identification.</param>
        public void Identify(ICyvetiaDevice device, DeviceIndentification identificationType, bool forceOnceOff = false, bool hideOthers = true)
        {
            // Any failure while identifying is swallowed, so the caller gets no error and the
            // flashing may simply not start.
            try
            {
                // Stored before the type check, so even with None the device becomes the target of
                // a flash task that is already running.
                _IdentifiedDevice = device;

                if (identificationType != DeviceIndentification.None)
                {
                    if (device.IsExtended)
                    {
                        DoIdentifyEnhanced(device, identificationType);
                    }
                    else
                    {
                        DoIdentify(device, identificationType, forceOnceOff, hideOthers);
                    }

                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Ends the identify.
        /// </summary>
        public void EndIdentify()
        {
            this._IdentifiedDevice = null;
            _FlashIdentificationTask.Stop();
        }

        /// <summary>
        /// Identifies the enhanced device.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="identificationType">Type of the identification.</param>
        private void DoIdentifyEnhanced(ICyvetiaDevice device, DeviceIndentification identificationType)
        {
        }

        /// <summary>
        /// Identifies the specified device.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="identificationType">Type of the identification.</param>
        private void DoIdentify(ICyvetiaDevice device, DeviceIndentification identificationType, bool forceOnceOff = false, bool hideOthers = true)
        {
            // Switching the whole line off first makes the chosen lamp stand out.
            if(hideOthers)
                _CommM3.ECGSwitchBroadcast((byte)device.Line, Actions.CMD_OFF);

            // Flashing starts from off, so the first step sends RECALL_MAX; forceOnceOff instead
            // gives one steady on.
            if (!forceOnceOff && identificationType == DeviceIndentification.FlashOff)
            {
                this._FlashIsOn = false; //OFF           

                _FlashIdentificationTask.Start(true);
            }
            else
            {
                // A flash left running by an earlier identify would flash this device instead.
                _FlashIdentificationTask.Stop();

                // Reads _IdentifiedDevice, which Identify has just set to this same device.
                _CommM3.ECGSwitchBallast((byte)_IdentifiedDevice.Line, (byte)_IdentifiedDevice.Address, Actions.CMD_RECALL_MAX);
            }
        }

        /// <summary>
        /// Does the flash identification.
        /// </summary>
        private void DoFlashIdentification()
        {
            // EndIdentify clears the device before it stops the task, so a step that is already
            // due sends nothing. The device is read once, since EndIdentify may run on another
            // thread.
            var device = this._IdentifiedDevice;
            if (device != null)
            {
                byte value = _FlashIsOn ? Actions.CMD_OFF : Actions.CMD_RECALL_MAX; //either ON or OFF
                _FlashIsOn = !_FlashIsOn;

                _CommM3.ECGSwitchBallast((byte)device.Line, (byte)device.Address, value);

            }
        }

        /// <summary>
        /// Creates the new.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="selectedLine">The selected line.</param>
        /// <param name="deviceType">Type of the device.</param>
        /// <returns></returns>
        public static ICyvetiaDevice CreateNew(byte address, byte selectedLine, byte deviceType)
        {
            // Returns null when there is no composer or when the type code is neither 181 nor 183;
            // callers have to check for that.
            ICyvetiaDevice retDevice = null;
            if (ObjectComposer.DefaultInstance != null)
            {
                switch (deviceType)
                {
                    case 181:
                        retDevice = ObjectComposer.DefaultInstance.Get<ICyvetiaSwitch>();
                        break;
                    case 183:
                        retDevice = ObjectComposer.DefaultInstance.Get<ICyvetiaSensor>();
                        break;
                    default:
                        break;
                }
            }

            if (retDevice != null)
            {
                // The setters take short while these arguments are bytes, so the values are
                // widened here.
                retDevice.Address = address;
                retDevice.DeviceType = deviceType;
                retDevice.Line = selectedLine;
            }
            return retDevice;
        }

        /// <summary>
        /// Gets the addressing result by checking bit flag message.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <returns></returns>
        public static string GetAddressingResult(byte status)
        {
            string result;
            // Only one set bit is recognized; a status with two flags, such as 0x06, falls into
            // "Not addressing".
            switch (status)
            {
                case 0x01:
                    result = "Addressing is in progress";
                    break;
                case 0x02:
                    result = "Addressing has completed, no new devices found";
                    break;
                case 0x04:
                    result = "Addressing has completed, new devices found";
                    break;
                case 0x08:
                    result = "Addressing has terminated early";
                    break;
                case 0x10:
                    result = "Addressing has timed out after 15 minutes";
                    break;
                case 0x20:
                    result = "Addressing has completed, possible overloaded bus";
                    break;
                case 0x40:
                    result = "Addressing has failed consecutive times to address a device";
                    break;
                default:
                    result = "Not addressing";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Extracts the target from the encoded target.
        /// </summary>
        /// <param name="encodedTarget">The encoded target.</param>
        /// <param name="isBroadcast">if set to <c>true</c> [is broadcast].</param>
        /// <param name="isGrouped">if set to <c>true</c> [is grouped].</param>
        /// <param name="isDirect">if set to <c>true</c> [is direct].</param>
        /// <param name="groupId">The group id.</param>
        public static void ExtractTarget(byte encodedTarget, out bool isBroadcast, out bool isGrouped, out bool isDirect, out byte groupId)
        {
            // Bit 0 clear means a direct target; for example 0x84 is direct and 0x85 is not.
            isDirect = (encodedTarget & 0x01) <= 0;
            // Bit 7 marks a group except for 0xFE and 0xFF, which are broadcast.
            isGrouped = (encodedTarget & 0x80) > 0 && encodedTarget < 0xFE;
            isBroadcast = (encodedTarget >= 0xFE);
            if (!isBroadcast)
            {
                // The group number sits in bits 1 to 4: 0x84 gives (0x04) / 2 = group 2. 0xFF
                // stands for "no group".
                groupId = (byte)(isGrouped ? (encodedTarget & 0x7F) / 2 : 0xFF);
            }
            else
            {
                groupId = 0xFF;
            }
        }
    }
}
