using System;
using System.Globalization;

namespace SimpleWizard.Applications.Common
{
    /// <summary>
    /// A DALI arc power level: 0 is off, 1 to 254 follow the logarithmic dimming curve, 255 is
    /// "no level" (for a scene: the scene is disabled).
    /// </summary>
    public class ArcPowerLevel
    {
        public ArcPowerLevel(byte value)
        {
            Value = value;
        }

        public byte Value { get; set; }

        /// <summary>
        /// The level as a percentage of full light.
        /// </summary>
        public virtual string Text
        {
            get
            {
                if (Value == 0)
                {
                    return "Off";
                }
                if (Value == 255)
                {
                    return "Disabled";
                }
                // DALI curve: 1 gives 0.1 % and 254 gives 100 %.
                double percent = Math.Pow(10, (Value - 1) * 3.0 / 253 - 1);
                return percent.ToString("0.#", CultureInfo.InvariantCulture) + "%";
            }
        }
    }
}
