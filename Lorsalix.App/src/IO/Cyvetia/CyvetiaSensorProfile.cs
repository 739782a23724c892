using Lorsalix.App.IO.Common;
using System.ComponentModel.Composition;
using Lorsalix.App.Common;

namespace Lorsalix.App.IO.Cyvetia
{
    /// <summary>
    /// CyvetiaSensor builds its profiles with new rather than through composition.
    /// </summary>
    [Export(typeof(ICyvetiaSensorProfile))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CyvetiaSensorProfile : BasePropertyAwareObject, ICyvetiaSensorProfile
    {
        /// <summary>
        /// Get or set the sensor Mode.
        /// </summary>
        private int _Mode;
        /// <summary>
        /// Mode combines PIR and lux: 1 means both on, 2 PIR only, 3 lux only, 4 neither.
        /// </summary>
        public int Mode
        {
            get
            {
                return _Mode;
            }
            set
            {
                if (_Mode != value)
                {
                    _Mode = value;
                    SendPropertyChanged(() => this.Mode);
                    // IsPIREnabled, IsLuxEnabled and DetectionMode are all derived from Mode, so
                    // each change to Mode must raise them too.
                    SendPropertyChanged(() => this.IsPIREnabled);
                    SendPropertyChanged(() => this.IsLuxEnabled);
                    SendPropertyChanged(() => this.DetectionMode);
                }
            }
        }

        /// <summary>
        /// Get or set whether or not motion will be detected.
        /// If its motion is on, the detected motion on asserts, vice verse.
        /// </summary>
        private int _MotionOn;
        public int MotionOn
        {
            get
            {
                return _MotionOn;
            }
            set
            {
                if (_MotionOn != value)
                {
                    _MotionOn = value;
                    SendPropertyChanged(() => this.MotionOn);
                    // IsMotionOn and DetectionMode are derived from MotionOn and are raised along
                    // with it.
                    SendPropertyChanged(() => this.IsMotionOn);
                    SendPropertyChanged(() => this.DetectionMode);
                }
            }
        }

        /// <summary>
        /// Get or set whether ot not PIR is enabled
        /// </summary>
        public bool IsPIREnabled
        {
            get
            {
                // Any Mode outside 1 to 4, including the default 0, reads as PIR off and lux off.
                return (Mode == 1 || Mode == 2);
            }

            // Reads IsLuxEnabled before writing Mode so the lux half of the mode is kept; from an
            // unknown Mode, lux reads as off.
            set
            {
                if (value)
                    Mode = IsLuxEnabled ? 1 : 2;
                else
                    Mode = IsLuxEnabled ? 3 : 4;

                // Raised even when Mode did not change, so bindings refresh after every write.
                SendPropertyChanged(() => this.IsPIREnabled);
            }
        }

        /// <summary>
        /// Get or set whether ot not Lux is enabled
        /// </summary>
        public bool IsLuxEnabled
        {
            get
            {
                return (Mode == 1 || Mode == 3);
            }

            // Keeps the PIR half of Mode the same way IsPIREnabled keeps the lux half.
            set
            {
                if (value)
                    Mode = IsPIREnabled ? 1 : 3;
                else
                    Mode = IsPIREnabled ? 2 : 4;

                SendPropertyChanged(() => this.IsLuxEnabled);
            }
        }

        /// <summary>
        /// Get or set whether or not motion will be detected.
        /// If its motion is on, the detected motion on asserts, vice verse.
        /// </summary>
        public bool IsMotionOn
        {
            get
            {
                // Only exactly 1 counts as motion on; any other value reads as false.
                return (MotionOn == 1);
            }

            set
            {
                MotionOn = value ? 1 : 0;
                SendPropertyChanged(() => this.IsMotionOn);
            }
        }

        /// <summary>
        /// Get or set the detection mode of sensor
        /// </summary>
        public SensorMode DetectionMode
        {
            // With PIR off the mode reads Disabled whatever MotionOn holds.
            get
            {
                if (IsPIREnabled)
                    return IsMotionOn ? SensorMode.Presence : SensorMode.Absence;

                return SensorMode.Disabled;
            }

            // The order matters: PIR is switched on before MotionOn is set, and Disabled leaves
            // MotionOn unchanged so a later switch back keeps the old presence or absence choice.
            set
            {
                switch (value)
                {
                    case SensorMode.Presence:
                        IsPIREnabled = true;
                        IsMotionOn = true;
                        break;

                    case SensorMode.Absence:
                        IsPIREnabled = true;
                        IsMotionOn = false;
                        break;

                    case SensorMode.Disabled:
                        IsPIREnabled = false;
                        break;
                }
                SendPropertyChanged(() => this.DetectionMode);
            }
        }

        private int _OffMode;
        public int OffMode
        {
            get
            {
                return _OffMode;
            }
            set
            {
                if (_OffMode != value)
                {
                    _OffMode = value;
                    SendPropertyChanged(() => this.OffMode);
                }
            }
        }

        private int _ListenOffMode;
        public int ListenOffMode
        {
            get
            {
                return _ListenOffMode;
            }
            set
            {
                if (_ListenOffMode != value)
                {
                    _ListenOffMode = value;
                    SendPropertyChanged(() => this.ListenOffMode);
                }
            }
        }

        private int _ListenOnMode;
        public int ListenOnMode
        {
            get
            {
                return _ListenOnMode;
            }
            set
            {
                if (_ListenOnMode != value)
                {
                    _ListenOnMode = value;
                    SendPropertyChanged(() => this.ListenOnMode);
                }
            }
        }

        /// <summary>
        /// Get or set the PIR sensitivity.
        /// </summary>
        private int _PIRSensitivity;
        public int PIRSensitivity
        {
            get
            {
                return _PIRSensitivity;
            }
            set
            {
                if (_PIRSensitivity != value)
                {
                    _PIRSensitivity = value;
                    SendPropertyChanged(() => this.PIRSensitivity);
                }
            }
        }

        private double _luxTwiligthOffTarget;
        /// <summary>
        /// Get or set the lux twiligth off target.
        /// </summary>
        public double LuxTwiligthOffTarget
        {
            get
            {
                return _luxTwiligthOffTarget;
            }
            set
            {
                if (_luxTwiligthOffTarget != value)
                {
                    _luxTwiligthOffTarget = value;
                    SendPropertyChanged(() => this.LuxTwiligthOffTarget);
                }
            }
        }

        private double _luxTwiligthOnTarget;
        /// <summary>
        /// Get or set the lux twiligth on target.
        /// </summary>
        public double LuxTwiligthOnTarget
        {
            get
            {
                return _luxTwiligthOnTarget;
            }
            set
            {
                if (_luxTwiligthOnTarget != value)
                {
                    _luxTwiligthOnTarget = value;
                    SendPropertyChanged(() => this.LuxTwiligthOnTarget);
                }
            }
        }

        private int _sensorIdleOffTime;
        /// <summary>
        /// Get or set the sensor idle off time during twiligth.
        /// </summary>
        public int SensorIdleOffTime
        {
            get
            {
                return _sensorIdleOffTime;
            }
            set
            {
                if (_sensorIdleOffTime != value)
                {
                    _sensorIdleOffTime = value;
                    SendPropertyChanged(() => this.SensorIdleOffTime);
                }
            }
        }

        /// <summary>
        /// Get or set the target Lux
        /// </summary>
        private double _TargetLux;
        public double TargetLux
        {
            get
            {
                return _TargetLux;
            }
            set
            {
                if (_TargetLux != value)
                {
                    _TargetLux = value;
                    SendPropertyChanged(() => this.TargetLux);
                }
            }
        }

        private bool _luxTwilightEnabled;
        /// <summary>
        /// Get or set whether the lux twiligth is enabled or not.
        /// </summary>
        public bool LuxTwilightEnabled
        {
            get
            {
                return _luxTwilightEnabled;
            }
            set
            {
                if (_luxTwilightEnabled != value)
                {
                    _luxTwilightEnabled = value;
                    SendPropertyChanged(() => this.LuxTwilightEnabled);
                }
            }
        }

        private int _luxTwilightUsePir;
        public int LuxTwilightUsePir
        {
            get
            {
                return _luxTwilightUsePir;
            }
            set
            {
                if (_luxTwilightUsePir != value)
                {
                    _luxTwilightUsePir = value;
                    SendPropertyChanged(() => this.LuxTwilightUsePir);
                }
            }
        }

        /// <summary>
        /// Get or set whether or not the target Lux is followed within 10% range of target Lux.
        /// </summary>
        private bool _IsAdjustTargetDynamically;
        /// <summary>
        /// Stored in bit i of CyvetiaSensor.LuxFollowing for profile i.
        /// </summary>
        public bool IsAdjustTargetDynamically
        {
            get
            {
                return _IsAdjustTargetDynamically;
            }
            set
            {
                if (_IsAdjustTargetDynamically != value)
                {
                    _IsAdjustTargetDynamically = value;
                    SendPropertyChanged(() => this.IsAdjustTargetDynamically);
                }
            }
        }

        /// <summary>
        /// Photo Electric Settings
        /// </summary>
        private ICyvetiaSensorProfilePE _PESettings;
        /// <summary>
        /// Null until assigned; the profile never creates its own PE settings.
        /// </summary>
        public ICyvetiaSensorProfilePE PESettings
        {
            get
            {
                return _PESettings;
            }
            set
            {
                if (_PESettings != value)
                {
                    _PESettings = value;
                    SendPropertyChanged(() => this.PESettings);
                }
            }
        }

        /// <summary>
        /// Get or set whether the Lux is disabled during turning on (True) or turning off (False) scenes.
        /// </summary>
        bool _IsLuxDisabledForScenes;
        /// <summary>
        /// Stored inverted in bit i of CyvetiaSensor.PEOffOnScene for profile i.
        /// </summary>
        public bool IsLuxDisabledForScenes
        {
            get
            {
                return _IsLuxDisabledForScenes;
            }
            set
            {
                if (_IsLuxDisabledForScenes != value)
                {
                    _IsLuxDisabledForScenes = value;
                    SendPropertyChanged(() => this.IsLuxDisabledForScenes);
                }
            }
        }

    }

}
