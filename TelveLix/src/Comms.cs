/*
 * Turns named switch and sensor settings into calls on a PSmodethree port object, always passing
 * the stored line number first. Writes go through enhancedSet. Reads go through enhancedQuery.
 * When a read succeeds, the value is the fourth byte of the reply; when it fails, a preset default
 * stays, which is 0 in most methods and 255 for the slave type. Many settings are a base number
 * plus a profile offset, and each reader builds the same sum as its writer. Values wider than a
 * byte take a select write before each transfer: 199 for lux targets, 0x23 for sequence slots, and
 * 0x9d/0x9e followed by repeated 0xc5 queries for version, serial number and GTIN. Both properties
 * must be set before any command is sent.
 */
using System;
using System.Xml.XPath;
using Mode3serial;

namespace TelveLix
{
    /// <summary>
    /// Holds only the port object and the line number, and keeps nothing between calls, so every
    /// method sends its frames immediately.
    /// </summary>
    public class Comms
    {
        /// <summary>
        /// The port that every method calls through; it is null until serialPort is set, so any
        /// command sent before then throws NullReferenceException.
        /// </summary>
        Mode3serial.PSmodethree _Mode3;
        /// <summary>
        /// Passed as the first argument of every port call; it stays 0 until DALILine is set.
        /// </summary>
        byte _Line;

        public PSmodethree serialPort
        {
            get { return _Mode3; }
            set { _Mode3 = value; }
        }
        public byte DALILine
        {
            get { return _Line; }
            set { _Line = value; }
        }

        /// <summary>
        /// Sends set code 162 to the given address with -2 as the value, the same argument shape
        /// SelectionClear uses with code 164 and address 255.
        /// </summary>
        public void Identify(byte bAddr)
        {
            byte bCmm = 221;
            _Mode3.enhancedSet(_Line, 162, bAddr, bCmm, -2, false);
        }
        /// <summary>
        /// Goes to address 255 rather than to one device, unlike Identify.
        /// </summary>
        public void SelectionClear()
        {
            _Mode3.enhancedSet(_Line, 164, 255, 221, -2, false);
        }
        /// <summary>
        /// Returns 0 both when the query fails and when the reply byte is 0, so callers cannot tell
        /// the two apart; DecodeSelect maps any value of 0x80 or less to 0xff.
        /// </summary>
        public byte SelectionFind()
        {
            byte[] byteArray;
            byte byteValue = 0;
            if (_Mode3.enhancedQuery(_Line, 163, 255, 221, -2, out byteArray))
            {
                // Index 3 of the reply array holds the data byte in every read of this class.
                byteValue = byteArray[3];
            }
            return byteValue;
        }

        public byte SwitchFunctionRead(byte bAddress, bool bExtended, byte bProfile)
        {
            int byteValue = 0;
            // The profile is added to a base of 200, so profiles 0 to 3 give 200 to 203; the cast
            // wraps sums past 255, so profile 60 gives 260, which is sent as 4.
            byte cmd = (byte)(200 + bProfile);

            byte[] byteArray;
            // Most reads use this form: 254 goes in the second argument and the setting number in
            // the fifth. A false return leaves the result at 0.
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, cmd, out byteArray))
            {
                byteValue = byteArray[3];
            }

