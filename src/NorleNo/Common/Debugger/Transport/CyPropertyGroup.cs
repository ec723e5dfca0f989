/*
 * Abstract named property whose subclasses supply the allowed string values; the name is fixed at
 * construction.
 */
using System;

namespace NorleNo.Common.Debugger.Transport
{
    public abstract class CyPropertyGroup
    {
        public CyPropertyGroup(string name)
        {
            m_name = name;
        }

        public String Name
        {
            get { return m_name; }
        }

        public abstract String[] Values { get; }

        protected String m_name;
    }
}
