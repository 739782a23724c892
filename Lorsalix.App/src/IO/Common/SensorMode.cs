namespace Lorsalix.App.IO.Common
{
    /// <summary>
    /// Detection mode of a sensor profile. Full is Presence, Semi is Absence, Off and NoMotion are
    /// Disabled.
    /// </summary>
    public enum SensorMode
    {
        Disabled = 0,
        Off = Disabled,
        NoMotion = Disabled,
        Presence = 1,
        Full = Presence,
        Absence = 2,
        Semi = Absence
    }
}
