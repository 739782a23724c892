namespace Lorsalix.App.IO.Common
{
    /// <summary>
    /// Photo-electric settings of a sensor profile.
    /// </summary>
    public interface ICyvetiaSensorProfilePE
    {
    }
}
