/*
 * Declares the device operations the wizard needs on DALI lines: scanning for new devices, with
 * completion raised through ScanLinesCompleted, listing devices, reading and writing switch,
 * sensor and control-gear settings, and setting device targets, groups and slave types.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;

using Lorsalix.App.Common;
using Lorsalix.App.IO.Common;
using SimpleWizard.Applications.Common;

namespace SimpleWizard.Applications.Logic
{
    public interface ISimpleDeviceManager
    {
        /// <summary>
        /// Write-only: callers hand over an ITestResult but cannot read it back through this
        /// interface.
        /// </summary>
        ITestResult Result { set; }

        /// <summary>
        /// Starts the scan process to find new compatible DALI devices.
        /// </summary>
        /// <param name="line">The DALI line to be scan.</param>
        void StartScan(DaliLine line, DeviceDiscoveryResult testResult);

        void StopScan(DaliLine line);
        
        IList<ICyvetiaDevice> GetAllDevices(DaliLine line, bool isExtended);

        void ReadSwitchSimple(ICyvetiaDevice device, bool showProgress, byte switchNo = 0);
        void UpdateSwitchSimple(ICyvetiaDevice device, byte switchNo = 0);

        void ReadSensorSimple(ICyvetiaDevice device, bool showProgress);
        void ReadLuxLevel(ICyvetiaDevice device);
        void UpdateSensorSimple(ICyvetiaDevice device);

        /// <summary>
        /// Returns the BallastData that UpdateControlGearSimple later takes back, so a read, edit
        /// and write round trip uses the same type.
        /// </summary>
        BallastData ReadControlGearSimple(ICyvetiaDevice device, bool showProgress);
        void UpdateControlGearSimple(ICyvetiaDevice device, BallastData ballastData);
        void ResetControlGear(ICyvetiaDevice device);
        #region Events
        event SimpleDeviceManager.ScanLinesCompletedHandler ScanLinesCompleted; //created when the scan is complete
        #endregion
        bool SetDeviceTarget1ToGroupAndDisable234(ICyvetiaDevice device, byte groupAddress, bool isSlave);
        bool SetDeviceTarget1ToBroadcastAndDisable234(ICyvetiaDevice device, byte groupAddress, bool isSlave);
        /// <summary>
        /// Needs both the previous and the target group address, so callers must already know the
        /// device's current group.
        /// </summary>
        bool ChangeDeviceTarget1ToGroupFromGroup(ICyvetiaDevice device, byte previousGoupAddress, byte targetGroupAddress, bool isSlave);
        bool DeviceSupportSlave(ICyvetiaDevice device);
        bool SetSlaveType(ICyvetiaDevice device, SwitchSlaveType slaveType);
        bool ResetControlDevice(ICyvetiaDevice device);
        ICyvetiaDevice CreateEnhancedDevice(byte address, byte selectedLine, byte deviceType, bool checkSwitchCount);
    }
}
