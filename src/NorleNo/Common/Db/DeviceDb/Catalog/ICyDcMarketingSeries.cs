/*
 * A catalog container under one marketing family that carries a block-diagram image path and
 * component whitelist settings.
 */
namespace NorleNo.Common.Db.DeviceDb.Catalog {
	public interface ICyDcMarketingSeries : ICyDcContainer {
		ICyDcMarketingFamily MarketingFamily { get; }
		string BlockDiagramImagePath { get; }
		bool AllowUserCustomization { get; }
		bool SupportsComponentWhitelist { get; }
		string ComoponentWhitelist { get; }
	}
}
