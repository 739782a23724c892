using Lorsalix.App.IO.Common;

namespace SimpleWizard.Applications.Common
{
    /// <summary>
    /// A control device the wizard cannot configure, such as a switch with four switches.
    /// </summary>
    public interface IUnsupportedDevice : ICyvetiaDevice
    {
    }
}
