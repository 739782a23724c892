namespace Lorsalix.App.Common
{
    /// <summary>
    /// LED mode of a switch profile.
    /// </summary>
    public enum LEDModeType
    {
        Off = 0
    }
}
