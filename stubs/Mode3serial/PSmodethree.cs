// Stand-in for the Mode3serial library: the DALI power supply in mode 3 on a serial port and the two
// DALI lines behind it, held in memory (DaliSupply, DaliBusLine, ControlGear, ControlDevice). Its
// devices come from Mode3serial.xml beside the assembly (see README); tests add them with
// AddControlGear and AddControlDevice.
using System.ComponentModel.Composition;
using Lorsalix.App.IO.Common;

namespace Mode3serial
{
    /// <summary>
    /// A connection to the power supply on a serial port. Control gear are reached by DALI frames,
    /// control devices by enhanced frames on command blocks 221 and 222; the switch and sensor
    /// settings are registers of those blocks.
    /// </summary>
    [Export(typeof(IPowerSupplyCommM3))]
    public class PSmodethree : IPowerSupplyCommM3
    {
        #region Fields

        private DaliSupply _Supply;
        private bool _IsOpen;

        #endregion

        #region Constructors

        public PSmodethree() { }

        /// <summary>
        /// Puts a new supply in mode 3 with two empty lines on the port and opens it.
        /// </summary>
        public PSmodethree(string portName)
        {
            DaliSupply.Register(new DaliSupply(portName));
            OpenMode3(portName);
        }

        #endregion

        #region Devices

        public ControlGear AddControlGear(byte line, byte shortAddress, int randomAddress, byte deviceType = 6)
        {
            ControlGear gear = new ControlGear(shortAddress, randomAddress, deviceType);
            _Supply.Lines[line].ControlGears.Add(gear);
            return gear;
        }

        public ControlDevice AddControlDevice(byte line, byte deviceType, byte address)
        {
            ControlDevice device = new ControlDevice(deviceType, address);
            _Supply.Lines[line].ControlDevices.Add(device);
            return device;
        }

        /// <summary>
        /// The supply this connection was last opened on.
        /// </summary>
        public DaliSupply Supply { get { return _Supply; } }

        #endregion

        #region Port and mode

        public bool IsMode1PS(string portName) { return IsMode(portName, 1); }
        public bool IsMode2Ps(string portName) { return IsMode(portName, 2); }
        public bool IsMode3PS(string portName) { return IsMode(portName, 3); }
        public void SwitchMode1to3(string portName) { SwitchMode(portName, 1); }
        public void SwitchMode2To3(string portName) { SwitchMode(portName, 2); }

        /// <summary>
        /// Puts the open supply back into mode 1 and closes the port.
        /// </summary>
        public void SwitchMode3To1()
        {
            if (_IsOpen)
            {
                _Supply.Mode = 1;
                Close();
            }
        }

        public bool OpenMode3(string portName)
        {
            if (!IsMode3PS(portName))
                return false;
            _Supply = DaliSupply.Find(portName);
            _IsOpen = true;
            return true;
        }

        public void Close() { _IsOpen = false; }

        private bool IsMode(string portName, int mode)
        {
            DaliSupply supply = DaliSupply.Find(portName);
            return supply != null && supply.Mode == mode;
        }

        private void SwitchMode(string portName, int mode)
        {
            if (IsMode(portName, mode))
                DaliSupply.Find(portName).Mode = 3;
        }

        #endregion

        #region Frames

        /// <summary>
        /// numbits 5 queries the supply itself (add 0x14: major version, 0x15: minor version);
        /// otherwise extData is the address byte and add the opcode of a DALI frame on daliLine.
        /// Returns false when the port is closed or the line shorted.
        /// </summary>
        public bool DaliSendM3(byte daliLine, byte numbits, byte line, byte extData, byte add, bool setlink, bool wantback, out byte[] result)
        {
            DaliBusLine bus = Bus(daliLine);
            if (numbits == 5)
            {
                result = DaliBusLine.Reply(new int?[] { !_IsOpen ? null : add == 0x14 ? _Supply.VersionMajor : add == 0x15 ? _Supply.VersionMinor : (int?)null });
                return _IsOpen;
            }
            result = bus == null ? DaliBusLine.Reply(new int?[0]) : bus.SendToGear(extData, add);
            return bus != null && !bus.Shorted;
        }

        public byte MakeDALIShortAddress(byte address, int mode) { return (byte)(address == 255 ? 0xFE | mode : ((address & 0x3F) << 1) | mode); }

        public void enhancedSet(byte line, byte cmd, int address, byte block, int data, bool flag)
        {
            DaliBusLine bus = Bus(line);
            if (bus != null)
                bus.SendToDevices(address, d => { d.Set(cmd, block, data); return null; });
        }

        /// <summary>
        /// Returns true when a control device answered; the answer is in reply[3].
        /// </summary>
        public bool enhancedQuery(byte line, byte cmd, int address, byte block, int data, out byte[] reply)
        {
            DaliBusLine bus = Bus(line);
            reply = bus == null ? DaliBusLine.Reply(new int?[0]) : bus.SendToDevices(address, d => d.Query(cmd, block, data));
            return reply[0] != 1;
        }

