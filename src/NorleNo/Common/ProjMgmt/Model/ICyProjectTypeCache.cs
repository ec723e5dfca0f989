/*
 * Exports cached enum type sets; ExportTypes takes the names already seen, and DisableUpdates
 * switches updates off.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Model
{
    public interface ICyProjectTypeCache
    {
        ICyEnumerable<CySimpleEnumSet> ExportTypes(System.Collections.Generic.List<string> alreadySeen);
        ICyEnumerable<CySimpleEnumSet> ExportAllTypes();

        void InitCacheForUnitTest();
        bool DisableUpdates { get; set; }
    }
}
