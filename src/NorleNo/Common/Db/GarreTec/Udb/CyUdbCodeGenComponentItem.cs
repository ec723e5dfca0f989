using System;
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec.Udb
{
    /// <summary>
    /// Base of the code-generation wrappers of items that are instances of a component (control
    /// and status registers, counters). The component, instance name and parameters come from the
    /// wrapped item; the port-to-wire map is given by each derived class.
    /// </summary>
    public abstract class CyUdbCodeGenComponentItem<T> : CyUdbCodeGenItem<T>, ICyUdbInstWireProvider
        where T : class, ICyUdbComponentItem
    {
        protected CyUdbCodeGenComponentItem(T src, CyUdbModel model)
            : base(src, model)
        {
        }

        /// <summary>Gets or sets the name of the component the wrapped item is an instance of.</summary>
        public string ComponentName
        {
            get { return m_src.ComponentName; }
            set { m_src.ComponentName = value; }
        }

        /// <summary>Gets the instance name of the wrapped item.</summary>
        public GarreTecName InstName { get { return m_src.InstName; } }

        /// <summary>Gets the parameters of the wrapped item.</summary>
        public Dictionary<string, string> Params { get { return m_src.Params; } }

        /// <summary>
        /// Gets the map from each port name of the component to the name of the wire on it.
        /// </summary>
        public abstract Dictionary<string, GarreTecName> Wires { get; }
    }
}
