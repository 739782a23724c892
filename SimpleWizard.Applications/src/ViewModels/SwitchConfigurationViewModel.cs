/*
 * Drives a page that edits one switch's first profile: its function type, a preset action set,
 * four per-press actions and the LED options. Setting EditedDeviceDisplay picks the switch to
 * edit. Setting EditedSwitch moves the weak listeners, so function-type and action changes on the
 * profile come back here. RefreshTemplateOptions chooses which panels are visible and fills four
 * parallel slot collections (options, availability, enabled, description) that the view reads by
 * index. Choosing a template through ProposedActionSet refreshes those slots and writes the
 * template into the profile. Changing FunctionType clears the template and then picks the first
 * template of the new type.
 */
#region Directive

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using DeviceInfo;
using Lorsalix.App.App_Component;
using Lorsalix.App.Common;
using Lorsalix.App.DALI;
using Lorsalix.App.DALI.Common;
using Lorsalix.App.IO.Common;
using SimpleWizard.Applications.Common.Device;
using SimpleWizard.Applications.Views;
using System.Collections.ObjectModel;
using SimpleWizard.Applications.Common;
using SimpleWizard.Applications.Logic;
using System.Windows;

#endregion

namespace SimpleWizard.Applications.ViewModels
{
    /// <summary>
    /// The constructor seeds each slot collection with exactly four entries. Every indexed access
    /// below (0 to 3) relies on that count staying four, matching the four actions of a profile.
    /// </summary>
    [Export]
    public class SwitchConfigurationViewModel : NavigableViewModel<ISwitchConfigurationView>
    {
        #region Fields
        /// <summary>
        /// The display the user picked. Its setter derives _EditedSwitch from it, so the two can
        /// differ when the display is a slave.
        /// </summary>
        private IDeviceDisplayTag _EditedDeviceDisplay;
        private ICyvetiaSwitch _EditedSwitch;
        /// <summary>
        /// The chosen template. It is compared by reference against the ActionTemplates members, so
        /// only those exact instances select the template-specific branches.
        /// </summary>
        private ActionSet _ProposedActionSet;
        private IList<KeyValuePair<string, ActionSet>> _TemplateOptions;
        /// <summary>
        /// The template lists for each function type are built once by GenerateTemplateList.
        /// TemplateOptions points at one of these lists rather than at a copy.
        /// </summary>
        private IList<KeyValuePair<string, ActionSet>> _ActionButtonTemplates;
        private IList<KeyValuePair<string, ActionSet>> _ToggleButtonTemplates;
        private IList<KeyValuePair<string, ActionSet>> _DimmerButtonTemplates;
        /// <summary>
        /// Slot i in this and the next three collections describes profile action i, that is press
        /// i + 1, and the view binds them by index.
        /// </summary>
        private ObservableCollection<IList<ActionTag>> _ActionOptions;
        private ObservableCollection<string> _ActionDescription;
        private ObservableCollection<bool> _ActionAvailability;
        private ObservableCollection<bool> _ActionEnabled;
        /// <summary>
        /// The two LED mode lists differ only in the extra Eco entry of the second list.
        /// RefreshTemplateOptionsForSingleAndDualSwitch chooses one of them per switch.
        /// </summary>
        private readonly IList<KeyValuePair<string, int>> _LEDModeOptionsV1;
        private readonly IList<KeyValuePair<string, int>> _LEDModeOptionsV2;
        /// <summary>
        /// Stays null until a single or dual switch refresh runs. The rotary path never sets it.
        /// </summary>
        private IList<KeyValuePair<string, int>> _LEDModeOptions;
        private bool _showTemplateOptions;
        private bool _showLedOptions;
        private bool _showLedColorOptions;
        private bool _showSlaveTypeOptions;
        private bool _showConfiguration;
        private ICommand _ReadCommand;
        private ICommand _ResetCommand;
        private ICommand _updateCommand;
        private ICommand _slaveTypeCommand;
        #endregion

