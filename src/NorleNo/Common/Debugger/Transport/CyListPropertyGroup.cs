/*
 * A property group whose choices are the caller's array, kept by reference and returned as is from
 * Values.
 */
using System;

namespace NorleNo.Common.Debugger.Transport
{
    public class CyListPropertyGroup : CyPropertyGroup
    {
        public CyListPropertyGroup(string name, string[] values) : base(name)
        {
            m_values = values;
        }

        public override String[] Values
        {
            get { return m_values; }
        }

        private String[] m_values;
    }
}
