/*
 * Base manager contract that returns the owning project as a requested class type and finds
 * resource models by CyResourceType.
 */
using System.Drawing.Design;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog {
	public interface ICyResourceMgr {
		T GetOwningProject<T>() where T : class;

		ICyResourceModel GetResourceModel(CyResourceType type);
		T GetResourceModel<T>(CyResourceType type) where T : class, ICyResourceModel;
	}

}
