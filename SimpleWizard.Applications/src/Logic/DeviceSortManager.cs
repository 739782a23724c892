/*
 * Assigns consecutive short addresses on one DALI line by letting an operator pick out each lamp
 * through a binary search. Sort takes the lock and records the line, the start address, the device
 * list and a spare free address, then Start runs AddressNext. For each target address,
 * DivideAndConquer lights the first half of the remaining devices and keeps the half the
 * operator's answer points to. When one device is left, AddressCurrentTarget asks for
 * confirmation, moves addresses through the spare slot and removes the device from the list. The
 * steps call each other recursively rather than through events; a null answer ends the run as
 * failed, and StopSort cancels it from outside.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Resources;
using Lorsalix.App.Common;
using Lorsalix.App.DALI.Logic;
using Lorsalix.App.IO.Common;
using Lorsalix.App.UI.Common;
using SimpleWizard.Applications.Common;

namespace SimpleWizard.Applications.Logic
{
    public class DeviceSortManager : LockableObject, IDeviceSortManager
    {
        private const string NotificationSoundResource = "pack://application:,,,/SimpleWizard.Applications;component/resources/notify.wav";

        private readonly IDeviceManager _DeviceManager;
        private readonly IDeviceSortingMessageService _MessageService;
        private readonly IAudioPlayer _AudioPlayer;
        /// <summary>
        /// Loaded only on the first Notify; if the resource lookup returns null, Notify hands the
        /// player a null stream.
        /// </summary>
        private readonly Lazy<StreamResourceInfo> _NotificationSound;

        private SortTestResult _TestResult;
        private byte _StartTargetAddress;
        private byte _CurrentTargetAddress;
        /// <summary>
        /// Set from the list count cast to byte, so a count above 255 wraps.
        /// </summary>
        private byte _TotalDevices;
        /// <summary>
        /// Spare address fetched once per run and used as the temporary slot in every three-way
        /// address move.
        /// </summary>
        private byte _FreeAddress;
        private DaliLine _SelectedLine;
        /// <summary>
        /// This is the caller's own list, not a copy, so confirmed devices removed here also
        /// disappear from the caller's list.
        /// </summary>
        private IList<IDALIDevice> _UnsortedDevices; //must be IList
        /// <summary>
        /// Working subset for the current target address, narrowed by each halving step.
        /// </summary>
        private IList<IDALIDevice> _UnsortedDevicesToTest;

        /// <summary>
        /// Raised after an address move with the confirmed device and the first unsorted device
        /// found at its previous address, or null if none matches.
        /// </summary>
        public DeviceAddressSwappedHandler OnDeviceAddressSwapped;

        /// <summary>
        /// A null device manager is not rejected here; Sort throws for it after releasing the lock.
        /// </summary>
        public DeviceSortManager(IDeviceManager deviceManager, IDeviceSortingMessageService messageService, IAudioPlayer audioPlayer)
        {
            if (messageService == null)
            {
                throw new ArgumentNullException("messageService");
            }

            _DeviceManager = deviceManager;
            _MessageService = messageService;
            _AudioPlayer = audioPlayer;

            _NotificationSound = new Lazy<StreamResourceInfo>(() =>
            {
                return Application.GetResourceStream(new Uri(NotificationSoundResource));
            });
        }

        #region Public Implementation

        public bool IsSorting { get; set; }

        /// <summary>
        /// The current address only advances when a device is confirmed, so this counts
        /// confirmations: start 5, current 8 gives 3.
        /// </summary>
        public int TotalDevicesSorted
        {
            get
            {
                return _CurrentTargetAddress - _StartTargetAddress;
            }
        }

        /// <summary>
        /// A request for all lines returns at once without taking the lock, and so does a call made
        /// while another sort holds it.
        /// </summary>
        public void Sort(DaliLine line, IList<IDALIDevice> unsortedDevices, SortTestResult testResult, byte startTargetAddress = 0)
        {
            if (line == DaliLine.All)
            {
                return;
            }

            if (!TryLock())
            {
                return;
            }

            IsSorting = true;

            if (_DeviceManager == null)
            {
                // Released first, so that later sorts are not silently ignored.
                IsSorting = false;
                Unlock();
                throw new ArgumentNullException("deviceManager");
            }

            _DeviceManager.Line = line;
            // This empty list is replaced a few lines below by the caller's list.
            _UnsortedDevices = new List<IDALIDevice>();

            _SelectedLine = line;
            _StartTargetAddress = _CurrentTargetAddress = startTargetAddress;
            _TestResult = testResult;

            _UnsortedDevices = unsortedDevices;
            _TotalDevices = (byte)_UnsortedDevices.Count;

            _FreeAddress = _DeviceManager.GetECGNextFreeAddress(true);

            Start();
        }

        #endregion

        #region Addressing

        protected void Start()
        {
            _TestResult.StartProgressing("Start addressing..", 0);
            AddressNext();
        }

        protected void Finished(bool success = true)
        {
            // A run that StopSort has ended is cancelled, not passed, and StopSort has already
            // released its lock.
            bool stopped = !IsSorting;
            success = success && !stopped;
            string logMessage = success ? "Addressing completed" : "Addressing failed or cancelled";

            _TestResult.Complete(logMessage, success ? ActionStatus.Pass : ActionStatus.Fail);

            _MessageService.ShowEmpty();

            IsSorting = false;

            if (!stopped)
            {
                Unlock();
            }
        }

        public void StopSort()
        {
            if (IsSorting)
            {
                BroadcastOffAndDelay();

                // Zeroing the total makes any later AddressNext take its finishing branch;
                // Finished then sees IsSorting false, reports a cancel and skips a second Unlock.
                _TotalDevices = 0;

                _MessageService.ShowEmpty();
                _MessageService.CancelSort();

                IsSorting = false;

                Unlock();
            }
        }

        /// <summary>
        /// Progress example: 2 of 5 sorted gives 40 percent. TotalStep for 5 devices is ceil(log2
        /// 5) + 1 = 4, meaning at most three halvings plus the final confirmation.
        /// </summary>
        protected void AddressNext()
        {
            if (TotalDevicesSorted < _TotalDevices)
            {
                string logMessage = String.Format("{0} of {1} device addressed", TotalDevicesSorted, _TotalDevices);
                _TestResult.CurrentProgressStatus.Update(logMessage, TotalDevicesSorted * 100 / _TotalDevices);

                _TestResult.TargetLine = _SelectedLine;
                _TestResult.TargetAddress = _CurrentTargetAddress;

                // Each target address starts from a fresh copy of every unsorted device, so a
                // rejected device is searched again for the same address.
                _UnsortedDevicesToTest = _UnsortedDevices.ToList();
                _TestResult.CurrentStep = 0;
                _TestResult.TotalStep = (int)Math.Ceiling(Math.Log(_UnsortedDevicesToTest.Count, 2)) + 1;
                DivideAndConquer(0, _UnsortedDevicesToTest.Count - 1);
            }
            else
            {
                BroadcastOffAndDelay();
                Finished(true);
            }
        }

        /// <summary>
        /// Indices are relative to the current subset, which is cut down first. With 5 devices
        /// halfLength is 3: a yes keeps indices 0 to 2 (the flashed ones), a no keeps 3 to 4.
        /// </summary>
        protected void DivideAndConquer(int startIndex, int lastIndex)
        {
            _TestResult.CurrentStep++;

            int queueLength = lastIndex - startIndex + 1;

            _UnsortedDevicesToTest = _UnsortedDevicesToTest.Skip(startIndex).Take(queueLength).ToList();

            if (queueLength == 1)
            {
                AddressCurrentTarget(_UnsortedDevicesToTest[0]);
                return;
            }

            int halfLength = (int)Math.Ceiling(queueLength / 2.0);

            // Uses the same rounded-up half as below, so the lit devices are exactly the ones kept
            // on a yes.
            FlashFirstHalf();

            bool? replied = _MessageService.CheckIfTargetOn();

            if (replied == null)
            {
                Finished(false);
                return;
            }

            if (replied.Value)
            {
                DivideAndConquer(0, halfLength - 1);
            }
            else
            {
                DivideAndConquer(halfLength, queueLength - 1);
            }
        }

        protected void BroadcastOffAndDelay()
        {
            _DeviceManager.SendCommand(DtiBroadcast.All, (byte)DtiCommands.Off); // Broadcast Power OFF  
            // Blocks the calling thread for half a second after the off broadcast.
            Thread.Sleep(500);
        }

        /// <summary>
        /// Turns everything off, then identifies the first ceil(n/2) devices of the subset,
        /// matching the half DivideAndConquer keeps on a yes.
        /// </summary>
        protected void FlashFirstHalf()
        {
            int lenght = _UnsortedDevicesToTest.Count;
            int halfLength = (int)Math.Ceiling(lenght / 2.0);

            BroadcastOffAndDelay();

            for (int i = 0; i < halfLength; i++)
            {
                var dev = _UnsortedDevicesToTest[i];
                _DeviceManager.Identify(dev, DeviceIndentification.Manual, true, false);
            }
        }

        /// <summary>
        /// When the operator rejects the device, it stays unsorted and AddressNext repeats the
        /// search for the same address. Each pass recurses through AddressNext, so stack depth
        /// grows with every device and halving.
        /// </summary>
        protected void AddressCurrentTarget(IDALIDevice target)
        {
            _TestResult.CurrentStep = _TestResult.TotalStep;

            Notify(target);

            bool? replied = _MessageService.CheckIfTargetCorrectlyAddressed();
         
             // Called before the answer is checked, so identification ends on every branch,
             // including the failure branch.
             _DeviceManager.EndIdentify();

            if (replied == null)
            {
                Finished(false);
                return;
            }

            if (replied.Value)
            {
                // Kept for the handler's lookup of the device at the target's previous address.
                short oldAddress = target.Address;

                if (_CurrentTargetAddress != target.Address)
                {
                    AssignAddressToTarget(target);
                    NotifyOnDeviceAddressSwapped(oldAddress, target);
                }

                _CurrentTargetAddress++;
                _UnsortedDevices.Remove(target);
            }

            AddressNext();
        }

        protected void NotifyOnDeviceAddressSwapped(short otherDeviceAddress, IDALIDevice targetDevice)
        {
            if (OnDeviceAddressSwapped != null)
            {
                var otherDevices = _UnsortedDevices.Where(dev => dev.Address == otherDeviceAddress).ToList();

                IDALIDevice otherDevice = otherDevices.Any() ? otherDevices.First() : null;

                OnDeviceAddressSwapped(targetDevice, otherDevice);
            }
        }

        #endregion

        /// <summary>
        /// Three-way move through the free slot, for example target at 7, current 2, free 40: 2
        /// goes to 40, 7 goes to 2, then 40 goes to 7.
        /// </summary>
        protected void AssignAddressToTarget(IDALIDevice target)
        {
            _DeviceManager.MoveAddress(_CurrentTargetAddress, _FreeAddress, false);
            _DeviceManager.MoveAddress((byte)target.Address, _CurrentTargetAddress, false);
            _DeviceManager.MoveAddress(_FreeAddress, (byte)target.Address, false);

            SwapDevicesInDeviceManager((byte)target.Address, _CurrentTargetAddress);
        }

        /// <summary>
        /// Mirrors the swap in the power supply's control gear table; either address may be empty,
        /// in which case only the other device is moved.
        /// </summary>
        protected void SwapDevicesInDeviceManager(byte address1, byte address2)
        {
            IPowerSupplyLine line = WizardHelper.DefaultPowerSupply.GetLine(_SelectedLine);

            ICyvetiaDevice dev1 = line.Devices.ControlGears.ContainsKey(address1) ? line.Devices.ControlGears[address1] : null;
            ICyvetiaDevice dev2 = line.Devices.ControlGears.ContainsKey(address2) ? line.Devices.ControlGears[address2] : null;

            if (dev1 != null)
            {
                line.Devices.ControlGears.Remove(address1);
                dev1.Address = address2;
                line.Devices.AddDevice(dev1);
            }

            if (dev2 != null)
            {
                dev2.Address = address1;
                line.Devices.AddDevice(dev2);
            }
        }

        #region Device Notification
        /// <summary>
        /// Identifies the single remaining device and plays the notification sound once.
        /// </summary>
        protected void Notify(IDALIDevice target)
        {
            _DeviceManager.Identify(target, DeviceIndentification.Manual, true, true);

            Stream soundStream = _NotificationSound.Value != null ? _NotificationSound.Value.Stream : null;
            _AudioPlayer.Play(soundStream, 1);
        }
        #endregion
    }
}
