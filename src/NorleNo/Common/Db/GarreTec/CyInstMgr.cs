using System;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Extensions.Gde;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Gives a customizer the query objects of one instance in a bind context (for the length of
    /// a using block).
    /// </summary>
    public class CyInstMgr : IDisposable
    {
        private readonly CyInst m_inst;
        private readonly CyInstBindContext m_context;
        private readonly object m_owner;

        public CyInstMgr(CyInst inst, CyInstBindContext context)
            : this(inst, context, null)
        {
        }

        /// <summary>owner: what the queries are made for (a parameter editor), or null.</summary>
        public CyInstMgr(CyInst inst, CyInstBindContext context, object owner)
        {
            m_inst = inst;
            m_context = context;
            m_owner = owner;
        }

        /// <summary>
        /// The parameter editors of the design editor, set by its plugin: the dialog around one
        /// editing control, and the tabbed dialog of the default parameter pages.
        /// </summary>
        public static CyGetParamEditorDelegate GetParamEditor { get; set; }
        public static CyGetTabbedParamEditorDelegate GetTabbedParamEditor { get; set; }

        public ICyInstEdit_v1 GetInstEditV1()
        {
            return new CyInstEdit(m_inst, m_context);
        }

        public ICyInstQuery_v1 GetInstQueryV1()
        {
            return new CyInstQuery(m_inst, m_context);
        }

        public ICyTerminalQuery_v1 GetTerminalQueryV1()
        {
            return new CyInstTerminalQuery(m_inst);
        }

        public ICyDeviceQuery_v1 GetDeviceQueryV1()
        {
            return new CyDeviceQuery(m_context.ComponentSelector);
        }

        public ICyProcessStart_v1 GetProcessStartV1()
        {
            ICyComponentManager mgr = m_context.ComponentManager;
            return new CyInstCustomizer.CyProcessStartV1(mgr == null ? null : mgr.Project);
        }

        public void Dispose()
        {
        }
    }
}
