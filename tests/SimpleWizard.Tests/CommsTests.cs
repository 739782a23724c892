using Mode3serial;
using TelveLix;
using Xunit;

namespace SimpleWizard.Tests
{
    /// <summary>
    /// Switch and sensor settings, identity and selection through TelveLix.Comms on line B of the
    /// Mode3serial stand-in.
    /// </summary>
    public class CommsTests
    {
        /// <summary>
        /// Devices are added and checked through _Ps and reached through _Comms, so both fields
        /// must refer to the same object.
        /// </summary>
        private readonly PSmodethree _Ps = new PSmodethree("COMMS-TEST");
        private readonly Comms _Comms;

        public CommsTests()
        {
            // DALILine 1 selects the same line as index 1 in AddControlDevice. A device added at
            // index 0 is not seen until DALILine is changed.
            _Comms = new Comms { serialPort = _Ps, DALILine = 1 };
        }

        [Fact]
        public void SwitchSettingsReadBackAsWritten()
        {
            _Ps.AddControlDevice(1, 0xB5, 5);
            // Only profile 1 gets function 7. Profile 0 is left unwritten and must read 0 below,
            // which shows that the setting is stored per profile.
            _Comms.SwitchFunctionWrite(5, true, 1, 7);
            // Switches 0 to 3 get actions 10 to 13, so a mix-up between switches shows up as a
            // wrong value.
            for (byte sw = 0; sw < 4; sw++)
                _Comms.SwitchActionWrite(5, true, 1, sw, (byte)(10 + sw));
            _Comms.SwitchLEDModeWrite(5, true, 0, 2);
            _Comms.SwitchLedColorWrite(5, 3);
            _Comms.SwitchOverrideSequenceWrite(5, 254);
            // The five bytes go in the order action, delay, action, delay, action, as the out
            // parameters of UserSequenceRead name them.
            _Comms.UserSequenceWrite(5, 1, 21, 22, 23, 24, 25);
            _Comms.ProfileSequenceWrite(5, 2, 31, 32, 33, 34, 35);
            // After the address and the flag come eight bools. ReadSwitchSensorMode returns them
            // in the same order, as p1 to p4 and then i1 to i4.
            _Comms.WriteSwitchSensorMode(5, true, true, false, true, false, false, true, true, false);

            Assert.Equal(7, _Comms.SwitchFunctionRead(5, true, 1));
            Assert.Equal(0, _Comms.SwitchFunctionRead(5, true, 0));
            for (byte sw = 0; sw < 4; sw++)
                Assert.Equal(10 + sw, _Comms.SwitchActionRead(5, true, 1, sw));
            Assert.Equal(2, _Comms.SwitchLEDModeRead(5, true, 0));
            Assert.Equal(3, _Comms.SwitchLedColorRead(5));
            Assert.Equal(254, _Comms.SwitchOverrideSequenceRead(5));
            byte a1, d1, a2, d2, a3;
            _Comms.UserSequenceRead(5, 1, out a1, out d1, out a2, out d2, out a3);
            Assert.Equal(new byte[] { 21, 22, 23, 24, 25 }, new[] { a1, d1, a2, d2, a3 });
            // ProfileSequenceRead takes one more argument, 0, than the write. Profile 2 still
            // returns 31 to 35.
            _Comms.ProfileSequenceRead(5, 2, 0, out a1, out d1, out a2, out d2, out a3);
            Assert.Equal(new byte[] { 31, 32, 33, 34, 35 }, new[] { a1, d1, a2, d2, a3 });
            bool p1, p2, p3, p4, i1, i2, i3, i4;
            _Comms.ReadSwitchSensorMode(5, true, out p1, out p2, out p3, out p4, out i1, out i2, out i3, out i4);
            Assert.Equal(new[] { true, false, true, false, false, true, true, false }, new[] { p1, p2, p3, p4, i1, i2, i3, i4 });
        }

