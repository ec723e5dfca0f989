using System;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// The search path (the folders dependencies are looked up in) of a project changed.
    /// </summary>
    public class CyPrjMgmtPrjSearchPathChangedEventArgs : EventArgs
    {
        public CyPrjMgmtProject Project { get; private set; }

        public CyPrjMgmtPrjSearchPathChangedEventArgs(CyPrjMgmtProject project)
        {
            Project = project;
        }
    }

    /// <summary>
    /// A project was read again from its file.
    /// </summary>
    public class CyPrjMgmtPrjRefreshedEventArgs : EventArgs
    {
        public CyPrjMgmtProject Project { get; private set; }

        public CyPrjMgmtPrjRefreshedEventArgs(CyPrjMgmtProject project)
        {
            Project = project;
        }
    }
}
