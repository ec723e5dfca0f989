/*
 * Event data holding a project's old and new names, both set by the constructor and read through
 * get-only properties.
 */
using System;

namespace NorleNo.Common.ProjMgmt.Library
{
    public class CyLibProjNameChangeEvtArgs : EventArgs
    {
        private readonly string m_oldProjName;
        public string OldProjName { get { return m_oldProjName; } }

        private readonly string m_newProjName;
        public string NewProjName { get { return m_newProjName; } }

        public CyLibProjNameChangeEvtArgs(string oldProjName, string newProjName)
        {
            m_oldProjName = oldProjName;
            m_newProjName = newProjName;
        }

    }
}