        [Fact]
        public void SensorSettingsReadBackAsWritten()
        {
            _Ps.AddControlDevice(1, 0xB7, 9);
            _Comms.SensorModeWrite(9, true, 0, 3);
            _Comms.SensorIdleOffWrite(9, true, 0, 1);
            _Comms.SensorIdleOffTimeWrite(9, true, 0, 15);
            _Comms.SensorReceivedOnWrite(9, true, 0, 2);
            _Comms.SensorReceivedOffWrite(9, true, 0, 4);
            _Comms.SensorPIRSensitivityWrite(9, 0, 5);
            _Comms.SensorOverrideWrite(9, true, 0, 6);
            _Comms.SensorMotionTurnOnWrite(9, 1);
            _Comms.SensorPETwilightEnableWrite(9, 1);
            _Comms.SensorPETwilightPirModeWrite(9, 2);
            _Comms.PELuxFollowingWrite(9, 1);
            // The four target bytes are written together and come back through four ref ints in
            // the same order.
            _Comms.SensorTargetsWrite(9, 0, true, 0x84, 0xFF, 0x03, 0x05);
            // The twilight lux targets go in as whole numbers and are read back as the floats 200
            // and 333.
            _Comms.SensorLuxTwiligthOnTargetWrite(9, 200);
            _Comms.SensorLuxTwiligthOffTargetWrite(9, 333);
            // The PE lux target is read with the same 1 and 1000 that were written. Because it
            // comes back as a float, it is compared within 0.1.
            _Comms.SensorPELuxTargetWrite(9, 1, 1000, 500);

            Assert.Equal(3, _Comms.SensorModeRead(9, true, 0));
            Assert.Equal(1, _Comms.SensorIdleOffRead(9, true, 0));
            Assert.Equal(15, _Comms.SensorIdleOffTimeRead(9, true, 0));
            Assert.Equal(2, _Comms.SensorReceivedOnRead(9, true, 0));
            Assert.Equal(4, _Comms.SensorReceivedOffRead(9, true, 0));
            Assert.Equal(5, _Comms.SensorPIRSensitivityRead(9, 0));
            Assert.Equal(6, _Comms.SensorOverrideRead(9, true, 0));
            byte motion;
            _Comms.SensorMotionTurnOnRead(9, out motion);
            Assert.Equal(1, motion);
            Assert.Equal(1, _Comms.SensorPETwilightEnableRead(9));
            Assert.Equal(2, _Comms.SensorPETwilightPirModeRead(9));
            Assert.Equal(1, _Comms.PELuxFollowingRead(9));
            int t1 = 0, t2 = 0, t3 = 0, t4 = 0;
            _Comms.SensorTargetsRead(9, 0, true, ref t1, ref t2, ref t3, ref t4);
            Assert.Equal(new[] { 0x84, 0xFF, 0x03, 0x05 }, new[] { t1, t2, t3, t4 });
            float on, off;
            _Comms.SensorLuxTwiligthOnRead(9, out on);
            _Comms.SensorLuxTwiligthOffRead(9, out off);
            Assert.Equal(200f, on);
            Assert.Equal(333f, off);
            float target;
            _Comms.SensorPELuxTargeRead(9, 1, 1000, out target);
            Assert.Equal(500f, target, 0.1f);
        }

        [Fact]
        public void IdentityAddressChangeAndSelectionWork()
        {
            // The device object is kept so that its GTIN, version and selection can be set
            // directly on it.
            ControlDevice device = _Ps.AddControlDevice(1, 0xB5, 5);
            device.Gtin = 46204004;
            // SetVersion(2, 6) comes back from GetVersion as low 6 and high 2.
            device.SetVersion(2, 6);

            Assert.Equal(46204004, _Comms.QueryGTIN(5));
            // 406217201234 is above int.MaxValue, so QueryGTIN must return a 64-bit value to give
            // it back whole.
            _Ps.AddControlDevice(1, 0xB5, 6).Gtin = 406217201234; // a 12-digit GTIN
            Assert.Equal(406217201234, _Comms.QueryGTIN(6));
            byte low, high;
            Assert.True(_Comms.GetVersion(5, out low, out high));
            Assert.Equal(new byte[] { 6, 2 }, new[] { low, high });

            // After the change the old address 5 no longer answers, while 12 answers with the same
            // device type 0xB5.
            _Comms.ChangeShortAddressEnhanced(5, 12);
            Assert.False(_Comms.QueryAddressEnhanced(5));
            Assert.True(_Comms.QueryAddressEnhanced(12));
            byte[] reply;
            Assert.Equal(0xB5, _Comms.QueryEnhancedDeviceType(12, true, out reply));

            // SelectionFind returns an encoded value, and DecodeSelect turns it into the device's
            // new address, 12. After SelectionClear, SelectionFind gives 0.
            device.Selected = true; // its button is pressed
            Assert.Equal(12, _Comms.DecodeSelect(_Comms.SelectionFind()));
            _Comms.SelectionClear();
            Assert.Equal(0, _Comms.SelectionFind());
        }

        [Fact]
        public void ReadsWithoutDeviceGiveZero()
        {
            // A device at the same address on line A is not reached from line B.
            _Ps.AddControlDevice(0, 0xB6, 6).Gtin = 1234;
            // The writes reach line A by switching DALILine to 0. It is set back to 1 before any
            // read.
            _Comms.DALILine = 0;
            _Comms.SensorModeWrite(6, true, 0, 3);
            _Comms.SensorLuxTwiligthOnTargetWrite(6, 200);
            _Comms.DALILine = 1;

            // Every read on line B at address 6 gives zero or false, even though line A has a
            // device at that address with settings and a GTIN.
            Assert.Equal(0, _Comms.SwitchFunctionRead(6, true, 0));
            Assert.Equal(0, _Comms.SensorModeRead(6, true, 0));
            float lux;
            _Comms.SensorLuxTwiligthOnRead(6, out lux);
            Assert.Equal(0f, lux);
            Assert.Equal(0, _Comms.QueryGTIN(6));
            byte low, high;
            Assert.False(_Comms.GetVersion(6, out low, out high));
            Assert.False(_Comms.QueryAddressEnhanced(6));
        }
    }
}