        /// <summary>
        /// GenerateTemplateList must run before any refresh, because
        /// RefreshTemplateOptionsForSingleAndDualSwitch assigns those lists to TemplateOptions. The
        /// slots start as empty tag lists that are available and enabled, with blank text.
        /// </summary>
        [ImportingConstructor]
        public SwitchConfigurationViewModel(ISwitchConfigurationView view)
            : base(view)
        {
            {
                GenerateTemplateList();
                _ActionOptions = new ObservableCollection<IList<ActionTag>>
                                     {
                                         ActionTag.EmptyList, ActionTag.EmptyList, ActionTag.EmptyList,
                                         ActionTag.EmptyList
                                     };
                _ActionAvailability = new ObservableCollection<bool> { true, true, true, true };
                _ActionEnabled = new ObservableCollection<bool> { true, true, true, true };
                _ActionDescription = new ObservableCollection<string> { string.Empty, string.Empty, string.Empty, string.Empty };
            }

            // Each key is the text shown to the user and each value is the mode number bound to
            // the selection. The V2 list repeats the first three entries and adds one.
            _LEDModeOptionsV1 = new List<KeyValuePair<string, int>>
                                  {
                                      new KeyValuePair<string, int>("Group Status", 1),
                                      new KeyValuePair<string, int>("Scene Status", 2),
                                      new KeyValuePair<string, int>("Night Light", 3),
                                  };
            _LEDModeOptionsV2 = new List<KeyValuePair<string, int>>
                                  {
                                      new KeyValuePair<string, int>("Group Status", 1),
                                      new KeyValuePair<string, int>("Scene Status", 2),
                                      new KeyValuePair<string, int>("Night Light", 3),
                                      new KeyValuePair<string, int>("Eco", 7)
                                  };
        }

        #region Properties

        /// <summary>
        /// Each Show flag raises a notification only when its value really changes. The protected
        /// setters leave the refresh methods as the only writers.
        /// </summary>
        public bool ShowTemplateOptions
        {
            get
            {
                return _showTemplateOptions;
            }
            protected set
            {
                if (_showTemplateOptions != value)
                {
                    _showTemplateOptions = value;
                    base.RaisePropertyChanged(() => this.ShowTemplateOptions);
                }
            }
        }

        public bool ShowLedOptions
        {
            get
            {
                return _showLedOptions;
            }
            protected set
            {
                if (_showLedOptions != value)
                {
                    _showLedOptions = value;
                    base.RaisePropertyChanged(() => this.ShowLedOptions);
                }
            }
        }

        public bool ShowLedColorOptions
        {
            get
            {
                return _showLedColorOptions;
            }
            protected set
            {
                if (_showLedColorOptions != value)
                {
                    _showLedColorOptions = value;
                    base.RaisePropertyChanged(() => this.ShowLedColorOptions);
                }
            }
        }

        public bool ShowSlaveTypeOptions
        {
            get
            {
                return _showSlaveTypeOptions;
            }
            protected set
            {
                if (_showSlaveTypeOptions != value)
                {
                    _showSlaveTypeOptions = value;
                    base.RaisePropertyChanged(() => this.ShowSlaveTypeOptions);
                }
            }
        }

        /// <summary>
        /// Both refresh helpers set this to true. It goes false only for a slave that reports
        /// NotPresent, and stays false until a later refresh reaches one of the helpers again.
        /// </summary>
        public bool ShowConfiguration
        {
            get
            {
                return _showConfiguration;
            }
            protected set
            {
                if (_showConfiguration != value)
                {
                    _showConfiguration = value;
                    base.RaisePropertyChanged(() => this.ShowConfiguration);
                }
            }
        }

        #region Edited Switch

        public IDeviceDisplayTag EditedDeviceDisplay
        {
            get
            {
                return (_EditedDeviceDisplay);
            }
            set
            {
                if (_EditedDeviceDisplay != value)
                {
                    _EditedDeviceDisplay = value;
                    base.RaisePropertyChanged(() => this.EditedDeviceDisplay);

                    // A slave display edits the slave part of the device: the switch's slave, or a
                    // sensor's switch. A slave that is neither keeps the previous EditedSwitch; no
                    // display edits no switch.
                    if (EditedDeviceDisplay != null && EditedDeviceDisplay.IsSlave)
                    {
                        // When the display is a slave of a switch, the edited switch becomes that
                        // switch's slave part. The return skips the sensor check.
                        ICyvetiaSwitch masterSwitch = EditedDeviceDisplay.Device as ICyvetiaSwitch;
                        if (masterSwitch != null)
                        {
                            EditedSwitch = masterSwitch.SwitchSlave;
                            return;
                        }

                        // When the device is not a switch, a sensor supplies its switch instead.
                        // When it is neither, EditedSwitch keeps its earlier value.
                        ICyvetiaSensor sensor = EditedDeviceDisplay.Device as ICyvetiaSensor;
                        if (sensor != null)
                            EditedSwitch = sensor.SwitchDevice;
                        
                    }
                    else
                        EditedSwitch = EditedDeviceDisplay?.Device as ICyvetiaSwitch;
                }
            }
        }

        /// <summary>
        /// The old switch is captured before the field is overwritten, so OnEditedSwitchChanged can
        /// detach from it. This setter does not refresh the panels; they update only when RefreshUi
        /// or RefreshTemplateOptions runs.
        /// </summary>
        public ICyvetiaSwitch EditedSwitch
        {
            get
            {
                return (_EditedSwitch);
            }
            set
            {
                if (_EditedSwitch != value)
                {
                    ICyvetiaSwitch oldSwitch = _EditedSwitch;
                    _EditedSwitch = value;
                    base.RaisePropertyChanged(() => this.EditedSwitch);
                    OnEditedSwitchChanged(oldSwitch, _EditedSwitch);
                }
            }
        }

