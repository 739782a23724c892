namespace Lorsalix.App.IO.Common
{
    /// <summary>
    /// DALI addresses that reach more than one device.
    /// </summary>
    public static class DtiBroadcast
    {
        /// <summary>
        /// Every device on the line.
        /// </summary>
        public const byte All = 255;
    }
}
