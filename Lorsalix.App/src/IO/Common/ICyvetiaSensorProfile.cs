/*
 * Declares the settings of one sensor profile: detection mode, PIR and lux switches, off and
 * listen modes, lux targets and idle time.
 */
namespace Lorsalix.App.IO.Common
{
    /// <summary>
    /// One profile of a sensor: detection, lux and twilight settings.
    /// </summary>
    public interface ICyvetiaSensorProfile
    {
        int Mode { get; set; }

        int MotionOn { get; set; }

        /// <summary>
        /// Read-only here; callers cannot set it through this interface.
        /// </summary>
        bool IsPIREnabled { get; }

        bool IsLuxEnabled { get; set; }

        /// <summary>
        /// Typed as SensorMode, so setting Full or Presence stores the same value.
        /// </summary>
        SensorMode DetectionMode { get; set; }

        int OffMode { get; set; }

        int ListenOffMode { get; set; }

        int ListenOnMode { get; set; }

        int PIRSensitivity { get; set; }

        double LuxTwiligthOffTarget { get; set; }

        double LuxTwiligthOnTarget { get; set; }

        int SensorIdleOffTime { get; set; }

        double TargetLux { get; set; }

        bool LuxTwilightEnabled { get; set; }

        int LuxTwilightUsePir { get; set; }

        bool IsAdjustTargetDynamically { get; set; }

        bool IsLuxDisabledForScenes { get; set; }
    }
}
