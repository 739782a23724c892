/*
 * Assigns DALI short addresses to the devices on one line. It asks the operator, through the
 * message service, whether any of the lit devices is the one wanted, and narrows the candidates by
 * halves until one remains. Sort takes the lock and records the line, start address, test result
 * and the caller's device list. Start then runs one nested call chain: AddressNext picks a target,
 * DivideAndConquer flashes half the candidates and recurses, and AddressCurrentTarget confirms the
 * device, swaps addresses if needed and calls AddressNext again. The chain ends when all devices
 * are counted or an answer is missing, and Finished releases the lock; StopSort can instead end
 * the run from outside.
 */
using Lorsalix.App.Common;
using Lorsalix.App.Common.Loggers;
using Lorsalix.App.DALI.Logic;
using Lorsalix.App.IO.Common;
using Lorsalix.App.Properties;
using Lorsalix.App.UI.Common;
using Lorsalix.App.UI.WPF.DALI.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Resources;

namespace Lorsalix.App.DALI.Common
{
    /// <summary>
    /// The lock taken with TryLock is held for the whole run and is released by Finished, by
    /// StopSort, or by Sort's own null check.
    /// </summary>
    public class DaliDeviceSortManager : LockableObject, IDaliDeviceSortManager
    {
        private const string NotificationSoundResource = "pack://application:,,,/Lorsalix.App;component/resources/notify.wav";

        private readonly IDeviceManager _DeviceManager;
        private readonly IDeviceSortingMessageService _MessageService;
        private readonly IAudioPlayer _AudioPlayer;
        /// <summary>
        /// The resource stream is looked up on the first Notify, and that same StreamResourceInfo
        /// is reused for every later notification.
        /// </summary>
        private readonly Lazy<StreamResourceInfo> _NotificationSound;

        private DaliSortTestResult _TestResult;
        /// <summary>
        /// _StartTargetAddress and _CurrentTargetAddress both start at the caller's start address;
        /// only the current one moves as devices are placed.
        /// </summary>
        private byte _StartTargetAddress;
        private byte _CurrentTargetAddress;
        private byte _TotalDevices;
        /// <summary>
        /// _FreeAddress is a parking address for the three-step swap in AssignAddressToTarget,
        /// queried once per sort.
        /// </summary>
        private byte _FreeAddress;
        private DaliLine _SelectedLine;
        /// <summary>
        /// _UnsortedDevices ends up holding the caller's own list, so removing sorted devices also
        /// changes the caller's collection; _UnsortedDevicesToTest is the shrinking copy used by
        /// one search.
        /// </summary>
        private IList<IDALIDevice> _UnsortedDevices = null;
        private IList<IDALIDevice> _UnsortedDevicesToTest;

