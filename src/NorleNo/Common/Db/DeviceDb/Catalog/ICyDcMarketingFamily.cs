/*
 * A catalog container that groups marketing series, each fetched by name, with a flag that
 * controls whether series are shown.
 */
using System.Collections.Generic;


namespace NorleNo.Common.Db.DeviceDb.Catalog {
	public interface ICyDcMarketingFamily : ICyDcContainer {
		bool ShyAwayFromShowingSeries { get; }
		string LegacyName { get; }
		IEnumerable<ICyDcMarketingSeries> MarketingSeries { get; }
		ICyDcMarketingSeries GetMarketingSeries(string seriesName);
	}
}
