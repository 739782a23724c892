/*
 * The five wiring checks, in run order; values double as phase indexes.
 */
namespace SimpleWizard.Applications.Common
{
    public enum WiringTestCheckList
    {
        Communication,
        ShortCircuit,
        DeviceAvailability,
        Traffic,
        PhysicalWiring
    }
}
