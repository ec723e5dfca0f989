using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.CyRCGraph
{
    public interface ICyOhmMeterQuery
    {
        /// <summary>
        /// Distinguishes a graph built from the device data from one produced by SetSwitches, since
        /// some queries expect one or the other.
        /// </summary>
        bool IsOriginalGraph { get; }

        /// <summary>
        /// Creates a new graph based on the remaining terminals, the remaining switches and the shorts.
        /// This function internally creates a new graph.
        /// </summary>
        /// <param name="closedSwitches">dictionary - The key = switch name; the value = switch resistance value</param>
        /// <param name="prunedGraph">return new graph</param>
        /// <returns>a CyErr object</returns>
        CyErr SetSwitches(Dictionary<string, string> closedSwitches, out CyRCGraph prunedGraph);

        /// <summary>
        /// This function works on an original graph. It creates a temporary dictionary of terminals for calculation.
        /// </summary>
        /// <param name="startTerminals">a list of terminals</param>
        /// <param name="terminals">Returned results (a list of terminals
        ///                         - The key = terminal advent name; the value = terminal instance name</param>
        /// <returns>a CyErr object</returns>
        CyErr GetReachableTerminals(IEnumerable<string> startTerminals, out Dictionary<string, string> terminals);

        /// <summary>
        /// This function works on an pruned graph. 
        /// </summary>
        CyErr GetSelectiveSpice(bool pumpOn, double vddaVolt, string startTerm, Dictionary<string, string> userChipNames,
            out List<CySelectiveSpiceData> cyprobes, out List<CySelectiveSpiceData> netlists);

        /// <summary>
        /// Resistance depends on whether the charge pump is on, so the same switch can yield two
        /// values.
        /// </summary>
        CyErr GetSwitchResistance(string switchName, bool pumpOn, out double resistance);

        /// <summary>
        /// Also returns each switch on the path with its resistance, so the total can be broken
        /// down per switch.
        /// </summary>
        CyErr GetPathResistance(string terminal1, string terminal2, bool pumpOn, out double resistance,
                                out List<CyPair<string, double>> switchNames);
    }
}