        #endregion

        /// <summary>
        /// A new list is built on every read. Only a non-master whose slave type is RotarySlave
        /// gets the single Rotary entry. A master, or a slave of any other type, gets Action,
        /// Toggle and Dimmer.
        /// </summary>
        public IList<KeyValuePair<string, int>> SwitchTypeOptions
        {
            get
            {
                if (EditedSwitch != null)
                    if (EditedSwitch.IsMaster == false)
                        if (EditedSwitch.SlaveType == SwitchSlaveType.RotarySlave)
                            return new List<KeyValuePair<string, int>>
                                       {
                                           new KeyValuePair<string, int>("Rotary", (int)FunctionTypeConstants.Rotary)
                                       };

                return new List<KeyValuePair<string, int>>
                           {
                               new KeyValuePair<string, int>("Action", (int)FunctionTypeConstants.Action),
                               new KeyValuePair<string, int>("Toggle", (int)FunctionTypeConstants.Toggle),
                               new KeyValuePair<string, int>("Dimmer", (int)FunctionTypeConstants.Dimmer)
                           };
            }
        }

        #region Template Options

        /// <summary>
        /// Holds one of the three template lists by reference. It is replaced only when the first
        /// profile has an Action, Toggle or Dimmer function type.
        /// </summary>
        public IList<KeyValuePair<string, ActionSet>> TemplateOptions
        {
            get
            {
                return (_TemplateOptions);
            }
            protected set
            {
                if (_TemplateOptions != value)
                {
                    _TemplateOptions = value;
                    base.RaisePropertyChanged(() => this.TemplateOptions);
                }
            }
        }

        /// <summary>
        /// Setting null also runs a refresh with applyingTemplate true. In that refresh the null
        /// template takes the reset branch, whose own assignment of null changes nothing, and
        /// ApplyProposedActionSet then ignores the null.
        /// </summary>
        public ActionSet ProposedActionSet
        {
            get
            {
                return (_ProposedActionSet);
            }
            set
            {
                if (_ProposedActionSet != value)
                {
                    _ProposedActionSet = value;
                    base.RaisePropertyChanged(() => this.ProposedActionSet);
                    // The refresh must run before the apply, so that the slots show the new
                    // template's lists and locks by the time its actions are written into the
                    // profile.
                    RefreshTemplateOptions(true);
                    // In the interests of a responsive UI, the switch is updated without any additional action required from the user
                    ApplyProposedActionSet();
                }
            }
        }

        #endregion

        /// <summary>
        /// Replacing the whole collection raises a change for this property. The refresh code
        /// instead assigns elements by index, which the ObservableCollection reports as item
        /// replacements.
        /// </summary>
        public ObservableCollection<IList<ActionTag>> ActionOptions
        {
            get
            {
                return _ActionOptions;
            }
            set
            {
                if (_ActionOptions != value)
                {
                    _ActionOptions = value;
                    base.RaisePropertyChanged(() => this.ActionOptions);
                }
            }
        }

        public ObservableCollection<string> ActionDescription
        {
            get
            {
                return _ActionDescription;
            }
            set
            {
                if (_ActionDescription != value)
                {
                    _ActionDescription = value;
                    base.RaisePropertyChanged(() => this.ActionDescription);
                }
            }
        }

        public ObservableCollection<bool> ActionAvailability
        {
            get
            {
                return _ActionAvailability;
            }
            set
            {
                if (_ActionAvailability != value)
                {
                    _ActionAvailability = value;
                    base.RaisePropertyChanged(() => this.ActionAvailability);
                }
            }
        }

        public ObservableCollection<bool> ActionEnabled
        {
            get
            {
                return _ActionEnabled;
            }
            set
            {
                if (_ActionEnabled != value)
                {
                    _ActionEnabled = value;
                    base.RaisePropertyChanged(() => this.ActionEnabled);
                }
            }
        }

        /// <summary>
        /// Built afresh on every read. Each key is the colour text shown and each value is the
        /// number bound to the selection.
        /// </summary>
        public IList<KeyValuePair<string, short>> LEDColorOptions
        {
            get
            {
                return new List<KeyValuePair<string, short>>
                           {
                               new KeyValuePair<string, short>("Red", 0),
                               new KeyValuePair<string, short>("Green", 1),
                               new KeyValuePair<string, short>("Orange", 2),
                               new KeyValuePair<string, short>("Disabled", 3)
                           };
            }
        }

