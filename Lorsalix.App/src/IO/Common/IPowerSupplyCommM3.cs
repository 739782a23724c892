namespace Lorsalix.App.IO.Common
{
    /// <summary>
    /// The DALI power supply in mode 3 on a serial port. A line is the power supply line number:
    /// 0 for line A, 1 for line B.
    /// </summary>
    public interface IPowerSupplyCommM3
    {
        #region Port and mode

        bool IsMode1PS(string portName);

        bool IsMode3PS(string portName);

        void SwitchMode1to3(string portName);

        bool OpenMode3(string portName);

        void Close();

        #endregion

        #region Frames

        /// <summary>
        /// Sends a DALI frame (add, extData) on the DALI line daliLine; with wantback the reply is
        /// in result (result[0] &amp; 3 status, result[3] data).
        /// </summary>
        bool DaliSendM3(byte daliLine, byte numbits, byte line, byte extData, byte add, bool setlink, bool wantback, out byte[] result);

        /// <summary>
        /// Returns the DALI address byte of a short address (mode 1: command frame).
        /// </summary>
        byte MakeDALIShortAddress(byte address, int mode);

        /// <summary>
        /// Writes data with an enhanced command to the control device at address.
        /// </summary>
        void enhancedSet(byte line, byte cmd, int address, byte block, int data, bool flag);

        #endregion

        #region Line state

        bool IsLineEmpty(int line);

        bool IsLineShorted(int line);

        /// <summary>
        /// Returns the traffic count seen on the line.
        /// </summary>
        int MonitorLine(int line);

        void BroadCastCycle(int line);

        void Halt(int line);

        #endregion

        #region Addressing

        void ClearECG(byte line);

        void ClearECD(byte line);

        void ClearAddressingCounts(byte line);

        void StartAddressing(byte line);

        /// <summary>
        /// Returns the addressing status flags (see Mode3Helper.GetAddressingResult).
        /// </summary>
        byte GetAddressingStatus(byte line);

        int GetAddressingCount(int line);

        bool QueryECDAddress(byte line, byte address);

        bool QueryECGAddress(byte line, byte address);

        byte QueryEnhancedDeviceType(byte line, byte address);

        /// <summary>
        /// Returns the 16-bit group mask of a control gear.
        /// </summary>
        int QueryECGGroups(byte line, byte address);

        void FactoryReset(byte line, byte address);

        #endregion

        #region Control gear

        void ECGAddToGroup(byte line, byte address, byte group);

        void ECGRemoveFromGroup(byte line, byte address, byte group);

        void ECGMoveAddress(byte line, byte oldAddress, byte newAddress);

        byte ECGGetFreeAddressDown(byte line);

        byte ECGGetFreeAddressUp(byte line);

        void ECGSwitchBroadcast(byte line, byte command);

        void ECGSwitchBallast(byte line, byte address, byte command);

        #endregion

        #region Switch

        void SwitchSelectSet(byte line, byte address, byte switchNo);

        byte SwitchFunctionRead(byte line, byte address);

        void SwitchFunctionWrite(byte line, byte address, byte value);

        byte SwitchActionRead(byte line, byte address, byte index);

        void SwitchActionWrite(byte line, byte address, byte index, byte value);

        byte SwitchOverrideSequenceRead(byte line, byte address);

        void SwitchOverrideSequenceWrite(byte line, byte address, byte value);

        void UserSequenceRead(byte line, byte address, out byte action1, out byte delay1, out byte action2, out byte delay2, out byte action3);

        void UserSequenceWrite(byte line, byte address, byte action1, byte delay1, byte action2, byte delay2, byte action3);

        #endregion

        #region Sensor

        byte SensorModeRead(byte line, byte address);

        void SensorModeWrite(byte line, byte address, byte value);

        byte SensorMotionTurnOnRead(byte line, byte address);

        void SensorMotionTurnOnWrite(byte line, byte address, byte value);

        /// <summary>
        /// Reads target 1 of the selected switch channel.
        /// </summary>
        byte SensorTargetsRead(byte line, byte address);

        void SensorTargetsWrite(byte line, byte address, byte profile, bool extended, byte target1, byte target2, byte target3, byte target4);

        byte SensorIdleOffRead(byte line, byte address);

        void SensorIdleOffWrite(byte line, byte address, byte value);

        byte SensorReceivedOffRead(byte line, byte address);

        void SensorReceivedOffWrite(byte line, byte address, byte value);

        byte SensorReceivedOnRead(byte line, byte address);

        void SensorReceivedOnWrite(byte line, byte address, byte value);

        byte SensorPIRSensitivityRead(byte line, byte address);

        void SensorPIRSensitivityWrite(byte line, byte address, byte value);

        float SensorPELuxTargeRead(byte line, byte address);

        void SensorPELuxTargetWrite(byte line, byte address, float lux);

        #endregion
    }
}
