/*
 * Gives elaboration binding from one design project, which serves directly as the component
 * manager. The library, the type manager and a device selector built from the project's selected
 * device all come from it. An optional path of instance names is kept for ElabInstNamePath. With a
 * null project, every lookup returns null.
 */
using System;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Binding for elaboration of a design project: its library and device, and the path of
    /// instance names down to the instance bound.
    /// </summary>
    public class CyElabInstBindContext : CyInstBindContext
    {
        private readonly CyPrjMgmtProjectPrivoNoExe m_project;
        /// <summary>
        /// Null when the one-argument constructor is used.
        /// </summary>
        private readonly string[] m_instNamePath;

        public CyElabInstBindContext(CyPrjMgmtProjectPrivoNoExe project)
            : this(project, null)
        {
        }

        public CyElabInstBindContext(CyPrjMgmtProjectPrivoNoExe project, string[] instNamePath)
        {
            m_project = project;
            // The caller's array is stored by reference, so later changes to its elements show
            // through ElabInstNamePath.
            m_instNamePath = instNamePath;
        }

        public CyPrjMgmtProjectPrivoNoExe Project
        {
            get { return m_project; }
        }

        public override ICyComponentManager ComponentManager
        {
            get { return m_project; }
        }

        public override CyLibrary Library
        {
            get { return m_project == null ? null : m_project.Library; }
        }

        public override DralaZaelector ComponentSelector
        {
            // A new selector is built on each read from the device selected at that moment;
            // nothing is cached.
            get { return m_project == null ? null : new DralaZaelector(m_project.SelectedDevice); }
        }

        public override CyExprTypeMgr AggTypeMgr
        {
            get { return m_project == null ? null : m_project.AggTypeMgr; }
        }

        public override string[] ElabInstNamePath
        {
            get { return m_instNamePath; }
        }
    }
}
