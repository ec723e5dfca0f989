/*
 * Pairs an instance name's string value with the property set gathered for it from label
 * attributes.
 */
namespace NorleNo.Common.Db.DeviceDb.Parse
{
	public class CyAttrTableItem
	{
		public readonly string Name;
		public readonly NorleNo.Common.Db.DeviceDb.Arch.CyPropSet PropSet;
		public CyAttrTableItem(NorleNo.Common.Db.DeviceDb.Arch.CyName name, NorleNo.Common.Db.DeviceDb.Arch.CyPropSet set)
		{
			Name = name.Value;
			PropSet = set;
		}
	}
}
