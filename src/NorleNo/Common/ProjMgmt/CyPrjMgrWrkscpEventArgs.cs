/*
 * Event arguments that carry a workspace to handlers; the workspace reference is set once by the
 * constructor and is only readable afterwards.
 */
using System;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt
{
    public class CyPrjMgrWrkscpEventArgs: EventArgs
    {
        private CyPrjMgmtWrkspc m_wrkspc;
        public CyPrjMgmtWrkspc Wrkspc
        {
            get 
            {
                return m_wrkspc;
            }
        }

        public CyPrjMgrWrkscpEventArgs( CyPrjMgmtWrkspc wrkspc )
        {
            m_wrkspc = wrkspc;
        }
    }
}
