namespace Lorsalix.App.IO.Common
{
    /// <summary>
    /// One DALI line of the power supply: its state from the wiring tests and its devices.
    /// </summary>
    public interface IPowerSupplyLine
    {
        ICyvetiaDevices Devices { get; }

        bool LineEmpty { get; set; }

        bool ShortCircuit { get; set; }

        bool Traffic { get; set; }

        /// <summary>
        /// Gets whether the line passed its wiring checks.
        /// </summary>
        bool LinePassed { get; }
    }
}
