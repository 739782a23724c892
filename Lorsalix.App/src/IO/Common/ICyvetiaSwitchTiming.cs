namespace Lorsalix.App.IO.Common
{
    /// <summary>
    /// Press timing of a switch.
    /// </summary>
    public interface ICyvetiaSwitchTiming
    {
    }
}
