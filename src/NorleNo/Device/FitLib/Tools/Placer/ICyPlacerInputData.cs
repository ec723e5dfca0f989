/*
 * Bundles what a placer run takes in: the chip's block provider, the mapped design, the placement
 * rules and placements fixed in advance.
 */
namespace NorleNo.Device.FitLib.Tools.Placer
{
    using System.Collections.Generic;
    using NorleNo.Device.FitLib.Tools.Router;
    using NorleNo.Common.Base;
    using NorleNo.Common.Db.DeviceDb;
    using NorleNo.Device.FitLib.Tools.TimingAnalyzer;
    using NorleNo.Common.Db.DeviceDb.Arch;

    public interface ICyPlacerInputData
    {
        ICyBacktrackingBlockProvider Chip { get; }
        /// <summary>
        /// A plain sequence rather than a dictionary, so the same key may appear more than once,
        /// and each value is untyped.
        /// </summary>
        IEnumerable<KeyValuePair<string, object>> FixedPlacements { get; }
        ICyMappedDesign Design { get; }
        ICyBacktrackingPlacementRules Rules { get; }
    }
}
