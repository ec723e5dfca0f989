using System;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Args for project added or removed event
    /// </summary>
    public class CyPrjMgmtPrjStatusEventArgs : EventArgs
    {
        public readonly CyPrjMgmtProject Project;
        public readonly bool IsAdd;

        /// <summary>
        /// IsAdd is true when the project was added and false when it was removed.
        /// </summary>
        public CyPrjMgmtPrjStatusEventArgs(CyPrjMgmtProject project, bool isAdd)
        {
            Project = project;
            IsAdd = isAdd;
        }
    }
}
