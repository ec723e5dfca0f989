/*
 * Resistance queries over an RC graph. SetSwitches takes the closed switches and returns a pruned
 * graph, and other calls find reachable terminals, switch and path resistances, and selective
 * SPICE data. Every call reports its status as a CyErr and returns results through out parameters.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Parasitics {
	public enum CySupportedSpiceTool {
		LTSPICE,
		NGSPICE,
		ZZZ
	}

	public interface ICyOhmMeterQuery {
		bool IsOriginalGraph { get; }

		CyErr SetSwitches(Dictionary<string, string> closedSwitches, out CyRCGraph prunedGraph);

		CyErr GetReachableTerminals(IEnumerable<string> startTerminals, out Dictionary<string, string> terminals);

		CyErr GetSelectiveSpice(bool pumpOn, double vddaVolt, string startTerm, Dictionary<string, string> userChipNames, out List<CySelectiveSpiceData> cyprobes, out List<CySelectiveSpiceData> netlists);
		CyErr GetSwitchResistance(string switchName, bool pumpOn, out double resistance);
		/// <summary>
		/// Also returns the switches on the path, each paired with a double.
		/// </summary>
		CyErr GetPathResistance(string terminal1, string terminal2, bool pumpOn, out double resistance, out List<CyPair<string, double>> switchNames);
	}
}
