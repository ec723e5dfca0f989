using System.Collections.Generic;
using NorleNo.Common.Db.DeviceDb.Arch;
using NorleNo.Common.Base;
using System.Diagnostics;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    /// <summary>
    /// Represents a component definition.
    /// </summary>
    /// <remarks>
    /// Each component instance (CyStaComp) has exactly one component definition, but multiple component instances may refer to the same component definition.
    /// </remarks>
    [DebuggerDisplay("{Name}")]
    public class CyStaCompDef
    {
        /// <summary>
        /// The dictionary gives lookup by name, and the list keeps the order in which definitions
        /// were added; both must always hold the same set.
        /// </summary>
        private IDictionary<string, CyStaPortDef> m_portDefs;
        private List<CyStaPortDef> m_orderedPortDefs;

        /// <summary>
        /// Name of the component
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The collection of port definitions for this component definition
        /// </summary>
        public IList<CyStaPortDef> PortDefs { get { return m_orderedPortDefs; } }

        /// <summary>
        /// Count of distinct port definitions, all repeated port instances share a port definition
        /// </summary>
        public int NumPortDefs { get { return m_portDefs.Count; } }

        public IDictionary<string, string> Attributes {get; private set;}

        /// <summary>
        /// Create a new empty component definition.
        /// </summary>
        /// <param name="name">name of the component definition</param>
        public CyStaCompDef(string name)
        {
            this.Name = name;
            this.m_portDefs = new Dictionary<string, CyStaPortDef>();
            this.m_orderedPortDefs = new List<CyStaPortDef>();
            this.Attributes = new Dictionary<string, string>();
        }

        /// <summary>
        /// Adds a new port definition to this component definition.
        /// </summary>
        /// <param name="name">name of the port definition</param>
        /// <param name="dir">direction of the port definition</param>
        /// <param name="type">abstraction data type of the port definition</param>
        /// <returns>the newly created port definition object</returns>
        public CyStaPortDef AddPortDef(string name, CyDirection dir, string type)
        {
            CyStaPortDef portDef = new CyStaPortDef(name, dir, type);
            // Dictionary.Add throws on a duplicate name before the list is touched, so the two
            // collections stay in step.
            m_portDefs.Add(name, portDef);
            m_orderedPortDefs.Add(portDef);
            return portDef;
        }

        /// <summary>
        /// Perform a lookup of the port definition by its name
        /// </summary>
        /// <param name="name">name of the port definition</param>
        /// <returns>if found returns a <see cref="CyStaPortDef"/> instance, otherwise null</returns>
        public CyStaPortDef GetPortDef(string name)
        {
            CyStaPortDef ret;
            m_portDefs.TryGetValue(name, out ret);
            return ret;
        }

        /// <summary>
        /// Remove a port definition by its name
        /// </summary>
        /// <param name="name">name of the port definition</param>
        public void RemovePortDef(string name)
        {
            CyStaPortDef portDef;
            if (m_portDefs.TryGetValue(name, out portDef))
            {
                m_portDefs.Remove(name);
                // List.Remove uses reference equality here, removing this exact object from the
                // ordered list.
                m_orderedPortDefs.Remove(portDef);
            }
        }
    }
}
