/*
 * Models an extended switch device with four switch profiles, two user sequences, and a set of
 * timing and target settings, exported through MEF. Most members are stored values whose setters
 * raise a change notification only on an actual change. LEDColor packs a 2-bit color from each
 * profile into one Int16 and unpacks it again, so it mirrors the current Profiles list instead of
 * holding its own value. SwitchCount decides whether IsDC0402 reports this device as the
 * four-switch variant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorsalix.App.IO.Common;
using System.ComponentModel.Composition;
using Lorsalix.App.Common;

namespace Lorsalix.App.IO.Cyvetia
{
    /// <summary>
    /// NonShared gives each importer its own switch instance, so separate imports never share
    /// profiles, sequences or a paired slave.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(ICyvetiaSwitch))]
    public class CyvetiaSwitch : CyvetiaDevice, ICyvetiaSwitch
    {
        /// <summary>
        /// Sets how many profiles the constructor creates and how many 2-bit fields LEDColor
        /// covers. Four profiles use bits 0 to 7 of the Int16.
        /// </summary>
        public const int ProfileCount = 4;

        /// <summary>
        /// Number of default sequences the constructor builds. Each starts with
        /// SupportDelayInSecond false.
        /// </summary>
        public const int UserSequenceCount = 2;

        // Switch count for DC0402
        public const int DC0402SwitchCount = 4;

        /// <summary>
        /// MEF calls this parameterless constructor and injects nothing, so every profile and
        /// sequence here is created with new.
        /// </summary>
        [ImportingConstructor]
        public CyvetiaSwitch()
        {
            this.IsExtended = true;
            // Device type 181 identifies this switch; CyvetiaSensor uses 183.
            this.DeviceType = 181;

            // Filled at construction so LEDColor can index profiles 0 to 3 right away. Profile i
            // owns bits 2i and 2i+1 of LEDColor.
            _Profiles = new List<ICyvetiaSwitchProfile>();

            for (int index = 0; index < ProfileCount; index++)
            {
                ICyvetiaSwitchProfile profile = new CyvetiaSwitchProfile();
                _Profiles.Add(profile);
            }

            _UserSequences = new List<ICyvetiaSequence>();

            for (int index = 0; index < UserSequenceCount; index++)
            {
                ICyvetiaSequence sequence = new CyvetiaSequence();
                _UserSequences.Add(sequence);
            }
        }

        /// <summary>
        /// Debounce Time (ms)
        /// </summary>
        private int _DebounceTime;
        /// <summary>
        /// Each plain setting below follows the same pattern: compare, store, then notify, so
        /// assigning the current value is a silent no-op.
        /// </summary>
        public int DebounceTime
        {
            get
            {
                return _DebounceTime;
            }
            set
            {
                if (_DebounceTime != value)
                {
                    _DebounceTime = value;
                    SendPropertyChanged(() => this.DebounceTime);
                }
            }
        }

        /// <summary>
        /// Debounce Time (ms) when super press feature is enabled
        /// </summary>
        private int _SpDebounceTime;
        public int SpDebounceTime
        {
            get
            {
                return _SpDebounceTime;
            }
            set
            {
                if (_SpDebounceTime != value)
                {
                    _SpDebounceTime = value;
                    SendPropertyChanged(() => this.SpDebounceTime);
                }
            }
        }

        /// <summary>
        /// Debounce Release Time (ms)
        /// </summary>
        private int _DebounceReleaseTime;
        public int DebounceReleaseTime
        {
            get
            {
                return _DebounceReleaseTime;
            }
            set
            {
                if (_DebounceReleaseTime != value)
                {
                    _DebounceReleaseTime = value;
                    SendPropertyChanged(() => this.DebounceReleaseTime);
                }
            }
        }

        /// <summary>
        /// Period of time system will absorb the on button being pressed to see if it
        /// becomes the bottom button being pressed. (ms)
        /// </summary>
        private int _ShortTime;
        /// <summary>
        /// Stored in milliseconds exactly as given; the setter does not relate it to LongPressStart
        /// or the debounce times.
        /// </summary>
        public int ShortTime
        {
            get
            {
                return _ShortTime;
            }
            set
            {
                if (_ShortTime != value)
                {
                    _ShortTime = value;
                    SendPropertyChanged(() => this.ShortTime);
                }
            }
        }

        /// <summary>
        /// The time before load level is changed when button is pressed and hold. (ms)
        /// </summary>
        private int _LongPressStart;
        public int LongPressStart
        {
            get
            {
                return _LongPressStart;
            }
            set
            {
                if (_LongPressStart != value)
                {
                    _LongPressStart = value;
                    SendPropertyChanged(() => this.LongPressStart);
                }
            }
        }

        /// <summary>
        /// how often load level is changed when button is pressed and held. (ms)
        /// </summary>
        private int _LongPressRepeatRate;
        public int LongPressRepeatRate
        {
            get
            {
                return _LongPressRepeatRate;
            }
            set
            {
                if (_LongPressRepeatRate != value)
                {
                    _LongPressRepeatRate = value;
                    SendPropertyChanged(() => this.LongPressRepeatRate);
                }
            }
        }

        /// <summary>
        /// Stored as given, with no range check in the setter.
        /// </summary>
        private int _SensorTarget;
        public int SensorTarget
        {
            get
            {
                return _SensorTarget;
            }
            set
            {
                if (_SensorTarget != value)
                {
                    _SensorTarget = value;
                    SendPropertyChanged(() => this.SensorTarget);
                }
            }
        } 

        /// <summary>
        /// Independent of SensorTarget; changing one raises no notification for the other.
        /// </summary>
        private int _SensorComfortTarget;
        public int SensorComfortTarget
        {
            get
            {
                return _SensorComfortTarget;
            }
            set
            {
                if (_SensorComfortTarget != value)
                {
                    _SensorComfortTarget = value;
                    SendPropertyChanged(() => this.SensorComfortTarget);
                }
            }
        }

        /// <summary>
        /// Starts null because the constructor does not create it, so a caller must assign a timing
        /// object before reading through this property. The comparison is by reference.
        /// </summary>
        private ICyvetiaSwitchTiming _Timing;
        public ICyvetiaSwitchTiming Timing
        {
            get
            {
                return _Timing;
            }
            set
            {
                if (_Timing != value)
                {
                    _Timing = value;
                    SendPropertyChanged(() => this.Timing);
                }
            }
        }

        /// <summary>
        /// Kept as a raw int; any value written is stored unchanged.
        /// </summary>
        private int _OverrideSequence;
        public int OverrideSequence
        {
            get
            {
                return _OverrideSequence;
            }
            set
            {
                if (_OverrideSequence != value)
                {
                    _OverrideSequence = value;
                    SendPropertyChanged(() => this.OverrideSequence);
                }
            }
        }

        /// <summary>
        /// Raw int setting; the class does not check it against UserSequenceCount or
        /// OverrideSequence.
        /// </summary>
        private int _SequenceTrigger;
        public int SequenceTrigger
        {
            get
            {
                return _SequenceTrigger;
            }
            set
            {
                if (_SequenceTrigger != value)
                {
                    _SequenceTrigger = value;
                    SendPropertyChanged(() => this.SequenceTrigger);
                }
            }
        }

        /// <summary>
        /// Kept as an int rather than a bool, so a written value such as 2 is stored as 2, not
        /// collapsed to 0 or 1.
        /// </summary>
        private int _EnableOnAndUp;
        public int EnableOnAndUp
        {
            get
            {
                return _EnableOnAndUp;
            }
            set
            {
                if (_EnableOnAndUp != value)
                {
                    _EnableOnAndUp = value;
                    SendPropertyChanged(() => this.EnableOnAndUp);
                }
            }
        }

        /// <summary>
        /// Raw int stored without validation, notifying only on change.
        /// </summary>
        private int _EnhancedToggleReset;
        public int EnhancedToggleReset
        {
            get
            {
                return _EnhancedToggleReset;
            }
            set
            {
                if (_EnhancedToggleReset != value)
                {
                    _EnhancedToggleReset = value;
                    SendPropertyChanged(() => this.EnhancedToggleReset);
                }
            }
        }

        /// <summary>
        /// The collection of switch profile
        /// </summary>
        private IList<ICyvetiaSwitchProfile> _Profiles;
        /// <summary>
        /// Only this class or a subclass can replace the list. Replacing it with null makes
        /// LEDColor read 0 and ignore writes.
        /// </summary>
        public IList<ICyvetiaSwitchProfile> Profiles
        {
            get
            {
                return _Profiles;
            }
            protected set
            {
                if (_Profiles != value)
                {
                    _Profiles = value;
                    SendPropertyChanged(() => this.Profiles);
                }
            }
        }

        /// <summary>
        /// The collection of sequences.
        /// </summary>
        private IList<ICyvetiaSequence> _UserSequences;
        /// <summary>
        /// The setter is protected; callers edit the existing sequence objects instead of swapping
        /// the list.
        /// </summary>
        public IList<ICyvetiaSequence> UserSequences
        {
            get
            {
                return _UserSequences;
            }
            protected set
            {
                if (_UserSequences != value)
                {
                    _UserSequences = value;
                    SendPropertyChanged(() => this.UserSequences);
                }
            }
        }

        /// <summary>
        /// Get or set the LED color.
        /// </summary>
        public Int16 LEDColor
        {
            // Builds the value fresh on each read, starting from 0 and storing profile i's
            // LEDColor in a 2-bit field at offset i*2. Colors 1, 2, 0 and 3 for profiles 0 to 3
            // give 1 + 8 + 0 + 192 = 201.
            get
            {
                Int16 result = 0;
                
                if (_Profiles != null)
                {
                    for (int i = 0; i < ProfileCount; i++)
                    {
                        // Checking both ProfileCount and the list's Count keeps a shorter list
                        // from throwing. A missing profile leaves its two bits 0.
                        if (i < _Profiles.Count)
                        {
                            result = (Int16)BitwiseHelper.Store(result, _Profiles[i].LEDColor, i * 2, 2);
                        }
                    }
                }

                return result;
            }
            // Splits value back into 2-bit fields, one per present profile, and ignores bits above
            // 7. Writing 201 sets the colors to 1, 2, 0 and 3. No notification is raised for
            // LEDColor itself, only by profiles whose color changes.
            set
            {
                if (_Profiles != null)
                {
                    for (int i = 0; i < ProfileCount; i++)
                    {
                        if (i < _Profiles.Count)
                        {
                            _Profiles[i].LEDColor = (Int16)BitwiseHelper.Extract(value, i * 2, 2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get or set the switch count
        /// </summary>
        private int _SwitchCount;
        /// <summary>
        /// Starts at 0, so IsDC0402 stays false until this is set to DC0402SwitchCount.
        /// </summary>
        public int SwitchCount
        {
            get
            {
                return _SwitchCount;
            }
            set
            {
                if (_SwitchCount != value)
                {
                    _SwitchCount = value;
                    SendPropertyChanged(() => this.SwitchCount);
                }
            }
        }

        /// <summary>
        /// True only when the stored count equals 4. Any other count, including the default 0,
        /// returns false.
        /// </summary>
        public override bool IsDC0402()
        {
            return (_SwitchCount == DC0402SwitchCount);
        }

        /// <summary>
        /// Get or set the paired switch device
        /// </summary>
        private ICyvetiaSwitch _SwitchSlave;
        /// <summary>
        /// Holds a reference to another switch. The setter notifies when a different object is
        /// assigned and sets nothing on that switch in return.
        /// </summary>
        public ICyvetiaSwitch SwitchSlave
        {
            get
            {
                return _SwitchSlave;
            }
            set
            {
                if (_SwitchSlave != value)
                {
                    _SwitchSlave = value;
                    SendPropertyChanged(() => this.SwitchSlave);
                }
            }
        }
    }

}
