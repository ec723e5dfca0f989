/*
 * Event arguments carrying one public flag, IsCurrentProject, which the constructor sets from its
 * boolean argument.
 */
using System;

namespace NorleNo.Common.ProjMgmt.Model
{
    public class CyPrjMgmtCurrentPrjChangedArgs : EventArgs
    {
        #region Fields
        public bool IsCurrentProject;
        #endregion
        public CyPrjMgmtCurrentPrjChangedArgs(bool b)
        {
            IsCurrentProject = b;
        }
    }
}