        /// <summary>
        /// Loads the DTR of every control gear on the line with value.
        /// </summary>
        public bool WriteDtrAll(byte line, int unused1, byte value, int unused2)
        {
            byte[] reply;
            return DaliSendM3(line, 3, 0, 0xA3, value, true, false, out reply);
        }

        private DaliBusLine Bus(int line) { return _IsOpen && line >= 0 && line < 2 ? _Supply.Lines[line] : null; }

        private void SendCommand(byte line, byte address, int opcode)
        {
            byte[] reply;
            DaliSendM3(line, 3, 0, MakeDALIShortAddress(address, 1), (byte)opcode, true, false, out reply);
        }

        private bool QueryGear(byte line, byte address, byte opcode, out byte[] reply) { return DaliSendM3(line, 3, 0, MakeDALIShortAddress(address, 1), opcode, false, true, out reply) && reply[0] != 1; }

        private byte Read(byte line, byte address, byte block, int register)
        {
            byte[] reply;
            return enhancedQuery(line, 254, address, block, register, out reply) ? reply[3] : (byte)0;
        }

        private void Write(byte line, byte address, byte block, int register, byte value) { enhancedSet(line, (byte)register, address, block, value, false); }

        #endregion

        #region Line state

        public bool IsLineEmpty(int line) { DaliBusLine bus = Bus(line); return bus == null || bus.Shorted || bus.ControlGears.Count + bus.ControlDevices.Count == 0; }
        public bool IsLineShorted(int line) { return Bus(line) != null && Bus(line).Shorted; }
        public int MonitorLine(int line) { DaliBusLine bus = Bus(line); return bus != null && bus.Monitored && !bus.Shorted ? bus.Traffic : 0; }
        public void SelectMonitorFunctionForLine(bool on, byte line) { if (Bus(line) != null) Bus(line).Monitored = on; }

        /// <summary>
        /// Switches all gear on the line between maximum and off until Halt.
        /// </summary>
        public void BroadCastCycle(int line) { Bus(line)?.Cycle(true); }
        public void Halt(int line) { Bus(line)?.Cycle(false); }

        #endregion

        #region Addressing

        public void ClearECG(byte line)
        {
            WriteDtrAll(line, -2, 0xFF, -2);
            SendCommand(line, 255, 0x80);
        }

        public void ClearECD(byte line) { enhancedSet(line, 128, 255, 221, 0xFF, true); }
        public void ClearAddressingCounts(byte line) { if (Bus(line) != null) Bus(line).AddressingCount = 0; }
        public void StartAddressing(byte line) { Bus(line)?.StartAddressing(); }
        public byte GetAddressingStatus(byte line) { return Bus(line)?.AddressingStatus ?? 0; }
        public int GetAddressingCount(int line) { return Bus(line)?.AddressingCount ?? 0; }
        public bool QueryECDAddress(byte line, byte address) { byte[] reply; return QueryEcdAddressReturnResult(line, address, out reply); }

        /// <summary>
        /// reply[3] is 3 when several control devices answered.
        /// </summary>
        public bool QueryEcdAddressReturnResult(byte line, byte address, out byte[] reply) { return enhancedQuery(line, 145, address, 221, -2, out reply); }

        public bool QueryECGAddress(byte line, byte address) { byte[] reply; return QueryEcgAddressReturnResult(line, address, out reply); }

        /// <summary>
        /// reply[3] is 3 when several control gear answered.
        /// </summary>
        public bool QueryEcgAddressReturnResult(byte line, byte address, out byte[] reply) { return QueryGear(line, address, 0x91, out reply); }
        public bool QueryEcgRandomAddressHighReturnResult(byte line, byte address, out byte[] reply) { return QueryGear(line, address, 0xC2, out reply); }

        public byte QueryEnhancedDeviceType(byte line, byte address)
        {
            byte[] reply;
            return enhancedQuery(line, 153, address, 221, -2, out reply) ? reply[3] : (byte)0;
        }

        public int QueryECGGroups(byte line, byte address)
        {
            byte[] low, high;
            return QueryGear(line, address, 0xC0, out low) && QueryGear(line, address, 0xC1, out high) ? low[3] | (high[3] << 8) : 0;
        }

        public void FactoryReset(byte line, byte address) { enhancedSet(line, 0x29, address, 221, 0x52, true); }

        #endregion

        #region Control gear

        public void ECGAddToGroup(byte line, byte address, byte group) { SendCommand(line, address, 0x60 + group); }
        public void ECGRemoveFromGroup(byte line, byte address, byte group) { SendCommand(line, address, 0x70 + group); }

        public void ECGMoveAddress(byte line, byte oldAddress, byte newAddress)
        {
            WriteDtrAll(line, -2, (byte)((newAddress << 1) | 1), -2);
            SendCommand(line, oldAddress, 0x80);
        }

        /// <summary>
        /// The highest short address no gear answers; 255 when all are taken.
        /// </summary>
        public byte ECGGetFreeAddressDown(byte line)
        {
            for (int address = 63; address >= 0; address--)
                if (!QueryECGAddress(line, (byte)address)) return (byte)address;
            return 255;
        }

