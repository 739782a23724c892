/*
 * Exports CyvetiaSwitch behaviour as IUnsupportedDevice, with a new instance created for each
 * import.
 */
using Lorsalix.App.IO.Cyvetia;
using System.ComponentModel.Composition;

namespace SimpleWizard.Applications.Common
{
    [PartCreationPolicy(CreationPolicy.NonShared),
     Export(typeof(IUnsupportedDevice))]
    class UnsupportedDevice :CyvetiaSwitch,IUnsupportedDevice
    {
       
    }
}
