/*
 * Holds a set of channel property records keyed by property name. The constructor fills the set
 * from a sequence, and the indexer reads or replaces a record by name.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    [Serializable]
    public class CyAutoDbgChannelConfInfo : MarshalByRefObject
    {
        public int Count { get { return m_props.Count; } }
        public IEnumerable<string> Properties { get { return m_props.Keys; } }
        /// <summary>
        /// Reading an unknown name throws KeyNotFoundException. Setting stores under the given
        /// name, which may differ from the value's own Name.
        /// </summary>
        public CyAutoDbgChannelPropInfo this[string propName] { set { m_props[propName] = value; } get { return m_props[propName]; } }

        private Dictionary<string, CyAutoDbgChannelPropInfo> m_props;

        internal CyAutoDbgChannelConfInfo(IEnumerable<CyAutoDbgChannelPropInfo> props)
        {
            m_props = new Dictionary<string, CyAutoDbgChannelPropInfo>();
            foreach (CyAutoDbgChannelPropInfo p in props)
            {
                // Add throws if two records share a Name, or if a Name is null.
                m_props.Add(p.Name, p);
            }
        }
    }

    [Serializable]
    public class CyAutoDbgChannelPropInfo : MarshalByRefObject
    {
        /// <summary>
        /// Name is fixed by the constructor, while Value can be changed later.
        /// </summary>
        public string Name { get; private set; }
        public string Value { set; get; }

        internal CyAutoDbgChannelPropInfo(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
