namespace Lorsalix.App.IO.Common
{
    /// <summary>
    /// A DALI group of devices.
    /// </summary>
    public interface ICyvetiaGroup
    {
        int GroupId { get; set; }
    }
}
