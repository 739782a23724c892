/*
 * Holds one extended query's device type, command, parameter and single result byte for binding.
 * It turns them into text and edit flags through ExtendedQueryHelper, keyed by DeviceType. The
 * descriptive properties are computed on each read, but a setter raises change only for its own
 * property, not for the descriptions built from it.
 */
namespace Lorsalix.App.DALI.Common.ExtendedQuery
{
    public class ExtendedQueryResult : Lorsalix.App.Common.BasePropertyAwareObject, IExtendedQueryResult
    {
        private byte _DeviceType;
        private byte _Query;
        private byte _QueryParam;
        private byte _Result;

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

        public byte QueryParam
        {
            get
            {
                return _QueryParam;
            }
            set
            {
                if (_QueryParam != value)
                {
                    _QueryParam = value;

                    this.SendPropertyChanged(() => this.QueryParam);
                }
            }
        }

        public byte Result
        {
            get
            {
                return _Result;
            }
            set
            {
                if (_Result != value)
                {
                    _Result = value;

                    this.SendPropertyChanged(() => this.Result);
                }
            }
        }

        public string QueryDescription
        {
            get
            {
                // For a device type with no manager, Query 5 gives "Command 5" and QueryParam is
                // not used.
                return ExtendedQueryHelper.GetCommandText(_DeviceType, _Query, _QueryParam);
            }
        }

        public string ResultDescription
        {
            get
            {
                // For a device type with no manager, Result 200 gives "200".
                return ExtendedQueryHelper.GetValueText(_DeviceType, _Query, _Result);
            }
        }

        public bool IsEditable
        {
            get
            {
                // The flags depend only on DeviceType and Query, not on the result value.
                return ExtendedQueryHelper.IsEditable(_DeviceType, _Query);
            }
        }

        public bool IsClearable
        {
            get
            {
                return ExtendedQueryHelper.IsClearable(_DeviceType, _Query);
            }
        }

        #endregion
    }
}
