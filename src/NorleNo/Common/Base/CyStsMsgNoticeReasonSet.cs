using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// The reasons a notice is published for. Each reason is a bit; Count is the number of
    /// reasons set.
    /// </summary>
    public class CyStsMsgNoticeReasonSet
    {
        private CyStsMsgNoticeReasons m_reasons;

        public int Count
        {
            get
            {
                int n = 0;
                for (int bits = (int)m_reasons; bits != 0; bits &= bits - 1)
                {
                    n++;
                }
                return n;
            }
        }

        public bool Empty { get { return m_reasons == 0; } }

        public void Set(CyStsMsgNoticeReasons reason)
        {
            m_reasons |= reason;
        }

        public bool Query(CyStsMsgNoticeReasons reason)
        {
            return (m_reasons & reason) != 0;
        }

        public void Clear(CyStsMsgNoticeReasons reason)
        {
            m_reasons &= ~reason;
        }

        public void Clear()
        {
            m_reasons = 0;
        }
    }

    /// <summary>
    /// Decides which notices a purge removes: those at one of the given locations (any location
    /// when none are given), raised by the given agent (any agent when null) and for the given
    /// project (any project when null).
    /// </summary>
    internal static class CyStsMsgNoticePurgeMatcher
    {
        public static bool Match(IEnumerable<CyDocLoc> srcs, object agent, CyStsMsg msg, Guid? projectID)
        {
            if (agent != null && !Equals(agent, msg.Agent))
            {
                return false;
            }
            if (projectID != null && projectID != msg.ProjectId)
            {
                return false;
            }
            if (srcs == null)
            {
                return true;
            }
            foreach (CyDocLoc src in srcs)
            {
                if (msg.Locs != null)
                {
                    foreach (CyDocLoc loc in msg.Locs)
                    {
                        if (string.Equals(loc.FileName, src.FileName, StringComparison.OrdinalIgnoreCase)
                            && (string.IsNullOrEmpty(src.FileLoc) || loc.FileLoc == src.FileLoc))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
