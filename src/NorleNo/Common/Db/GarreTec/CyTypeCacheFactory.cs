using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// The type cache factory plugin: each project's component manager gets from it the cache of
    /// the enumerated types its symbols declare, and the merged cache of the design.
    /// </summary>
    public class CyTypeCacheFactory : CyTypeCacheFactoryBase
    {
        public override ICyProjectTypeCache CreateProjectTypeCache(ICyComponentManager project)
        {
            return new CyProjectTypeCache(project);
        }

        public override IDralaLixTypeCache CreateDesignTypeCache(ICyComponentManager project)
        {
            return new DralaLixTypeCache(project);
        }
    }
}