        /// <summary>
        /// Each value is the number of minutes in its label; for example "15 min" maps to 15.
        /// </summary>
        public IList<KeyValuePair<string, byte>> OverrideDelayOptions
        {
            get
            {
                // Refer to notes for MV-166 - ID:1021474 for information on these values and an explanation of their meaning
                return new List<KeyValuePair<string, byte>>
                           {
                               new KeyValuePair<string, byte>("1 min", 1),
                               new KeyValuePair<string, byte>("5 min", 5),
                               new KeyValuePair<string, byte>("10 min", 10),
                               new KeyValuePair<string, byte>("15 min", 15),
                               new KeyValuePair<string, byte>("20 min", 20),
                               new KeyValuePair<string, byte>("30 min", 30),
                               new KeyValuePair<string, byte>("60 min", 60)
                           };
            }
        }

        /// <summary>
        /// A new two-entry list is built on each read, pairing the shown text with the number bound
        /// to the selection.
        /// </summary>
        public IList<KeyValuePair<string, int>> OverrideOptions
        {
            get
            {
                // Refer to notes for MV-166 - ID:1021474 for information on these values and an explanation of their meaning
                return new List<KeyValuePair<string, int>>
                           {
                               new KeyValuePair<string, int>("Disabled", 255),
                               new KeyValuePair<string, int>("Use Override", 254)
                           };
            }
        }

        /// <summary>
        /// As with the override delays, each byte is the minute count in its label, so "2 min" maps
        /// to 2.
        /// </summary>
        public IList<KeyValuePair<string, byte>> WarningDelayOptions
        {
            get
            {
                return new List<KeyValuePair<string, byte>>
                           {
                               new KeyValuePair<string, byte>("1 min", 1),
                               new KeyValuePair<string, byte>("2 min", 2),
                               new KeyValuePair<string, byte>("5 min", 5),
                               new KeyValuePair<string, byte>("10 min", 10)
                           };
            }
        }

        /// <summary>
        /// Hands out the list exposed by SimpleActionTag rather than building a new one here.
        /// </summary>
        public IList<KeyValuePair<string, byte>> WarningActionOptions
        {
            get
            {
                return SimpleActionTag.SimpleActionTagByte;
            }
        }

        /// <summary>
        /// Unlike the other properties, this setter raises a notification even when the same list
        /// is assigned again. A refresh therefore always re-announces the LED mode list.
        /// </summary>
        public IList<KeyValuePair<string, int>> LEDModeOptions
        {
            get
            {
                return _LEDModeOptions;
            }
            protected set
            {
                _LEDModeOptions = value;
                base.RaisePropertyChanged(() => this.LEDModeOptions);
            }
        }

        #region Commands

        /// <summary>
        /// WireCommands creates no commands, so these stay null unless something sets them through
        /// the public setters.
        /// </summary>
        public ICommand ReadCommand
        {
            get
            {
                return (_ReadCommand);
            }
            set
            {
                if (_ReadCommand != value)
                {
                    _ReadCommand = value;
                    base.RaisePropertyChanged(() => this.ReadCommand);
                }
            }
        }

        public ICommand ResetCommand
        {
            get
            {
                return _ResetCommand;
            }
            set
            {
                if (_ResetCommand != value)
                {
                    _ResetCommand = value;
                    base.RaisePropertyChanged(() => this.ResetCommand);
                }
            }
        }

        public ICommand UpdateCommand
        {
            get
            {
                return _updateCommand;
            }
            set
            {
                if (_updateCommand != value)
                {
                    _updateCommand = value;
                    base.RaisePropertyChanged(() => this.UpdateCommand);
                }
            }
        }

