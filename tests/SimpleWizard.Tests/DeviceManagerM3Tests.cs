/*
 * Drives DeviceManagerM3 on line B, where the constructor places three control gears at addresses
 * 0, 1 and 2. One test checks the free-address search from both ends and moving a gear. The other
 * checks that identify, after a broadcast Off, leaves only the chosen gear lit.
 */
using System.Linq;
using Lorsalix.App.Common;
using Lorsalix.App.IO.Common;
using Lorsalix.App.IO.Cyvetia;
using Mode3serial;
using SimpleWizard.Applications.Logic;
using Xunit;

namespace SimpleWizard.Tests
{
    /// <summary>
    /// What the ECG sort (step 4) does through DeviceManagerM3 on line B of the stand-in.
    /// </summary>
    public class DeviceManagerM3Tests
    {
        private readonly PSmodethree _Ps = new PSmodethree("DM3-TEST");
        private readonly DeviceManagerM3 _Manager;

        public DeviceManagerM3Tests()
        {
            _Manager = new DeviceManagerM3(_Ps) { Line = DaliLine.LineB };
            for (byte address = 0; address < 3; address++)
                _Ps.AddControlGear(1, address, 0x100 + address);
        }

        [Fact]
        public void MoveAddressUsesTheNextFreeAddress()
        {
            // With addresses 0 to 2 taken, true searches from the top and gives 63, and false
            // searches from the bottom and gives 3.
            Assert.Equal(63, _Manager.GetECGNextFreeAddress(true));
            Assert.Equal(3, _Manager.GetECGNextFreeAddress(false));

            byte free = _Manager.GetECGNextFreeAddress(true);
            _Manager.MoveAddress(1, free, false);

            Assert.Equal(new byte[] { 0, 63, 2 }, _Ps.Supply.Lines[1].ControlGears.Select(g => g.ShortAddress));
            // Address 1 is free after the move, so the bottom-up search returns it.
            Assert.Equal(1, _Manager.GetECGNextFreeAddress(false));
        }

        [Fact]
        public void IdentifyLightsOnlyTheChosenGear()
        {
            _Manager.SendCommand(DtiBroadcast.All, (byte)DtiCommands.Off);
            Assert.All(_Ps.Supply.Lines[1].ControlGears, g => Assert.Equal(0, g.ActualLevel));

            _Manager.Identify(new CyvetiaDevice { Address = 2, Line = 1 }, DeviceIndentification.Manual, true, true);
            _Manager.EndIdentify();

            // After EndIdentify only gear 2 is at 254. The other gears keep the level 0 set by
            // Off.
            Assert.Equal(new byte[] { 0, 0, 254 }, _Ps.Supply.Lines[1].ControlGears.Select(g => g.ActualLevel));
        }
    }
}
