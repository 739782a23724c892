using System.Collections.Generic;

namespace SimpleWizard.Applications.Common
{
    /// <summary>
    /// Result of the device scan of one line: the device counts and the addresses answered by more
    /// than one device.
    /// </summary>
    public class DeviceDiscoveryResult : TestResult
    {
        #region Fields

        private readonly SortedSet<byte> _DuplicateEcgAddresses = new SortedSet<byte>();
        private readonly SortedSet<byte> _DuplicateEcdAddresses = new SortedSet<byte>();
        private int _TotalNewDeviceFound;
        private int _TotalControlGear;
        private int _TotalControlDevice;

        #endregion

        public DeviceDiscoveryResult(string taskTitle) : base(taskTitle)
        {
        }

        #region Properties

        /// <summary>
        /// Devices the power supply addressed, as it counted them.
        /// </summary>
        public int TotalNewDeviceFound
        {
            get { return _TotalNewDeviceFound; }
            set
            {
                _TotalNewDeviceFound = value;
                SendPropertyChanged(() => TotalNewDeviceFound);
            }
        }

        public int TotalControlGear
        {
            get { return _TotalControlGear; }
            set
            {
                _TotalControlGear = value;
                SendPropertyChanged(() => TotalControlGear);
            }
        }

        public int TotalControlDevice
        {
            get { return _TotalControlDevice; }
            set
            {
                _TotalControlDevice = value;
                SendPropertyChanged(() => TotalControlDevice);
            }
        }

        /// <summary>
        /// Comma separated, ascending; empty when there is none.
        /// </summary>
        public string DuplicateEcgAddressList
        {
            get { return string.Join(", ", _DuplicateEcgAddresses); }
        }

        public string DuplicateEcdAddressList
        {
            get { return string.Join(", ", _DuplicateEcdAddresses); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// An address already listed is listed once.
        /// </summary>
        public void AddToDuplicateEcgAddresList(byte address)
        {
            if (_DuplicateEcgAddresses.Add(address))
            {
                SendPropertyChanged(() => DuplicateEcgAddressList);
            }
        }

        public void AddToDuplicateEcdAddresList(byte address)
        {
            if (_DuplicateEcdAddresses.Add(address))
            {
                SendPropertyChanged(() => DuplicateEcdAddressList);
            }
        }

        /// <summary>
        /// Also forgets the counts and duplicates of the previous scan.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            _DuplicateEcgAddresses.Clear();
            _DuplicateEcdAddresses.Clear();
            SendPropertyChanged(() => DuplicateEcgAddressList);
            SendPropertyChanged(() => DuplicateEcdAddressList);
            TotalNewDeviceFound = 0;
            TotalControlGear = 0;
            TotalControlDevice = 0;
        }

        #endregion
    }
}
