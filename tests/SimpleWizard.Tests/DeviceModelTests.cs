/*
 * Checks the data logic of the device model classes without any power supply. It covers type names
 * from the device code, the delay byte of a sequence, and the bit packing of switch LED colours
 * and of sensor lux registers. It also checks how a sensor's mode and motion flag give its PIR,
 * lux and detection settings, and that ObjectComposer gives a new object for each request.
 */
using System.ComponentModel.Composition.Hosting;
using DeviceInfo;
using Lorsalix.App.Common;
using Lorsalix.App.IO.Common;
using Lorsalix.App.IO.Cyvetia;
using Xunit;

namespace SimpleWizard.Tests
{
    public class DeviceModelTests
    {
        [Theory]
        [InlineData(0xB5, "Zallanex/Lorsalix Switch", "Switch", "Switch")]
        [InlineData(0xB6, "Zallanex/Lorsalix Sensor", "Sensor", "Sensor")]
        [InlineData(0xB7, "Zallanex/Lorsalix Multi-Sensor", "Multi-Sensor", "M-Sensor")]
        [InlineData(0xFD, "Zallanex/Lorsalix PE", "PE", "PE")]
        [InlineData(0x10, "Unknown", "Unknown", "Unknown")]
        public void DeviceTypeNamesFollowTheDeviceCode(byte code, string name, string shortName, string reportName)
        {
            // Any byte can be cast to the enum. 0x10 has no name of its own and gives Unknown in
            // all three forms.
            var type = (DeviceType.SimpleWizardDeviceType)code;

            Assert.Equal(name, DeviceType.GetDeviceTypeName(type));
            Assert.Equal(shortName, DeviceType.GetDeviceTypeShortName(type));
            Assert.Equal(reportName, DeviceType.GetDeviceTypeShortNameForReport(type));
        }

        [Theory]
        [InlineData(true, true, 5, 0x85)]
        [InlineData(true, false, 10, 0x05)]
        [InlineData(false, true, 200, 200)]
        public void SequenceDelayEncodesUnitAndValue(bool supportSeconds, bool inMinutes, byte value, byte encoded)
        {
            // With seconds supported, the top bit flags minutes: 5 minutes gives 0x80 | 5 = 0x85,
            // and 10 seconds gives 0x05. Without seconds support, 200 passes through unchanged and
            // reads back as minutes.
            var written = new CyvetiaSequence { SupportDelayInSecond = supportSeconds, IsDelay1InMinute = inMinutes, Delay1Value = value };
            // The read side decodes the same byte through Delay2, so each row checks both the
            // encoding and the decoding of one pair.
            var read = new CyvetiaSequence { SupportDelayInSecond = supportSeconds, Delay2 = encoded };

            Assert.Equal(encoded, written.Delay1);
            Assert.Equal(inMinutes, read.IsDelay2InMinute);
            Assert.Equal(value, read.Delay2Value);
        }

        [Fact]
        public void SwitchLedColourPacksTwoBitsPerProfile()
        {
            var packed = new CyvetiaSwitch();
            // Profile i sits in bits 2i and 2i+1: the colours 1, 2, 0, 3 give 01 | 10<<2 | 00<<4 |
            // 11<<6 = 0xC9.
            short[] colours = { 1, 2, 0, 3 };
            for (int i = 0; i < colours.Length; i++)
                packed.Profiles[i].LEDColor = colours[i];

            // 0x1B is 00 01 10 11 from the top bits down, so profiles 0 to 3 get 3, 2, 1, 0.
            var unpacked = new CyvetiaSwitch { LEDColor = 0x1B };

            Assert.Equal(0xC9, packed.LEDColor);
            Assert.Equal(new short[] { 3, 2, 1, 0 }, new[] { unpacked.Profiles[0].LEDColor, unpacked.Profiles[1].LEDColor, unpacked.Profiles[2].LEDColor, unpacked.Profiles[3].LEDColor });
        }

        [Theory]
        [InlineData(1, 1, true, true, SensorMode.Presence)]
        [InlineData(2, 0, true, false, SensorMode.Absence)]
        [InlineData(3, 1, false, true, SensorMode.Disabled)]
        [InlineData(4, 0, false, false, SensorMode.Disabled)]
        public void SensorModeGivesPirLuxAndDetection(int mode, int motionOn, bool pir, bool lux, SensorMode detection)
        {
            // Mode 1 enables PIR and lux, 2 enables PIR only, 3 lux only and 4 neither. With PIR
            // on, MotionOn 1 gives Presence and 0 gives Absence. With PIR off the detection mode
            // is Disabled.
            var profile = new CyvetiaSensorProfile { Mode = mode, MotionOn = motionOn };

            Assert.Equal(pir, profile.IsPIREnabled);
            Assert.Equal(lux, profile.IsLuxEnabled);
            Assert.Equal(detection, profile.DetectionMode);
        }

        [Theory]
        [InlineData(SensorMode.Full, 1, 1)]
        [InlineData(SensorMode.Semi, 1, 0)]
        [InlineData(SensorMode.Off, 3, 1)]
        public void SensorDetectionModeKeepsTheLuxHalf(SensorMode detection, int mode, int motionOn)
        {
            // The profile starts lux-only, in mode 3. Full and Semi switch it to mode 1 and set
            // MotionOn to 1 and 0. Off leaves mode 3 and MotionOn 1, so lux stays enabled in every
            // row.
            var profile = new CyvetiaSensorProfile { Mode = 3, MotionOn = 1 };

            profile.DetectionMode = detection;

            Assert.Equal(mode, profile.Mode);
            Assert.Equal(motionOn, profile.MotionOn);
        }

        [Fact]
        public void SensorLuxRegistersPackOneBitPerProfile()
        {
            // Each register holds one bit per profile: LuxFollowing 0b0101 sets profiles 0 and 2.
            // In PEOffOnScene a set bit reads as lux not disabled, so 0b0011 gives false for
            // profile 0 and true for profile 2. Both registers read back unchanged.
            var sensor = new CyvetiaSensor { LuxFollowing = 0b0101, PEOffOnScene = 0b0011 };

            Assert.True(sensor.Profiles[0].IsAdjustTargetDynamically);
            Assert.False(sensor.Profiles[1].IsAdjustTargetDynamically);
            Assert.True(sensor.Profiles[2].IsAdjustTargetDynamically);
            Assert.False(sensor.Profiles[0].IsLuxDisabledForScenes);
            Assert.True(sensor.Profiles[2].IsLuxDisabledForScenes);
            Assert.Equal(0b0101, sensor.LuxFollowing);
            Assert.Equal(0b0011, sensor.PEOffOnScene);
        }

        [Fact]
        public void ComposedDevicesAreNewObjects()
        {
            // Only these four types are in the catalog. NotSame checks that each Get of an
            // interface builds a new object.
            var catalog = new TypeCatalog(typeof(CyvetiaDevice), typeof(CyvetiaSwitch), typeof(CyvetiaSensor), typeof(CyvetiaSensorProfile));
            var composer = new ObjectComposer(new CompositionContainer(catalog));

            Assert.NotSame(composer.Get<ICyvetiaDevice>(), composer.Get<ICyvetiaDevice>());
            Assert.NotSame(composer.Get<ICyvetiaSwitch>(), composer.Get<ICyvetiaSwitch>());
            Assert.NotNull(composer.Get<ICyvetiaSensorProfile>());
        }
    }
}