            return (byte)byteValue;
        }

        public void SwitchFunctionWrite(byte bAddress, bool bExtended, byte bProfile, byte byteValue)
        {
            // Builds the same 200 + profile number the reader queries, so a write and a read with
            // the same profile address one setting.
            byte cmd = (byte)(200 + bProfile);
            _Mode3.enhancedSet(_Line, cmd, bAddress, 221, byteValue, false);
        }


        //Write extended mode settings to a switch sensor

        public void WriteSwitchSensorMode(byte bAddress, bool bExtended,
            bool isPresence1, bool isPresence2, bool isPresence3, bool isPresence4,
            bool isInverted1, bool isInverted2, bool isInverted3, bool isInverted4)
        {
            //Create a bitpack of the values
            byte bitpack = 0;

            //byte orientations are reflected by bit values, not boolean values
            bitpack |= isInverted4 == false ? (byte)0x80 : (byte)0;
            // The high nibble gets a set bit for each input that is not inverted, and the low
            // nibble a set bit for each presence input. With presence1 and presence3 true and only
            // isInverted2 true, this gives 0x80|0x40|0x10 plus 0x04|0x01, which is 0xD5.
            bitpack |= isInverted3 == false ? (byte)0x40 : (byte)0;
            bitpack |= isInverted2 == false ? (byte)0x20 : (byte)0;
            bitpack |= isInverted1 == false ? (byte)0x10 : (byte)0;

            bitpack |= isPresence4 == true ? (byte)0x08 : (byte)0;
            bitpack |= isPresence3 == true ? (byte)0x04 : (byte)0;
            bitpack |= isPresence2 == true ? (byte)0x02 : (byte)0;
            bitpack |= isPresence1 == true ? (byte)0x01 : (byte)0;

            byte cmd;
            cmd = 44;

            // Written to setting 44 directly, while ReadSwitchSensorMode queries 44 through the
            // 254 form.
            _Mode3.enhancedSet(_Line, cmd, bAddress, 221, bitpack, false);
        }

        public void ReadSwitchSensorMode(byte bAddress, bool bExtended,
            out bool isPresence1, out bool isPresence2, out bool isPresence3, out bool isPresence4,
            out bool isInverted1, out bool isInverted2, out bool isInverted3, out bool isInverted4)
        {
            // Stays 0 when the query fails, and 0 decodes as no presence on any input and all four
            // inputs inverted.
            int byteValue = 0;

            byte cmd = 44;
            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, cmd, out byteArray))
            {
                byteValue = byteArray[3];
            }

            //Presence
            isPresence1 = ((byteValue & 0x01) == 0x01) ? true : false;
            isPresence2 = ((byteValue >> 1 & 0x01) == 0x01) ? true : false;
            isPresence3 = ((byteValue >> 2 & 0x01) == 0x01) ? true : false;
            isPresence4 = ((byteValue >> 3 & 0x01) == 0x01) ? true : false;

            //Inverted
            isInverted1 = ((byteValue >> 4 & 0x01) == 0x00) ? true : false;
            // A cleared bit reads back as inverted, which mirrors the encoding in
            // WriteSwitchSensorMode; the 0xD5 from that example decodes back to the same eight
            // flags.
            isInverted2 = ((byteValue >> 5 & 0x01) == 0x00) ? true : false;
            isInverted3 = ((byteValue >> 6 & 0x01) == 0x00) ? true : false;
            isInverted4 = ((byteValue >> 7 & 0x01) == 0x00) ? true : false;
        }



        public void EnableSensorControl(byte bAddress, bool bExtended)
        {
            // Writes 0 to setting 177 with 222 as the fourth argument, the value the sensor
            // methods below pass where the switch methods pass 221.
            byte cmd = 177;
            byte byteValue = 0;
            _Mode3.enhancedSet(_Line, cmd, bAddress, 222, byteValue, false);
        }

        public byte SensorModeRead(byte bAddress, bool bExtended, byte bProfile)
        {
            int byteValue = 0;
            // Base 232 plus profile; SensorModeWrite uses the same sum, so profile 2 gives 234 in
            // both.
            byte cmd = (byte)(232 + bProfile);

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 222, cmd, out byteArray))
            {
                byteValue = byteArray[3];
            }

            return (byte)byteValue;
        }

        public void SensorModeWrite(byte bAddress, bool bExtended, byte bProfile, byte byteValue)
        {
            byte cmd = (byte)(232 + bProfile);
            _Mode3.enhancedSet(_Line, cmd, bAddress, 222, byteValue, false);
        }

        //Sensor On Power Up Profiles Support
        public byte SensorPowerOnRead(byte bAddress, bool bExtended, byte bProfile)
        {
            int byteValue = 0;
            // Base 212 plus profile, so profile 3 gives 215; the writer below builds the same
            // number.
            byte cmd = (byte)(212 + bProfile);

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 222, cmd, out byteArray))
            {
                byteValue = byteArray[3];
            }

            return (byte)byteValue;
        }

        public void SensorPowerOnWrite(byte bAddress, bool bExtended, byte bProfile, byte byteValue)
        {
            byte cmd = (byte)(212 + bProfile);
            _Mode3.enhancedSet(_Line, cmd, bAddress, 222, byteValue, false);
        }

        public byte SensorReceivedOffRead(byte bAddress, bool bExtended, byte bProfile)
        {
            int byteValue = 0;
            // Base 236 plus profile, so profile 1 gives 237.
            byte cmd = (byte)(236 + bProfile);

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 222, cmd, out byteArray))
            {
                byteValue = byteArray[3];
            }

            return (byte)byteValue;
        }

        public void SensorReceivedOffWrite(byte bAddress, bool bExtended, byte bProfile, byte byteValue)
        {
            byte cmd = (byte)(236 + bProfile);
            // Passes the caller's bExtended through as the last argument, where most writers in
            // this class pass a fixed value.
            _Mode3.enhancedSet(_Line, cmd, bAddress, 222, byteValue, bExtended);
        }

        public byte SensorReceivedOnRead(byte bAddress, bool bExtended, byte bProfile)
        {
            int byteValue = 0;
            // Base 240 plus profile; with profiles 0 to 3 this sits just above the 236 block,
            // since 236 + 3 is 239 and 240 + 0 is 240.
            byte cmd = (byte)(240 + bProfile);

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 222, cmd, out byteArray))
            {
                byteValue = byteArray[3];
            }

            return (byte)byteValue;
        }

        public void SensorReceivedOnWrite(byte bAddress, bool bExtended, byte bProfile, byte byteValue)
        {
            byte cmd = (byte)(240 + bProfile);
            _Mode3.enhancedSet(_Line, cmd, bAddress, 222, byteValue, bExtended);
        }

        public byte PELuxFollowingRead(byte bAddress)
        {
            int byteValue = 0;
            // 0xBD is 189. This is a single setting with no profile offset.
            byte cmd = 0xBD;

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 222, cmd, out byteArray))
            {
                byteValue = byteArray[3];
            }

            return (byte)byteValue;
        }

        public void PELuxFollowingWrite(byte bAddress, byte byteValue)
        {
            byte cmd = 0xBD;
            // Passes true as the last argument, as several other writers here do.
            _Mode3.enhancedSet(_Line, cmd, bAddress, 222, byteValue, true);
        }

        //Sensor Sensitivity Support
        public byte SensorPIRSensitivityRead(byte bAddress, byte bProfile)
        {
            int byteValue = 0;
            // Base 195 plus profile, so profiles 0 to 3 give 195 to 198.
            byte cmd = (byte)(195 + bProfile);

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 222, cmd, out byteArray))
            {
                byteValue = byteArray[3];
            }

            return (byte)byteValue;
        }

        public void SensorPIRSensitivityWrite(byte bAddress, byte bProfile, byte byteValue)
        {
            bool bExtended = true;
            byte cmd = (byte)(195 + bProfile);

            _Mode3.enhancedSet(_Line, cmd, bAddress, 222, byteValue, bExtended);
        }

        //Sensor Override Support
        public byte SensorOverrideRead(byte bAddress, bool bExtended, byte bProfile)
        {
            int byteValue = 0;
            // Base 208 plus profile, so profile 2 gives 210.
            byte cmd = (byte)(208 + bProfile);

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 222, cmd, out byteArray))
            {
                byteValue = byteArray[3];
            }

            return (byte)byteValue;
        }

        public void SensorOverrideWrite(byte bAddress, bool bExtended, byte bProfile, byte byteValue)
        {
            byte cmd = (byte)(208 + bProfile);
            _Mode3.enhancedSet(_Line, cmd, bAddress, 222, byteValue, bExtended);
        }

        //Sensor IdleOff Support
        public byte SensorIdleOffRead(byte bAddress, bool bExtended, byte bProfile)
        {
            int byteValue = 0;
            // Base 220 plus profile with 222; SwitchLEDBrightnessRead builds the same 220 +
            // profile with 221, so the two differ only in the fourth argument.
            byte cmd = (byte)(220 + bProfile);

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 222, cmd, out byteArray))
            {
                byteValue = byteArray[3];
            }

            return (byte)byteValue;
        }

        public void SensorIdleOffWrite(byte bAddress, bool bExtended, byte bProfile, byte byteValue)
        {
            byte cmd = (byte)(220 + bProfile);
            _Mode3.enhancedSet(_Line, cmd, bAddress, 222, byteValue, false);
        }

        //Sensor OnMode Support
        public byte SensorOnModeRead(byte bAddress, bool bExtended, byte bProfile)
        {
            int byteValue = 0;
            // Base 224 plus profile with 222; SwitchLEDModeRead builds the same number with 221.
            byte cmd = (byte)(224 + bProfile);

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 222, cmd, out byteArray))
            {
                byteValue = byteArray[3];
            }

            return (byte)byteValue;
        }

        public void SensorOnModeWrite(byte bAddress, bool bExtended, byte bProfile, byte byteValue)
        {
            byte cmd = (byte)(224 + bProfile);
            _Mode3.enhancedSet(_Line, cmd, bAddress, 222, byteValue, false);
        }

        //Sensor OnLevel Support
        public byte SensorOnLevelRead(byte bAddress, bool bExtended, byte bProfile)
        {
            int byteValue = 0;
            // Base 228 plus profile with 222; SensorTargetsRead starts from the same 228 + profile
            // but with 221.
            byte cmd = (byte)(228 + bProfile);

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 222, cmd, out byteArray))
            {
                byteValue = byteArray[3];
            }

            return (byte)byteValue;
        }

        public void SensorOnLevelWrite(byte bAddress, bool bExtended, byte bProfile, byte byteValue)
        {
            byte cmd = (byte)(228 + bProfile);
            _Mode3.enhancedSet(_Line, cmd, bAddress, 222, byteValue, false);
        }

        //Sensor IdlwOff Time Support
        public byte SensorIdleOffTimeRead(byte bAddress, bool bExtended, byte bProfile)
        {
            int byteValue = 0;
            // Base 216 plus profile, so profile 1 gives 217.
            byte cmd = (byte)(216 + bProfile);

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 222, cmd, out byteArray))
            {
                byteValue = byteArray[3];
            }

            return (byte)byteValue;
        }

        public void SensorIdleOffTimeWrite(byte bAddress, bool bExtended, byte bProfile, byte byteValue)
        {
            byte cmd = (byte)(216 + bProfile);
            _Mode3.enhancedSet(_Line, cmd, bAddress, 222, byteValue, false);
        }

        public void SwitchSelectSet(byte bAddress, bool bExtended, byte btSwitch)
        {
            // The switch number goes in as the value of setting 198, not added to the setting
            // number as SwitchActionWrite does.
            byte bCmd = 198;
            _Mode3.enhancedSet(_Line, bCmd, bAddress, 221, btSwitch, false);
        }

        //Sensor T1, T2, T3, T4 support
        public void SensorTargetsWrite(byte bAddress, byte Profile, bool bExtended,
            byte bTarget1, byte bTarget2, byte bTarget3, byte bTarget4)
        {
            // The four targets sit 4 apart, so profile 2 gives 230, 234, 238 and 242. bCmd is a
            // byte, so each += wraps past 255.
            byte bCmd = 228;
            bCmd += Profile;
            _Mode3.enhancedSet(_Line, bCmd, bAddress, 221, bTarget1, false);

            bCmd += 4;
            _Mode3.enhancedSet(_Line, bCmd, bAddress, 221, bTarget2, false);

            bCmd += 4;
            _Mode3.enhancedSet(_Line, bCmd, bAddress, 221, bTarget3, false);

            bCmd += 4;
            _Mode3.enhancedSet(_Line, bCmd, bAddress, 221, bTarget4, false);
        }

        public void SensorTargetsRead(byte bAddress, byte Profile, bool bExtended,
            ref int bTarget1, ref int bTarget2, ref int bTarget3, ref int bTarget4)
        {
            // Steps through the same 228 + profile, then +4, sequence as SensorTargetsWrite.
            byte bCmd = 228;
            bCmd += Profile;
            byte[] byteArray;
            // The outputs are ref values, so a failed query leaves whatever the caller passed in.
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, bCmd, out byteArray))
            {
                bTarget1 = byteArray[3];
            }

            bCmd += 4;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, bCmd, out byteArray))
            {
                bTarget2 = byteArray[3];
            }

            bCmd += 4;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, bCmd, out byteArray))
            {
                bTarget3 = byteArray[3];
            }

            bCmd += 4;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, bCmd, out byteArray))
            {
                bTarget4 = byteArray[3];
            }
        }

        public byte SwitchAdvancedFunctionRead(byte bAddress, bool bExtended, byte bProfile)
        {
            int byteValue = 0;

            // Base 248 plus profile, so profile 3 gives 251, and profile 8 would wrap to 0.
            byte cmd = (byte)(248 + bProfile);

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, cmd, out byteArray))
            {
                byteValue = byteArray[3];
            }

            return (byte)byteValue;
        }

        public void SwitchAdvancedFunctionWrite(byte bAddress, bool bExtended, byte bProfile, byte byteValue)
        {
            byte cmd = (byte)(248 + bProfile);
            _Mode3.enhancedSet(_Line, cmd, bAddress, 221, byteValue, false);
        }

        public byte SwitchLEDBrightnessRead(byte bAddress, bool bExtended, byte bProfile)
        {
            int byteValue = 0;
            // Base 220 plus profile with 221.
            byte cmd = (byte)(220 + bProfile);

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, cmd, out byteArray))
            {
                byteValue = byteArray[3];
            }

            return (byte)byteValue;
        }

        public void SwitchLEDBrightnessWrite(byte bAddress, bool bExtended, byte bProfile, byte byteValue)
        {
            byte cmd = (byte)(220 + bProfile);
            _Mode3.enhancedSet(_Line, cmd, bAddress, 221, byteValue, false);
        }

        public byte SwitchOverrideSequenceRead(byte bAddress)
        {
            int byteValue = 0;
            // Setting 141 with no profile offset; the writer passes true as its last argument.
            byte cmd = 141;

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, cmd, out byteArray))
            {
                byteValue = byteArray[3];
            }

            return (byte)byteValue;
        }

        public void SwitchOverrideSequenceWrite(byte bAddress, byte byteValue)
        {
            byte cmd = 141;
            bool bExtended = true;
            _Mode3.enhancedSet(_Line, cmd, bAddress, 221, byteValue, bExtended);
        }

        public byte SwitchSequenceTriggerRead(byte bAddress)
        {
            int byteValue = 0;
            // Setting 181 with no profile offset.
            byte cmd = 181;

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, cmd, out byteArray))
            {
                byteValue = byteArray[3];
            }

            return (byte)byteValue;
        }

        public void SwitchSequenceTriggerWrite(byte bAddress, byte byteValue)
        {
            byte cmd = 181;
            _Mode3.enhancedSet(_Line, cmd, bAddress, 221, byteValue, false);
        }

        public byte SwitchLEDModeRead(byte bAddress, bool bExtended, byte bProfile)
        {
            int byteValue = 0;
            // Base 224 plus profile with 221.
            byte cmd = (byte)(224 + bProfile);

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, cmd, out byteArray))
            {
                byteValue = byteArray[3];
            }

            return (byte)byteValue;
        }

        public void SwitchLEDModeWrite(byte bAddress, bool bExtended, byte bProfile, byte byteValue)
        {
            byte cmd = (byte)(224 + bProfile);
            _Mode3.enhancedSet(_Line, cmd, bAddress, 221, byteValue, false);
        }

        public byte SwitchLedColorRead(byte bAddress)
        {
            int byteValue = 0;
            // Setting 93 with no profile offset.
            byte cmd = 93;

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, cmd, out byteArray))
            {
                byteValue = byteArray[3];
            }

            return (byte)byteValue;
        }

        public void SwitchLedColorWrite(byte bAddress, byte byteValue)
        {
            byte cmd = 93;
            _Mode3.enhancedSet(_Line, cmd, bAddress, 221, byteValue, false);
        }

        public void SwitchSequenceMinsSecWrite(byte bAddress, byte byteValue)
        {
            byte cmd = 130;
            _Mode3.enhancedSet(_Line, cmd, bAddress, 221, byteValue, true);
        }

        public void SwitchEnableOnandUpWrite(byte bAddress, byte bEnable)
        {
            // Setting 191 with 221; SensorPELuxToleranceWrite writes 191 with 222.
            byte cmd = 191;
            _Mode3.enhancedSet(_Line, cmd, bAddress, 221, bEnable, false);
        }

        public void SwitchEnableOnandUpRead(byte bAddress, out byte btEnable)
        {
            byte cmd = 191;
            // Set to 0 before the query, so the out value is defined even when the query fails.
            btEnable = 0;

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, cmd, out byteArray))
            {
                btEnable = byteArray[3];
            }
        }

        public void SwitchEnhancedToggleResetWrite(byte bAddress, byte bEnable)
        {
            // Setting 140, read back by SwitchEnhancedToggleResetRead.
            byte cmd = 140;
            _Mode3.enhancedSet(_Line, cmd, bAddress, 221, bEnable, false);
        }

        public void SwitchEnhancedToggleResetRead(byte bAddress, out byte btEnable)
        {
            byte cmd = 140;
            btEnable = 0;

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, cmd, out byteArray))
            {
                btEnable = byteArray[3];
            }
        }

        public byte SwitchActionRead(byte bAddress, bool bExtended, byte btProfile, byte btSwitch)
        {
            int byteValue = 0;

            // Each switch takes a block of four profile slots, so profile 1 on switch 2 gives 204
            // + 1 + 8 = 213. The sum is an int and the cast wraps, so switch 13 with profile 3
            // gives 259, which is sent as 3.
            byte cmd = (byte)(204 + btProfile + (btSwitch * 4));

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, cmd, out byteArray))
            {
                byteValue = byteArray[3];
            }

            return (byte)byteValue;
        }

        public void SwitchActionWrite(byte bAddress, bool bExtended, byte btProfile, byte btSwitch, byte byteValue)
        {

            // Uses the same formula as SwitchActionRead, so for a given profile and switch both
            // address one setting.
            byte cmd = (byte)(204 + btProfile + (btSwitch * 4));
            _Mode3.enhancedSet(_Line, cmd, bAddress, 221, byteValue, false);
        }

        public byte SwitchSequenceOverrideModeRead(byte bAddress, byte btProfile)
        {
            int byteValue = 0;

            // Base 183 plus profile, so profile 3 gives 186, just below the 187 block of
            // SwitchSequenceOverrideTimeRead.
            byte cmd = (byte)(183 + btProfile);

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, cmd, out byteArray))
            {
                byteValue = byteArray[3];
            }

            return (byte)byteValue;
        }

        public void SwitchSequenceOverrideModeWrite(byte bAddress, byte btProfile, byte byteValue)
        {
            byte cmd = (byte)(183 + btProfile);
            _Mode3.enhancedSet(_Line, cmd, bAddress, 221, byteValue, false);
        }

        public byte SwitchSequenceOverrideTimeRead(byte bAddress, byte btProfile)
        {
            int byteValue = 0;

            // Base 187 plus profile, so profiles 0 to 3 give 187 to 190.
            byte cmd = (byte)(187 + btProfile);

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, cmd, out byteArray))
            {
                byteValue = byteArray[3];
            }

            return (byte)byteValue;
        }

        public void SwitchSequenceOverrideTimeWrite(byte bAddress, byte btProfile, byte byteValue)
        {
            byte cmd = (byte)(187 + btProfile);
            _Mode3.enhancedSet(_Line, cmd, bAddress, 221, byteValue, false);
        }

        //  ballast version 5.x.x or sensor version 26 addendum sub/driver support
        public byte[] QueryBallastExtended(byte bAddress, bool bExtended)
        {
            // Uses the direct query form: code 145 goes in the second argument and -2 in the
            // fifth, rather than the 254 form.
            byte byteCmd = 145;

            byte[] byteResult = null;
            // The success flag is dropped, so the caller gets whatever array the query put in its
            // out parameter, whether it succeeded or not.
            _Mode3.enhancedQuery(_Line, byteCmd, bAddress, 221, -2, out byteResult);

            return byteResult;
        }

        // query used to see if short address exists for enhanced addressing
        public bool QueryAddressEnhanced(byte bAddress)
        {
            byte byteCmd = 145;

            byte[] btResult;
            bool bRes = false;

            // Same code 145 as QueryBallastExtended, but only the success flag is returned and the
            // reply bytes are discarded.
            bRes = _Mode3.enhancedQuery(_Line, byteCmd, bAddress, 221, -2, out btResult);

            return (bRes);
        }
        
        public void PreProgramExtended()
        {
            byte byteCmd = 187;
            byte[] btResult;

            // The value 187 goes out through WriteDtrAll before the DaliSendM3 call, and the
            // result array from DaliSendM3 is not examined.
            _Mode3.WriteDtrAll(_Line, -2, byteCmd, -2);
            _Mode3.DaliSendM3(_Line, 0x03, 0, 255, 221, true, false, out btResult);
        }

        //Inhibit lowering commands issued to a Mode3 line
        public void Inhibit()
        {
             // Code 160 goes to address 255 twice in a row; InhibitReset sends 161 the same way.
             _Mode3.enhancedSet(_Line, 160, 255, 221, 255, true);
             _Mode3.enhancedSet(_Line, 160, 255, 221, 255, true);
        }

        //Reenable lowering commands issued to a Mode3 line
        public void InhibitReset()
        {
              _Mode3.enhancedSet(_Line, 161, 255, 221, 255, true);
              _Mode3.enhancedSet(_Line, 161, 255, 221, 255, true);
        }

        //Force a device into extended addressing mode
        public void EnableExtended()
        {
              // The same call as the second step of InitFindNew.
              _Mode3.enhancedSet(_Line, 159, 255, 221, 1, false);
        }

        //LEXNEB support
        public void SensorPELuxTargetWrite(byte bAddress, byte Profile, int nRange, float fTarget)
        {
            // Profile offset from 200 with 222; the switch function methods also use 200 +
            // profile, but with 221.
            byte cmd = (byte)(200 + Profile);
            byte byteDataLSB;
            byte byteDataMSB;
            float fRange = nRange;

            // nRange is taken as a full scale over 65535 steps, so each raw step is worth nRange /
            // 65535 lux. With nRange 1000 and fTarget 500, fLsb is about 32767.5, which gives MSB
            // 127 and LSB 255.
            fRange = fRange / 65535;
            float fLsb = fTarget / fRange;

            // The casts truncate, and a target above the full scale overflows the byte; a zero
            // nRange divides by zero, which gives infinity in float arithmetic.
            byteDataMSB = (byte)(fLsb / 256);
            byteDataLSB = (byte)(fLsb - (byteDataMSB * 256));

            // A 199 write with 0 comes before the low byte and a 199 write with 1 before the high
            // byte. SensorPELuxTargeRead repeats this sequence, so each select write must come
            // just before its data write.
            _Mode3.enhancedSet(_Line, 199, bAddress, 222, 0, false);
            _Mode3.enhancedSet(_Line, cmd, bAddress, 222, byteDataLSB, false);

            _Mode3.enhancedSet(_Line, 199, bAddress, 222, 1, false);
            _Mode3.enhancedSet(_Line, cmd, bAddress, 222, byteDataMSB, false);
        }

        //LEXNEB support
        public void SensorPELuxTargeRead(byte bAddress, byte Profile, int nRange, out float fTargetLux)
        {
            byte bCmd = (byte)(200 + Profile);
            byte[] byteArray;
            float byteValueMSB = 0;
            float fRange = nRange;

            // Uses the same full-scale step as the writer, nRange / 65535 lux per raw step.
            fRange = fRange / 65535;

            // Both bytes are read from 200 + Profile, as the write method stores them: the byte
            // select comes before each query, so the LSB comes first and then the MSB.

            fTargetLux = 0;
            _Mode3.enhancedSet(_Line, 199, bAddress, 222, 0, false);
            // The low byte is held in fTargetLux for now and is added to the high byte times 256
            // after the second query.
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 222, bCmd, out byteArray))
            {
                fTargetLux = byteArray[3];
            }

            _Mode3.enhancedSet(_Line, 199, bAddress, 222, 1, false);
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 222, bCmd, out byteArray))
            {
                byteValueMSB = byteArray[3];
                byteValueMSB = byteValueMSB * 256;
                byteValueMSB += fTargetLux;
            }

            // With nRange 1000, low byte 255 and high byte 127, the result is 32767 × 1000 /
            // 65535, about 499.99. If the second query fails, byteValueMSB stays 0 and the result
            // is 0 even when the low byte arrived.
            fTargetLux = fRange * byteValueMSB;
        }
        // Lex Twi specific support
        public void SensorLuxTwiligthOnTargetWrite(byte bAddress, float fTarget)
        {
            // Uses a fixed range of 1000 over 65536 steps, unlike the 65535 used with nRange in
            // SensorPELuxTargetWrite.
            byte cmd = 184;
            byte byteDataLSB;
            byte byteDataMSB;
            float fRange = 1000;

            fRange = fRange / 65536;
            // With fTarget 250, fRange is about 0.0152588 and fLsb is 16384, so the MSB is 64 and
            // the LSB is 0. A target of 1000 or more gives fLsb of 65536 or more, which two bytes
            // cannot hold.
            float fLsb = fTarget / fRange;

            byteDataMSB = (byte)(fLsb / 256);
            byteDataLSB = (byte)(fLsb - (byteDataMSB * 256));

            // Writes select 199 = 0 then the low byte, then select 199 = 1 then the high byte, the
            // same sequence the reader uses.
            _Mode3.enhancedSet(_Line, 199, bAddress, 222, 0, false);
            _Mode3.enhancedSet(_Line, cmd, bAddress, 222, byteDataLSB, false);

            _Mode3.enhancedSet(_Line, 199, bAddress, 222, 1, false);
            _Mode3.enhancedSet(_Line, cmd, bAddress, 222, byteDataMSB, false);
        }

        public void SensorLuxTwiligthOnRead(byte bAddress, out float fTargetLux)
        {
            // Reads setting 184 in two halves with the 199 select, the way the writer stores it.
            byte bCmd = 184;
            byte[] byteArray;
            float byteValueMSB = 0;
            float fRange = 1000;

            fRange = fRange / 65536;

            fTargetLux = 0;

            _Mode3.enhancedSet(_Line, 199, bAddress, 222, 0, false);

            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 222, bCmd, out byteArray))
            {
                fTargetLux = byteArray[3];
            }

            _Mode3.enhancedSet(_Line, 199, bAddress, 222, 1, false);

            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 222, bCmd, out byteArray))
            {
                byteValueMSB = byteArray[3];
                byteValueMSB = byteValueMSB * 256;
                byteValueMSB += fTargetLux;

                fTargetLux = fRange * byteValueMSB;
                // Convert.ToInt32 rounds to the nearest whole number, with halves going to even.
                // Bytes 64 and 0 give 16384 × 1000 / 65536, exactly 250, while a raw value of 1
                // gives about 0.015, which reads back as 0.
                fTargetLux = Convert.ToInt32(fTargetLux);
            }
        }

        public void SensorLuxTwiligthOffTargetWrite(byte bAddress, float fTarget)
        {
            // Setting 185 sits next to the 184 used for the on target and uses the same 1000 /
            // 65536 scaling.
            byte cmd = 185;
            byte byteDataLSB;
            byte byteDataMSB;
            float fRange = 1000f;

            fRange = fRange / 65536;
            float fLsb = fTarget / fRange;

            byteDataMSB = (byte)(fLsb / 256);
            byteDataLSB = (byte)(fLsb - (byteDataMSB * 256));

            _Mode3.enhancedSet(_Line, 199, bAddress, 222, 0, false);
            _Mode3.enhancedSet(_Line, cmd, bAddress, 222, byteDataLSB, false);

            _Mode3.enhancedSet(_Line, 199, bAddress, 222, 1, false);
            _Mode3.enhancedSet(_Line, cmd, bAddress, 222, byteDataMSB, false);
        }

        public void SensorLuxTwiligthOffRead(byte bAddress, out float fTargetLux)
        {
            // Scaling and rounding run after the second query whether it succeeded or not, so a
            // failed high-byte read gives 0.
            byte bCmd = 185;
            byte[] byteArray;
            float byteValueMSB = 0;
            float fRange = 1000;

            fRange = fRange / 65536;

            fTargetLux = 0;

            _Mode3.enhancedSet(_Line, 199, bAddress, 222, 0, false);

            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 222, bCmd, out byteArray))
            {
                fTargetLux = byteArray[3];
            }

            _Mode3.enhancedSet(_Line, 199, bAddress, 222, 1, false);

            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 222, bCmd, out byteArray))
            {
                byteValueMSB = byteArray[3];
                byteValueMSB = byteValueMSB * 256;
                byteValueMSB += fTargetLux;
            }

            fTargetLux = fRange * byteValueMSB;
            fTargetLux = Convert.ToInt32(fTargetLux);
        }

        public byte SensorPETwilightEnableRead(byte bAddress)
        {
            int byteValue = 0;
            // Setting 183 with 222; the switch methods use 183 + profile with 221.
            byte cmd = 183;

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 222, cmd, out byteArray))
            {
                byteValue = byteArray[3];
            }

            return (byte)byteValue;
        }

        public void SensorPETwilightEnableWrite(byte bAddress, byte byteValue)
        {
            byte cmd = 183;
            _Mode3.enhancedSet(_Line, cmd, bAddress, 222, byteValue, false);
        }

        public byte SensorPETwilightPirModeRead(byte bAddress)
        {
            int byteValue = 0;
            // Setting 155 with 222.
            byte cmd = 155;

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 222, cmd, out byteArray))
            {
                byteValue = byteArray[3];
            }

            return (byte)byteValue;
        }

        public void SensorPETwilightPirModeWrite(byte bAddress, byte byteValue)
        {
            byte cmd = 155;
            _Mode3.enhancedSet(_Line, cmd, bAddress, 222, byteValue, false);
        }

        public void SensorPECurrentLux(byte bAddress, int nRange, out float fTargetLux)
        {
            // Reads the current value as two direct settings, 21 for the low byte and then 22 for
            // the high byte, with no 199 byte select between them, unlike the lux target reads.
            byte bCmd = 0x15;  //21
            byte[] byteArray;
            float byteValueMSB = 0;
            float fRange = nRange;

            // Uses the same nRange / 65535 per raw step as the lux target methods; nRange 1000
            // with low byte 0 and high byte 128 gives 32768 × 1000 / 65535, about 500.01.
            fRange /= 65535;

            fTargetLux = 0;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 0xde, bCmd, out byteArray))
            {
                fTargetLux = byteArray[3];
            }

            bCmd += 1;//22
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 0xde, bCmd, out byteArray))
            {
                byteValueMSB = byteArray[3];
                byteValueMSB *= 256;
                byteValueMSB += fTargetLux;
                fTargetLux = fRange * byteValueMSB;
            }
        }

        public void SensorPELuxRangeWrite(byte bAddress, byte bRange)
        {
            // Setting 253 with 222; AdvancedFunctionRead queries code 253 in the direct form with
            // 221.
            byte cmd = 253;
            _Mode3.enhancedSet(_Line, cmd, bAddress, 222, bRange, false);
        }

        public void SensorPELuxRangeRead(byte bAddress, byte Profile, out byte btRange)
        {
            byte cmd = 253;

            btRange = 0;

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 222, cmd, out byteArray))
            {
                btRange = byteArray[3];
            }
        }

        public void SensorPEStepRateWrite(byte bAddress, byte bStepRate)
        {
            byte cmd = 193;
            _Mode3.enhancedSet(_Line, cmd, bAddress, 222, bStepRate, false);
        }

        public void SensorPEStepRateRead(byte bAddress, out byte btStepRate)
        {
            byte cmd = 193;
            btStepRate = 0;

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 222, cmd, out byteArray))
            {
                btStepRate = byteArray[3];
            }
        }

        public void SensorPELightActionTimeWrite(byte bAddress, byte bActionTime)
        {
            byte cmd = 192;
            _Mode3.enhancedSet(_Line, cmd, bAddress, 222, bActionTime, false);
        }

        public void SensorPELightActionTimeRead(byte bAddress, out byte btActionTime)
        {
            byte cmd = 192;
            btActionTime = 0;

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 222, cmd, out byteArray))
            {
                btActionTime = byteArray[3];
            }
        }

        public void SensorPELuxToleranceWrite(byte bAddress, byte bTolerance)
        {
            // Setting 191 with 222; SwitchEnableOnandUpWrite writes 191 with 221.
            byte cmd = 191;
            _Mode3.enhancedSet(_Line, cmd, bAddress, 222, bTolerance, false);
        }

        public void SensorPELuxToleranceRead(byte bAddress, out byte btTolerance)
        {
            byte cmd = 191;
            btTolerance = 0;

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 222, cmd, out byteArray))
            {
                btTolerance = byteArray[3];
            }
        }

        public byte QueryEnhancedDeviceType(byte bAddress, bool bExtended, out byte[] btResult)
        {
            // Reads the device type in the direct form, with code 153 in the second argument and
            // -2 in the fifth. It returns 0 on failure but hands back btResult either way.
            int byteValue = 0;
            byte byteCmd = 153;

            if (_Mode3.enhancedQuery(_Line, byteCmd, bAddress, 221, -2, out btResult))
            {
                byteValue = btResult[3];
            }

            return (byte)byteValue;
        }

        public byte QuerySwitchCount(byte bAddress, bool bExtended, out byte[] btResult)
        {
            int byteValue = 0;
            // Uses the 254 form with 0x01 as the setting, like the indexed reads, and also hands
            // back the raw reply.
            byte byteCmd = 254;

            if (_Mode3.enhancedQuery(_Line, byteCmd, bAddress, 221, 0x01, out btResult))
            {
                byteValue = btResult[3];
            }

            return (byte)byteValue;
        }

        // enhanced addressing group levels 0-7
        public byte QueryEnhancedGroupLower(byte bAddress, bool bExtended, out byte[] btResult)
        {
            int byteValue = 0;
            // 192 and 193 as direct codes give the lower and upper group bytes, and each method
            // returns the fourth reply byte.
            byte byteCmd = 192;

            if (_Mode3.enhancedQuery(_Line, byteCmd, bAddress, 221, -2, out btResult))
            {
                byteValue = btResult[3];
            }

            return (byte)byteValue;
        }


        // enhanced addressing group levels 0-7
        public byte QueryEnhancedGroupUpper(byte bAddress, bool bExtended, out byte[] btResult)
        {
            int byteValue = 0;
            byte byteCmd = 193;

            if (_Mode3.enhancedQuery(_Line, byteCmd, bAddress, 221, -2, out btResult))
            {
                byteValue = btResult[3];
            }

            return (byte)byteValue;
        }
        // clears a ballast or sensor's short address
        public void ClearShortAddressEnhanced(byte bAddress)
        {
            byte byteCmd = 128;

            // Writing 0xFF with code 128 clears the address; ChangeShortAddressEnhanced writes an
            // encoded address with the same code.
            _Mode3.enhancedSet(_Line, byteCmd, bAddress, 221, 0xFF, false);
        }

        public void ChangeShortAddressEnhanced(byte bAddress, byte newAddress)
        {
            byte byteCmd = 128;

            // Shifts left and then sets bit 0, so address 5 is sent as 11 (0x0B). The shift
            // happens in a byte, so an address above 127 loses its top bit: 130 becomes 4 and then
            // 5.
            newAddress <<= 1;
            newAddress++;

            _Mode3.enhancedSet(_Line, byteCmd, bAddress, 221, newAddress, false);
        }


        // enhance change short address
        public byte VerifyEnhancedShortAddress(byte bAddress, bool bExtended, out byte[] btResult)
        {
            int byteValue = 0;
            // Code 185 in the direct form; returns the fourth reply byte, or 0 on failure.
            byte byteCmd = 185;

            if (_Mode3.enhancedQuery(_Line, byteCmd, bAddress, 221, -2, out btResult))
            {
                byteValue = btResult[3];
            }

            return (byte)byteValue;
        }

        public byte[] QueryShortAddressExtended(byte bAddress, bool bExtended)
        {
            // Code 187 in the direct form, the same value PreProgramExtended sends through
            // WriteDtrAll. The success flag is dropped and the reply array is returned as is.
            byte byteCmd = 187;
            byte[] btResult;
            _Mode3.enhancedQuery(_Line, byteCmd, bAddress, 221, -2, out btResult);
            return btResult;
        }
        
        public void InitFindNew()
        {
            // The steps run in a set order: 143 goes out with -2 as the address, then 159 with 1
            // goes to address 255, then Inhibit sends 160 twice.
            byte cmd = 143;//INITIALISE_FIND_NEW

            _Mode3.enhancedSet(_Line, cmd, -2, 221, 0xff, true);

            cmd = 159;//ENABLE_ENHANCED_ADDRESSING 0x9F

            _Mode3.enhancedSet(_Line, cmd, 255, 221, 1, true);

            // Inhibit runs last, after 159 has gone out; InhibitReset is the matching call with
            // 161.
            Inhibit();
        }


        /// <summary>
        /// Reads setting 199, which ProfileSet writes. It returns 0 on failure, which cannot be
        /// told apart from profile 0.
        /// </summary>
        public byte ProfileGet(byte bAddress)
        {
            byte byteValue = 0;
            byte[] byteArray;

            //Use primary command block instead of IR provision as enhanced IR not in DALI spec.
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, 199, out byteArray))
            {
                byteValue = byteArray[3];
            }

            return byteValue;
        }

        public void ProfileSet(byte bAddress, byte bProfile)
        {
            byte cmd = 199;
            // Writes 199 with the profile and 221; with 222, the lux target methods write 199 with
            // 0 or 1 before each byte.
            _Mode3.enhancedSet(_Line, cmd, bAddress, 221, bProfile, false);
        }

        public byte DecodeSelect(byte Selected)
        {
            byte prog = 0xff;

            // Only values above 0x80 decode. 0x85 gives 0x05 after the mask and 2 after halving,
            // since integer division drops bit 0. 0x80 itself and anything lower return 0xff, as
            // does the 0 that a failed SelectionFind returns.
            if (Selected > 0x80)
            {
                prog = Selected;
                prog &= 0x7f;
                prog /= 2;
            }

            return prog;
        }


        // switch timing support
        public void SwitchTimingWrite(byte bAddress, byte Deboune, byte ShortPress,
                byte LongPressStart, byte LongPressRepeat, byte ReleaseDebounce, byte MaxShortTime)
        {
            // Writes six settings in a fixed order, 244 to 247 for the first four and then 154 and
            // 150; SwitchTimingRead queries the same numbers.
            _Mode3.enhancedSet(_Line, 244, bAddress, 221, Deboune, false);
            _Mode3.enhancedSet(_Line, 245, bAddress, 221, ShortPress, false);
            _Mode3.enhancedSet(_Line, 246, bAddress, 221, LongPressStart, false);
            _Mode3.enhancedSet(_Line, 247, bAddress, 221, LongPressRepeat, false);
            _Mode3.enhancedSet(_Line, 154, bAddress, 221, ReleaseDebounce, false);
            _Mode3.enhancedSet(_Line, 150, bAddress, 221, MaxShortTime, false);
        }

        // switch timing support
        public void SwitchTimingRead(byte bAddress, out byte Deboune, out byte ShortPress, out byte LongPressStart,
                                 out byte LongPressRepeat, out byte ReleaseDebounce, out byte MaxShortTime)
        {
            // All outputs start at 0, so a failed query leaves its own field at 0 while the
            // remaining queries still run.
            Deboune = 0;
            ShortPress = 0;
            LongPressStart = 0;
            LongPressRepeat = 0;
            ReleaseDebounce = 0;
            MaxShortTime = 0;

            byte[] btResult;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, 244, out btResult))
                Deboune = btResult[3];

            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, 245, out btResult))
                ShortPress = btResult[3];

            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, 246, out btResult))
                LongPressStart = btResult[3];

            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, 247, out btResult))
                LongPressRepeat = btResult[3];

            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, 154, out btResult))
                ReleaseDebounce = btResult[3];

            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, 150, out btResult))
                MaxShortTime = btResult[3];
        }

        public void UserSequenceWrite(byte bAddress, byte SeqID, byte Cmd1, byte Delay1, byte Cmd2, byte Delay2, byte Cmd3)
        {
            // Each sequence takes five consecutive settings from 166 + 5 × SeqID, so SeqID 2 gives
            // 176 to 180. SeqID * 5 is cast to byte and each sum is cast again, so large IDs wrap:
            // SeqID 18 gives 90, and 166 + 90 is sent as 0.
            byte bSeq = (byte)(SeqID * 5);
            _Mode3.enhancedSet(_Line, (byte)(166 + bSeq), bAddress, 221, Cmd1, false);
            _Mode3.enhancedSet(_Line, (byte)(167 + bSeq), bAddress, 221, Delay1, false);
            _Mode3.enhancedSet(_Line, (byte)(168 + bSeq), bAddress, 221, Cmd2, false);
            _Mode3.enhancedSet(_Line, (byte)(169 + bSeq), bAddress, 221, Delay2, false);
            _Mode3.enhancedSet(_Line, (byte)(170 + bSeq), bAddress, 221, Cmd3, false);
        }

        public void UserSequenceRead(byte bAddress, byte SeqID, out byte Cmd1, out byte Delay1,
                                                    out byte Cmd2, out byte Delay2, out byte Cmd3)
        {
            byte[] btResult;
            // Uses the same layout as UserSequenceWrite; each output stays 0 when its query fails.
            byte bSeq = (byte)(SeqID * 5);
            Cmd1 = 0;
            Cmd2 = 0;
            Cmd3 = 0;
            Delay1 = 0;
            Delay2 = 0;

            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, (byte)(166 + bSeq), out btResult))
                Cmd1 = btResult[3];

            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, (byte)(167 + bSeq), out btResult))
                Delay1 = btResult[3];

            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, (byte)(168 + bSeq), out btResult))
                Cmd2 = btResult[3];

            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, (byte)(169 + bSeq), out btResult))
                Delay2 = btResult[3];

            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, (byte)(170 + bSeq), out btResult))
                Cmd3 = btResult[3];
        }

        public void ProfileSequenceWrite(byte bAddress, byte Profile, byte Cmd1, byte Delay1, byte Cmd2, byte Delay2, byte Cmd3)
        {
            // 0x22 takes Profile + 8 first, so profile 1 is sent as 9. After that each slot is a
            // pair of writes: 0x23 with the slot index 0 to 4, then 0x24 with the slot's value.
            // The index write comes first in each pair, and ProfileSequenceRead keeps that order.
            _Mode3.enhancedSet(_Line, 0x22, bAddress, 221, (Byte)(Profile + 8), false);
            _Mode3.enhancedSet(_Line, 0x23, bAddress, 221, 0, false);
            _Mode3.enhancedSet(_Line, 0x24, bAddress, 221, Cmd1, false);
            _Mode3.enhancedSet(_Line, 0x23, bAddress, 221, 1, false);
            _Mode3.enhancedSet(_Line, 0x24, bAddress, 221, Delay1, false);
            _Mode3.enhancedSet(_Line, 0x23, bAddress, 221, 2, false);
            _Mode3.enhancedSet(_Line, 0x24, bAddress, 221, Cmd2, false);
            _Mode3.enhancedSet(_Line, 0x23, bAddress, 221, 3, false);
            _Mode3.enhancedSet(_Line, 0x24, bAddress, 221, Delay2, false);
            _Mode3.enhancedSet(_Line, 0x23, bAddress, 221, 4, false);
            _Mode3.enhancedSet(_Line, 0x24, bAddress, 221, Cmd3, false);
        }

        public void ProfileSequenceRead(byte bAddress, byte Profile, byte SeqID, out byte Cmd1, out byte Delay1,
                                                                              out byte Cmd2, out byte Delay2, out byte Cmd3)
        {
            byte[] btResult;

            Cmd1 = 0;
            Cmd2 = 0;
            Cmd3 = 0;
            Delay1 = 0;
            Delay2 = 0;

            // Sets 0x22 and then each 0x23 index before querying 0x24 in the 254 form, so each
            // query follows the index write for its own slot.
            _Mode3.enhancedSet(_Line, 0x22, bAddress, 221, (Byte)(Profile + 8), true);
            _Mode3.enhancedSet(_Line, 0x23, bAddress, 221, 0, true);
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, 0x24, out btResult))
                Cmd1 = btResult[3];

            _Mode3.enhancedSet(_Line, 0x23, bAddress, 221, 1, true);
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, 0x24, out btResult))
                Delay1 = btResult[3];

            _Mode3.enhancedSet(_Line, 0x23, bAddress, 221, 2, true);
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, 0x24, out btResult))
                Cmd2 = btResult[3];
                
            _Mode3.enhancedSet(_Line, 0x23, bAddress, 221, 3, true);
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, 0x24, out btResult))
                Delay2 = btResult[3];

            _Mode3.enhancedSet(_Line, 0x23, bAddress, 221, 4, true);
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, 0x24, out btResult))
                Cmd3 = btResult[3];
        }

        public byte AdvancedFunctionRead(byte bAddress)
        {
            // Code 253 in the direct form rather than the 254 form; SensorPELuxRangeRead uses 253
            // as a setting with 222.
            byte cmd = 253;
            byte[] byteArray;
            byte byteStatus = 0;

            //Use primary command block instead of IR provision as enhanced IR not in DALI spec.
            if (_Mode3.enhancedQuery(_Line, cmd, bAddress, 221, -2, out byteArray))
            {
                byteStatus = byteArray[3];
            }

            return byteStatus;
        }

        public void SensorPEALLCWrite(byte bAddress, byte Target, byte byRatio)
        {
            // Target numbers start at 1, so target 1 gives 0xF4 (244) and target 4 gives 247.
            // Target 0 gives 243, since the subtraction runs in int before the cast.
            byte cmd = (byte)(0xF4 + (Target - 1));
            _Mode3.enhancedSet(_Line, cmd, bAddress, 222, byRatio, false);
        }

        public void SensorPEALLCRead(byte bAddress, byte Target, out byte byRatio)
        {
            byte cmd = (byte)(0xF4 + (Target - 1));
            byRatio = 0;

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 222, cmd, out byteArray))
            {
                byRatio = byteArray[3];
            }
        }

        //LEXNEB support
        public void SensorStatusRead(byte bAddress, out byte byStatus)
        {
            // Reads single-byte setting 194; the output stays 0 on failure.
            byte cmd = 194;
            byStatus = 0;

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 222, cmd, out byteArray))
            {
                byStatus = byteArray[3];
            }
        }
        //Flex Specific commands
        public void SensorMotionTurnOnWrite(byte bAddress, byte btEnable)
        {
            // Setting 182 with 222. The methods below for 176, 178 and 0xB4 (180) follow the same
            // write and read pattern.
            byte cmd = 182;
            _Mode3.enhancedSet(_Line, cmd, bAddress, 222, btEnable, false);
        }

        public void SensorMotionTurnOnRead(byte bAddress, out byte btEnable)
        {
            byte cmd = 182;
            btEnable = 0;

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 222, cmd, out byteArray))
            {
                btEnable = byteArray[3];
            }

        }

        public void SensorTriggeredByOthersWrite(byte bAddress, byte btEnable)
        {
            byte cmd = 176;
            _Mode3.enhancedSet(_Line, cmd, bAddress, 222, btEnable, false);
        }

        public void SensorTriggeredByOthersRead(byte bAddress, out byte btEnable)
        {
            byte cmd = 176;
            btEnable = 0;

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 222, cmd, out byteArray))
            {
                btEnable = byteArray[3];
            }
        }

        public void SensorLastOnWrite(byte bAddress, byte btEnable)
        {
            byte cmd = 178;
            _Mode3.enhancedSet(_Line, cmd, bAddress, 222, btEnable, false);
        }

        public void SensorLastOnRead(byte bAddress, out byte btEnable)
        {
            byte cmd = 178;
            btEnable = 0;

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 222, cmd, out byteArray))
            {
                btEnable = byteArray[3];
            }
        }

        public void SensorOffOnSceneWrite(byte bAddress, byte btEnable)
        {
            byte cmd = 0xb4;
            _Mode3.enhancedSet(_Line, cmd, bAddress, 222, btEnable, false);
        }

        public void SensorOffOnSceneRead(byte bAddress, out byte btEnable)
        {
            byte cmd = 0xb4;
            btEnable = 0;

            byte[] byteArray;
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 222, cmd, out byteArray))
            {
                btEnable = byteArray[3];
            }
        }

        public byte QueryEnhancedVersionNumber(byte bAddress, bool bExtended, out byte[] btResult)
        {
            int byteValue = 0;
            // 0x97 (151) in the direct form; QueryEnhancedVersionNumberII uses 0xff the same way.
            byte byteCmd = 0x97;

            if (_Mode3.enhancedQuery(_Line, byteCmd, bAddress, 221, -2, out btResult))
            {
                byteValue = btResult[3];
            }

            return (byte)byteValue;
        }


        public byte QueryEnhancedVersionNumberII(byte bAddress, bool bExtended, out byte[] btResult)
        {
            int byteValue = 0;
            byte byteCmd = 0xff;

            if (_Mode3.enhancedQuery(_Line, byteCmd, bAddress, 221, -2, out btResult))
            {
                byteValue = btResult[3];
            }

            return (byte)byteValue;
        }

        public bool GetVersion(byte bAddress, out byte btLow, out byte btHigh)
        {
            bool bPassed = true;
            byte[] byteArray;

            // Writes 0x9d with 0 and 0x9e with 9 first; the two 0xc5 queries after them give the
            // high byte and then the low byte.
            _Mode3.enhancedSet(_Line, 0x9d, bAddress, 221, 0, false);
            _Mode3.enhancedSet(_Line, 0x9e, bAddress, 221, 9, false);

            btLow = 0;
            btHigh = 0;

            // A failed first query still lets the second one run. bPassed ends false if either
            // query failed, and the byte that failed stays 0.
            if (_Mode3.enhancedQuery(_Line, 0xc5, bAddress, 221, -2, out byteArray))
            {
                btHigh = byteArray[3];
            }
            else
                bPassed = false;

            if (_Mode3.enhancedQuery(_Line, 0xc5, bAddress, 221, -2, out byteArray))
            {
                btLow = byteArray[3];
            }
            else
                bPassed = false;

            return bPassed;
        }

        public uint GetEnhancedSerialNumber(byte bAddress)
        {
            // Starts as four zero bytes, so a failed query leaves its slot at 0 and the loop goes
            // on.
            byte[] byteArray = new byte[4];

            // Writes 0x9d with 0 and 0x9e with 0xb, then runs four 0xc5 queries, the same pattern
            // as GetVersion and TryQueryGTIN.
            _Mode3.enhancedSet(_Line, 0x9d, bAddress, 221, 0, true);
            _Mode3.enhancedSet(_Line, 0x9e, bAddress, 221, 0xb, true);

            byte[] btResult;
            // Successive replies fill slots 3 down to 0, so replies 0x12, 0x34, 0x56 and 0x78 give
            // 0x12345678 on a little-endian machine.
            for (int intIndex = 3; intIndex >= 0; intIndex--)
            {
                if (_Mode3.enhancedQuery(_Line, 0xc5, bAddress, 221, -2, out btResult))
                {
                    byteArray[intIndex] = btResult[3];
                }
            }

            // BitConverter follows the machine's byte order; on a little-endian machine
            // byteArray[0] is the least significant byte, so the last reply is the lowest byte.
            uint uiResult = BitConverter.ToUInt32(byteArray, 0);
            return uiResult;
        }

        // To reset archive memory if cannot invoke using Range.Apply 
        public void FactoryReset(byte bAddress)
        {
            // Code 0x29 with 0x52 as the value and true as the last argument.
            byte byteCmd = 0x29;
            _Mode3.enhancedSet(_Line, byteCmd, bAddress, 221, 0x52, true);
        }

        //Sensor Type 
        public byte QueryEnhancedSlaveType(byte bAddress)
        {
            byte[] btResult;

            // Setting 0x5e in the 254 form; SetEnhancedSlaveType writes the same number.
            if (_Mode3.enhancedQuery(_Line, 254, bAddress, 221, 0x5e, out btResult))
            {
                return btResult[3];
            }

            // Here 255, not 0, marks a failed query.
            return 255;

        }

        public void SetEnhancedSlaveType(byte bAddress, byte btySlaveType)
        {
            _Mode3.enhancedSet(_Line, 0x5e, bAddress, 221, btySlaveType, true);
        }

        public long QueryGTIN(byte bAddress)
        {
            bool bPassed = false;
            int intTrial = 0;
            long gtin = 0;

            // Makes at most three attempts, since intTrial++ < 3 passes for 0, 1 and 2. Each
            // attempt runs TryQueryGTIN from the start, selecting the memory bank and address
            // again.
            while ((!bPassed) && (intTrial++ < 3))
            {
                bPassed = TryQueryGTIN(bAddress, out gtin);
            }

            if (!bPassed)
            {
                // A 0 returned on failure cannot be told apart from a GTIN of 0, and a partial
                // result from the last attempt is dropped.
                return 0;
            }

            return gtin;

        }

        private bool TryQueryGTIN(byte bAddress, out long gtin)
        {
            // Select memory bank 0
            byte byteCmd = 0x9D;
            bool bPassed = true;
            _Mode3.enhancedSet(_Line, byteCmd, bAddress, 221, 0x00, true);

            // Select address 3
            byteCmd = 0x9E;
            _Mode3.enhancedSet(_Line, byteCmd, bAddress, 221, 0x03, true);

            // Eight bytes, so that the six read fill the low ones of a long.
            byte[] byteArray = new byte[8];
            byte[] btResult;

            // The loop stops after the first failed read, so the remaining slots keep 0. Replies
            // go into slots 5 down to 0, which makes the first byte read the most significant byte
            // of the 48-bit value on a little-endian machine.
            for (int intIndex = 5; intIndex >= 0 && bPassed != false; intIndex--)
            {
                byteCmd = 0xC5;
                if (_Mode3.enhancedQuery(_Line, byteCmd, bAddress, 221, -0x02, out btResult))
                {
                    byteArray[intIndex] = btResult[3];
                }
                else
                {
                    bPassed = false;
                }
            }

            // All six bytes read reach the long; the two above them stay zero.
            gtin = BitConverter.ToInt64(byteArray, 0);

            return bPassed;
        }
    }
}
