/*
 * Runs steps 3 and 6 of the wizard through SimpleDeviceManager, wired as the program wires it. The
 * constructor builds the MEF container and stores the composed power supply and M3 port in the
 * static WizardHelper fields. It then registers a DaliSupply under the test port name and opens
 * that port. Each test adds control gear or control devices to the PSmodethree object by line
 * index (0 for line A, 1 for line B). It then checks either a scan result or a cycle of read,
 * update and read back. Each constructor replaces the statics, so every test works with its own
 * composer, supply and port.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using Lorsalix.App.Common;
using Lorsalix.App.IO.Common;
using Lorsalix.App.IO.Cyvetia;
using Mode3serial;
using SimpleWizard.Applications.Common;
using SimpleWizard.Applications.Logic;
using Xunit;

namespace SimpleWizard.Tests
{
    /// <summary>
    /// Steps 3 and 6 through SimpleDeviceManager, joined as the program joins it: the MEF container
    /// of the start, the power supply and M3 port from the composer (MainViewModel), the port opened
    /// as the communication check opens it.
    /// </summary>
    public class SimpleDeviceManagerTests
    {
        private const string Port = "SDM-TEST";
        /// <summary>
        /// This is the same object as WizardHelper.DefaultCommM3, cast so that tests can add
        /// devices and write registers directly.
        /// </summary>
        private readonly PSmodethree _Ps;
        private readonly SimpleDeviceManager _Manager;
        private readonly ITestResult _Result;

        public SimpleDeviceManagerTests()
        {
            // The start's catalog of these assemblies, less the types that need WPF.
            var types = new[] { typeof(ObjectComposer), typeof(SimpleDeviceManager), typeof(PSmodethree) }.SelectMany(t => LoadableTypes(t.Assembly));
            // The Get calls below, including the one for ITestResult, all come from this
            // container.
            ObjectComposer.DefaultInstance = new ObjectComposer(new CompositionContainer(new TypeCatalog(types)));
            WizardHelper.DefaultPowerSupply = ObjectComposer.DefaultInstance.Get<IPowerSupply>();
            WizardHelper.DefaultCommM3 = ObjectComposer.DefaultInstance.Get<IPowerSupplyCommM3>();
            // This cast fails if the container composes any type other than PSmodethree for
            // IPowerSupplyCommM3.
            _Ps = (PSmodethree)WizardHelper.DefaultCommM3;
            DaliSupply.Register(new DaliSupply(Port));
            // The supply is registered under Port before the check and open calls on the same
            // name. The assert stops the test if either call returns false.
            Assert.True(_Ps.IsMode3PS(Port) && _Ps.OpenMode3(Port));
            _Manager = new SimpleDeviceManager(WizardHelper.DefaultPowerSupply, WizardHelper.DefaultCommM3);
            _Result = ObjectComposer.DefaultInstance.Get<ITestResult>();
            _Manager.Result = _Result;
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                // ReflectionTypeLoadException lists in Types the types that did load, with null in
                // place of those that failed. Dropping the nulls still lets the catalog be built.
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        private IPowerSupplyLine LineA
        {
            get { return WizardHelper.DefaultPowerSupply.GetLine(DaliLine.LineA); }
        }

        private DeviceDiscoveryResult Scan(DaliLine line)
        {
            var result = new DeviceDiscoveryResult("Line");
            DeviceDiscoveryResult completed = null;
            _Manager.ScanLinesCompleted += r => completed = r;
            _Manager.StartScan(line, result);
            // The assert expects the same result object right after StartScan, so StartScan must
            // raise ScanLinesCompleted before it returns.
            Assert.Same(result, completed);
            return result;
        }

        #region Step 3: check device list

        [Fact]
        public void ScanFindsGearAndControlDevicesAtTheirAddressAndType()
        {
            // All on line A: gears at 3 and 17 with device types 6 and 7, a 0xB5 device at 5 and a
            // 0xB6 device at 9.
            _Ps.AddControlGear(0, 3, 0x123456, 6);
            _Ps.AddControlGear(0, 17, 0x222222, 7);
            _Ps.AddControlDevice(0, 0xB5, 5);
            _Ps.AddControlDevice(0, 0xB6, 9);

            DeviceDiscoveryResult result = Scan(DaliLine.LineA);

            Assert.Equal(ActionStatus.Successful, result.CurrentProgressStatus.Result);
            // false lists the control gear and true lists the control devices. The test expects
            // both lists in ascending address order.
            Assert.Equal(new short[] { 3, 17 }, _Manager.GetAllDevices(DaliLine.LineA, false).Select(d => d.Address));
            Assert.Equal(new[] { 6, 7 }, _Manager.GetAllDevices(DaliLine.LineA, false).Select(d => d.DeviceType));
            var devices = _Manager.GetAllDevices(DaliLine.LineA, true);
            Assert.Equal(new short[] { 5, 9 }, devices.Select(d => d.Address));
            Assert.Equal(new[] { 0xB5, 0xB6 }, devices.Select(d => d.DeviceType));
            // Each control device is built as the interface that matches its type code.
            Assert.IsAssignableFrom<ICyvetiaSwitch>(devices[0]);
            Assert.IsAssignableFrom<ICyvetiaSensor>(devices[1]);
            Assert.Equal(2, result.TotalControlGear);
            Assert.Equal(2, result.TotalControlDevice);
            // Only line A was scanned, so line B has no devices.
            Assert.Empty(_Manager.GetAllDevices(DaliLine.LineB, true));
        }

        [Fact]
        public void ScanReportsSharedAddressesAsDuplicates()
        {
            // Two gears share address 8 and two control devices share 12. Each shared address is
            // listed once as text, and the scan does not report success.
            _Ps.AddControlGear(1, 8, 0x111111);
            _Ps.AddControlGear(1, 8, 0x999999);
            _Ps.AddControlGear(1, 2, 0x555555);
            _Ps.AddControlDevice(1, 0xB5, 12);
            _Ps.AddControlDevice(1, 0xB6, 12);

            DeviceDiscoveryResult result = Scan(DaliLine.LineB);

            Assert.Equal("8", result.DuplicateEcgAddressList);
            Assert.Equal("12", result.DuplicateEcdAddressList);
            Assert.NotEqual(ActionStatus.Successful, result.CurrentProgressStatus.Result);
        }

        [Fact]
        public void ScanOfALineThatFailedItsChecksOrIsStoppedEndsEarly()
        {
            _Ps.AddControlGear(1, 1, 0x111111);
            _Ps.Supply.Lines[1].Shorted = true;
            IPowerSupplyLine lineB = WizardHelper.DefaultPowerSupply.LineB;
            // Copies the short state of the PSmodethree object into the line's ShortCircuit flag.
            // With it set, the scan ends as Terminated Early and records no gear.
            lineB.ShortCircuit = _Ps.IsLineShorted(1);
            Assert.Equal("Terminated Early", Scan(DaliLine.LineB).CurrentProgressStatus.Status);
            Assert.Empty(lineB.Devices.ControlGears);

            // In the second case a gear sits at 60 on line A. StopScan is called from the progress
            // handler once PercentCompleted goes above 0, so the stop comes in the middle of the
            // sweep.
            _Ps.AddControlGear(0, 60, 0x111111);
            var result = new DeviceDiscoveryResult("Line A");
            // Stop is pressed once the gear sweep has begun.
            result.CurrentProgressStatus.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "PercentCompleted" && result.CurrentProgressStatus.PercentCompleted > 0)
                {
                    _Manager.StopScan(DaliLine.LineA);
                }
            };
            _Manager.StartScan(DaliLine.LineA, result);
            // StartScan returns with Terminated Early and without recording the gear at 60.
            Assert.Equal("Terminated Early", result.CurrentProgressStatus.Status);
            Assert.Empty(LineA.Devices.ControlGears);
        }

        #endregion

        #region Step 6: configure devices

        [Fact]
        public void SwitchIsReadUpdatedAndReadBack()
        {
            _Ps.AddControlDevice(0, 0xB5, 5);
            _Ps.SwitchFunctionWrite(0, 5, 2);
            _Ps.SwitchActionWrite(0, 5, 4, 6);
            _Ps.SwitchOverrideSequenceWrite(0, 5, 7);
            var device = (ICyvetiaSwitch)_Manager.CreateEnhancedDevice(5, 0, 0xB5, false);
            // The first read passes true. The test expects function 2 and the action written with
            // 4 to appear in Actions[1]. For the override it expects 255 rather than the 7
            // written, and for the user action 254.
            _Manager.ReadSwitchSimple(device, true);
            ICyvetiaSwitchProfile profile = device.Profiles[0];
            Assert.Equal(2, profile.FunctionType);
            Assert.Equal(6, profile.Actions[1].Action);
            Assert.Equal(255, device.OverrideSequence);
            Assert.Equal(254, device.UserSequences[0].Action1);

            profile.FunctionType = 1;
            for (int i = 0; i < 4; i++)
                profile.Actions[i].Action = 16 + i;
            profile.LEDMode = 2;
            device.LEDColor = 3;
            device.OverrideSequence = 254;
            device.UserSequences[0].Delay1 = 9;
            device.UserSequences[0].Action2 = 5;
            // One call writes every changed switch setting, and the fresh device read with false
            // below must show them all.
            _Manager.UpdateSwitchSimple(device);

            var readBack = (ICyvetiaSwitch)_Manager.CreateEnhancedDevice(5, 0, 0xB5, false);
            _Manager.ReadSwitchSimple(readBack, false);
            Assert.Equal(1, readBack.Profiles[0].FunctionType);
            Assert.Equal(new[] { 16, 17, 18, 19 }, readBack.Profiles[0].Actions.Select(a => a.Action));
            Assert.Equal(2, readBack.Profiles[0].LEDMode);
            Assert.Equal(3, readBack.LEDColor);
            Assert.Equal(254, readBack.OverrideSequence);
            // Action1 keeps the 254 from the first read, and Action3 was never set, so it reads 0.
            Assert.Equal(new byte[] { 254, 9, 5, 0 }, new[] { readBack.UserSequences[0].Action1, readBack.UserSequences[0].Delay1, readBack.UserSequences[0].Action2, readBack.UserSequences[0].Action3 });
        }

        [Fact]
        public void SensorIsReadUpdatedAndReadBack()
        {
            _Ps.AddControlDevice(0, 0xB6, 9);
            // Mode 3 and received-on 2 are set directly. The first read then gives Mode 3 and
            // ListenOnMode 1.
            _Ps.SensorModeWrite(0, 9, 3);
            _Ps.SensorReceivedOnWrite(0, 9, 2);
            var sensor = (ICyvetiaSensor)_Manager.CreateEnhancedDevice(9, 0, 0xB6, false);
            _Manager.ReadSensorSimple(sensor, true);
            ICyvetiaSensorProfile profile = sensor.Profiles[0];
            Assert.Equal(3, profile.Mode);
            Assert.Equal(1, profile.ListenOnMode);

            profile.Mode = 1;
            profile.MotionOn = 1;
            profile.OffMode = 2;
            profile.ListenOffMode = 1;
            profile.ListenOnMode = 0;
            profile.PIRSensitivity = 4;
            profile.SensorIdleOffTime = 30;
            profile.TargetLux = 400;
            profile.LuxTwilightEnabled = true;
            sensor.LuxFollowing = 1;
            // One call writes all the profile settings together with the LuxFollowing register.
            _Manager.UpdateSensorSimple(sensor);

            var readBack = (ICyvetiaSensor)_Manager.CreateEnhancedDevice(9, 0, 0xB6, false);
            _Manager.ReadSensorSimple(readBack, false);
            ICyvetiaSensorProfile read = readBack.Profiles[0];
            Assert.Equal(new[] { 1, 1, 2, 1, 0, 4, 30, 1 }, new[] { read.Mode, read.MotionOn, read.OffMode, read.ListenOffMode, read.ListenOnMode, read.PIRSensitivity, read.SensorIdleOffTime, readBack.LuxFollowing });
            // TargetLux is compared to 0 decimal places, since it is not an integer field.
            Assert.Equal(400, read.TargetLux, 0);
            Assert.True(read.LuxTwilightEnabled);
        }

        [Fact]
        public void ControlGearLevelsFadeAndPowerOnAreReadUpdatedAndReset()
        {
            ControlGear gear = _Ps.AddControlGear(0, 4, 0x123456);
            var device = new CyvetiaDevice { Address = 4, IsExtended = false, Line = 0 };
            BallastData data = _Manager.ReadControlGearSimple(device, true);
            // A new gear reads maximum 254, minimum 1, power-on 254, fade time 0, fade rate 7 and
            // scene 14 at 255.
            Assert.Equal(new byte[] { 254, 1, 254, 0, 7, 255 }, new[] { data.Maximum.Value, data.Minimum.Value, data.PowerOnLevel.Value, data.FadeTime, data.FadeRate, data.Scenes[14].Value });

            data.Maximum.Value = 200;
            data.Minimum.Value = 10;
            data.PowerOnLevel.Value = 128;
            data.FadeTime = 4;
            data.FadeRate = 9;
            data.Scenes[0].Value = 100;
            data.Scenes[14].Value = 50;
            _Manager.UpdateControlGearSimple(device, data);
            // This is checked on the gear object itself, to show that the update reached the gear
            // and not only the returned data.
            Assert.Equal(200, gear.MaxLevel);

            BallastData read = _Manager.ReadControlGearSimple(device, false);
            // Scene 1 was never changed, so it keeps 255.
            Assert.Equal(new byte[] { 200, 10, 128, 4, 9, 100, 255, 50 }, new[] { read.Maximum.Value, read.Minimum.Value, read.PowerOnLevel.Value, read.FadeTime, read.FadeRate, read.Scenes[0].Value, read.Scenes[1].Value, read.Scenes[14].Value });

            _Manager.ResetControlGear(device);
            // ResetControlGear brings the maximum back to 254.
            Assert.Equal(254, _Manager.ReadControlGearSimple(device, false).Maximum.Value);
        }

        [Fact]
        public void GroupTargetIsSetChangedAndCleared()
        {
            ControlGear gear = _Ps.AddControlGear(0, 4, 0x123456);
            var ecg = new CyvetiaDevice { Address = 4, IsExtended = false, Line = 0 };
            _Manager.SetDeviceTarget1ToGroupAndDisable234(ecg, 3, false);
            // On a gear, group membership is a bit mask. Group 3 gives 1 << 3 = 8, the move to
            // group 5 gives 32, and broadcast clears the mask to 0.
            Assert.Equal(1 << 3, gear.Groups);
            _Manager.ChangeDeviceTarget1ToGroupFromGroup(ecg, 3, 5, false);
            Assert.Equal(1 << 5, gear.Groups);
            Assert.Equal(new[] { 5 }, ecg.Groups);
            _Manager.SetDeviceTarget1ToBroadcastAndDisable234(ecg, 5, false);
            Assert.Equal(0, gear.Groups);

            _Ps.AddControlDevice(0, 0xB5, 7);
            ICyvetiaDevice ecd = _Manager.CreateEnhancedDevice(7, 0, 0xB5, true);
            _Manager.SetDeviceTarget1ToGroupAndDisable234(ecd, 2, false);
            // On a control device the target is a single value in Groups[0], read back from
            // LineA.Devices.ControlDevices[7]: 2, then 6, then 255 for broadcast.
            Assert.Equal(2, LineA.Devices.ControlDevices[7].Groups[0]);
            _Manager.ChangeDeviceTarget1ToGroupFromGroup(LineA.Devices.ControlDevices[7], 2, 6, false);
            Assert.Equal(6, LineA.Devices.ControlDevices[7].Groups[0]);
            _Manager.SetDeviceTarget1ToBroadcastAndDisable234(LineA.Devices.ControlDevices[7], 6, false);
            Assert.Equal(255, LineA.Devices.ControlDevices[7].Groups[0]);
        }

        [Fact]
        public void SlaveTypeIsSetAndControlDeviceReset()
        {
            _Ps.AddControlDevice(0, 0xB5, 7);
            ICyvetiaDevice ecd = _Manager.CreateEnhancedDevice(7, 0, 0xB5, true);
            // Dual is expected both on the switch and on its SwitchSlave.
            _Manager.SetSlaveType(ecd, SwitchSlaveType.Dual);
            var master = (ICyvetiaSwitch)LineA.Devices.ControlDevices[7];
            Assert.Equal(SwitchSlaveType.Dual, master.SlaveType);
            Assert.Equal(SwitchSlaveType.Dual, master.SwitchSlave.SlaveType);

            // Function 2 is written directly so that the reset has something to clear. After the
            // reset the function reads 0 and the slave type reads Disabled.
            _Ps.SwitchFunctionWrite(0, 7, 2);
            _Manager.ResetControlDevice(master);
            // After the reset the device is fetched again from LineA.Devices instead of reusing
            // master.
            var reset = (ICyvetiaSwitch)LineA.Devices.ControlDevices[7];
            _Manager.ReadSwitchSimple(reset, false);
            Assert.Equal(0, reset.Profiles[0].FunctionType);
            Assert.Equal(SwitchSlaveType.Disabled, reset.SlaveType);
        }

        #endregion
    }
}
