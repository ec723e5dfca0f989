using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Device.FitLib.DesignWideResources.Clocks;

namespace NorleNo.Device.FitLib.DesignWideResources.Clocks
{
	/// <summary>
	/// Indepedant clock records are masked in design wide resources to appear as 
	/// one cohesive clock record.
	/// 
	/// Clock properties in a masked dwr record are limited to the set of common
	/// types understood by dwr: decimel, bool, string, int.
	/// 
	/// Clock properties in a non-masked dwr record can be any type
	/// 
	/// Non-masked records use extended properties following the pattern
	/// "[Prefix]-Property Name" within the root dwr clock record.
	/// </summary>
	public interface ICyClockInfoProperty
	{
		/// <summary>
		/// True only when other is the same concrete property type with the same key and an equal
		/// value; null gives false.
		/// </summary>
		bool ValuesEqual(ICyClockInfoProperty other);
		/// <summary>
		/// Copies the value only; key and default stay unchanged. Returns false when other holds a
		/// different value type.
		/// </summary>
		bool TrySetValue(ICyClockInfoProperty other);
		bool TrySetValue(object value);
		void InitValueFromStoredValue(CyDictionary<string, CyResourceEntry> config);
		void StoreValue(CyDictionary<string, CyResourceEntry> config);
	}
}
