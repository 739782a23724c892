/*
 * Models an extended device with four sensor profiles and two user sequences, exported through
 * MEF. The scalar timing settings are stored fields, and each raises a change notification only
 * when the new value differs from the old one. LuxFollowing and PEOffOnScene hold no state of
 * their own. Each reads or writes one per-profile flag as a bit mask, so it always reflects the
 * current Profiles list, and writing it pushes each bit into the matching profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using Lorsalix.App.IO.Common;
using Lorsalix.App.Common;

namespace Lorsalix.App.IO.Cyvetia
{
    /// <summary>
    /// Registered under ICyvetiaSensor. With the NonShared policy on the next line, MEF gives each
    /// importer its own instance, so two imports never share profiles or sequences.
    /// </summary>
    [Export(typeof(ICyvetiaSensor))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CyvetiaSensor : CyvetiaDevice, ICyvetiaSensor
    {
        /// <summary>
        /// Sets how many profiles the constructor creates and how many bits LuxFollowing and
        /// PEOffOnScene cover. Both getters build the mask in an Int16, so there is room for at
        /// most 16 one-bit flags.
        /// </summary>
        public const int ProfileCount = 4;

        /// <summary>
        /// Number of default CyvetiaSequence objects the constructor adds to UserSequences.
        /// </summary>
        public const int UserSequenceCount = 2;

        /// <summary>
        /// Constructor
        /// </summary>
        [ImportingConstructor]
        public CyvetiaSensor()
        {
            // Device type 183 identifies this sensor; CyvetiaSwitch uses 181, so the two must stay
            // distinct.
            this.IsExtended = true;
            this.DeviceType = 183;

            // The list is filled before any caller can read it, so a fresh sensor holds
            // ProfileCount default profiles in index order. Profile i is the one that bit i of
            // both masks maps to.
            _Profiles = new List<ICyvetiaSensorProfile>();

            for (int index = 0; index < ProfileCount; index++)
            {
                ICyvetiaSensorProfile profile = new CyvetiaSensorProfile();
                _Profiles.Add(profile);
            }

            // Each sequence starts with SupportDelayInSecond false, so its Delay1 and Delay2
            // encode the raw value until that flag is turned on.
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
        /// Every scalar setting below uses the same pattern: compare, store, then notify, so
        /// assigning the current value raises nothing. No range check is applied to these
        /// millisecond values.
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
        /// The collection of sensor profile.
        /// </summary>
        private IList<ICyvetiaSensorProfile> _Profiles;
        /// <summary>
        /// Only this class or a subclass can replace the list, so outside callers change profiles
        /// in place. If the list is replaced with null, LuxFollowing and PEOffOnScene read 0 and
        /// ignore writes.
        /// </summary>
        public IList<ICyvetiaSensorProfile> Profiles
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
        /// The setter is protected, like Profiles, and notifies only when a different list object
        /// is assigned.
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
        /// Get or set the lux following.
        /// </summary>
        public int LuxFollowing
        {
            // Builds the mask fresh on each read, starting from 0 and setting bit i to 1 when
            // profile i has IsAdjustTargetDynamically true. With profiles 0 and 2 flagged, the
            // result is 1 + 4 = 5.
            get
            {
                Int16 result = 0;

                if (_Profiles != null)
                {
                    for (int i = 0; i < ProfileCount; i++)
                    {
                        // Checking both ProfileCount and the list's Count lets a shorter list pass
                        // without an index error. A missing profile leaves its bit 0, and profiles
                        // past ProfileCount are ignored.
                        if (i < _Profiles.Count)
                        {
                            result = (Int16)BitwiseHelper.Store(result, _Profiles[i].IsAdjustTargetDynamically ? 1 : 0, i, 1);
                        }
                    }
                }

                return result;
            }
            // Only bits 0 to 3 reach the profiles, and higher bits of value are dropped. This
            // property raises no notification of its own; only profiles whose flag actually
            // changes do.
            set
            {
                if (_Profiles != null)
                {
                    for (int i = 0; i < ProfileCount; i++)
                    {
                        if (i < _Profiles.Count)
                        {
                            _Profiles[i].IsAdjustTargetDynamically = (BitwiseHelper.GetBit(value, i) == 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The paired switch device.
        /// </summary>
        private ICyvetiaSwitch _SwitchDevice;
        /// <summary>
        /// Holds a reference only. The comparison is by reference, so assigning a different object
        /// always notifies, and nothing links the switch back to this sensor.
        /// </summary>
        public ICyvetiaSwitch SwitchDevice
        {
            get
            {
                return _SwitchDevice;
            }
            set
            {
                if (_SwitchDevice != value)
                {
                    _SwitchDevice = value;
                    SendPropertyChanged(() => this.SwitchDevice);
                }
            }
        }

        /// <summary>
        /// Get or set the element which Lux is disabled during turning on (1) or turning off (0) scenes.
        /// </summary>
        public int PEOffOnScene
        {
            // A bit is 1 when the profile's IsLuxDisabledForScenes is false. If no profile
            // disables lux, the mask is 15; if all four do, it is 0.
            get
            {
                Int16 result = 0;

                if (_Profiles != null)
                {
                    for (int i = 0; i < ProfileCount; i++)
                    {
                        if (i < _Profiles.Count)
                        {
                            result = (Int16)BitwiseHelper.Store(result, _Profiles[i].IsLuxDisabledForScenes ? 0 : 1, i, 1);
                        }
                    }
                }

                return result;
            }
            // Applies the same inversion when writing: a 0 bit sets the flag true, so writing 0
            // disables lux for scenes on every present profile. Writing 15 clears it on all four.
            set
            {
                if (_Profiles != null)
                {
                    for (int i = 0; i < ProfileCount; i++)
                    {
                        if (i < _Profiles.Count)
                        {
                            _Profiles[i].IsLuxDisabledForScenes = !(BitwiseHelper.GetBit(value, i) == 1);
                        }
                    }
                }
            }
        }
    }
}
