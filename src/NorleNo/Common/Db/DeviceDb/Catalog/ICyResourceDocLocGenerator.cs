/*
 * Builds document locations from an instance GUID string and a schematic block name. The fixed
 * Guid attribute gives the interface its COM identity.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Db.DeviceDb.Catalog {
	[Guid("4B2ED0F6-1D38-4cd2-9020-7F3DB8D53A6E"), CyTypeMapperAttribute]
	public interface ICyResourceDocLocGenerator {
		List<CyDocLoc> CreateDocLocs(string instGuid, string schematicBlockName);
	}
}
