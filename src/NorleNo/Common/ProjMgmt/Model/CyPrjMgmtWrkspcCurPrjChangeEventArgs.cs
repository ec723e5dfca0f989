/*
 * Carries a workspace's previous and new current project to event handlers; both are set once in
 * the constructor and read-only afterward.
 */
using System;
using System.Windows.Forms;
using NorleNo.Common.ProjMgmt.GUI;

namespace NorleNo.Common.ProjMgmt.Model
{
    public class CyPrjMgmtWrkspcCurPrjChangeEventArgs : EventArgs
    {
        public readonly CyPrjMgmtProject OldProject;
        public readonly CyPrjMgmtProject NewProject;

        /// <summary>
        /// Stores both arguments as given, without checking them.
        /// </summary>
        public CyPrjMgmtWrkspcCurPrjChangeEventArgs(CyPrjMgmtProject oldProject, CyPrjMgmtProject newProject)
        {
            OldProject = oldProject;
            NewProject = newProject;
        }
    }
}
