/*
 * Gives instance binding the component manager, library, device selector and type manager of an
 * editing host. Each value is read through the host on every access, so it follows later host
 * changes. With a null host, every property returns null.
 */
using System;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Binding for a document being edited: the project and device of its host.
    /// </summary>
    public class CyEditorInstBindContext : CyInstBindContext
    {
        private readonly ICyInstHost m_host;

        public CyEditorInstBindContext(ICyInstHost host)
        {
            m_host = host;
        }

        public ICyInstHost Host
        {
            get { return m_host; }
        }

        /// <summary>
        /// CyInst.BindNew builds this context from the host an instance joins, then reads the
        /// symbol through it.
        /// </summary>
        public override ICyComponentManager ComponentManager
        {
            get { return m_host == null ? null : m_host.ComponentManager; }
        }

        public override CyLibrary Library
        {
            // Library and AggTypeMgr go through ComponentManager, so they are also null when the
            // host has no component manager; CyInst.GetSymbol then reports that there is no
            // library.
            get { return ComponentManager == null ? null : ComponentManager.Library; }
        }

        public override DralaZaelector ComponentSelector
        {
            get { return m_host == null ? null : m_host.ComponentSelector; }
        }

        public override CyExprTypeMgr AggTypeMgr
        {
            get { return ComponentManager == null ? null : ComponentManager.AggTypeMgr; }
        }
    }
}
