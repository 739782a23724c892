/*
 * Drives DALI control gear on one line of a power supply through an IPowerSupplyCommM3 connection,
 * implementing IDeviceManager. Switching commands and address moves go straight to that
 * connection, tagged with the current Line. Identification is handed to a Mode3Helper that the
 * constructor builds on the same connection. Each call reads Line at the moment it runs, so Line
 * must be set before any command is sent.
 */
using System;
using System.Collections.Generic;
using Lorsalix.App.Common;
using Lorsalix.App.DALI.Logic;
using Lorsalix.App.IO.Common;
using System.Threading;
using Lorsalix.App.IO.Helper;

namespace SimpleWizard.Applications.Logic
{
    public class DeviceManagerM3 : IDeviceManager
    {
        /// <summary>
        /// The one connection used for every direct command; the constructor also hands it to
        /// _Mode3Helper.
        /// </summary>
        private readonly IPowerSupplyCommM3 _CommsM3;
        private readonly Mode3Helper _Mode3Helper;


        /// <summary>
        /// The helper receives the same comms object, so identification traffic and the direct
        /// calls below share one connection.
        /// </summary>
        public DeviceManagerM3(IPowerSupplyCommM3 comms)
        {
            _CommsM3 = comms;
            _Mode3Helper = new Mode3Helper(_CommsM3);
        }

        #region IDeviceManager Members

        /// <summary>
        /// Read on every command and converted to a byte for the comms calls; until it is set, it
        /// holds the default DaliLine value.
        /// </summary>
        public DaliLine Line
        {
            get;
            set;
        }

        public byte PhysicallySelectedAddress { get; protected set; }

        public int AddressesScanned { get; protected set; }

        public int TotalAddressesToScan { get; protected set; }

        public int DeviceAddressed { get; protected set; }

        public bool IsWaitingPhysicalIdentification { get; protected set; }

        public bool IsBusy { get; protected set; }

        public event DeviceScanCompleteHandler DeviceScanCompleted
        {
            add { throw new NotImplementedException(); }
            remove { }
        }

        public event DeviceScanErrorHandler DeviceScanError
        {
            add { throw new NotImplementedException(); }
            remove { }
        }

        public event DeviceRemovedHandler DeviceRemoved
        {
            add { throw new NotImplementedException(); }
            remove { }
        }

        public event DeviceSelectedHandler DeviceSelected
        {
            add { throw new NotImplementedException(); }
            remove { }
        }

        public bool FindNew(byte startAddress, bool enhanced, DeviceIndentification identificationMethod)
        {
            throw new NotImplementedException();
        }

        public void Identify(IDALIDevice device, DeviceIndentification identificationType, bool forceOnceOff = false, bool hideOthers = true)
        {
            var cyvetiaDevice = device as ICyvetiaDevice;

            // Devices not implementing ICyvetiaDevice are silently ignored.
            if (cyvetiaDevice != null) _Mode3Helper.Identify(cyvetiaDevice, identificationType, forceOnceOff, hideOthers);
        }

        /// <summary>
        /// Forwarded to the helper whether or not an Identify call came before it.
        /// </summary>
        public void EndIdentify()
        {
            _Mode3Helper.EndIdentify();
        }

        /// <summary>
        /// Only the non-extended case sends anything; the result is false whichever path is taken.
        /// </summary>
        public bool MoveAddress(byte oldAddress, byte newAddress, bool extended)
        {
            if (!extended)
            {
                _CommsM3.ECGMoveAddress((byte)Line, oldAddress, newAddress);

                // Blocks the calling thread for 100 ms after the move command, so the caller's
                // next bus command is issued no sooner than that.
                Thread.Sleep(100);
            }

            return false;
        }

        public bool RemoveShortAddress(byte address, bool enhanced, bool removeFromDatabase = true)
        {
            throw new NotImplementedException();
        }

        public bool Scan(bool enhanced, bool fastScan, bool scanVersionExtended = false, byte startAddress = 0, byte endAddress = 63)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Routes by address: the value DtiBroadcast.All goes to ECGSwitchBroadcast, which takes no
        /// address, and any other byte is sent to that single ballast through ECGSwitchBallast.
        /// </summary>
        public void SendCommand(byte address, byte command)
        {
            if (address == DtiBroadcast.All)
            {
                _CommsM3.ECGSwitchBroadcast((byte)Line, command);
            }
            else
            {
                _CommsM3.ECGSwitchBallast((byte)Line, address, command);
            }
        }

        public bool StartFindNew(byte startAddress, bool extended, DeviceIndentification identificationMethod)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Runs Identify at once on the calling thread, with forceOnceOff false and hideOthers
        /// true.
        /// </summary>
        public void StartIdentify(IDALIDevice device, DeviceIndentification identificationType)
        {
            Identify(device, identificationType);
        }

        public bool StartRemoveShortAddress(byte address, bool extended, bool removeFromDatabase = true)
        {
            throw new NotImplementedException();
        }

        public bool StartScan(bool extended, bool fastScan, bool scanVersionExtended = false, byte startAddress = 0, byte endAddress = 63)
        {
            throw new NotImplementedException();
        }

        public void StartSendCommand(byte address, byte command)
        {
            throw new NotImplementedException();
        }

        public void StartWaitPhysicalEnhancedIdentification(System.Collections.Generic.IList<DaliLine> linesToWaitFor)
        {
            throw new NotImplementedException();
        }

        public void Stop()
        {
            throw new NotImplementedException();
        }

        public void StopTestWiring()
        {
            throw new NotImplementedException();
        }

        public void StopWaitPhysicalEnhancedIdentification(bool success = false, string reason = "")
        {
            throw new NotImplementedException();
        }

        public bool SwapAddress(byte fromAddress, byte toAddress, bool extended)
        {
            throw new NotImplementedException();
        }

        public void TestWiring()
        {
            throw new NotImplementedException();
        }

        #endregion

        /// <summary>
        /// Asks the power supply for a free short address on the current Line; with startFromLast
        /// true, the default, the Down query is used, otherwise the Up query.
        /// </summary>
        public byte GetECGNextFreeAddress(bool startFromLast = true)
        {
            if(startFromLast)
            {
                return _CommsM3.ECGGetFreeAddressDown((byte)Line);
            }
            return _CommsM3.ECGGetFreeAddressUp((byte)Line);
          
        }
    }
}
