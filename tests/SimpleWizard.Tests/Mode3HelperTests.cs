/*
 * Table tests of two static decoders in Mode3Helper. One splits a DALI target byte into broadcast,
 * group and direct parts. The other names the single status flag set in an addressing status byte.
 */
using Lorsalix.App.IO.Helper;
using Xunit;

namespace SimpleWizard.Tests
{
    public class Mode3HelperTests
    {
        [Theory]
        [InlineData(0x9E, false, true, true, 15)]
        [InlineData(0x85, false, true, false, 2)]
        [InlineData(0x04, false, false, true, 0xFF)]
        [InlineData(0xFE, true, false, true, 0xFF)]
        [InlineData(0xFF, true, false, false, 0xFF)]
        public void ExtractTargetDecodesBroadcastGroupAndDirect(byte target, bool broadcast, bool grouped, bool direct, byte group)
        {
            // The rows fit this layout. 0x9E and 0x85 start with the bits 100 and are groups, with
            // group (t >> 1) & 0x0F giving 15 and 2. 0xFE and 0xFF are broadcast. A clear low bit
            // means direct. Targets that are not groups give group 0xFF.
            Mode3Helper.ExtractTarget(target, out bool isBroadcast, out bool isGrouped, out bool isDirect, out byte groupId);

            Assert.Equal(broadcast, isBroadcast);
            Assert.Equal(grouped, isGrouped);
            Assert.Equal(direct, isDirect);
            Assert.Equal(group, groupId);
        }

        [Theory]
        [InlineData(0x01, "Addressing is in progress")]
        [InlineData(0x02, "Addressing has completed, no new devices found")]
        [InlineData(0x04, "Addressing has completed, new devices found")]
        [InlineData(0x08, "Addressing has terminated early")]
        [InlineData(0x10, "Addressing has timed out after 15 minutes")]
        [InlineData(0x20, "Addressing has completed, possible overloaded bus")]
        [InlineData(0x40, "Addressing has failed consecutive times to address a device")]
        [InlineData(0x06, "Not addressing")]
        public void AddressingResultNamesOneStatusFlag(byte status, string text)
        {
            // 0x06 has two flags set, so it matches no single message and gives Not addressing.
            Assert.Equal(text, Mode3Helper.GetAddressingResult(status));
        }
    }
}
