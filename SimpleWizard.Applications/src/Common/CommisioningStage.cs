/*
 * Defines five commissioning stages with explicit integer values zero through four.
 */
namespace SimpleWizard.Applications.Common
{
    public enum CommisioningStage
    {
        TestWiring = 0,
        FindNewDevices = 1,
        CheckDeviceList = 2,
        SortDeviceAddresses =3,
        ConfigureDevices = 4
    }
}