        public DaliDeviceSortManager(IDeviceManager deviceManager,
                                     IDeviceSortingMessageService messageService,
                                     IAudioPlayer audioPlayer)
        {

            // Only messageService is checked here; a null deviceManager is caught when Sort is
            // called.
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

        #region IDaliDeviceSortManager Members

        public bool IsSorting { get; set; }

        public bool ShouldKeepOriginalAddresses { get; set; } = false;

        public int TotalDevicesSorted { get; protected set; } = 0;

        public void Sort(DaliLine line, IList<IDALIDevice> unsortedDevices, DaliSortTestResult testResult, byte startTargetAddress = 0)
        {
            // Sorting works on a single line, so DaliLine.All returns at once, with no lock taken
            // and no result reported.
            if (line == DaliLine.All)
            {
                return;
            }

            // If the lock is already held, as it is while another sort runs, the call returns
            // without doing anything.
            if (TryLock())
            {
                IsSorting = true;
                TotalDevicesSorted = 0;

                if (_DeviceManager != null)
                {
                    AppLoggerService.DefaultService.Debug($"Starting sort on {line}..");
                    _DeviceManager.Line = line;

                    //% NOTE: don't null ref the unsortedDevices param because of edit mode.
                    // Instead copy that reference to the local variable.
                    _UnsortedDevices = new List<IDALIDevice>();

                    _SelectedLine = line;
                    _StartTargetAddress = _CurrentTargetAddress = startTargetAddress;
                    _TestResult = testResult;
                    _UnsortedDevices = unsortedDevices;
                    _TotalDevices = (byte)_UnsortedDevices.Count;
                    _FreeAddress = _DeviceManager.GetECGNextFreeAddress(ignoreSelf: true);

                    // Start runs the whole sort on the calling thread, so Sort returns only after
                    // the run has finished, failed or been stopped.
                    Start();
                }
                else
                {
                    if (_DeviceManager == null)
                    {
                        // Released first, so that later sorts are not silently ignored.
                        IsSorting = false;
                        Unlock();
                        throw new ArgumentNullException("deviceManager");
                    }
                }
            }
        }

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
            // A stopped run is reported as failed even when the caller passed true, for example
            // when the count reaches zero after StopSort.
            success = success && !stopped;
            string message = success ? "Addressing completed" : "Addressing failed or cancelled";
            _TestResult.Complete(message, success ? ActionStatus.Success : ActionStatus.Fail);

            _MessageService.ShowEmpty();
            NotifyOnDeviceSortCompleted(success, message);
            IsSorting = false;
            if (!stopped)
            {
                Unlock();
            }

            AppLoggerService.DefaultService.Debug($"Sort completed. Success: {success}. Message: {message}.");
        }

        public void StopSort()
        {
            if (IsSorting)
            {
                // Every device on the line is switched off so no device stays lit after the run is
                // cut short.
                BroadcastOffAndDelay();

                // With the count at zero, the next AddressNext in the running chain takes its
                // finishing branch, because TotalDevicesSorted < 0 never holds.
                _TotalDevices = 0;
                _MessageService.ShowEmpty();
                _MessageService.CancelSort();
                IsSorting = false;
                Unlock();
            }
        }

        protected void AddressNext()
        {
            //% If we have not addressed all devices, address the next device.
            if (TotalDevicesSorted < _TotalDevices)
            {
                //% Even if this address isn't identifiable, there is still one more device that need sorting.

                if(ShouldKeepOriginalAddresses)
                {
                    // In keep-original mode every pass first moves the target to the lowest
                    // address among the unsorted devices, so each device tends to stay at its own
                    // address.
                    AppLoggerService.DefaultService.Debug($"Non-identifiable device! Skipping device '{_CurrentTargetAddress:00}' during sorting..");
                    // Only the target moves on; SkipCurrentTargetAddress would call back here
                    // without end.
                    _CurrentTargetAddress = GetNextTargetAddress();
                }

                string message = $"{TotalDevicesSorted} of {_TotalDevices} device addressed";
                // Example: 2 of 8 sorted gives 2 * 100 / 8 = 25 percent; _TotalDevices is above
                // zero here because TotalDevicesSorted is below it.
                _TestResult.CurrentProgressStatus.Update(message, TotalDevicesSorted * 100 / _TotalDevices);

                _TestResult.TargetLine = _SelectedLine;
                _TestResult.TargetAddress = _CurrentTargetAddress;

                // A fresh copy is cut down by the search, so the unsorted list keeps every
                // candidate for the next pass.
                _UnsortedDevicesToTest = _UnsortedDevices.ToList();
                _TestResult.CurrentStep = 0;
                // Example: 5 candidates give ceil(log2 5) + 1 = 3 + 1 = 4 steps.
                _TestResult.TotalStep = (int)Math.Ceiling(Math.Log(_UnsortedDevicesToTest.Count, 2)) + 1;
                DivideAndConquer(0, _UnsortedDevicesToTest.Count - 1);
            }
            else
            {
                // Every device has been counted, so all lights are switched off before success is
                // reported.
                BroadcastOffAndDelay();
                Finished(true);
            }
        }

