using Lorsalix.App.IO.Common;
using Lorsalix.App.Common;

namespace Lorsalix.App.IO.Cyvetia
{
    /// <summary>
    /// Holds four ratio targets, each in steps of 1% of total lux, so a value of 50 means half.
    /// </summary>
    public class CyvetiaSensorProfilePE : BasePropertyAwareObject, ICyvetiaSensorProfilePE
    {
        /// <summary>
        /// Get or set the target lux 1% unit of total lux 
        /// </summary>
        private short _RatioTarget1;
        public short RatioTarget1
        {
            get
            {
                return _RatioTarget1;
            }
            set
            {
                if (_RatioTarget1 != value)
                {
                    _RatioTarget1 = value;
                    SendPropertyChanged(() => this.RatioTarget1);
                }
            }
        }

        /// <summary>
        /// Get or set the target lux 1% unit of total lux 
        /// </summary>
        private short _RatioTarget2;
        public short RatioTarget2
        {
            get
            {
                return _RatioTarget2;
            }
            set
            {
                if (_RatioTarget2 != value)
                {
                    _RatioTarget2 = value;
                    SendPropertyChanged(() => this.RatioTarget2);
                }
            }
        }

        /// <summary>
        /// Get or set the target lux 1% unit of total lux 
        /// </summary>
        private short _RatioTarget3;
        public short RatioTarget3
        {
            get
            {
                return _RatioTarget3;
            }
            set
            {
                if (_RatioTarget3 != value)
                {
                    _RatioTarget3 = value;
                    SendPropertyChanged(() => this.RatioTarget3);
                }
            }
        }

        /// <summary>
        /// Get or set the target lux 1% unit of total lux 
        /// </summary>
        private short _RatioTarget4;
        public short RatioTarget4
        {
            get
            {
                return _RatioTarget4;
            }
            set
            {
                if (_RatioTarget4 != value)
                {
                    _RatioTarget4 = value;
                    SendPropertyChanged(() => this.RatioTarget4);
                }
            }
        }
    }

}
