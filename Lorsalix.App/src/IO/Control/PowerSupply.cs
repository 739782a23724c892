/*
 * Exports one shared power supply to MEF, so every importer gets the same two line objects, each
 * made once with its own device collection.
 */
using System.ComponentModel.Composition;
using Lorsalix.App.Common;
using Lorsalix.App.IO.Common;

namespace Lorsalix.App.IO.Control
{
    /// <summary>
    /// The DALI power supply with its lines A and B; one shared part.
    /// </summary>
    [Export(typeof(IPowerSupply))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class PowerSupply : IPowerSupply
    {
        private readonly IPowerSupplyLine _LineA = new PowerSupplyLine();
        private readonly IPowerSupplyLine _LineB = new PowerSupplyLine();

        public IPowerSupplyLine LineA
        {
            get { return _LineA; }
        }

        public IPowerSupplyLine LineB
        {
            get { return _LineB; }
        }

        public IPowerSupplyLine GetLine(DaliLine line)
        {
            // Any value other than LineB returns line A; for example, DaliLine.All or Unknown
            // gives _LineA.
            return line == DaliLine.LineB ? _LineB : _LineA;
        }
    }
}
