/*
 * Runs the wizard step that lists the control devices on one of two lines, sorted by address, and
 * lets the user act on them. From the list the user can send an identify command, readdress a
 * device (swapping when the target address is taken) or watch the bus for a device being selected.
 * Every bus command goes through one comms object whose DALILine must be set before each use. A
 * non-null selection timer marks an active watch. Selection, line switches, activation and
 * deactivation stop it, and each stop refreshes the Select button's text and enabled state.
 * Readdressing updates both the device on the bus and the power supply's local device table.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Lorsalix.App.Common;
using Lorsalix.App.IO.Common;
using Lorsalix.App.UI.WPF.Common;
using Lorsalix.App.UI.WPF.Helper;
using TelveLix;
using Mode3serial;
using SimpleWizard.Applications.Common;
using SimpleWizard.Applications.Logic;
using SimpleWizard.Applications.Views;
using Timer = System.Windows.Forms.Timer;

namespace SimpleWizard.Applications.ViewModels
{
    [Export]
    public class SortControlDeviceViewModel : NavigableViewModel<ISortControlDeviceView>
    {
        /// <summary>
        /// Watch length in ticks of the one-second timer, so about 300 seconds.
        /// </summary>
        private const int SelectionTime = 300;
        private bool _lineASelected;
        private ICommand _identifyCommand;
        private ICommand _readdressCommand;
        private ICommand _selectCommand;

        /// <summary>
        /// One comms object serves both lines, so DALILine is reassigned before every command.
        /// </summary>
        private readonly Comms _cyvetiaComms;
        
        /// <summary>
        /// Non-null exactly while a selection watch runs; CanSelect and SelectButtonText read it.
        /// </summary>
        private Timer _selectionTimer;
        private int _selectTimeLeft;

        [ImportingConstructor]
        public SortControlDeviceViewModel(ISortControlDeviceView view) : base(view)
        {
            _lineASelected = true;
            _cyvetiaComms = new Comms
                             {
                                 serialPort = (PSmodethree)WizardHelper.DefaultCommM3
                             };
            _selectionTimer = null;

            IsQualified = true;
        }

        public bool LineASelected
        {
            get { return _lineASelected; }
            set
            {
                if (_lineASelected != value)
                {
                    _lineASelected = value;
                    RaisePropertyChanged(() => LineASelected);
                    // The list depends on the chosen line, so the view must re-read it.
                    RaisePropertyChanged(() => EcdList);
                    CommandHelper.RaiseCanExecuteChanged(SelectCommand);
                    // A watch started for the old line is stopped at once rather than left to
                    // notice the mismatch on its next tick.
                    if (_selectionTimer != null)
                    {
                        _selectionTimer.Stop();
                        _selectionTimer = null;
                        RefreshSelectionCommandStatus();
                    }
                }
            }
        }

        public List<ICyvetiaDevice> EcdList
        {
            get
            {
                // A new list is built from the power supply on every read, so raising EcdList
                // re-reads the current device table in address order.
                var psLine = WizardHelper.DefaultPowerSupply.GetLine(_lineASelected ? DaliLine.LineA : DaliLine.LineB);
                var controlDevices = psLine.Devices.ControlDevices.Values.ToList();
                controlDevices = controlDevices.OrderBy(dev => dev.Address).ToList();
                return controlDevices;
            }
        }


        /// <summary>
        /// Plain auto-property with no notification, so each setter call below raises the change
        /// itself.
        /// </summary>
        public ICyvetiaDevice SelectedEcdInList
        {
            get;
            set;
        }

        /// <summary>
        /// These are re-raised only in DoActivate, so they reflect the device table as of the
        /// step's activation.
        /// </summary>
        public bool CanSwitchToLineA
        {
            get { return !IsLineEmpty(DaliLine.LineA); }
        }

        public bool CanSwitchToLineB
        {
            get { return !IsLineEmpty(DaliLine.LineB); }
        }

        private bool IsLineEmpty(DaliLine line)
        {
            var psLine = WizardHelper.DefaultPowerSupply.GetLine(line);
            return psLine.Devices.ControlDevices.Count == 0;
        }

        #region Command for UI
        public ICommand IdentifyCommand
        {
            get { return _identifyCommand; }
            set
            {
                if (_identifyCommand != value)
                {
                    _identifyCommand = value;
                    RaisePropertyChanged(() => IdentifyCommand);
                }
            }
        }

        public ICommand ReaddressCommand
        {
            get { return _readdressCommand; }
            set
            {
                if (_readdressCommand != value)
                {
                    _readdressCommand = value;
                    RaisePropertyChanged(() => ReaddressCommand);
                }
            }
        }

        public ICommand SelectCommand
        {
            get { return _selectCommand; }
            set
            {
                if (_selectCommand != value)
                {
                    _selectCommand = value;
                    RaisePropertyChanged(() => SelectCommand);
                }
            }
        }

        public string SelectButtonText
        {
            get
            {
                if (_selectionTimer == null)
                {
                    return "Monitor Selection";
                }
                return "Waiting Selection (" + _selectTimeLeft + ")";
            }
        }

        #endregion

        protected override void WireCommands()
        {
            _identifyCommand = new AppDelegateCommand(Identify, AlwaysCan);
            _readdressCommand = new AppDelegateCommand(Readdress, AlwaysCan);
            _selectCommand = new AppDelegateCommand(Select, CanSelect);
        }

        private void Identify(object param)
        {
            var ecd = param as ICyvetiaDevice;
            if (ecd != null)
            {
                SelectedEcdInList = ecd;
                RaisePropertyChanged(() => SelectedEcdInList);

                if (_selectionTimer != null)
                {
                    _selectionTimer.Stop();
                    _selectionTimer = null;
                    RefreshSelectionCommandStatus();
                }

                // Points the shared comms object at the device's own line before addressing it.
                _cyvetiaComms.DALILine = (byte)ecd.Line;
                _cyvetiaComms.Identify((byte)ecd.Address);
            }
        }

        private void Readdress(object param)
        {
            var ecd = param as ICyvetiaDevice;
            if (ecd != null)
            {
                SelectedEcdInList = ecd;
                RaisePropertyChanged(() => SelectedEcdInList);

                if (_selectionTimer != null)
                {
                    _selectionTimer.Stop();
                    _selectionTimer = null;
                    RefreshSelectionCommandStatus();
                }

                var dialog = ViewModelFactory.DefaultInstance.MainViewModelInstance.AddressSelectionDialogVm;
                if (dialog != null)
                {
                    // Offers short addresses 0 to 63, with the device's current address
                    // preselected.
                    dialog.AllAddresses = Enumerable.Range(0, 64).ToList();
                    dialog.NewAddressComboValue = ecd.Address;
                    dialog.AddressSelectionDialogTitle = "Please select the new address";
                    dialog.AddressComboBoxLabel = "New Address";
                    dialog.Show();

                    if (dialog.OkClicked)
                    {
                        var newAddress = (byte)dialog.NewAddressComboValue;
                        // Choosing the current address again does nothing.
                        if (newAddress != ecd.Address)
                        {
                            // An address counts as taken if the local table has it or a device
                            // answers there on the bus; in that case only a confirmed swap
                            // proceeds.
                            if (!IsAddressFree((DaliLine)ecd.Line, newAddress))
                            {
                                if (WizardHelper.ShowYesNoQuestionSimpleWizard("Readdress", "Address " + newAddress + " already exists.\nDo you want to swap address " + ecd.Address + " with address " + newAddress + "?"))
                                {
                                    SwapAddress(ecd, newAddress);
                                }
                            }
                            else
                            {
                                ChangeAddress(ecd, newAddress, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Exchanges two addresses through a temporary one, in three bus changes. For example,
        /// moving device 3 to the occupied address 10 with 63 free does 10→63, then 3→10, then
        /// 63→3. When no table entry is found at the target address, only the source device is
        /// moved. The list is refreshed once, and only if every change succeeds.
        /// </summary>
        private void SwapAddress(ICyvetiaDevice sourceDevice, byte newAddress)
        {
            var sourceAddress = (byte) sourceDevice.Address;
            var line = WizardHelper.DefaultPowerSupply.GetLine((DaliLine)sourceDevice.Line);
            var destDevice = line.Devices.ControlDevices[newAddress];
            if (destDevice != null)
            {
                // 0xff means no free address was found; the search starts at 63 so the temporary
                // address stays high.
                byte freeAddress = 0xff;
                for (var i = 63; i >= 0; i--)
                {
                    if (IsAddressFree((DaliLine)sourceDevice.Line, (byte)i))
                    {
                        freeAddress = (byte)i;
                        break;
                    }
                }
                if (freeAddress <= 63)
                {
                    if (!ChangeAddress(destDevice, freeAddress, false))
                    {
                        return;
                    }
                }
                else
                {
                    WizardHelper.ShowMessageBoxSimpleWizard("Readdress", MessageBoxButton.OK, "Can't readdress since no free address is available.");
                    return;
                }
            }

            // The destination has already been moved out of the way, so the target address is now
            // expected to be free.
            if (!ChangeAddress(sourceDevice, newAddress, false))
            {
                return;
            }
            if (destDevice != null && !ChangeAddress(destDevice, sourceAddress, false))
            {//can not fail back now
                return;
            }
            // The inner ChangeAddress calls skip refreshing, so the view is updated once here.
            RaisePropertyChanged(() => EcdList);
        }

        /// <summary>
        /// Sends the address change, then confirms it by querying the new address on the bus. On
        /// success it re-keys the device in the local table and returns true. On failure it tells
        /// the user to re-scan and returns false, leaving the table untouched.
        /// </summary>
        private bool ChangeAddress(ICyvetiaDevice device, byte newAddress, bool refreshList)
        {
            _cyvetiaComms.DALILine = (byte)device.Line;
            _cyvetiaComms.ChangeShortAddressEnhanced((byte)device.Address, newAddress);
            if (WizardHelper.DefaultCommM3.QueryECDAddress((byte)device.Line, newAddress))
            {//delete the device (already changed the address with above command)
                var line = WizardHelper.DefaultPowerSupply.GetLine((DaliLine)device.Line);
                // Removal must happen before Address is reassigned, since the table entry is
                // looked up by the old address.
                line.Devices.ControlDevices.Remove(device.Address);
                device.Address = newAddress;
                // The slave of a switch and the switch part of a multi-sensor share its address.
                var deviceSwitch = device as ICyvetiaSwitch;
                if (deviceSwitch != null && deviceSwitch.SwitchSlave != null) deviceSwitch.SwitchSlave.Address = newAddress;
                var deviceSensor = device as ICyvetiaSensor;
                if (deviceSensor != null && deviceSensor.SwitchDevice != null) deviceSensor.SwitchDevice.Address = newAddress;
                // Re-adding files the device under its new address.
                line.Devices.AddDevice(device);
                if (refreshList)
                {
                    RaisePropertyChanged(() => EcdList);
                }
                return true;
            }
            WizardHelper.ShowMessageBoxSimpleWizard("Readdress", MessageBoxButton.OK, "Readdressing " + device.Address + " to new address " + newAddress + " failed.\nPlease go to Step 3 to re-scan the network then try again.");
            return false;
        }

        /// <summary>
        /// Free means both absent from the local table and silent on the bus. Each call can send a
        /// bus query, so the swap search may query up to 64 addresses.
        /// </summary>
        private bool IsAddressFree(DaliLine line, byte address)
        {
            var psLine = WizardHelper.DefaultPowerSupply.GetLine(line);
            var existingDevice = psLine.Devices.ControlDevices.Values.FirstOrDefault(dev => dev.Address == address);
            if (existingDevice == null)
            {
                if (!WizardHelper.DefaultCommM3.QueryECDAddress((byte)line, address))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Starts a selection watch on the currently shown line. It clears any pending selection on
        /// the bus and the highlighted row, then polls once a second. CanSelect disables the button
        /// until the watch ends.
        /// </summary>
        private void Select(object param)
        {
            if (LineASelected)
            {
                _cyvetiaComms.DALILine = (byte)DaliLine.LineA;
            }
            else
            {
                _cyvetiaComms.DALILine = (byte)DaliLine.LineB;
            }

            // Clears earlier selection state so that only a new selection is reported.
            _cyvetiaComms.SelectionClear();
            
            SelectedEcdInList = null;
            RaisePropertyChanged(() => SelectedEcdInList);

            _selectTimeLeft = SelectionTime;
            // Interval is in milliseconds, so this ticks once a second; the countdown reaches zero
            // after SelectionTime ticks.
            _selectionTimer = new Timer { Interval = 1000 };
            _selectionTimer.Tick += SelectionTimerTick;
            RefreshSelectionCommandStatus();
            _selectionTimer.Start();
        }

        private void SelectionTimerTick(object sender, System.EventArgs e)
        {
            // The button shows the remaining count, for example "Waiting Selection (299)" after
            // the first tick.
            _selectTimeLeft--;
            if (_selectTimeLeft == 0)
            {
                // On the last tick the timer stops, but the check below still runs one final time.
                _selectionTimer.Stop();
                _selectionTimer = null;
            }
            RefreshSelectionCommandStatus();
            CheckSelection();
        }

        private void CheckSelection()
        {
            // Stops the watch when the comms object no longer targets the shown line, since a poll
            // would then read the wrong line.
            if ((LineASelected && _cyvetiaComms.DALILine != (byte)DaliLine.LineA) || (!LineASelected && _cyvetiaComms.DALILine != (byte)DaliLine.LineB))
            {
                _selectionTimer?.Stop();
                _selectionTimer = null;
                RefreshSelectionCommandStatus();
                return;
            }

            var selectionStatus = _cyvetiaComms.SelectionFind();
            var selectAddress = _cyvetiaComms.DecodeSelect(selectionStatus);
            // Only values below 64 are acted on; any other decoded value leaves the watch running
            // for the next tick.
            if (selectAddress < 64)
            {
                // A match in the shown list is highlighted and ends the watch.
                var selected = EcdList.FirstOrDefault(dev => dev.Address == selectAddress);
                if (selected != null)
                {
                    SelectedEcdInList = selected;
                    RaisePropertyChanged(() => SelectedEcdInList);
                    _selectionTimer?.Stop();
                    _selectionTimer = null;
                    RefreshSelectionCommandStatus();
                    return;
                }

                // A reported address with no list entry also ends the watch, and the user is told
                // the name instead.
                _selectionTimer?.Stop();
                _selectionTimer = null;
                RefreshSelectionCommandStatus();

                // For example, address 12 on line A gives the name "EA12".
                var deviceName = "E" + (LineASelected ? "A" : "B") + selectAddress;

                var content = "Control Device '" + deviceName + "' is selected";
                WizardHelper.ShowMessageBoxSimpleWizard("Monitor Selection", MessageBoxButton.OK, content);
            }
        }

        /// <summary>
        /// Re-reads the command and its caption, and re-queries CanSelect, after any change to the
        /// timer state.
        /// </summary>
        private void RefreshSelectionCommandStatus()
        {
            RaisePropertyChanged(() => SelectCommand);
            RaisePropertyChanged(() => SelectButtonText);
            CommandHelper.RaiseCanExecuteChanged(SelectCommand);
        }

        #region Command Always and CanExecute

        private bool AlwaysCan(object param) { return true; }

        /// <summary>
        /// Select is blocked while a watch runs and when the shown line has no control devices.
        /// </summary>
        private bool CanSelect(object param)
        {
            if (_selectionTimer != null)
            {
                return false;
            }
            var psLine = WizardHelper.DefaultPowerSupply.GetLine(_lineASelected ? DaliLine.LineA : DaliLine.LineB);
            return psLine.Devices.ControlDevices.Count > 0;
        }
        #endregion

        /// <summary>
        /// Refreshes the list and line availability on each entry to the step and drops any
        /// leftover watch. If line A is shown but empty while line B has devices, it switches to B;
        /// the setter raises the list change again.
        /// </summary>
        protected override void DoActivate()
        {
            base.DoActivate();
            RaisePropertyChanged(() => EcdList);

            RaisePropertyChanged(() => CanSwitchToLineA);
            RaisePropertyChanged(() => CanSwitchToLineB);

            if (_selectionTimer != null)
            {
                _selectionTimer.Stop();
                _selectionTimer = null;
            }
            RefreshSelectionCommandStatus();

            if (_lineASelected && IsLineEmpty(DaliLine.LineA) && !IsLineEmpty(DaliLine.LineB))
            {
                LineASelected = false;
            }
        }

        #region Implement Base Function

        /// <summary>
        /// Stops any running watch so the timer does not keep polling the bus after the user leaves
        /// the step.
        /// </summary>
        protected override void DoDeactivate()
        {
            base.DoDeactivate();
            if (_selectionTimer != null)
            {
                _selectionTimer.Stop();
                _selectionTimer = null;
                RefreshSelectionCommandStatus();
            }
        }

        protected override int GetHelpTopicId()
        {
            return HelpConstants.SortECDAddressesStepId;
        }

        protected override string GetStepTitle()
        {
            return "5/6 Sort ECD Addresses";
        }
        #endregion
    }
}
