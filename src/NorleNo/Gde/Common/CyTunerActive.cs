/*
 * Keeps the set of currently active tuner providers and creates it on the first add, so the count
 * reads 0 before then. Adding the same tuner twice keeps one entry. Returning null from
 * InitializeLifetimeService gives remote references to this object no lease expiry.
 */
using System;
using System.Collections.Generic;
using NorleNo.Extensions.Tuner;

namespace NorleNo.Gde.Common
{
    public class CyTunerActive : MarshalByRefObject
    {
        private HashSet<CyTunerProviderBase_v2> m_activeTuners;

        public void AddTuner(CyTunerProviderBase_v2 tuner)
        {
            if (m_activeTuners == null)
            {
                m_activeTuners = new HashSet<CyTunerProviderBase_v2>();
            }
            m_activeTuners.Add(tuner);
        }

        public void RemoveTuner(CyTunerProviderBase_v2 tuner)
        {
            if (m_activeTuners != null)
            {
                m_activeTuners.Remove(tuner);
            }
        }

        public int ActiveTunerCount
        {
            get
            {
                if (m_activeTuners == null)
                {
                    return 0;
                }
                return m_activeTuners.Count;
            }
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
