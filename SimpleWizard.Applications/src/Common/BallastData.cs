using System.Linq;

namespace SimpleWizard.Applications.Common
{
    /// <summary>
    /// The settings read from and written to one control gear.
    /// </summary>
    public class BallastData
    {
        /// <summary>
        /// The sixteen DALI scenes, each disabled until read.
        /// </summary>
        private readonly ArcPowerLevel[] _Scenes = Enumerable.Range(0, 16).Select(i => new ArcPowerLevel(255)).ToArray();

        public ArcPowerLevel Maximum { get; set; }

        public ArcPowerLevel Minimum { get; set; }

        public PowerOnLevel PowerOnLevel { get; set; }

        public ArcPowerLevel[] Scenes
        {
            get { return _Scenes; }
        }

        public byte FadeTime { get; set; }

        public byte FadeRate { get; set; }

        /// <summary>
        /// The answer to QUERY FADE TIME/FADE RATE: the fade time in the high nibble, the fade
        /// rate in the low nibble.
        /// </summary>
        public byte FadeTimeFadeRate
        {
            set
            {
                FadeTime = (byte)(value >> 4);
                FadeRate = (byte)(value & 0x0F);
            }
        }

        public string FadeTimeTextShort
        {
            get { return DaliQueryHelper.GetFadeTimeText(FadeTime, true, false); }
        }

        public string FadeRateTextShort
        {
            get { return DaliQueryHelper.GetFadeRateText(FadeRate, true, false); }
        }
    }
}