        /// <summary>
        /// The lowest short address no gear answers; 255 when all are taken.
        /// </summary>
        public byte ECGGetFreeAddressUp(byte line)
        {
            for (byte address = 0; address < 64; address++)
                if (!QueryECGAddress(line, address)) return address;
            return 255;
        }

        public void ECGSwitchBroadcast(byte line, byte command) { SendCommand(line, 255, command); }
        public void ECGSwitchBallast(byte line, byte address, byte command) { SendCommand(line, address, command); }

        #endregion

        #region Switch (the registers TelveLix.Comms reaches for profile 0 and user sequence 0)

        public void SwitchSelectSet(byte line, byte address, byte switchNo) { Write(line, address, 221, 198, switchNo); }
        public byte SwitchFunctionRead(byte line, byte address) { return Read(line, address, 221, 200); }
        public void SwitchFunctionWrite(byte line, byte address, byte value) { Write(line, address, 221, 200, value); }

        /// <summary>
        /// index is four times the switch number.
        /// </summary>
        public byte SwitchActionRead(byte line, byte address, byte index) { return Read(line, address, 221, 204 + index); }
        public void SwitchActionWrite(byte line, byte address, byte index, byte value) { Write(line, address, 221, 204 + index, value); }
        public byte SwitchOverrideSequenceRead(byte line, byte address) { return Read(line, address, 221, 141); }
        public void SwitchOverrideSequenceWrite(byte line, byte address, byte value) { Write(line, address, 221, 141, value); }

        public void UserSequenceRead(byte line, byte address, out byte action1, out byte delay1, out byte action2, out byte delay2, out byte action3)
        {
            action1 = Read(line, address, 221, 166);
            delay1 = Read(line, address, 221, 167);
            action2 = Read(line, address, 221, 168);
            delay2 = Read(line, address, 221, 169);
            action3 = Read(line, address, 221, 170);
        }

        public void UserSequenceWrite(byte line, byte address, byte action1, byte delay1, byte action2, byte delay2, byte action3)
        {
            Write(line, address, 221, 166, action1);
            Write(line, address, 221, 167, delay1);
            Write(line, address, 221, 168, action2);
            Write(line, address, 221, 169, delay2);
            Write(line, address, 221, 170, action3);
        }

        #endregion

        #region Sensor

        public byte SensorModeRead(byte line, byte address) { return Read(line, address, 222, 232); }
        public void SensorModeWrite(byte line, byte address, byte value) { Write(line, address, 222, 232, value); }
        public byte SensorMotionTurnOnRead(byte line, byte address) { return Read(line, address, 222, 182); }
        public void SensorMotionTurnOnWrite(byte line, byte address, byte value) { Write(line, address, 222, 182, value); }
        public byte SensorTargetsRead(byte line, byte address) { return Read(line, address, 221, 228); }

        /// <summary>
        /// The four targets sit four registers apart from 228 + profile.
        /// </summary>
        public void SensorTargetsWrite(byte line, byte address, byte profile, bool extended, byte target1, byte target2, byte target3, byte target4)
        {
            Write(line, address, 221, 228 + profile, target1);
            Write(line, address, 221, 232 + profile, target2);
            Write(line, address, 221, 236 + profile, target3);
            Write(line, address, 221, 240 + profile, target4);
        }

        public byte SensorIdleOffRead(byte line, byte address) { return Read(line, address, 222, 220); }
        public void SensorIdleOffWrite(byte line, byte address, byte value) { Write(line, address, 222, 220, value); }
        public byte SensorReceivedOffRead(byte line, byte address) { return Read(line, address, 222, 236); }
        public void SensorReceivedOffWrite(byte line, byte address, byte value) { Write(line, address, 222, 236, value); }
        public byte SensorReceivedOnRead(byte line, byte address) { return Read(line, address, 222, 240); }
        public void SensorReceivedOnWrite(byte line, byte address, byte value) { Write(line, address, 222, 240, value); }
        public byte SensorPIRSensitivityRead(byte line, byte address) { return Read(line, address, 222, 195); }
        public void SensorPIRSensitivityWrite(byte line, byte address, byte value) { Write(line, address, 222, 195, value); }

        /// <summary>
        /// The PE target of profile 0 at register 200: low byte, then high byte after byte select 1,
        /// scaled by 1000 lux over 65535 steps as TelveLix.Comms writes it.
        /// </summary>
        public float SensorPELuxTargeRead(byte line, byte address)
        {
            Write(line, address, 222, 199, 0);
            int low = Read(line, address, 222, 200);
            Write(line, address, 222, 199, 1);
            return (Read(line, address, 222, 200) * 256 + low) * 1000f / 65535;
        }

        public void SensorPELuxTargetWrite(byte line, byte address, float lux)
        {
            float steps = lux / (1000f / 65535);
            byte high = (byte)(steps / 256);
            Write(line, address, 222, 199, 0);
            Write(line, address, 222, 200, (byte)(steps - high * 256));
            Write(line, address, 222, 199, 1);
            Write(line, address, 222, 200, high);
        }

        #endregion
    }
}
