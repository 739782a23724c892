/*
 * Presents one extended query result for an emergency timing value carried in a high and a low
 * byte, with Dtr selecting which timing is meant. Setters notify only when a value changes. The
 * descriptive text and edit flags come from the manager registered for device type 1 in
 * ExtendedQueryHelper, whatever DeviceType holds.
 */
using System;

namespace Lorsalix.App.DALI.Common.ExtendedQuery
{
    public class ExtendedEmergencyTimingQueryResult : Lorsalix.App.Common.BasePropertyAwareObject, IExtendedQueryResult
    {
        private byte _DeviceType;
        private byte _Query;
        private byte _Dtr;
        private byte _HighValue;
        private byte _LowValue;

        #region IExtendedQueryResult Members

        public byte DeviceType
        {
            get
            {
                return _DeviceType;
            }
            set
            {
                if (_DeviceType != value)
                {
                    _DeviceType = value;

                    this.SendPropertyChanged(() => this.DeviceType);
                }
            }
        }

        public byte Query
        {
            get
            {
                return _Query;
            }
            set
            {
                if (_Query != value)
                {
                    _Query = value;

                    this.SendPropertyChanged(() => this.Query);
                }
            }
        }

        public byte Dtr
        {
            get
            {
                return _Dtr;
            }
            set
            {
                if (_Dtr != value)
                {
                    _Dtr = value;

                    this.SendPropertyChanged(() => this.Dtr);
                }
            }
        }

        public byte HighValue
        {
            get
            {
                return _HighValue;
            }
            set
            {
                if (_HighValue != value)
                {
                    _HighValue = value;

                    this.SendPropertyChanged(() => this.HighValue);
                }
            }
        }

        public byte LowValue
        {
            get
            {
                return _LowValue;
            }
            set
            {
                if (_LowValue != value)
                {
                    _LowValue = value;

                    this.SendPropertyChanged(() => this.LowValue);
                }
            }
        }

        public string QueryDescription
        {
            get
            {
                // Dtr is passed as the command parameter, so the text can name the timing being
                // read.
                return ExtendedQueryHelper.GetCommandText(_DeviceType, _Query, _Dtr);
            }
        }

        public string ResultDescription
        {
            get
            {
                // The manager is looked up on every read. If the lookup for type 1 gives no
                // emergency manager, only the low byte is shown, for example high 1 and low 44
                // give "44".
                var manager = ExtendedQueryHelper.GetQueryManager(1) as EmergencyExtendedQueryManager;

                if (manager != null)
                {
                    return manager.GetEmergencyTimingValueText(_Dtr, _HighValue, _LowValue);
                }

                return Convert.ToString(_LowValue);
            }
        }

        public bool IsEditable
        {
            get
            {
                var manager = ExtendedQueryHelper.GetQueryManager(1) as EmergencyExtendedQueryManager;

                if (manager != null)
                {
                    // Without the emergency manager the timing is treated as not editable.
                    return manager.IsEmergencyTimingEditable(_Dtr);
                }

                return false;
            }
        }

        public bool IsClearable
        {
            get
            {
                var manager = ExtendedQueryHelper.GetQueryManager(1) as EmergencyExtendedQueryManager;

                if (manager != null)
                {
                    // Without the emergency manager the timing is treated as not clearable.
                    return manager.IsEmergencyTimingClearable(_Dtr);
                }

                return false;
            }
        }

        #endregion
    }
}
