using System.Collections.Generic;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// A design-wide resource model that adds instances to the top of the elaborated design (for
    /// example the clocks and pins it configures).
    /// </summary>
    public interface ICyBGElabInstGenerator
    {
        IEnumerable<CyInst> GenerateInsts(CySchematic topSchematic);
    }
}