        /// <summary>
        /// Gets or sets the command for changing the slave type.
        /// </summary>
        /// <value>The command for changing the slave type.</value>
        public ICommand SlaveTypeCommand
        {
            get
            {
                return _slaveTypeCommand;
            }
            set
            {
                if (_slaveTypeCommand != value)
                {
                    _slaveTypeCommand = value;
                    base.RaisePropertyChanged(() => this.SlaveTypeCommand);
                }
            }
        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Overrides the base hook with an empty body, so no command property is filled here.
        /// </summary>
        protected override void WireCommands()
        {
        }

        /// <summary>
        /// Each key is the template's own Name. Order matters, because the FunctionType setter
        /// picks entry 0: ActionButtonMaxOnly, ToggleButtonMaxOff and DimmerButtonCommon are the
        /// defaults. Only the action list offers Custom.
        /// </summary>
        protected void GenerateTemplateList()
        {
            // Action buttons
            _ActionButtonTemplates = new List<KeyValuePair<string, ActionSet>>
                                         {
                                             new KeyValuePair<string, ActionSet>(ActionTemplates.ActionButtonMaxOnly.Name,
                                                                                 ActionTemplates.ActionButtonMaxOnly),
                                             new KeyValuePair<string, ActionSet>(ActionTemplates.ActionButtonMinOnly.Name,
                                                                                 ActionTemplates.ActionButtonMinOnly),
                                             new KeyValuePair<string, ActionSet>(ActionTemplates.ActionButtonOffOnly.Name,
                                                                                 ActionTemplates.ActionButtonOffOnly),
                                             new KeyValuePair<string, ActionSet>(ActionTemplates.ActionButtonScene1.Name,
                                                                                 ActionTemplates.ActionButtonScene1),
                                             new KeyValuePair<string, ActionSet>(ActionTemplates.ActionButtonScene2.Name,
                                                                                 ActionTemplates.ActionButtonScene2),
                                             new KeyValuePair<string, ActionSet>(ActionTemplates.ActionButtonScene3.Name,
                                                                                 ActionTemplates.ActionButtonScene3),
                                             new KeyValuePair<string, ActionSet>(ActionTemplates.ActionButtonScene15.Name,
                                                                                 ActionTemplates.ActionButtonScene15),
                                             new KeyValuePair<string, ActionSet>(ActionTemplates.Custom.Name,
                                                                                 ActionTemplates.Custom)
                                         };

            // Toggle buttons
            _ToggleButtonTemplates = new List<KeyValuePair<string, ActionSet>>
                                         {
                                             new KeyValuePair<string, ActionSet>(ActionTemplates.ToggleButtonMaxOff.Name,
                                                                                 ActionTemplates.ToggleButtonMaxOff),
                                             new KeyValuePair<string, ActionSet>(ActionTemplates.ToggleButtonMinOff.Name,
                                                                                 ActionTemplates.ToggleButtonMinOff),
                                             new KeyValuePair<string, ActionSet>(ActionTemplates.ToggleButtonScene1Off.Name,
                                                                                 ActionTemplates.ToggleButtonScene1Off),
                                             new KeyValuePair<string, ActionSet>(ActionTemplates.ToggleButtonScene2Off.Name,
                                                                                 ActionTemplates.ToggleButtonScene2Off),
                                             new KeyValuePair<string, ActionSet>(ActionTemplates.ToggleButtonScene3Off.Name,
                                                                                 ActionTemplates.ToggleButtonScene3Off),
                                             new KeyValuePair<string, ActionSet>(ActionTemplates.ToggleButtonWarnSceneOff.Name,
                                                                                 ActionTemplates.ToggleButtonWarnSceneOff)
                                         };

            // Dimmer buttons
            _DimmerButtonTemplates = new List<KeyValuePair<string, ActionSet>>
                                         {
                                             new KeyValuePair<string, ActionSet>(ActionTemplates.DimmerButtonCommon.Name,
                                                                                 ActionTemplates.DimmerButtonCommon),
                                             new KeyValuePair<string, ActionSet>(ActionTemplates.DimmerButtonOnUp.Name,
                                                                                 ActionTemplates.DimmerButtonOnUp),
                                             new KeyValuePair<string, ActionSet>(ActionTemplates.DimmerButtonOffDown.Name,
                                                                                 ActionTemplates.DimmerButtonOffDown)
                                         };
        }

        /// <summary>
        /// Re-announces the two computed properties that depend on EditedSwitch, then refreshes
        /// with applyingTemplate false. For a single or dual switch, that clears ProposedActionSet
        /// and locks all four slots.
        /// </summary>
        public void RefreshUi()
        {
            base.RaisePropertyChanged(() => SwitchTypeOptions);
            base.RaisePropertyChanged(() => FunctionType);
            this.RefreshTemplateOptions(false);
        }

        /// <summary>
        /// With no switch, or with no profiles, nothing changes and the panels keep their previous
        /// state. Otherwise the device kind decides which panels show and which helper fills the
        /// slots.
        /// </summary>
        public void RefreshTemplateOptions(bool applyingTemplate)
        {
            if (null == EditedSwitch || EditedSwitch.Profiles == null || EditedSwitch.Profiles.Count == 0)
                return;

            ICyvetiaSwitch device = EditedSwitch;
            if (device.IsMaster)
            {
                this.ShowLedOptions = true;
                this.ShowSlaveTypeOptions = false;
                this.RefreshTemplateOptionsForSingleAndDualSwitch(applyingTemplate);
            }
            else if (device.DeviceType == (byte)DeviceType.SimpleWizardDeviceType.CyvetiaMultiSensor)
            {
                //DC-DAL31M
                this.ShowLedOptions = false;
                // A multi-sensor's switch keeps the button slot layout but shows neither the LED
                // nor the slave type panels.
                this.ShowSlaveTypeOptions = false;
                this.RefreshTemplateOptionsForSingleAndDualSwitch(applyingTemplate);
            }
            else
            {
                // Every slave that is not a multi-sensor shows the slave type panel afterwards.
                // NotPresent only hides the configuration, and leaves the template flags and slots
                // as they were. Slave types not listed change only the slave type flag.
                switch (device.SlaveType)
                {
                    case SwitchSlaveType.MomentarySlave:
                        this.ShowLedOptions = true;
                        this.RefreshTemplateOptionsForSingleAndDualSwitch(applyingTemplate);
                        break;

                    case SwitchSlaveType.ToggledSlave:
                        this.ShowLedOptions = false;
                        this.RefreshTemplateOptionsForSingleAndDualSwitch(applyingTemplate);
                        break;

                    case SwitchSlaveType.RotarySlave:
                        this.ShowLedOptions = false;
                        this.RefreshTemplateOptionsForRotarySwitch();
                        break;

                    case SwitchSlaveType.NotPresent:
                        this.ShowConfiguration = false;
                        break;
                }

                this.ShowSlaveTypeOptions = true;
            }

            // When the LED options are hidden, ShowLedColorOptions is left at whatever value it
            // last had.
            if (ShowLedOptions)
                ShowLedColorOptions = !SimpleDeviceManager.DCDAL31M(EditedSwitch); //Hides the LEDColorOptions for the DC-DAL31M device.

            // The reference may be unchanged, so this notification forces bindings into the switch
            // to re-read after the slots were rewritten.
            base.RaisePropertyChanged(() => this.EditedSwitch);
        }

        /// <summary>
        /// Rotary slaves get no template choice. All four slots are visible but locked, with fixed
        /// dimmer tag lists and labels for two presses and two rotations. TemplateOptions,
        /// LEDModeOptions and ProposedActionSet are left as they were.
        /// </summary>
        private void RefreshTemplateOptionsForRotarySwitch()
        {
            this.ShowTemplateOptions = false;
            this.ShowConfiguration = true;

            this.ActionEnabled[0] = false;
            this.ActionEnabled[1] = false;
            this.ActionEnabled[2] = false;
            this.ActionEnabled[3] = false;

            this.ActionOptions[0] = SimpleActionTag.DimmerTagListForFirstAction;
            this.ActionAvailability[0] = true;
            this.ActionDescription[0] = "1st Press:";

            this.ActionOptions[1] = SimpleActionTag.DimmerTagListForSecondAction;
            this.ActionAvailability[1] = true;
            this.ActionDescription[1] = "2nd Press:";

            this.ActionOptions[2] = SimpleActionTag.DimmerTagListForThirdAction;
            this.ActionAvailability[2] = true;
            this.ActionDescription[2] = "Rotate Right:";

            this.ActionOptions[3] = SimpleActionTag.DimmerTagListForFourthAction;
            this.ActionAvailability[3] = true;
            this.ActionDescription[3] = "Rotate Left:";
        }

        /// <summary>
        /// Reads Profiles[0], which the caller has checked to exist. A function type outside
        /// Action, Toggle and Dimmer leaves TemplateOptions pointing at its previous list.
        /// </summary>
        private void RefreshTemplateOptionsForSingleAndDualSwitch(bool applyingTemplate)
        {
            this.ShowTemplateOptions = true;
            this.ShowConfiguration = true;

            switch (EditedSwitch.Profiles[0].FunctionType)
            {
                case (int)FunctionTypeConstants.Action:
                    this.TemplateOptions = this._ActionButtonTemplates;
                    break;

                case (int)FunctionTypeConstants.Toggle:
                    this.TemplateOptions = this._ToggleButtonTemplates;
                    break;

                case (int)FunctionTypeConstants.Dimmer:
                    this.TemplateOptions = this._DimmerButtonTemplates;
                    break;
            }

            // GetActionOptions takes the 1-based press number, so slot 0 asks for press 1. A slot
            // is available unless the returned list is the shared EmptyList instance, which is
            // compared by reference.
            for (int i = 0; i < this._ActionOptions.Count; ++i)
            {
                IList<ActionTag> actionTagList;
                int defaultActionValue;
                string actionDescription;
                SimpleActionTag.GetActionOptions(EditedSwitch.Profiles[0].FunctionType, i + 1, out actionTagList, out defaultActionValue, out actionDescription);
                // Only while applying DimmerButtonOffDown does the first slot get the list that
                // includes Off. Availability is still judged from the base list returned for that
                // slot.
                if (applyingTemplate && EditedSwitch.Profiles[0].FunctionType == (int)FunctionTypeConstants.Dimmer &&
                    ProposedActionSet == ActionTemplates.DimmerButtonOffDown && i == 0)
                {
                    this._ActionOptions[i] = SimpleActionTag.DimmerTagListForFirstActionWithOff;
                }
                else
                {
                    this._ActionOptions[i] = actionTagList;
                }
                this._ActionAvailability[i] = (actionTagList != ActionTag.EmptyList);
                this._ActionDescription[i] = actionDescription;
            }
            // A plain refresh clears the template. Assigning null re-enters the ProposedActionSet
            // setter, which runs this method once more with applyingTemplate true; that nested
            // pass lands here again, finds null already stored, and stops. Then all four slots are
            // locked.
            if (!applyingTemplate || ProposedActionSet == null)
            {
                ProposedActionSet = null;
                _ActionEnabled[0] = false;
                _ActionEnabled[1] = false;
                _ActionEnabled[2] = false;
                _ActionEnabled[3] = false;
            }
            else
            {
                // Locks are set per function type for the template just chosen. Slots that stay
                // enabled can still be edited by the user.
                switch (EditedSwitch.Profiles[0].FunctionType)
                {
                    case (int)FunctionTypeConstants.Action:
                        // Custom unlocks only the first slot here.
                        // OnEditedSwitchProfileActionPropertyChanged unlocks later slots as
                        // earlier presses get actions.
                        if (ProposedActionSet == ActionTemplates.Custom)
                        {
                            _ActionEnabled[0] = true;
                        }
                        else
                        {
                            // A fixed action template shows only its first press, locked, and
                            // hides the other three.
                            _ActionEnabled[0] = false;
                            _ActionAvailability[0] = true;
                            _ActionEnabled[1] = false;
                            _ActionAvailability[1] = false;
                            _ActionEnabled[2] = false;
                            _ActionAvailability[2] = false;
                            _ActionEnabled[3] = false;
                            _ActionAvailability[3] = false;
                        }
                        break;

                    // Toggle templates lock every slot, and the availability from GetActionOptions
                    // stays as filled above.
                    case (int)FunctionTypeConstants.Toggle:
                        _ActionEnabled[0] = false;
                        _ActionEnabled[1] = false;
                        _ActionEnabled[2] = false;
                        _ActionEnabled[3] = false;
                        break;

                    case (int)FunctionTypeConstants.Dimmer:
                        // DimmerButtonCommon leaves only the first slot editable. OnUp and OffDown
                        // relabel slots 0 and 2 as press and long press and hide slots 1 and 3.
                        // Slots 1 to 3 are locked in every dimmer case.
                        if (ProposedActionSet == ActionTemplates.DimmerButtonCommon)
                        {
                            _ActionEnabled[0] = true;
                        }
                        else if (ProposedActionSet == ActionTemplates.DimmerButtonOffDown ||
                            ProposedActionSet == ActionTemplates.DimmerButtonOnUp)
                        {
                            _ActionEnabled[0] = false;
                            _ActionDescription[0] = "Press:";
                            _ActionAvailability[1] = false;
                            _ActionDescription[2] = "Long Press:";
                            _ActionAvailability[3] = false;
                        }
                        _ActionEnabled[1] = false;
                        _ActionEnabled[2] = false;
                        _ActionEnabled[3] = false;
                        break;
                }
            }

            //Get the LEDModeOptions for the different switch types.
            LEDModeOptions = SimpleDeviceManager.DCDAL31M(EditedSwitch) ? _LEDModeOptionsV1 : _LEDModeOptionsV2;
        }

        /// <summary>
        /// Applies the proposed action set to the edited switch.
        /// </summary>
        protected void ApplyProposedActionSet()
        {
            // Requires the chosen template, the switch and its profile list. The loop assumes
            // Profiles[0] exists and that both the profile and the template have at least four
            // actions.
            if (_ProposedActionSet != null && _EditedSwitch != null && _EditedSwitch.Profiles != null)
            {
                // Only the first profile is ever edited.
                ICyvetiaSwitchProfile profile = _EditedSwitch.Profiles[0];
                // Copies the template index by index. For example, profile action 2 receives
                // _ProposedActionSet.Actions[2].
                for (int i = 0; i < 4; ++i)
                {
                    // Workaround to ensure updated values are processed by the property change notification system. 
                    profile.Actions[i].Action = -1;
                    profile.Actions[i].Action = _ProposedActionSet.Actions[i];
                }
            }
        }

        /// <summary>
        /// Listeners are attached through the base class's weak-listener helpers to the first
        /// profile and its first three actions. Both switches must have a first profile with at
        /// least three actions, because these lines index them directly.
        /// </summary>
        protected void OnEditedSwitchChanged(ICyvetiaSwitch previousSwitch, ICyvetiaSwitch currentSwitch)
        {
            // Break existing event linkages
            if (previousSwitch != null)
            {
                base.RemoveWeakEventListener(previousSwitch.Profiles[0], this.OnEditedSwitchProfilePropertyChanged);
                base.RemoveWeakEventListener(previousSwitch.Profiles[0].Actions[0], this.OnEditedSwitchProfileActionPropertyChanged);
                base.RemoveWeakEventListener(previousSwitch.Profiles[0].Actions[1], this.OnEditedSwitchProfileActionPropertyChanged);
                base.RemoveWeakEventListener(previousSwitch.Profiles[0].Actions[2], this.OnEditedSwitchProfileActionPropertyChanged);
            }

            if (currentSwitch != null)
            {
                // Linkages to the current switch
                base.AddWeakEventListener(currentSwitch.Profiles[0], this.OnEditedSwitchProfilePropertyChanged);
                // Only actions 0 to 2 are watched, because the fourth press never gates another
                // press.
                base.AddWeakEventListener(currentSwitch.Profiles[0].Actions[0], this.OnEditedSwitchProfileActionPropertyChanged);
                base.AddWeakEventListener(currentSwitch.Profiles[0].Actions[1], this.OnEditedSwitchProfileActionPropertyChanged);
                base.AddWeakEventListener(currentSwitch.Profiles[0].Actions[2], this.OnEditedSwitchProfileActionPropertyChanged);
            }
        }

        /// <summary>
        /// Reacts only to Action changes while the function type is Action and the template is
        /// Custom. Slot n + 1 is unlocked and shown only when slot n has a press.
        /// </summary>
        protected void OnEditedSwitchProfileActionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ((e.PropertyName == "Action") && EditedSwitch.Profiles[0].FunctionType == (int)FunctionTypeConstants.Action)
            {
                if (ProposedActionSet == ActionTemplates.Custom)
                {
                    this.ActionEnabled[0] = true;
                    this.ActionEnabled[1] = EditedSwitch.Profiles[0].Actions[0].Action != ActionTag.NoPress;
                    this.ActionAvailability[1] = this.ActionEnabled[1];
                    this.ActionEnabled[2] = EditedSwitch.Profiles[0].Actions[1].Action != ActionTag.NoPress;
                    this.ActionAvailability[2] = this.ActionEnabled[2];
                    this.ActionEnabled[3] = EditedSwitch.Profiles[0].Actions[2].Action != ActionTag.NoPress;
                    this.ActionAvailability[3] = this.ActionEnabled[3];

                    // Any gap in slots 0 to 2 clears every later slot. For example, actions [A,
                    // NoPress, B, C] first compute slot 3 as enabled, then the loop sets actions 2
                    // and 3 to NoPress. Action 2 is watched, so the handler runs again and locks
                    // slot 3; action 3 is not watched, so clearing it does not re-enter.
                    bool changed = false;
                    for (int i = 0; i < 3; ++i)
                    {
                        if (EditedSwitch.Profiles[0].Actions[i].Action == ActionTag.NoPress)
                        {
                            for (int j = i + 1; j < 4; ++j)
                            {
                                if (EditedSwitch.Profiles[0].Actions[j].Action != ActionTag.NoPress)
                                {
                                    EditedSwitch.Profiles[0].Actions[j].Action = ActionTag.NoPress;
                                    changed = true;
                                }
                            }
                        }
                    }
                    // A single notification after the loop lets bindings into the switch re-read
                    // every slot that was cleared.
                    if (changed) 
                        base.RaisePropertyChanged(() => this.EditedSwitch);                
                }
            }
        }