        /// <summary>
        /// Moves the target on without placing a device and starts a new search at the next
        /// address.
        /// </summary>
        protected void SkipCurrentTargetAddress()
        {
            _CurrentTargetAddress = GetNextTargetAddress();
            AddressNext();
        }

        /// <summary>
        /// Both indices are relative to the list left by the previous step. Each level slices that
        /// list, flashes its first half and lets the operator's answer choose which half to keep,
        /// until one device is left.
        /// </summary>
        protected void DivideAndConquer(int startIndex, int lastIndex)
        {
            _TestResult.CurrentStep += 1;

            int remaning = lastIndex - startIndex + 1;
            // The slice replaces the working list, so FlashFirstHalf and the next level both see
            // only the range still in play.
            _UnsortedDevicesToTest = _UnsortedDevicesToTest.Skip(startIndex).Take(remaning).ToList();

            if (remaning == 1)
            {
                AddressCurrentTarget(_UnsortedDevicesToTest[0]);
            }
            else
            {
                // Example: 5 candidates give half 3; "on" keeps indices 0 to 2, anything else
                // keeps indices 3 to 4.
                var halfIndex = (int)Math.Ceiling(remaning / 2.0);

                FlashFirstHalf();
                // A null answer means the operator gave no answer, true means the target is among
                // the lit first half, and false means it is in the rest.
                bool? onTargetFound = _MessageService.CheckIfTargetOn();

                //% If we didn't get a result, we abandon the sorting
                if (onTargetFound == null)
                {
                    Finished(false);
                }
                else if (onTargetFound == true)
                {
                    DivideAndConquer(0, halfIndex - 1);
                }
                else
                {
                    DivideAndConquer(halfIndex, remaning - 1);
                }
            }
        }

        protected void BroadcastOffAndDelay()
        {
            _DeviceManager.SendCommand(DtiBroadcast.All, (byte)DtiCommands.Off);
            // Blocks the calling thread for half a second after the Off broadcast before anything
            // else is sent.
            System.Threading.Thread.Sleep(500);
        }

        protected void FlashFirstHalf()
        {
            int count = _UnsortedDevicesToTest.Count;
            // Uses the same ceiling as DivideAndConquer, so the lit devices are exactly the range
            // kept when the operator answers true.
            int halfIndex = (int)Math.Ceiling(count / 2.0);

            BroadcastOffAndDelay();

            for (var i = 0; i < halfIndex; i++)
            {
                IDALIDevice gear = _UnsortedDevicesToTest[i];
                // Lights each device in the first half; the others stay off after the broadcast.
                _DeviceManager.Identify(gear, DeviceIndentification.MaxOff, true, false);
            }
        }

        protected void AddressCurrentTarget(IDALIDevice target)
        {
            // Jumps the step to the total, because some paths reach a single device in fewer steps
            // than the estimate.
            _TestResult.CurrentStep = _TestResult.TotalStep;

            //% Flash off the target so they verify visually that the target address is correct.
            Notify(target);

            bool? isAddressCorrect = _MessageService.CheckIfTargetCorrectlyAddressed();

            // Identification ends only after the operator answers, so the target keeps flashing
            // while they decide.
            _DeviceManager.EndIdentify();

            //% If we didn't get a result, we abandon the sorting.
            if (isAddressCorrect == null)
            {
                Finished(false);
            }
            else
            {
                // On false the device stays unsorted and the address is kept, so AddressNext
                // searches again for the same address over all remaining devices.
                if (isAddressCorrect.GetValueOrDefault(false))
                {
                    // Read before the swap, because AssignAddressToTarget overwrites
                    // target.Address.
                    var originalAddress = target.Address;
                    if (_CurrentTargetAddress != target.Address)
                    {
                        //% Move the originally addressed device away. Move it to the free address before moving the specified target to the desired address.
                        AssignAddressToTarget(target);

                        //% Notify swapped address so that we can keep in whichever list that is holding this device.
                        NotifyOnDeviceAddressSwapped(originalAddress, target);
                    }

                    TotalDevicesSorted += 1;
                    // Removing the device shrinks the candidate list for every later search and
                    // for GetNextTargetAddress.
                    _UnsortedDevices.Remove(target);

                    //% Prepare for the next address to sort.
                    _CurrentTargetAddress = GetNextTargetAddress();
                }

                AddressNext();
            }
        }

