/*
 * A property group whose only choices are the strings False and True, held in one static array
 * that every instance returns from Values.
 */
using System;

namespace NorleNo.Common.Debugger.Transport
{
    public class CyBooleanPropertyGroup : CyPropertyGroup
    {
        public CyBooleanPropertyGroup(string name) : base(name)
        {
        }

        static readonly string[] m_values = new string[] { "False", "True" };
        public override String[] Values
        {
            get { return m_values; }
        }
    }
}
