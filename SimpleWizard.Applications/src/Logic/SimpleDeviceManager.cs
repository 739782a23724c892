/*
 * Discovers devices on a lighting line by polling its 64 short addresses, then reads and writes
 * the settings of the switches, sensors and control gear it finds. StartScan runs Scan on the
 * calling thread. Control gear is polled first, then control devices, and an address counts as
 * present when two of three polls answer. ScanLinesCompleted fires on each of Scan's exit paths,
 * including a caught exception. Found devices live in the power supply line's collections, which
 * GetAllDevices copies and sorts. Read and Update methods use the injected mode-3 comms and a
 * TelveLix.Comms whose DALILine is set before each use, and report progress through Result, which
 * callers assign first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorsalix.App.IO.Common;
using Lorsalix.App.Common;
using System.Threading;
using Lorsalix.App.Common.Loggers;
using Lorsalix.App.IO.Helper;
using Lorsalix.App.IO.Cyvetia;
using TelveLix;
using SimpleWizard.Applications.Common;
using DeviceInfo;
using Mode3serial;


namespace SimpleWizard.Applications.Logic
{
    public class SimpleDeviceManager : ISimpleDeviceManager
    {
        /// <summary>
        /// UpdateGroupsForEnhancedDevice stores this in a device's Groups list when a target
        /// channel is neither broadcast nor grouped, so an entry of -1 means that channel has no
        /// group.
        /// </summary>
        public const int InvalidGroup = -1;

        /// <summary>
        /// Raised through RaiseEvent at the end of each Scan, on the thread that called StartScan.
        /// The argument is the same DeviceDiscoveryResult the caller passed in, by then completed.
        /// </summary>
        public delegate void ScanLinesCompletedHandler(DeviceDiscoveryResult result);
        public event ScanLinesCompletedHandler ScanLinesCompleted;

        /// <summary>
        /// Source of the line objects whose Devices collections hold the scan results. Each method
        /// looks the line up again with GetLine rather than keeping it.
        /// </summary>
        private readonly IPowerSupply _PowerSupply = null;
        /// <summary>
        /// Mode-3 command channel for address queries, group masks, switch and sensor registers and
        /// raw DALI frames. Unlike _cyvetiaComms, it takes the line number on every call.
        /// </summary>
        private readonly IPowerSupplyCommM3 _CommsM3 = null;
        /// <summary>
        /// Progress step per polled address. Each of the two loops covers 64 addresses and adds
        /// 50/64 = 0.78125 per address, so the bar reaches 128 × 0.78125 = 100 when both loops
        /// finish.
        /// </summary>
        private readonly double _ProgressIncrement = 0;
        /// <summary>
        /// Time of the last full scan per line. Only UpdateLastScanTime writes it, and only after a
        /// scan that ran both loops to the end.
        /// </summary>
        private readonly IDictionary<DaliLine, DateTime> _LastScanTime = null;
        /// <summary>
        /// Replaced by each StartScan. StopScan cancels whichever source is current, so a stop
        /// always targets the most recent scan.
        /// </summary>
        private CancellationTokenSource _CancelTokenSource = null;
        private CancellationToken _CancelToken;
        /// <summary>
        /// Progress target for the Read and Update methods, with no public getter, so the owner
        /// must set it beforehand. The Update methods use it unconditionally, while the Read
        /// methods touch it only when showProgress is true.
        /// </summary>
        public ITestResult Result { private get; set; }

        /// <summary>
        /// Selects which channels UpdateGroupsForEnhancedDevice reads. Master mode clears Groups
        /// before adding and slave mode only appends. UpdateGroupsForAll therefore yields the
        /// master entry first, then the slave entry if the device has a slave channel.
        /// </summary>
        public enum UpdateGroupsMode
        {
            UpdateGroupsForMaster = 0,
            UpdateGroupsForSlave = 1,
            UpdateGroupsForAll = 2,
        }

        /// <summary>
        /// Second command channel, built on the default mode-3 serial port. Its line is a property
        /// (DALILine), so each method sets it immediately before use; a value left over from an
        /// earlier call would address the previous line.
        /// </summary>
        private readonly TelveLix.Comms _cyvetiaComms = null;

        public SimpleDeviceManager(IPowerSupply powerSupply, IPowerSupplyCommM3 comms)
        {
            this._PowerSupply = powerSupply;
            this._CommsM3 = comms;
            // The cast requires WizardHelper.DefaultCommM3 to be a PSmodethree, or construction
            // throws InvalidCastException. The duplicate-check polls cast the same object, so both
            // paths share one port.
            this._cyvetiaComms = new TelveLix.Comms() { serialPort = (PSmodethree)WizardHelper.DefaultCommM3 };
            this._LastScanTime = new Dictionary<DaliLine, DateTime>();
            this._ProgressIncrement = 50.0 / 64;
        }

        /// <summary>
        /// Runs the whole scan synchronously and returns only after the completion event has fired.
        /// A full scan keeps the calling thread busy for at least 128 × 50 ms = 6.4 s of sleeps
        /// plus bus time, so StopScan has to come from another thread to take effect.
        /// </summary>
        public void StartScan(DaliLine line, DeviceDiscoveryResult testResult)
        {
            // A line value of 99 returns at once. No scan runs and ScanLinesCompleted is not
            // raised, so a caller waiting on the event must not pass it.
            if (line == (DaliLine)99)
            {
                return;
            }
            // The old source is disposed before a new one is made, so each scan starts with an
            // uncancelled token even if the previous one was stopped.
            if (_CancelTokenSource != null)
            {
                _CancelTokenSource.Dispose();
            }
            _CancelTokenSource = new CancellationTokenSource();
            _CancelToken = _CancelTokenSource.Token;
            Scan(line, testResult, _CancelToken);
        }

        /// <summary>
        /// Requests cancellation of the current token. The line argument is not used, so this stops
        /// whatever scan is running. Scan notices the request at its next check.
        /// </summary>
        public void StopScan(DaliLine line)
        {
            _CancelTokenSource.Cancel();
        }

        /// <summary>
        /// Polls one control device address once through the mode-3 port and returns whether it
        /// answered. A collision flagged here still passes the poll's own result back unchanged, so
        /// it can count toward the caller's two-of-three vote.
        /// </summary>
        private bool QueryEcdAddressWithDuplicateCheck(byte line, byte address, DeviceDiscoveryResult testResult)
        {
            PSmodethree comms = (PSmodethree)WizardHelper.DefaultCommM3;
            byte[] returnBuffer;
            bool retVal = comms.QueryEcdAddressReturnResult(line, address, out returnBuffer);
            if (returnBuffer[3] == 3) // two or more devices respond
            {
                testResult.AddToDuplicateEcdAddresList(address);
            }
            return retVal;
        }

        /// <summary>
        /// Same poll for a control gear address, plus a second test when only one device answers.
        /// If the random-address query then reports several devices, the address is flagged and the
        /// result turns false, so that poll does not count toward the vote in Scan.
        /// </summary>
        private bool QueryEcgAddressWithDuplicateCheck(byte line, byte address, DeviceDiscoveryResult testResult)
        {
            PSmodethree comms = (PSmodethree)WizardHelper.DefaultCommM3;
            byte[] returnBuffer;
            bool retVal = comms.QueryEcgAddressReturnResult(line, address, out returnBuffer);
            if (returnBuffer[3] == 3) // two or more devices respond
            {
                testResult.AddToDuplicateEcgAddresList(address);
            }
            else if (retVal) //check if more devices have the same random address
            {
                comms.QueryEcgRandomAddressHighReturnResult(line, address, out returnBuffer); // check whether another device has the same random address
                if (returnBuffer[3] == 3)
                {
                    testResult.AddToDuplicateEcgAddresList(address);
                    retVal = false;
                }

            }

            return retVal;
        }

        /// <summary>
        /// Duplicates are kept as strings on the result. Any non-empty list, for gear or devices,
        /// makes the scan finish as "Completed with Duplicates" with status Complete rather than a
        /// clean completion.
        /// </summary>
        private bool DuplicateFound(DeviceDiscoveryResult testResult)
        {
            return !string.IsNullOrEmpty(testResult.DuplicateEcdAddressList) || !string.IsNullOrEmpty(testResult.DuplicateEcgAddressList);
        }

        /// <summary>
        /// Walks both address ranges, fills the line's device collections and completes testResult
        /// on every exit. Progress starts at 0 and grows by _ProgressIncrement per address across
        /// both loops.
        /// </summary>
        private void Scan(DaliLine line, DeviceDiscoveryResult testResult, CancellationToken cancelToken)
        {
            try
            {
                testResult.StartProgressing("Starting..", 0);
                IPowerSupplyLine powerSupplyLine = _PowerSupply.GetLine(line);
                Boolean isTerminatedEarly = false;

                // A stop requested before any polling ends the scan at once. It is reported as
                // "Completed" (status Ready, or Complete when the passed-in result already lists
                // duplicates), not as an early termination, and no scan time is recorded.
                if (cancelToken.IsCancellationRequested)
                {
                    if (DuplicateFound(testResult))
                    {
                        testResult.Complete("Completed with Duplicates", ActionStatus.Complete);
                    }

                    else
                    {
                        testResult.Complete("Completed", ActionStatus.Ready);
                    }
                    MarkAsCompleted(testResult);
                    return;
                }
                // A line that failed its power supply check is not polled at all. The result is
                // "Terminated Early" with status Complete.
                if (!powerSupplyLine.LinePassed)
                {
                    testResult.Complete("Terminated Early", ActionStatus.Complete);
                    MarkAsCompleted(testResult);

                    return;
                }
                double progress = 0;

                testResult.CurrentProgressStatus.Update("Scanning for new devices..", 0);


                // TotalNewDeviceFound comes from the supply's addressing count for the line, set
                // independently of this scan's polls and of TotalControlGear and
                // TotalControlDevice.
                testResult.TotalNewDeviceFound = _CommsM3.GetAddressingCount(((int)line));


                #region Scanning for Control Gears
                // Clearing here means a scan replaces the previous control gear list rather than
                // merging with it. A stopped scan leaves only the addresses reached before the
                // stop.
                powerSupplyLine.Devices.ControlGears.Clear();
                // The 64 addresses polled are the DALI short address range 0 to 63.
                for (byte addr = 0; addr < 64; addr++)
                {

                    if (cancelToken.IsCancellationRequested)
                    {
                        isTerminatedEarly = true;
                        break;
                    }
                    // Progress is accumulated as a double and truncated per update: after 3
                    // addresses it is 2.34375, shown as 2. The control device loop continues from
                    // 50 up to 100.
                    testResult.CurrentProgressStatus.Update("Scanning for Control Gears..", (int)(progress += _ProgressIncrement));

                    int count = 0;

                    // Three polls per address, and count >= 2 needs a majority, so one missed or
                    // stray reply does not change the outcome. For example, replies true, false,
                    // true give a count of 2 and the address is taken.
                    for (int i = 0; i < 3; i++)
                    {
                        if (QueryEcgAddressWithDuplicateCheck((byte)line, addr, testResult))
                        {
                            count++;
                        }
                    }
                    if (count >= 2)
                    {
                        CyvetiaDevice cyvetiaDevice = new CyvetiaDevice { Address = addr, IsExtended = false, Line = (short)line };

                        powerSupplyLine.Devices.AddDevice(cyvetiaDevice);


                        // The non-enhanced query runs a second time if the first returns null. The
                        // plain CyvetiaDevice added above stays in the list either way.
                        ICyvetiaDevice queriedDevice = this.QueryNonEnhancedDevice(addr, line);
                        if (queriedDevice == null)
                        {
                            queriedDevice = this.QueryNonEnhancedDevice(addr, line);
                        }

                        if (queriedDevice != null)
                        {
                            powerSupplyLine.Devices.AddDevice(queriedDevice);
                        }
                        // Read from the collection after each find, so it grows as the loop
                        // advances and holds the final gear count when the loop ends.
                        testResult.TotalControlGear = powerSupplyLine.Devices.ControlGears.Count;
                    }
                    // A 50 ms pause per address, found or not, adds 64 × 50 ms = 3.2 s of sleep to
                    // this loop.
                    Thread.Sleep(50);
                }
                #endregion

                #region Scanning for Control Devices
                // Control devices are cleared only here, after the gear loop. If the stop came
                // during the gear loop, this loop breaks at its first check and the list stays
                // empty.
                powerSupplyLine.Devices.ControlDevices.Clear();
                for (byte addr = 0; addr < 64; addr++)
                {
                    if (cancelToken.IsCancellationRequested)
                    {
                        isTerminatedEarly = true;
                        break;
                    }
                    testResult.CurrentProgressStatus.Update("Scanning for Control Devices..", (int)(progress += _ProgressIncrement));
                    int count = 0;
                    for (int i = 0; i < 3; i++)
                    {
                        if (QueryEcdAddressWithDuplicateCheck((byte)line, addr, testResult))
                        {
                            count++;
                        }
                    }
                    if (count >= 2)
                    {
                        // checkDeviceExist false skips another address query, since the vote has
                        // just shown the address answers. QueryEnhancedDevice returns null on any
                        // exception or when ObjectComposer has no default instance; the address is
                        // then left out and the count stays unchanged.
                        ICyvetiaDevice cyvetiaDevice = QueryEnhancedDevice(addr, line, false);
                        if (cyvetiaDevice != null)
                        {
                            cyvetiaDevice.Line = (short)line;
                            powerSupplyLine.Devices.AddDevice(cyvetiaDevice);
                            testResult.TotalControlDevice = powerSupplyLine.Devices.ControlDevices.Count;
                        }
                    }
                    Thread.Sleep(50);
                }



                #endregion
                #region Conclusion
                // Only a scan that ran both loops to the end records a scan time. An early stop
                // reports "Terminated Early" even when duplicates were found.
                if (isTerminatedEarly)
                {
                    testResult.Complete("Terminated Early", ActionStatus.Complete);
                    MarkAsCompleted(testResult);
                }
                else
                {
                    UpdateLastScanTime(line, DateTime.Now);
                    if (DuplicateFound(testResult))
                    {
                        testResult.Complete("Completed with Duplicates", ActionStatus.Complete);
                    }
                    else
                    {
                        // A clean full scan is the only outcome with status Successful; the
                        // cancelled-before-start path uses Ready for the same "Completed" text.
                        testResult.Complete("Completed", ActionStatus.Successful);
                    }

                    MarkAsCompleted(testResult);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception thrown inside the try lands here. The collections keep whatever
                // was added before the failure.
                AppLoggerService.DefaultService.Error("Error on Scan()", ex);
                // The caller waits for the completion event, so a failed scan completes too.
                testResult.Complete("Scan failed", ActionStatus.Failure);
                MarkAsCompleted(testResult);
            }
        }

        /// <summary>
        /// Forwards to RaiseEvent. Every completion path in Scan calls this after
        /// testResult.Complete, so handlers see the final status.
        /// </summary>
        private void MarkAsCompleted(DeviceDiscoveryResult result)
        {
            RaiseEvent(result);
        }

        /// <summary>
        /// The null check means a scan with no subscribers completes silently. Handlers run
        /// synchronously on the scanning thread.
        /// </summary>
        private void RaiseEvent(DeviceDiscoveryResult result)
        {
            if (ScanLinesCompleted != null)
            {
                ScanLinesCompleted(result);
            }
        }

        /// <summary>
        /// Pull all devices in a specific list for GUI
        /// </summary>
        /// <param name="line">DALI line number</param>
        /// <param name="isExtended">EcD device = true, EcG device = false</param>
        /// <returns>A list of ICyvetiaDevice</returns>
        public IList<ICyvetiaDevice> GetAllDevices(DaliLine line, bool isExtended)
        {
            // Same 99 guard as StartScan; here it yields null, not an empty list.
            if (line == (DaliLine)99)
                return null;

            IPowerSupplyLine powerSupplyLine = _PowerSupply.GetLine(line);
            // ToList builds a new list from the collection values, so the sort below reorders only
            // this copy and never the line's collection.
            List<ICyvetiaDevice> rtnDeviceList = (isExtended) ?
                                                powerSupplyLine.Devices.ControlDevices.Values.ToList() :
                                                powerSupplyLine.Devices.ControlGears.Values.ToList();

            // Sorted by ascending address: addresses 12, 3 and 40 come back as 3, 12, 40.
            rtnDeviceList.Sort(new CyvetiaDeviceComparer());
            return rtnDeviceList;
        }

        /// <summary>
        /// Insert-or-overwrite: the first full scan of a line adds an entry, and later ones replace
        /// its time.
        /// </summary>
        private void UpdateLastScanTime(DaliLine line, DateTime time)
        {
            if (_LastScanTime.ContainsKey(line))
            {
                _LastScanTime[line] = time;
                return;
            }
            _LastScanTime.Add(line, time);
        }

        /// <summary>
        /// Builds the model object for a control device from its reported type byte, using
        /// ObjectComposer.DefaultInstance as the factory; with no factory it returns null. Only
        /// switches cause bus traffic here, and only when checkSwitchCount is true.
        /// </summary>
        public ICyvetiaDevice CreateEnhancedDevice(byte address, byte selectedLine, byte deviceType, bool checkSwitchCount)
        {
            ICyvetiaDevice cyvetiaDevice = null;
            if (ObjectComposer.DefaultInstance != null)
            {
                switch (deviceType)
                {
                    case (byte)DeviceType.SimpleWizardDeviceType.CyvetiaSwitch:
                        {
                            // Points _cyvetiaComms at this line before the switch count and GTIN
                            // queries below.
                            _cyvetiaComms.DALILine = selectedLine;
                            if (checkSwitchCount)
                            {
                                byte[] switchInfo;
                                byte switchCount = _cyvetiaComms.QuerySwitchCount(address, true, out switchInfo);
                                // A switch that reports a count of 4 is modelled as an unsupported
                                // device; any other count gives a normal switch.
                                if (switchCount == 4)
                                {
                                    cyvetiaDevice = ObjectComposer.DefaultInstance.Get<IUnsupportedDevice>();
                                }
                                else
                                {
                                    cyvetiaDevice = ObjectComposer.DefaultInstance.Get<ICyvetiaSwitch>();
                                }
                                // The GTIN is read only when checkSwitchCount is true. This is the
                                // value DCDAL31M later tests for devices created during a scan or
                                // re-query.
                                cyvetiaDevice.Gtin = _cyvetiaComms.QueryGTIN(address);
                                AppLoggerService.DefaultService.Trace(string.Format("GTIN for address {0}: {1}.", address, cyvetiaDevice.Gtin));
                                break;
                            }
                            // Without the count check, no query is sent and the object is always a
                            // plain switch.
                            cyvetiaDevice = ObjectComposer.DefaultInstance.Get<ICyvetiaSwitch>();
                            break;
                        }
                        
                    // Multi-sensor, sensor and PE types share one sensor model. Any type byte not
                    // listed gets the generic device model.
                    case (byte)DeviceType.SimpleWizardDeviceType.CyvetiaMultiSensor:
                    case (byte)DeviceType.SimpleWizardDeviceType.CyvetiaSensor:
                    case (byte)DeviceType.SimpleWizardDeviceType.CyvetiaPe:
                        cyvetiaDevice = ObjectComposer.DefaultInstance.Get<ICyvetiaSensor>();
                        break;
                    default:
                        cyvetiaDevice = ObjectComposer.DefaultInstance.Get<ICyvetiaDevice>();
                        break;
                }
            }
            // Address, type and line are set on every non-null result, overriding anything the
            // factory filled in.
            if (cyvetiaDevice != null)
            {
                cyvetiaDevice.Address = address;
                cyvetiaDevice.DeviceType = deviceType;
                cyvetiaDevice.Line = selectedLine;
            }
            return cyvetiaDevice;
        }

        /// <summary>
        /// Covers the same three types that CreateEnhancedDevice maps to a sensor model. It picks
        /// channel numbers in SelectMasterChannel and SelectSlaveChannel and decides whether
        /// QueryEnhancedDevice reads sensor settings.
        /// </summary>
        public static bool DeviceIsKindOfSensor(byte type)
        {
            switch (type)
            {
                case (byte)DeviceType.SimpleWizardDeviceType.CyvetiaSensor:
                case (byte)DeviceType.SimpleWizardDeviceType.CyvetiaMultiSensor:
                case (byte)DeviceType.SimpleWizardDeviceType.CyvetiaPe:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Queries one control device and builds its model. It fills in firmware, groups, a slave
        /// or companion switch and the first sensor profile, then adds the model to the line's
        /// collection. With checkDeviceExist true, an address that does not answer returns null
        /// first. Any exception is logged and yields null, so a partly read device is not added.
        /// </summary>
        private ICyvetiaDevice QueryEnhancedDevice(byte address, DaliLine line, bool checkDeviceExist)
        {
            try
            {
                byte selectedLine = (byte)line;
                if (checkDeviceExist)
                {
                    if (!_CommsM3.QueryECDAddress(selectedLine, address))
                    {
                        return null;
                    }
                }
                // The type byte drives CreateEnhancedDevice's choice of model and every type test
                // below.
                byte deviceType = _CommsM3.QueryEnhancedDeviceType(selectedLine, address);

                ICyvetiaDevice newDevice = this.CreateEnhancedDevice(address, selectedLine, deviceType, true);
                if (newDevice != null)
                {
                    // IsExtended and IsMaster must be set before DeviceSupportSlave and
                    // UpdateGroupsForEnhancedDevice run, because DeviceSupportSlaveStatic requires
                    // both to be true.
                    newDevice.IsExtended = true;
                    newDevice.IsMaster = true;
                    // Unsupported devices skip every further query and are added as they are, with
                    // no firmware revision or groups.
                    if (!(newDevice is UnsupportedDevice))
                    {
                        // Firmware is read before any slave is built, because the slave copies
                        // FirmwareRevision and FirmwareV20 gates later writes for both objects.
                        this.UpdateFirmwareVersionForEnhancedDevice(newDevice);
                        this.UpdateGroupsForEnhancedDevice(newDevice, UpdateGroupsMode.UpdateGroupsForAll);
                        // True only for an extended master switch whose GTIN is not the DCDAL31M
                        // value. Such a switch gets a second, non-master switch object for its
                        // slave channel.
                        if (this.DeviceSupportSlave(newDevice))
                        {
                            this._cyvetiaComms.DALILine = (byte)newDevice.Line;
                            // The slave type is read by short address on the line just set on
                            // _cyvetiaComms. The numeric reply is cast straight to
                            // SwitchSlaveType.
                            newDevice.SlaveType = (SwitchSlaveType)_cyvetiaComms.QueryEnhancedSlaveType((byte)newDevice.Address);
                            // The slave object is created without the switch count check, so it is
                            // always a plain switch with no GTIN. It shares the master's address,
                            // slave type and firmware revision, and is extended like the master.
                            ICyvetiaDevice slaveDevice = this.CreateEnhancedDevice(address, selectedLine, deviceType, false);
                            slaveDevice.IsExtended = true;
                            slaveDevice.IsMaster = false;
                            slaveDevice.SlaveType = newDevice.SlaveType;
                            slaveDevice.FirmwareRevision = newDevice.FirmwareRevision;
                            ICyvetiaSwitch masterSwitch = newDevice as ICyvetiaSwitch;
                            if(masterSwitch != null)
                            {
                                masterSwitch.SwitchSlave = slaveDevice as ICyvetiaSwitch;
                            }
                        }
                        else if (deviceType == (byte)DeviceType.SimpleWizardDeviceType.CyvetiaMultiSensor)
                        {
                            ICyvetiaSensor sensor = newDevice as ICyvetiaSensor;
                            if (sensor != null)
                            {
                                // A multi-sensor gets a companion switch model at the same
                                // address, built without the count check. Its DeviceType is then
                                // set back to the multi-sensor value, so the companion carries the
                                // parent's type rather than the switch type.
                                ICyvetiaDevice companionSwitch = this.CreateEnhancedDevice(address, selectedLine, (byte)DeviceType.SimpleWizardDeviceType.CyvetiaSwitch, false);
                                companionSwitch.IsExtended = true;
                                companionSwitch.IsMaster = false;
                                companionSwitch.FirmwareRevision = newDevice.FirmwareRevision;
                                companionSwitch.DeviceType = (byte)DeviceType.SimpleWizardDeviceType.CyvetiaMultiSensor;
                                sensor.SwitchDevice = companionSwitch as ICyvetiaSwitch;
                            }
                        }

                        // For all three sensor kinds, channel 1 is selected before reading,
                        // matching SelectMasterChannel for sensors. The mode and bit 0 of the
                        // motion turn-on byte fill the first profile.
                        if (SimpleDeviceManager.DeviceIsKindOfSensor(deviceType))
                        {
                            ICyvetiaSensor sensor = newDevice as ICyvetiaSensor;
                            if (sensor != null)
                            {
                                _CommsM3.SwitchSelectSet((byte)newDevice.Line, (byte)newDevice.Address, 1);
                                sensor.Profiles[0].Mode = _CommsM3.SensorModeRead((byte)newDevice.Line, (byte)newDevice.Address);

                                byte motionTurnOn = _CommsM3.SensorMotionTurnOnRead((byte)newDevice.Line, (byte)newDevice.Address);
                                sensor.Profiles[0].MotionOn = BitwiseHelper.GetBit(motionTurnOn, 0);
                            }
                        }
                    }
                    // Adding here means callers that ignore the return value, such as SetSlaveType
                    // and the target methods, still put the freshly read model into the line's
                    // collection.
                    this._PowerSupply.GetLine(line).Devices.AddDevice(newDevice);
                    return newDevice;
                }
            }
            catch (Exception ex)
            {
                AppLoggerService.DefaultService.Error("Error on QueryEnhancedDevice()", ex);
            }
            return null;
        }

        /// <summary>
        /// Reads the gear's group mask, lets the device decode it into Groups, and returns the raw
        /// mask. The target methods loop on this value, reading 0 as no group membership.
        /// </summary>
        public int UpdateGroupsForNonEnhancedDevice(ICyvetiaDevice device)
        {
            int groups = _CommsM3.QueryECGGroups((byte)device.Line, (byte)device.Address);
            device.DecodeGroup(groups);
            return groups;
        }

        /// <summary>
        /// Reads the first target of the master channel, the slave channel, or both, and turns each
        /// into a group entry. SwitchSelectSet comes before each SensorTargetsRead because that
        /// read acts on whichever channel was selected last.
        /// </summary>
        public void UpdateGroupsForEnhancedDevice(ICyvetiaDevice device, UpdateGroupsMode updateMode)
        {
            if (updateMode == UpdateGroupsMode.UpdateGroupsForMaster || updateMode == UpdateGroupsMode.UpdateGroupsForAll)
            {
                SelectMasterChannel(device);
                byte target = _CommsM3.SensorTargetsRead((byte)device.Line, (byte)device.Address);
                bool isBroadcast;
                bool isGrouped;
                bool isDirect;
                byte group;
                Mode3Helper.ExtractTarget(target, out isBroadcast, out isGrouped, out isDirect, out group);
                // Only the master branch clears Groups, so calling with UpdateGroupsForSlave alone
                // appends to the existing list.
                device.Groups.Clear();
                // Broadcast and grouped targets both store the extracted group byte. A direct
                // target, or any other form, stores InvalidGroup.
                if (isBroadcast || isGrouped)
                {
                    device.Groups.Add(group);
                }
                else
                {
                    device.Groups.Add(SimpleDeviceManager.InvalidGroup);
                }
            }
            if (updateMode == UpdateGroupsMode.UpdateGroupsForSlave || updateMode == UpdateGroupsMode.UpdateGroupsForAll)
            {
                // A multi-sensor's companion switch channel is read as a slave here, even though
                // DeviceSupportSlave is false for sensors. A multi-sensor therefore ends with two
                // Groups entries.
                if (DeviceSupportSlave(device) || device.DeviceType == (byte)DeviceType.SimpleWizardDeviceType.CyvetiaMultiSensor)
                {
                    SelectSlaveChannel(device);
                    byte target = _CommsM3.SensorTargetsRead((byte)device.Line, (byte)device.Address);
                    bool isBroadcast;
                    bool isGrouped;
                    bool isDirect;
                    byte group;
                    Mode3Helper.ExtractTarget(target, out isBroadcast, out isGrouped, out isDirect, out group);
                    if (isBroadcast || isGrouped)
                    {
                        device.Groups.Add(group);
                    }
                    else
                    {
                        device.Groups.Add(SimpleDeviceManager.InvalidGroup);
                    }
                }
            }
        }

        /// <summary>
        /// A slave channel exists only on an extended master switch without the DCDAL31M GTIN.
        /// Slave objects have IsMaster false, so they never report a slave of their own.
        /// </summary>
        public static bool DeviceSupportSlaveStatic(ICyvetiaDevice device)
        {
            return (device.IsExtended && device.IsMaster && device.DeviceType == (byte)DeviceType.SimpleWizardDeviceType.CyvetiaSwitch && !DCDAL31M(device));
        }

        /// <summary>
        /// PE capability belongs to the PE and multi-sensor types; a null device gives false.
        /// </summary>
        public static bool SensorSupportPe(ICyvetiaDevice device)
        {
            if (device != null)
            {
                if (device.DeviceType == (byte)DeviceType.SimpleWizardDeviceType.CyvetiaPe || device.DeviceType == (byte)DeviceType.SimpleWizardDeviceType.CyvetiaMultiSensor)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True only when Gtin is non-null and equals the fixed GTIN. Such switches get no slave
        /// channel, and UpdateSwitchSimple skips their LED colour write.
        /// </summary>
        public static bool DCDAL31M(ICyvetiaDevice device)
        {
            return device.Gtin != null ? device.Gtin == 46204004 : false;
        }

        /// <summary>
        /// Dividing by 256 recovers the version from the high byte: 517 (version 2, revision 5)
        /// gives 2 and true, while 511 (version 1, revision 255) gives 1 and false.
        /// </summary>
        public static bool FirmwareV20(ICyvetiaDevice device)
        {
            return device.FirmwareRevision / 256 >= 2;
        }

        /// <summary>
        /// Instance form of DeviceSupportSlaveStatic, used by QueryEnhancedDevice,
        /// UpdateGroupsForEnhancedDevice and ReadSwitchSimple.
        /// </summary>
        public bool DeviceSupportSlave(ICyvetiaDevice device)
        {
            return SimpleDeviceManager.DeviceSupportSlaveStatic(device);
        }

        /// <summary>
        /// After a failed read, the code waits 2 s and calls GetVersion once more. FirmwareRevision
        /// is then built from whatever the last call left in fRev and fVersion.
        /// </summary>
        private void UpdateFirmwareVersionForEnhancedDevice(ICyvetiaDevice device)
        {
            _cyvetiaComms.DALILine = (byte)device.Line;
            byte fRev;
            byte fVersion;
            if (!_cyvetiaComms.GetVersion((byte)device.Address, out fRev, out fVersion))
            {
                System.Threading.Thread.Sleep(2000); //2s
                _cyvetiaComms.GetVersion((byte)device.Address, out fRev, out fVersion);
            }
            // Version goes in the high byte and revision in the low byte: version 2 with revision
            // 5 gives 2 × 256 + 5 = 517.
            device.FirmwareRevision = (fVersion << 8) + fRev;
            
        }

        /// <summary>
        /// Confirms that a gear address answers, then fills the stored model's device type and
        /// groups from the bus and returns that object. Null comes back when the address is silent
        /// or any step throws.
        /// </summary>
        private ICyvetiaDevice QueryNonEnhancedDevice(byte address, DaliLine line)
        {
            try
            {
                byte selectedLine = (byte)line;
                if (_CommsM3.QueryECGAddress(selectedLine, address))
                {

                    // GetDevice(address, false) relies on the Scan loop having added a CyvetiaDevice
                    // at this address beforehand. If no such device exists, device is null here,
                    // the next line throws, the exception is logged, and null is returned.
                    ICyvetiaDevice device = _PowerSupply.GetLine(line).Devices.GetDevice(address, false);
                    byte addressByte = _CommsM3.MakeDALIShortAddress((byte)device.Address, 1);
                    byte[] respond;
                    // The type byte is taken from respond[3] only when the low two bits of
                    // respond[0] equal 2; otherwise the existing DeviceType stays.
                    if (_CommsM3.DaliSendM3((byte)device.Line, 3, 0, addressByte, Actions.CMD_QUERY_DEVICETYPE, false, true, out respond))
                    {
                        if ((respond[0] & 3) == 2)
                        {
                            device.DeviceType = respond[3];
                        }
                    }

                    // Groups are refreshed on every successful query, which is why
                    // ResetControlGear calls this method after a reset.
                    UpdateGroupsForNonEnhancedDevice(device);

                    return device;
                }
            }
            catch (Exception ex)
            {
                AppLoggerService.DefaultService.Error("Error on QueryNonEnhancedDevice()", ex);
            }
            return null;
        }

        /// <summary>
        /// Reads one switch channel's profile, LED, override and user sequence into the model,
        /// normalising two device settings on the way. Objects that are not switches are ignored.
        /// Errors are logged and, when showProgress is set, close the bar with status Complete.
        /// </summary>
        public void ReadSwitchSimple(ICyvetiaDevice device, bool showProgress, byte switchNo = 0)
        {
            try
            {
                ICyvetiaSwitch @switch = device as ICyvetiaSwitch;
                if (@switch != null)
                {
                    if (showProgress)
                    {
                        Result.CurrentProgressStatus.TaskTitle = "Reading Switch";
                        Result.CurrentProgressStatus.StartProgressing("Please wait..", 10, 0);
                    }
                    // The channel is selected first so the mode-3 reads that follow act on
                    // switchNo, 0 by default. The action reads use offsets 0, 4, 8 and 12 for
                    // Actions[0] to Actions[3].
                    this._CommsM3.SwitchSelectSet((byte)device.Line, (byte)device.Address, switchNo);
                    if (showProgress)
                    {
                        Result.CurrentProgressStatus.PercentCompleted = 20;
                    }
                    ICyvetiaSwitchProfile profile = @switch.Profiles[0];
                    profile.FunctionType = this._CommsM3.SwitchFunctionRead((byte)device.Line, (byte)device.Address);
                    profile.Actions[0].Action = this._CommsM3.SwitchActionRead((byte)device.Line, (byte)device.Address, 0);
                    if (showProgress)
                    {
                        Result.CurrentProgressStatus.PercentCompleted = 30;
                    }
                    profile.Actions[1].Action = this._CommsM3.SwitchActionRead((byte)device.Line, (byte)device.Address, 4);
                    profile.Actions[2].Action = this._CommsM3.SwitchActionRead((byte)device.Line, (byte)device.Address, 8);
                    if (showProgress)
                    {
                        Result.CurrentProgressStatus.PercentCompleted = 40;
                    }
                    profile.Actions[3].Action = this._CommsM3.SwitchActionRead((byte)device.Line, (byte)device.Address, 12);
                    this._cyvetiaComms.DALILine = (byte)device.Line;
                    profile.LEDMode = this._cyvetiaComms.SwitchLEDModeRead((byte)device.Address, true, 0);
                    @switch.LEDColor = this._cyvetiaComms.SwitchLedColorRead((byte)device.Address);
                    if (showProgress)
                    {
                        Result.CurrentProgressStatus.PercentCompleted = 50;
                    }
                    @switch.OverrideSequence = this._CommsM3.SwitchOverrideSequenceRead((byte)device.Line, (byte)device.Address);
                    // An override sequence other than 255 or 254 is overwritten with 255 on the
                    // device and read back, so the model shows the device's value after the
                    // change.
                    if (@switch.OverrideSequence != 255 && @switch.OverrideSequence != 254)
                    {
                        this._CommsM3.SwitchOverrideSequenceWrite((byte)device.Line, (byte)device.Address, 255);
                        @switch.OverrideSequence = this._CommsM3.SwitchOverrideSequenceRead((byte)device.Line, (byte)device.Address);
                    }
                    if (showProgress)
                    {
                        Result.CurrentProgressStatus.PercentCompleted = 60;
                    }
                    @switch.UserSequences[0].SupportDelayInSecond = FirmwareV20(device);
                    @switch.UserSequences[0].IsDelay1InMinute = true;
                    @switch.UserSequences[0].IsDelay2InMinute = true;
                    byte action;
                    byte delay;
                    byte action2;
                    byte delay2;
                    byte action3;
                    this._CommsM3.UserSequenceRead((byte)device.Line, (byte)device.Address, out action, out delay, out action2, out delay2, out action3);
                    @switch.UserSequences[0].Action1 = action;
                    @switch.UserSequences[0].Delay1 = delay;
                    @switch.UserSequences[0].Action2 = action2;
                    @switch.UserSequences[0].Delay2 = delay2;
                    @switch.UserSequences[0].Action3 = action3;
                    @switch.UserSequences[0].SupportDelayInSecond = FirmwareV20(device);
                    @switch.UserSequences[0].IsDelay1InMinute = true;
                    @switch.UserSequences[0].IsDelay2InMinute = true;
                    // A user sequence whose first action is not 254, or whose third action is not
                    // 0, is rewritten with those two values. The delays and second action are
                    // kept, and the result is read back into the model.
                    if (action != 254 || action3 != 0)
                    {
                        this._CommsM3.UserSequenceWrite((byte)device.Line, (byte)device.Address, 254, delay, action2, delay2, 0);
                        this._CommsM3.UserSequenceRead((byte)device.Line, (byte)device.Address, out action, out delay, out action2, out delay2, out action3);
                        @switch.UserSequences[0].Action1 = action;
                        @switch.UserSequences[0].Delay1 = delay;
                        @switch.UserSequences[0].Action2 = action2;
                        @switch.UserSequences[0].Delay2 = delay2;
                        @switch.UserSequences[0].Action3 = action3;
                    }
                    if (showProgress)
                    {
                        Result.CurrentProgressStatus.PercentCompleted = 90;
                    }
                    // Slave type is refreshed for a master with a slave channel and for a slave
                    // object itself (extended, not master); other devices keep their previous
                    // SlaveType.
                    if (this.DeviceSupportSlave(device) || (device.IsExtended && !device.IsMaster))
                    {
                        this._cyvetiaComms.DALILine = (byte)device.Line;
                        device.SlaveType = (SwitchSlaveType)this._cyvetiaComms.QueryEnhancedSlaveType((byte)device.Address);
                    }
                    if (showProgress)
                    {
                        Result.CurrentProgressStatus.PercentCompleted = 100;
                        Result.CurrentProgressStatus.Complete("Read completed.", ActionStatus.Ready);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLoggerService.DefaultService.Error("Error on ReadSwitchSimple()", ex);
                if (showProgress)
                {
                    Result.CurrentProgressStatus.Complete("Read completed.", ActionStatus.Complete);
                }
            }
        }

        /// <summary>
        /// Writes the model's switch settings to one channel, then sets profile 0. InhibitReset
        /// runs in finally, so it follows every path, including one where no switch was passed.
        /// Result must be set, because progress is reported unconditionally.
        /// </summary>
        public void UpdateSwitchSimple(ICyvetiaDevice device, byte switchNo = 0)
        {
            try
            {
                ICyvetiaSwitch @switch = device as ICyvetiaSwitch;
                if (@switch != null)
                {
                    // DALILine is set before Inhibit so the inhibit reaches this device's line; it
                    // is set again before ProfileSet below.
                    this._cyvetiaComms.DALILine = (byte)device.Line;
                    this._cyvetiaComms.Inhibit();
                    Result.CurrentProgressStatus.TaskTitle = "Updating Switch";
                    Result.CurrentProgressStatus.StartProgressing("Please wait..", 10, 0);
                    this._CommsM3.SwitchSelectSet((byte)device.Line, (byte)device.Address, switchNo);
                    ICyvetiaSwitchProfile profile = @switch.Profiles[0];
                    this._CommsM3.SwitchFunctionWrite((byte)device.Line, (byte)device.Address, (byte)profile.FunctionType);
                    this._CommsM3.SwitchActionWrite((byte)device.Line, (byte)device.Address, 0, (byte)profile.Actions[0].Action);
                    Result.CurrentProgressStatus.PercentCompleted = 20;
                    this._CommsM3.SwitchActionWrite((byte)device.Line, (byte)device.Address, 4, (byte)profile.Actions[1].Action);
                    this._CommsM3.SwitchActionWrite((byte)device.Line, (byte)device.Address, 8, (byte)profile.Actions[2].Action);
                    this._CommsM3.SwitchActionWrite((byte)device.Line, (byte)device.Address, 12, (byte)profile.Actions[3].Action);
                    Result.CurrentProgressStatus.PercentCompleted = 40;
                    this._cyvetiaComms.SwitchLEDModeWrite((byte)device.Address, true, 0, (byte)profile.LEDMode);
                    // The DCDAL31M switch gets no LED colour write; every other switch does.
                    if (!DCDAL31M(device))
                    {
                        this._cyvetiaComms.SwitchLedColorWrite((byte)device.Address, (byte)@switch.LEDColor);
                    }
                    // Firmware version 2 or later also receives SwitchSequenceMinsSecWrite with 0
                    // before the sequences are written.
                    if (FirmwareV20(device))
                    {
                        this._cyvetiaComms.SwitchSequenceMinsSecWrite((byte)device.Address, 0);
                    }
                    Result.CurrentProgressStatus.PercentCompleted = 50;
                    this._CommsM3.SwitchOverrideSequenceWrite((byte)device.Line, (byte)device.Address, (byte)@switch.OverrideSequence);
                    // These flags change only the model; the five action and delay values are all
                    // that UserSequenceWrite sends.
                    @switch.UserSequences[0].SupportDelayInSecond = FirmwareV20(device);
                    @switch.UserSequences[0].IsDelay1InMinute = true;
                    @switch.UserSequences[0].IsDelay2InMinute = true;
                    this._CommsM3.UserSequenceWrite((byte)device.Line, (byte)device.Address, @switch.UserSequences[0].Action1,
                                                    @switch.UserSequences[0].Delay1, @switch.UserSequences[0].Action2,
                                                    @switch.UserSequences[0].Delay2, @switch.UserSequences[0].Action3);
                    this._cyvetiaComms.DALILine = (byte)device.Line;
                    // ProfileSet is sent last, after all register writes.
                    this._cyvetiaComms.ProfileSet((byte)device.Address, 0);
                    Result.CurrentProgressStatus.PercentCompleted = 100;
                    Result.CurrentProgressStatus.Complete("Update completed.", ActionStatus.Ready);
                }
            }
            catch (Exception ex)
            {
                AppLoggerService.DefaultService.Error("Error on UpdateSwitchSimple()", ex);
                Result.CurrentProgressStatus.Complete("Update completed.", ActionStatus.Complete);
            }
            finally
            {
                this._cyvetiaComms.InhibitReset();
            }
        }

        /// <summary>
        /// Reads channel 1's sensor settings into the first profile. On the way it normalises a
        /// receive-on mode of 2, an active override, and the mode of a PE device with PIR enabled.
        /// Non-sensor objects are ignored; progress and errors are handled as in ReadSwitchSimple.
        /// </summary>
        public void ReadSensorSimple(ICyvetiaDevice device, bool showProgress)
        {
            try
            {
                ICyvetiaSensor sensor = device as ICyvetiaSensor;
                if (sensor != null)
                {
                    if (showProgress)
                    {
                        Result.CurrentProgressStatus.TaskTitle = "Reading Sensor";
                        Result.CurrentProgressStatus.StartProgressing("Please wait..", 10, 0);
                    }
                    this._CommsM3.SwitchSelectSet((byte)device.Line, (byte)device.Address, 1);
                    if (showProgress)
                    {
                        Result.CurrentProgressStatus.PercentCompleted = 30;
                    }
                    sensor.Profiles[0].Mode = this._CommsM3.SensorModeRead((byte)device.Line, (byte)device.Address);
                    byte motionTurnOn = this._CommsM3.SensorMotionTurnOnRead((byte)device.Line, (byte)device.Address);
                    sensor.Profiles[0].MotionOn = BitwiseHelper.GetBit(motionTurnOn, 0);
                    this._cyvetiaComms.DALILine = (byte)device.Line;
                    sensor.Profiles[0].SensorIdleOffTime = this._cyvetiaComms.SensorIdleOffTimeRead((byte)device.Address, true, 0);
                    float twilightLux;
                    // Both twilight values pass through one local, and each is copied into the
                    // profile before the next read overwrites it.
                    this._cyvetiaComms.SensorLuxTwiligthOffRead((byte)device.Address, out twilightLux);
                    sensor.Profiles[0].LuxTwiligthOffTarget = twilightLux;
                    this._cyvetiaComms.SensorLuxTwiligthOnRead((byte)device.Address, out twilightLux);
                    sensor.Profiles[0].LuxTwiligthOnTarget = twilightLux;
                    if (showProgress)
                    {
                        Result.CurrentProgressStatus.PercentCompleted = 50;
                    }
                    sensor.Profiles[0].OffMode = this._CommsM3.SensorIdleOffRead((byte)device.Line, (byte)device.Address);
                    sensor.Profiles[0].ListenOffMode = this._CommsM3.SensorReceivedOffRead((byte)device.Line, (byte)device.Address);
                    sensor.Profiles[0].ListenOnMode = this._CommsM3.SensorReceivedOnRead((byte)device.Line, (byte)device.Address);
                    if (sensor.Profiles[0].ListenOnMode == 2 /*Avoid on mode*/)
                    {
                        this._CommsM3.SensorReceivedOnWrite((byte)device.Line, (byte)device.Address, 1);
                        sensor.Profiles[0].ListenOnMode = this._CommsM3.SensorReceivedOnRead((byte)device.Line, (byte)device.Address);
                    }
                    sensor.Profiles[0].PIRSensitivity = this._CommsM3.SensorPIRSensitivityRead((byte)device.Line, (byte)device.Address);
                    if (showProgress)
                    {
                        Result.CurrentProgressStatus.PercentCompleted = 80;
                    }
                    sensor.Profiles[0].TargetLux = this._CommsM3.SensorPELuxTargeRead((byte)device.Line, (byte)device.Address);
                    sensor.LuxFollowing = _cyvetiaComms.PELuxFollowingRead((byte)device.Address);
                    sensor.Profiles[0].LuxTwilightEnabled = this._cyvetiaComms.SensorPETwilightEnableRead((byte)device.Address) == 1;
                    if (device.DeviceType == (byte)DeviceType.SimpleWizardDeviceType.CyvetiaMultiSensor)
                    {
                        // The PIR twilight mode is read only for multi-sensors and stored as 0 or
                        // 1, with any non-zero reply becoming 1.
                        sensor.Profiles[0].LuxTwilightUsePir = ((this._cyvetiaComms.SensorPETwilightPirModeRead((byte)device.Address) == 0) ? 0 : 1);
                    }
                    // An override reading 1 is written back to 0 on the device; the model keeps no
                    // record of it.
                    byte stillActive = this._cyvetiaComms.SensorOverrideRead((byte)device.Address, true, 0);
                    if (stillActive == 1)
                    {
                        this._cyvetiaComms.SensorOverrideWrite((byte)device.Address, true, 0, 0);
                    }
                    // For a PE device with PIR enabled in the model, mode 3 is written if lux is
                    // enabled, otherwise 4. The mode read back replaces the one read earlier.
                    if (device.DeviceType == (byte)DeviceType.SimpleWizardDeviceType.CyvetiaPe && sensor.Profiles[0].IsPIREnabled)
                    {
                        byte mode = (byte)(sensor.Profiles[0].IsLuxEnabled ? 3 : 4);
                        this._CommsM3.SensorModeWrite((byte)device.Line, (byte)device.Address, mode);
                        sensor.Profiles[0].Mode = this._CommsM3.SensorModeRead((byte)device.Line, (byte)device.Address);
                    }
                    if (showProgress)
                    {
                        Result.CurrentProgressStatus.Complete("Read completed.", ActionStatus.Ready);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLoggerService.DefaultService.Error("Error on ReadSensorSimple()", ex);
                if (showProgress)
                {
                    Result.CurrentProgressStatus.Complete("Read completed.", ActionStatus.Complete);
                }
            }
        }

        /// <summary>
        /// Writes a sensor's first profile to channel 1 inside the same inhibit bracket as
        /// UpdateSwitchSimple, then sets profile 0. PE-capable sensors have
        /// IsAdjustTargetDynamically cleared on the model before the writes begin.
        /// </summary>
        public void UpdateSensorSimple(ICyvetiaDevice device)
        {
            try
            {
                ICyvetiaSensor sensor = device as ICyvetiaSensor;
                if (sensor != null)
                {
                    if (SimpleDeviceManager.SensorSupportPe(sensor))
                    {
                        sensor.Profiles[0].IsAdjustTargetDynamically = false;
                    }
                    this._cyvetiaComms.DALILine = (byte)device.Line;
                    this._cyvetiaComms.Inhibit();
                    Result.CurrentProgressStatus.TaskTitle = "Updating Sensor";
                    Result.CurrentProgressStatus.StartProgressing("Please wait..", 10, 0);
                    // Channel 1 is the sensor's master channel (see SelectMasterChannel) and is
                    // selected before the mode-3 writes.
                    this._CommsM3.SwitchSelectSet((byte)device.Line, (byte)device.Address, 1);
                    this._CommsM3.SensorModeWrite((byte)device.Line, (byte)device.Address, (byte)sensor.Profiles[0].Mode);
                    this._CommsM3.SensorMotionTurnOnWrite((byte)device.Line, (byte)device.Address, (byte)sensor.Profiles[0].MotionOn);
                    this._CommsM3.SensorIdleOffWrite((byte)device.Line, (byte)device.Address, (byte)sensor.Profiles[0].OffMode);
                    Result.CurrentProgressStatus.PercentCompleted = 40;
                    this._CommsM3.SensorReceivedOffWrite((byte)device.Line, (byte)device.Address, (byte)sensor.Profiles[0].ListenOffMode);
                    this._CommsM3.SensorReceivedOnWrite((byte)device.Line, (byte)device.Address, (byte)sensor.Profiles[0].ListenOnMode);
                    this._CommsM3.SensorPIRSensitivityWrite((byte)device.Line, (byte)device.Address, (byte)sensor.Profiles[0].PIRSensitivity);
                    Result.CurrentProgressStatus.PercentCompleted = 55;
                    this._cyvetiaComms.SensorIdleOffTimeWrite((byte)device.Address, true, 0, (byte)sensor.Profiles[0].SensorIdleOffTime);
                    // Same firmware gate as in UpdateSwitchSimple: version 2 or later gets the
                    // extra zero write.
                    if (FirmwareV20(device))
                    {
                        this._cyvetiaComms.SwitchSequenceMinsSecWrite((byte)device.Address, 0);
                    }
                    this._cyvetiaComms.SensorLuxTwiligthOffTargetWrite((byte)device.Address, (float)sensor.Profiles[0].LuxTwiligthOffTarget);
                    this._cyvetiaComms.SensorLuxTwiligthOnTargetWrite((byte)device.Address, (float)sensor.Profiles[0].LuxTwiligthOnTarget);
                    this._CommsM3.SensorPELuxTargetWrite((byte)device.Line, (byte)device.Address, (float)sensor.Profiles[0].TargetLux);
                    this._cyvetiaComms.PELuxFollowingWrite((byte)device.Address, (byte)sensor.LuxFollowing);
                    this._cyvetiaComms.SensorPETwilightEnableWrite((byte)device.Address, (byte)(sensor.Profiles[0].LuxTwilightEnabled ? 1 : 0));
                    // Only multi-sensors get the PIR twilight mode write, matching the read in
                    // ReadSensorSimple.
                    if (device.DeviceType == (byte)DeviceType.SimpleWizardDeviceType.CyvetiaMultiSensor)
                    {
                        this._cyvetiaComms.SensorPETwilightPirModeWrite((byte)device.Address, (byte)sensor.Profiles[0].LuxTwilightUsePir);
                    }
                    Result.CurrentProgressStatus.PercentCompleted = 90;
                    this._cyvetiaComms.DALILine = (byte)device.Line;
                    this._cyvetiaComms.ProfileSet((byte)device.Address, 0);
                    Result.CurrentProgressStatus.PercentCompleted = 100;
                    Result.CurrentProgressStatus.Complete("Update completed.", ActionStatus.Ready);
                }
            }
            catch (Exception ex)
            {
                AppLoggerService.DefaultService.Error("Error on UpdateSensorSimple()", ex);
                Result.CurrentProgressStatus.Complete("Update completed.", ActionStatus.Complete);
            }
            finally
            {
                this._cyvetiaComms.InhibitReset();
            }
        }

        /// <summary>
        /// Measures the current lux at the sensor and stores it as the first profile's TargetLux,
        /// so the live reading becomes the target. Errors are only logged, and Result is not
        /// touched.
        /// </summary>
        public void ReadLuxLevel(ICyvetiaDevice device)
        {
            try
            {
                ICyvetiaSensor sensor = device as ICyvetiaSensor;
                if (sensor != null)
                {
                    this._cyvetiaComms.DALILine = (byte)device.Line;
                    float lux;
                    this._cyvetiaComms.SensorPECurrentLux((byte)device.Address, 1000, out lux);
                    sensor.Profiles[0].TargetLux = lux;
                }
            }
            catch (Exception ex)
            {
                AppLoggerService.DefaultService.Error("Error on ReadLuxLevel()", ex);
            }
        }

        /// <summary>
        /// Reads max, min and power-on levels, the fade byte, and scenes 0, 1, 2 and 14 from one
        /// gear with raw queries. It returns null on a null device, on any reply whose status bits
        /// equal 1, or on an exception. A send that returns false leaves that field at its default,
        /// and the read continues.
        /// </summary>
        public BallastData ReadControlGearSimple(ICyvetiaDevice device, bool showProgress)
        {
            try
            {
                if (device != null)
                {
                    if (showProgress)
                    {
                        Result.CurrentProgressStatus.TaskTitle = "Reading ECG";
                        Result.CurrentProgressStatus.StartProgressing("Please wait..", 10, 0);
                    }
                    BallastData ecgInfo = new BallastData();

                    // The short address byte is built once and reused for every query below.
                    byte addressByte = _CommsM3.MakeDALIShortAddress((byte)device.Address, 1);
                    byte[] respond;
                    if (_CommsM3.DaliSendM3((byte)device.Line, 3, 0, addressByte, Actions.CMD_QUERY_MAX_LEVEL, false, true, out respond))
                    {
                        if ((respond[0] & 3) == 1)
                        {
                            if (showProgress)
                            {
                                Result.CurrentProgressStatus.Complete("Read failed.", ActionStatus.Ready);
                            }
                            return null;
                        }
                        else
                        {
                            // respond[3] carries the data byte of each reply.
                            ecgInfo.Maximum = new ArcPowerLevel(respond[3]);
                        }
                    }
                    if (showProgress)
                    {
                        Result.CurrentProgressStatus.PercentCompleted = 20;
                    }
                    if (_CommsM3.DaliSendM3((byte)device.Line, 3, 0, addressByte, Actions.CMD_QUERY_MIN_LEVEL, false, true, out respond))
                    {
                        if ((respond[0] & 3) == 1)
                        {
                            if (showProgress)
                            {
                                Result.CurrentProgressStatus.Complete("Read failed.", ActionStatus.Ready);
                            }
                            return null;
                        }
                        else
                        {
                            ecgInfo.Minimum = new ArcPowerLevel(respond[3]);
                        }
                    }
                    if (showProgress)
                    {
                        Result.CurrentProgressStatus.PercentCompleted = 30;
                    }
                    if (_CommsM3.DaliSendM3((byte)device.Line, 3, 0, addressByte, Actions.CMD_QUERY_POWERON_LEVEL, false, true, out respond))
                    {
                        if ((respond[0] & 3) == 1)
                        {
                            if (showProgress)
                            {
                                Result.CurrentProgressStatus.Complete("Read failed.", ActionStatus.Ready);
                            }
                            return null;
                        }
                        else
                        {
                            ecgInfo.PowerOnLevel = new PowerOnLevel(respond[3]);
                        }
                    }
                    if (showProgress)
                    {
                        Result.CurrentProgressStatus.PercentCompleted = 40;
                    }
                    if (_CommsM3.DaliSendM3((byte)device.Line, 3, 0, addressByte, Actions.CMD_QUERY_FADETIME_FADERATE, false, true, out respond))
                    {
                        if ((respond[0] & 3) == 1)
                        {
                            if (showProgress)
                            {
                                Result.CurrentProgressStatus.Complete("Read failed.", ActionStatus.Ready);
                            }
                            return null;
                        }
                        else
                        {
                            // The combined fade byte is stored as read, while
                            // UpdateControlGearSimple writes FadeTime and FadeRate separately.
                            ecgInfo.FadeTimeFadeRate = respond[3];
                        }
                    }
                    if (showProgress)
                    {
                        Result.CurrentProgressStatus.PercentCompleted = 50;
                    }
                    // Each scene query is CMD_QUERY_SCENELEVEL0 plus the scene number, so scene 14
                    // uses the base code + 14 and its value lands in Scenes[14].
                    int[] sceneNumbers = new int[] { 0, 1, 2, 14 };
                    for (int i = 0; i < 4; i++)
                    {
                        if (_CommsM3.DaliSendM3((byte)device.Line, 3, 0, addressByte, (byte)(Actions.CMD_QUERY_SCENELEVEL0 + sceneNumbers[i]), false, true, out respond))
                        {
                            if ((respond[0] & 3) == 1)
                            {
                                if (showProgress)
                                {
                                    Result.CurrentProgressStatus.Complete("Read failed.", ActionStatus.Ready);
                                }
                                return null;
                            }
                            else
                            {
                                ecgInfo.Scenes[sceneNumbers[i]] = new ArcPowerLevel(respond[3]);
                            }
                        }
                        if (showProgress)
                        {
                            // The four scene reads move the bar to 60, 70, 80 and 90 before the
                            // final 100.
                            Result.CurrentProgressStatus.PercentCompleted = 60 + i * 10;
                        }
                    }

                    if (showProgress)
                    {
                        Result.CurrentProgressStatus.PercentCompleted = 100;
                        Result.CurrentProgressStatus.Complete("Read completed.", ActionStatus.Ready);
                    }
                    return ecgInfo;
                }
            }
            catch (Exception ex)
            {
                AppLoggerService.DefaultService.Error("Error on ReadControlGearSimple()", ex);
                if (showProgress)
                {
                    Result.CurrentProgressStatus.Complete("Read completed.", ActionStatus.Complete);
                }
            }
            return null;
        }

        /// <summary>
        /// Stores the fields that ReadControlGearSimple reads, each through StoreConfiguration,
        /// with no read-back. Any exception is logged and ends the bar with status Complete,
        /// leaving earlier writes in place.
        /// </summary>
        public void UpdateControlGearSimple(ICyvetiaDevice device, BallastData ballastData)
        {
            try
            {
                if (device != null)
                {
                    Result.CurrentProgressStatus.TaskTitle = "Updating ECG";
                    Result.CurrentProgressStatus.StartProgressing("Please wait..", 10, 0);

                    StoreConfiguration(device, Actions.CMD_STORE_MAX_LEVEL, ballastData.Maximum.Value);
                    Result.CurrentProgressStatus.PercentCompleted = 30;
                    StoreConfiguration(device, Actions.CMD_STORE_MIN_LEVEL, ballastData.Minimum.Value);
                    Result.CurrentProgressStatus.PercentCompleted = 40;

                    StoreConfiguration(device, Actions.CMD_STORE_SCENE0, ballastData.Scenes[0].Value);
                    Result.CurrentProgressStatus.PercentCompleted = 50;
                    StoreConfiguration(device, Actions.CMD_STORE_SCENE1, ballastData.Scenes[1].Value);
                    Result.CurrentProgressStatus.PercentCompleted = 60;
                    StoreConfiguration(device, Actions.CMD_STORE_SCENE2, ballastData.Scenes[2].Value);
                    Result.CurrentProgressStatus.PercentCompleted = 70;
                    StoreConfiguration(device, Actions.CMD_STORE_SCENE14, ballastData.Scenes[14].Value);
                    Result.CurrentProgressStatus.PercentCompleted = 80;

                    StoreConfiguration(device, Actions.CMD_STORE_PWRON_LEVEL, ballastData.PowerOnLevel.Value);
                    Result.CurrentProgressStatus.PercentCompleted = 90;

                    StoreConfiguration(device, Actions.CMD_STORE_FADETIME, ballastData.FadeTime);
                    StoreConfiguration(device, Actions.CMD_STORE_FADERATE, ballastData.FadeRate);

                    Result.CurrentProgressStatus.PercentCompleted = 100;
                    Result.CurrentProgressStatus.Complete("Update completed.", ActionStatus.Ready);
                }
            }
            catch (Exception ex)
            {
                AppLoggerService.DefaultService.Error("Error on UpdateControlGearSimple()", ex);
                Result.CurrentProgressStatus.Complete("Update completed.", ActionStatus.Complete);
            }
        }

        /// <summary>
        /// Sends two frames per value. The value goes into the data transfer register first, then
        /// the store command copies it into the setting; the reverse order would store whatever the
        /// register held before. Replies are not checked.
        /// </summary>
        private void StoreConfiguration(ICyvetiaDevice device, byte command, byte value)
        {
            byte[] respond;
            byte address = _CommsM3.MakeDALIShortAddress((byte)device.Address, 1);
            _CommsM3.DaliSendM3((byte)device.Line, 3, 0, Actions.CMD_DATA_TRANSFER_REGISTER, value, true, false, out respond);
            _CommsM3.DaliSendM3((byte)device.Line, 3, 0, address, command, true, false, out respond);
        }

        /// <summary>
        /// Sends reset, waits 3 s, then re-queries the address so the stored model's type and
        /// groups reflect the reset. The re-query's return value is discarded.
        /// </summary>
        public void ResetControlGear(ICyvetiaDevice device)
        {
            byte[] respond;
            byte address = _CommsM3.MakeDALIShortAddress((byte)device.Address, 1);
            _CommsM3.DaliSendM3((byte)device.Line, 3, 0, address, Actions.CMD_RESET, true, false, out respond);
            System.Threading.Thread.Sleep(3000); //3s
            this.QueryNonEnhancedDevice((byte)device.Address, (DaliLine)device.Line);
        }

        /// <summary>
        /// Sensors use channel 1 as master and 0 as slave; switches use the reverse. The writes and
        /// reads that follow in the calling method rely on this selection.
        /// </summary>
        private void SelectMasterChannel(ICyvetiaDevice device)
        {
            byte switchNo = 0;
            if (DeviceIsKindOfSensor((byte)device.DeviceType))
            {
                switchNo = 1;
            }
            _CommsM3.SwitchSelectSet((byte)device.Line, (byte)device.Address, switchNo);
        }

        private void SelectSlaveChannel(ICyvetiaDevice device)
        {
            byte switchNo = 1;
            if (DeviceIsKindOfSensor((byte)device.DeviceType))
            {
                switchNo = 0;
            }
            _CommsM3.SwitchSelectSet((byte)device.Line, (byte)device.Address, switchNo);
        }

        /// <summary>
        /// Sends one fixed enhanced command to the device's address. The target methods call it
        /// after writing a new target.
        /// </summary>
        private void SetProfile1(ICyvetiaDevice device)
        {
            _CommsM3.enhancedSet((byte)device.Line, 0xC7, device.Address, 0xDD, 0, false);
        }

        /// <summary>
        /// For a control device, writes the group as target 1 on the chosen channel, zeroes targets
        /// 2 to 4, sets the profile and re-queries. For gear, removes every other group, then adds
        /// the requested one until the mask reads non-zero, at most 9 tries. Returns true in every
        /// case.
        /// </summary>
        public bool SetDeviceTarget1ToGroupAndDisable234(ICyvetiaDevice device, byte groupAddress, bool isSlave)
        {
            if (device.IsExtended)
            {
                if (!isSlave)
                {
                    SelectMasterChannel(device);
                }
                else
                {
                    SelectSlaveChannel(device);
                }
                // The group byte is groupAddress × 2 + 129: group 3 gives 135 and group 15 gives
                // 159.
                int gAdr = groupAddress * 2 + 128 + 1;
                _CommsM3.SensorTargetsWrite((byte)device.Line, (byte)device.Address, 0, true, (byte)gAdr, 0, 0, 0);
                SetProfile1(device);
                // The re-query builds a new model with the new groups and adds it to the line; the
                // object passed in keeps its old Groups.
                QueryEnhancedDevice((byte)device.Address, (DaliLine)device.Line, true);
            }
            else
            {
                byte i;
                for (i = 0; i < 0x10; ++i)
                {
                    if (i != groupAddress)
                    {
                        _CommsM3.ECGRemoveFromGroup((byte)device.Line, (byte)device.Address, i);
                    }
                }
                // The loop stops once the mask is non-zero, after at most 9 tries of 400 ms of
                // sleep each (3.6 s). Any non-zero mask ends it, whichever groups it holds.
                int tryCount = 0, checkResult = 0;
                while (tryCount++ < 9 && checkResult == 0)
                {
                    System.Threading.Thread.Sleep(200);
                    _CommsM3.ECGAddToGroup((byte)device.Line, (byte)device.Address, groupAddress);
                    System.Threading.Thread.Sleep(200);
                    checkResult = UpdateGroupsForNonEnhancedDevice(device);
                }
            }
            return true;
        }

        /// <summary>
        /// Same as the group variant, but target 1 becomes 255. For gear, all 16 groups are
        /// removed, then groupAddress is removed again until the mask reads 0; groupAddress is used
        /// only on that path.
        /// </summary>
        public bool SetDeviceTarget1ToBroadcastAndDisable234(ICyvetiaDevice device, byte groupAddress, bool isSlave)
        {
            if (device.IsExtended)
            {
                if (!isSlave)
                {
                    SelectMasterChannel(device);
                }
                else
                {
                    SelectSlaveChannel(device);
                }
                _CommsM3.SensorTargetsWrite((byte)device.Line, (byte)device.Address, 0, true, 255, 0, 0, 0);
                SetProfile1(device);
                QueryEnhancedDevice((byte)device.Address, (DaliLine)device.Line, true);
            }
            else
            {
                byte i;
                for (i = 0; i < 0x10; ++i)
                {
                    _CommsM3.ECGRemoveFromGroup((byte)device.Line, (byte)device.Address, i);
                }
                // checkResult starts at -1 so the loop runs at least once; it stops when the mask
                // is 0 or after 9 tries.
                int tryCount = 0, checkResult = -1;
                while (tryCount++ < 9 && checkResult != 0)
                {
                    System.Threading.Thread.Sleep(200);
                    _CommsM3.ECGRemoveFromGroup((byte)device.Line, (byte)device.Address, groupAddress);
                    System.Threading.Thread.Sleep(200);
                    checkResult = UpdateGroupsForNonEnhancedDevice(device);
                }
            }
            return true;
        }

        /// <summary>
        /// For control devices this matches SetDeviceTarget1ToGroup, and previousGoupAddress is not
        /// used. For gear, all groups are removed, then each try removes the previous group and
        /// adds the target with 200 ms pauses, up to 9 tries (5.4 s of sleep), until the mask is
        /// non-zero.
        /// </summary>
        public bool ChangeDeviceTarget1ToGroupFromGroup(ICyvetiaDevice device, byte previousGoupAddress, byte targetGroupAddress, bool isSlave)
        {
            if (device.IsExtended)
            {
                if (!isSlave)
                {
                    SelectMasterChannel(device);
                }
                else
                {
                    SelectSlaveChannel(device);
                }
                int gAdr = targetGroupAddress * 2 + 128 + 1;
                _CommsM3.SensorTargetsWrite((byte)device.Line, (byte)device.Address, 0, true, (byte)gAdr, 0, 0, 0);
                SetProfile1(device);
                QueryEnhancedDevice((byte)device.Address, (DaliLine)device.Line, true);
            }
            else
            {
                byte i;
                for (i = 0; i < 0x10; ++i)
                {
                    _CommsM3.ECGRemoveFromGroup((byte)device.Line, (byte)device.Address, i);
                }
                int tryCount = 0, checkResult = 0;
                while (tryCount++ < 9 && checkResult == 0)
                {
                    System.Threading.Thread.Sleep(200);
                    _CommsM3.ECGRemoveFromGroup((byte)device.Line, (byte)device.Address, previousGoupAddress);
                    System.Threading.Thread.Sleep(200);
                    _CommsM3.ECGAddToGroup((byte)device.Line, (byte)device.Address, targetGroupAddress);
                    System.Threading.Thread.Sleep(200);
                    checkResult = UpdateGroupsForNonEnhancedDevice(device);
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the slave type to the device, then re-queries it so the line's collection holds a
        /// model with the new slave type and groups. Always returns true.
        /// </summary>
        public bool SetSlaveType(ICyvetiaDevice device, SwitchSlaveType slaveType)
        {
            _cyvetiaComms.DALILine = (byte)device.Line;
            _cyvetiaComms.SetEnhancedSlaveType((byte)device.Address, (byte)slaveType);
            QueryEnhancedDevice((byte)device.Address, (DaliLine)device.Line, true);
            return true;
        }

        /// <summary>
        /// Factory-resets a control device, waits 3 s and re-queries it with the existence check,
        /// so a device that no longer answers is not re-added. Always returns true.
        /// </summary>
        public bool ResetControlDevice(ICyvetiaDevice device)
        {
            _CommsM3.FactoryReset((byte)device.Line, (byte)device.Address);
            System.Threading.Thread.Sleep(3000); //3s
            QueryEnhancedDevice((byte)device.Address, (DaliLine)device.Line, true);
            return true;
        }


        /// <summary>
        /// Uses the MotionSensor, Sensor and SmartSensor type values and only the first profile.
        /// Motion sensors count as disabled in NoMotion mode, lux sensors with lux off, and smart
        /// sensors only when both hold. Other types, or objects that are not ICyvetiaSensor, give
        /// false.
        /// </summary>
        public static bool DeviceIsSensorAndSensorDisabled(ICyvetiaDevice device)
        {
            bool result = false;
            switch ((DeviceType.SimpleWizardDeviceType)device.DeviceType)
            {
                case DeviceType.SimpleWizardDeviceType.MotionSensor:
                    ICyvetiaSensor cyvetiaSensor = device as ICyvetiaSensor;
                    if (cyvetiaSensor != null && cyvetiaSensor.Profiles[0].DetectionMode == SensorMode.NoMotion)
                    {
                        result = true;
                    }
                    break;
                case DeviceType.SimpleWizardDeviceType.Sensor:
                    cyvetiaSensor = device as ICyvetiaSensor;
                    if (cyvetiaSensor != null && !cyvetiaSensor.Profiles[0].IsLuxEnabled)
                    {
                        result = true;
                    }
                    break;
                case DeviceType.SimpleWizardDeviceType.SmartSensor:
                    cyvetiaSensor = device as ICyvetiaSensor;
                    if (cyvetiaSensor != null && cyvetiaSensor.Profiles[0].DetectionMode == SensorMode.NoMotion && !cyvetiaSensor.Profiles[0].IsLuxEnabled)
                    {
                        result = true;
                    }
                    break;
            }
            return result;
        }

        /// <summary>
        /// Orders by Address alone, ascending. Equal addresses compare equal, and List.Sort is not
        /// stable, so their relative order after GetAllDevices sorts them is not fixed.
        /// </summary>
        private class CyvetiaDeviceComparer : IComparer<ICyvetiaDevice>
        {
            public int Compare(ICyvetiaDevice a, ICyvetiaDevice b)
            {
                if (a.Address == b.Address)
                    return 0;
                else if (a.Address < b.Address)
                    return -1;
                return 1;
            }
        }
    }
}