        protected byte GetNextTargetAddress()
        {
            // In keep-original mode the lowest remaining address is returned without being stored,
            // and the caller stores it. Otherwise the field is increased and stored here, for
            // example 5 to 6, wrapping from 255 to 0 through the byte cast.
            if(ShouldKeepOriginalAddresses && _UnsortedDevices.Any())
            {
                return (byte)_UnsortedDevices.Min(dev => dev.Address);
            }

            return _CurrentTargetAddress = (byte)(_CurrentTargetAddress + 1);
        }

        protected void NotifyOnDeviceAddressSwapped(short otherDeviceAddress, IDALIDevice targetDevice)
        {
            if (OnDeviceAddressSwapped != null)
            {
                // After the swap, the device now holding the target's old address is the one that
                // was moved away; null is passed if it is not in the unsorted list.
                var devicesWithSameAddress = _UnsortedDevices.Where(dev => dev.Address == otherDeviceAddress).ToList();
                var otherDevice = devicesWithSameAddress.Any() ? devicesWithSameAddress.First() : null;

                OnDeviceAddressSwapped(targetDevice, otherDevice);
            }
        }

        protected void NotifyOnDeviceSortCompleted(bool success, string message)
        {
            if (OnDeviceSortCompleted != null)
            {
                OnDeviceSortCompleted(success, message);
            }
        }

        protected void AssignAddressToTarget(IDALIDevice target)
        {
            // Example: target 3, device at 7, free address 64. The device at 3 goes to 64, the
            // device at 7 goes to 3, and the device at 64 goes to 7.
            _DeviceManager.MoveAddress(_CurrentTargetAddress, _FreeAddress, ignoreSelfIfMultiMode: false);
            _DeviceManager.MoveAddress((byte)target.Address, _CurrentTargetAddress, ignoreSelfIfMultiMode: false);
            _DeviceManager.MoveAddress(_FreeAddress, (byte)target.Address, ignoreSelfIfMultiMode: false);

            // The three moves act on the hardware; this step keeps the in-memory Address values in
            // line with them.
            SwapDevicesInDeviceManager(target, _CurrentTargetAddress);
        }

        protected virtual void SwapDevicesInDeviceManager(IDALIDevice target, byte newAddress)
        {
            // Assign newAddress to the target.
            // Assign original address of target to the device currently having newAddress.

            var devicesWithSameAddress = _UnsortedDevices.Where(dev => dev.Address == newAddress).ToList();

            if (devicesWithSameAddress.Any())
            {
                devicesWithSameAddress.First().Address = target.Address;
            }

            // This needs to be done last since, if something breaks, the program use this address to query the device later.
            target.Address = newAddress;
        }

        //% Notify the addressing target using IO.
        protected void Notify(IDALIDevice target)
        {
            // The target is lit and the notification sound is played once; if the resource lookup
            // yields null, a null stream is passed to the player.
            _DeviceManager.Identify(target, DeviceIndentification.MaxOff, true, true);
            Stream audioStream = _NotificationSound.Value != null ? _NotificationSound.Value.Stream : null;
            _AudioPlayer.Play(audioStream, 1);
        }

        #region IDaliDeviceSortManager Members

        /// <summary>
        /// These are public delegate fields, not events; the Notify methods call them directly and
        /// only when they are set.
        /// </summary>
        public DaliDeviceAddressSwappedHandler OnDeviceAddressSwapped;
        public DaliDeviceSortCompletedHandler OnDeviceSortCompleted;

        #endregion
    }

    #endregion
}
