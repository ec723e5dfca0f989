/*
 * Cache of schematic macros and their headers that switches on the flag for
 * reference-manager-based flushing.
 */
#pragma warning disable 1591

using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Db.GarreTec.Udb;

namespace NorleNo.Common.Db.GarreTec
{
    public class CySchematicMacroCache : CyFileSystemCache<CySchMacro, CySchMacroHeader>
    {
        protected override bool RequiresRfrMgrBasedFlush
        {
            get { return true; }
        }
    }
}
