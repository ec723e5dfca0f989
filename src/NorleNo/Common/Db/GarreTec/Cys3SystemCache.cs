/*
 * Two caches: schematics with generic model headers, which ask for reference-manager-based
 * flushing, and symbols with CySymbolHeader, which do not.
 */
#pragma warning disable 1591


using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.Db.GarreTec
{
    public class CySchematicCache : CyFileSystemCache<CySchematic, CySsModelHeader>
    {
        protected override bool RequiresRfrMgrBasedFlush
        {
            get { return true; }
        }
    }

    public class CySymbolCache : CyFileSystemCache<CySymbol, CySymbolHeader>
    {
        protected override bool RequiresRfrMgrBasedFlush
        {
            get { return false; }
        }
    }
}