        /// <summary>
        /// Forwards the profile's FunctionType change, so the bound FunctionType property re-reads
        /// the value, even when the change came from outside this view model.
        /// </summary>
        protected void OnEditedSwitchProfilePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "FunctionType")
            {
                base.RaisePropertyChanged(() => this.FunctionType);
            }
        }
        #endregion

        #region Bindings
        /// <summary>
        /// The getter falls back to Action when there is no switch or profile. The setter has no
        /// such guard and needs a switch with a first profile.
        /// </summary>
        public int FunctionType
        {
            get
            {
                if (EditedSwitch != null && EditedSwitch.Profiles != null && EditedSwitch.Profiles.Count > 0)
                    return EditedSwitch.Profiles[0].FunctionType;
                return (int)FunctionTypeConstants.Action;
            }
            set
            {
                // After the value is written, the refresh clears the template, and then the first
                // template of the new type is chosen. For example, Toggle to Dimmer selects
                // DimmerButtonCommon, which refreshes again and writes its actions into the
                // profile.
                if (EditedSwitch.Profiles[0].FunctionType != value)
                {
                    EditedSwitch.Profiles[0].FunctionType = value;
                    base.RaisePropertyChanged(() => this.FunctionType);
                    this.RefreshTemplateOptions(false);
                    if (this.TemplateOptions != null && this.TemplateOptions.Count > 0)
                        this.ProposedActionSet = this.TemplateOptions[0].Value;
                }
            }
        }

        #endregion
    }
}
