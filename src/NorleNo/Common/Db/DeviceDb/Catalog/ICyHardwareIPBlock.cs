/*
 * Describes one IP block type: its version, its counts and instance numbers, and its string
 * parameters read by name for each instance.
 */
using System.Collections.Generic;


namespace NorleNo.Common.Db.DeviceDb.Catalog {
	public interface ICyHardwareIPBlock {
		string IPType { get; }
		int Version { get; }
		int HwCount { get; }
		IEnumerable<int> InstanceNumbers { get; }
		int DefaultInstance { get; }
		int DeviceCount { get; }

		IEnumerable<string> GetParameters(int instance);
		string GetParameterValue(int instance, string name);
		string GetParameterValueDie(int instance, string name);
	}
}
