using Lorsalix.App.Common;

namespace Lorsalix.App.IO.Common
{
    /// <summary>
    /// The DALI power supply and its two lines.
    /// </summary>
    public interface IPowerSupply
    {
        IPowerSupplyLine LineA { get; }

        IPowerSupplyLine LineB { get; }

        /// <summary>
        /// Gets the line A or B object (the same as LineA or LineB).
        /// </summary>
        IPowerSupplyLine GetLine(DaliLine line);
    }
}
