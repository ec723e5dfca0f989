using System;
using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Db.DeviceDb.Arch;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    /// <summary>
    /// Manages a collection of component definition objects.
    /// </summary>
    /// <remarks>
    /// Represents all the distinct component definitions that are used in a circuit graph.
    /// </remarks>
    public class CyStaCompDefMgr
    {
        private IDictionary<string, CyStaCompDef> m_compDefs;
        private Func<CyCompDef, CyPortDef, int> m_portDefWidthFixup;

        /// <summary>
        /// The component definitions managed by this object
        /// </summary>
        public IEnumerable<CyStaCompDef> CompDefs { get { return m_compDefs.Values; } }

        /// <summary>
        /// Create an empty component definition manager.
        /// </summary>
        /// <param name="portDefWidthFixup">Delegate that can convert port definition width from the module attributes to a scalar value</param>
        public CyStaCompDefMgr(Func<CyCompDef, CyPortDef, int> portDefWidthFixup)
        {
            this.m_compDefs = new Dictionary<string, CyStaCompDef>();
            this.m_portDefWidthFixup = portDefWidthFixup;
        }

        /// <summary>
        /// Create a component definition manager from a collection of designer component definition objects.
        /// </summary>
        /// <param name="compDefs">the designer component definition objects</param>
        /// <param name="portDefWidthFixup">Delegate that can convert port definition width from the module attributes to a scalar value</param>
        public CyStaCompDefMgr(IEnumerable<CyCompDef> compDefs, Func<CyCompDef, CyPortDef, int> portDefWidthFixup)
            : this(portDefWidthFixup)
        {
            foreach (CyCompDef compDef in compDefs)
            {
                AddCompDef(compDef);
            }
        }

        /// <summary>
        /// Add a new empty component definition object.
        /// </summary>
        /// <param name="name">name of the component definition</param>
        /// <returns>the newly added <see cref="CyStaCompDef"/></returns>
        public CyStaCompDef AddCompDef(string name)
        {
            CyStaCompDef compDef = new CyStaCompDef(name);
            m_compDefs.Add(name, compDef);
            return compDef;
        }

        /// <summary>
        /// Add a component definition from a designer component definition object.
        /// </summary>
        /// <param name="compDef">a designer component definition object</param>
        /// <returns>the newly added <see cref="CyStaCompDef"/></returns>
        public CyStaCompDef AddCompDef(CyCompDef compDef)
        {
            CyStaCompDef newCompDef = new CyStaCompDef(compDef.Name);

            foreach (CyPortDef portDef in compDef.PortDefs)
            {
                // Only digital and clock ports are kept; all other port definitions are dropped
                // from the timing model.
                if (portDef.IsDigital || portDef.IsClockPort)
                {
                    if (portDef.IsWide)
                    {
                        // expand the wide port into individual bits
                        int portWidth = 1;
                        if (portDef.IsFixedWidth)
                        {
                            // Fixed-width ports use the declared width; otherwise the caller's
                            // delegate decides the width from the module attributes.
                            portWidth = portDef.FixedWidth;
                        }
                        else
                        {
                            portWidth = m_portDefWidthFixup(compDef, portDef);
                        }

                        // A port "d" of width 3 becomes d_0, d_1, d_2. A width of zero or less
                        // adds no port definitions at all.
                        for (int i = 0; i < portWidth; i++)
                        {
                            // Every expanded bit becomes a scalar of type std_ulogic. A name clash
                            // with an existing port such as "d_0" throws from AddPortDef.
                            newCompDef.AddPortDef(portDef.Name + "_" + i, portDef.Direction, "std_ulogic");
                        }
                    }
                    else
                    {
                        // port is really scalar just add the single port def
                        newCompDef.AddPortDef(portDef.Name, portDef.Direction, "std_ulogic");
                    }
                }
            }

            // Added only after all ports are built, so a duplicate component name throws without
            // leaving a half-registered entry.
            m_compDefs.Add(compDef.Name, newCompDef);
            return newCompDef;
        }

        /// <summary>
        /// Remove a component definition by its name.
        /// </summary>
        /// <param name="name">name of the component definitio to remove</param>
        public void RemoveCompDef(string name)
        {
            m_compDefs.Remove(name);
        }

        /// <summary>
        /// Rename a component definition.
        /// </summary>
        /// <param name="oldName">old name</param>
        /// <param name="newName">new name</param>
        public void RenameCompDef(string oldName, string newName)
        {
            // An unknown oldName gives null here and then throws at the Name assignment. A newName
            // already in use throws before the old entry is removed.
            CyStaCompDef compDef = GetCompDef(oldName);
            if (oldName != newName && m_compDefs.ContainsKey(newName))
            {
                throw new ArgumentException("A component definition with this name already exists.", "newName");
            }
            m_compDefs.Remove(oldName);
            compDef.Name = newName;
            m_compDefs.Add(newName, compDef);
        }
        /// <summary>
        /// Looks up a component definition by its name.
        /// </summary>
        /// <param name="name">name of the component definition to lookup</param>
        /// <returns>if found, a <see cref="CyStaCompDef"/> instance, otherwise null</returns>
        public CyStaCompDef GetCompDef(string name)
        {
            CyStaCompDef ret;
            m_compDefs.TryGetValue(name, out ret);
            return ret;
        }
    }
}
