namespace Lorsalix.App.Common
{
    /// <summary>
    /// A device on a DALI line.
    /// </summary>
    public interface IDALIDevice
    {
        /// <summary>
        /// Gets or sets the short address.
        /// </summary>
        short Address { get; set; }
    }
}
