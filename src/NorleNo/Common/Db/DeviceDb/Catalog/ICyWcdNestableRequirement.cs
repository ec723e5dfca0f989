/*
 * Declares requirements that are checked against the current tool and its version, for either a
 * whole device or a family, series and base die. A second interface declares a host that collects
 * such requirements and component requirements.
 */
using NorleNo.Common.Base;


namespace NorleNo.Common.Db.DeviceDb.Catalog {
	public interface ICyWcdNestableRequirement {
		bool IsValid(CyWcdToolName curTool, CyVersion curToolVer, ICyDcDevice device);

		bool IsValid(CyWcdToolName curTool, CyVersion curToolVer, ICyDcMarketingFamily curFamily, ICyDcMarketingSeries curSeries,
		             ICyDcHardwareDie curBaseDie);
	}
}

namespace NorleNo.Common.Db.DeviceDb.Catalog {
	public interface ICyWcdRequirementHost {
		void AddNestableRequirement(ICyWcdNestableRequirement req);
		void AddComponentRequirement(CyWcdComponentRequirement comp);
	}
}
