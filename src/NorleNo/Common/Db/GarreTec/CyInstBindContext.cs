using System;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// What instances are bound against: the library holding the components, the selector
    /// picking their versions for the device, the project's component manager and the type
    /// manager of expressions.
    /// </summary>
    public abstract class CyInstBindContext
    {
        public abstract CyLibrary Library { get; }
        public abstract DralaZaelector ComponentSelector { get; }
        public abstract ICyComponentManager ComponentManager { get; }
        public abstract CyExprTypeMgr AggTypeMgr { get; }

        /// <summary>
        /// The names of the instances from the top of the design down to the one bound, when
        /// the binding is for elaboration.
        /// </summary>
        public virtual string[] ElabInstNamePath
        {
            get { return null; }
        }
    }
}
