using System.ComponentModel.Composition;
using Lorsalix.App.IO.Common;
using Lorsalix.App.Common;

namespace Lorsalix.App.IO.Cyvetia
{
    /// <summary>
    /// Exported as a non-shared part, so every sequence keeps its own actions and delays.
    /// </summary>
    [Export(typeof(ICyvetiaSequence))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CyvetiaSequence : BasePropertyAwareObject, ICyvetiaSequence
    {
        /// <summary>
        /// Chooses the delay encoding in EncodeDelay and DecodeDelay; changing it reinterprets
        /// Delay1 and Delay2 without raising change events for them.
        /// </summary>
        private bool _SupportDelayInSecond;
        public bool SupportDelayInSecond
        {
            get
            {
                return _SupportDelayInSecond;
            }
            set
            {
                if (_SupportDelayInSecond != value)
                {
                    _SupportDelayInSecond = value;
                    SendPropertyChanged(() => this.SupportDelayInSecond);
                }
            }
        }

        private byte _Action1;
        /// <summary>
        /// Get or set the action code
        /// </summary>
        public byte Action1
        {
            get
            {
                return _Action1;
            }
            set
            {
                if (_Action1 != value)
                {
                    _Action1 = value;
                    SendPropertyChanged(() => this.Action1);
                }
            }
        }

        private byte _Action2;
        /// <summary>
        /// Get or set the action code
        /// </summary>
        public byte Action2
        {
            get
            {
                return _Action2;
            }
            set
            {
                if (_Action2 != value)
                {
                    _Action2 = value;
                    SendPropertyChanged(() => this.Action2);
                }
            }
        }

        private byte _Action3;
        /// <summary>
        /// Get or set the action code
        /// </summary>
        public byte Action3
        {
            get
            {
                return _Action3;
            }
            set
            {
                if (_Action3 != value)
                {
                    _Action3 = value;
                    SendPropertyChanged(() => this.Action3);
                }
            }
        }

        /// <summary>
        /// Get or set the encoded delay
        /// </summary>
        public byte Delay1
        {
            // The encoded byte is built on each read from the unit flag and the value, so it
            // always follows the current SupportDelayInSecond.
            get
            {
                return EncodeDelay(_IsDelay1InMinute, _Delay1Value);
            }
            // Decodes with the current SupportDelayInSecond, so that flag should be set before a
            // raw delay is loaded.
            set
            {
                // Writes through the properties so Delay1 change events fire only when the unit or
                // the value really changes.
                bool isDelayInMinute;
                byte delayValue;
                DecodeDelay(value, out isDelayInMinute, out delayValue);
                IsDelay1InMinute = isDelayInMinute;
                Delay1Value = delayValue;
            }
        }

        /// <summary>
        /// Get or set the encoded delay
        /// </summary>
        public byte Delay2
        {
            get
            {
                return EncodeDelay(_IsDelay2InMinute, _Delay2Value);
            }
            set
            {
                bool isDelayInMinute;
                byte delayValue;
                DecodeDelay(value, out isDelayInMinute, out delayValue);
                IsDelay2InMinute = isDelayInMinute;
                Delay2Value = delayValue;
            }
        }

        bool _IsDelay1InMinute;
        public bool IsDelay1InMinute
        {
            get
            {
                return _IsDelay1InMinute;
            }
            set
            {
                if (_IsDelay1InMinute != value)
                {
                    _IsDelay1InMinute = value;
                    SendPropertyChanged(() => this.IsDelay1InMinute);
                    // when the unit changed, we know the delay1 changed too
                    SendPropertyChanged(() => this.Delay1);
                }
            }
        }

        byte _Delay1Value;
        public byte Delay1Value
        {
            get
            {
                return _Delay1Value;
            }
            set
            {
                if (_Delay1Value != value)
                {
                    _Delay1Value = value;
                    SendPropertyChanged(() => this.Delay1Value);
                    // when the value changed, we know the delay1 changed too
                    SendPropertyChanged(() => this.Delay1);
                }
            }
        }

        bool _IsDelay2InMinute;
        public bool IsDelay2InMinute
        {
            get
            {
                return _IsDelay2InMinute;
            }
            set
            {
                if (_IsDelay2InMinute != value)
                {
                    _IsDelay2InMinute = value;
                    SendPropertyChanged(() => this.IsDelay2InMinute);
                    // when the unit changed, we know the delay2 changed too
                    SendPropertyChanged(() => this.Delay2);
                }
            }
        }

        byte _Delay2Value;
        public byte Delay2Value
        {
            get
            {
                return _Delay2Value;
            }
            set
            {
                if (_Delay2Value != value)
                {
                    _Delay2Value = value;
                    SendPropertyChanged(() => this.Delay2Value);
                    // when the value changed, we know the delay2 changed too
                    SendPropertyChanged(() => this.Delay2);
                }
            }
        }

        /// <summary>
        /// Encode the delay based on the support feature
        /// </summary>
        /// <param name="isDelayInMinute"></param>
        /// <param name="delayValue"></param>
        /// <returns></returns>
        protected byte EncodeDelay(bool isDelayInMinute, byte delayValue)
        {
            // Bit 7 is the unit flag and bits 0 to 6 hold the count: 5 minutes gives 0x85, and 10
            // seconds gives 5.
            if (_SupportDelayInSecond) // with new feature
            {
                // minutes are stored as is, each second unit is 2 seconds
                if (isDelayInMinute)
                    return (byte)((delayValue & 0x7f) | 0x80);
                else
                    return (byte)((delayValue / 2) & 0x7f);
            }
            else // without the new feature
            {
                // no unit is given, all information is value
                return delayValue;
            }
        }

        /// <summary>
        /// Decode the delay based on the support feature
        /// </summary>
        /// <param name="delay"></param>
        /// <param name="isDelayInMinute"></param>
        /// <param name="delayValue"></param>
        protected void DecodeDelay(byte delay, out bool isDelayInMinute, out byte delayValue)
        {
            if (_SupportDelayInSecond) // with new feature
            {
                // if it's entered in minute, get the value
                isDelayInMinute = (BitwiseHelper.GetBit(delay, 7) == 1);
                // Bit 7 is removed so the remaining seven bits are the count.
                delayValue = (byte)BitwiseHelper.ClearBit(delay, 7);
                // if it's not in minute, need to times 2 to get the real delay value
                if (!isDelayInMinute)
                    delayValue = (byte)(delayValue * 2);
            }
            else // without the new feature
            {
                // Raw values are always treated as minutes when the second encoding is off.
                isDelayInMinute = true; // default is in minute
                delayValue = delay;
            }
        }

    }
}
