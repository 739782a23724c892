namespace Lorsalix.App.Common
{
    /// <summary>
    /// How a device is identified: not at all, flashing, or one steady recall max.
    /// </summary>
    public enum DeviceIndentification
    {
        None = 0,
        FlashOff,
        MaxOff,
        Manual
    }
}
