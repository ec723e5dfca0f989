/*
 * Builds the netlist that static timing analysis works on. Components own their ports. A component
 * manager indexes components by name and maps design ports (CyPort) to their STA ports. Signals
 * link one source port to target ports and keep the graph edges made for each target, and a signal
 * manager indexes signals by name and can generate fresh names. The port↔signal links and the
 * manager's port map are shared state: Add/Remove, GetOrCreatePort/RemovePort and the signal
 * Source/AddTarget/RemoveTarget methods keep them in step. Components must exist before signals
 * built from design signals, because those signals find their ports through LookupPort. An
 * abstract design transform then prunes ignored components and rewires ports through these same
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Arch;
using NorleNo.Device.FitLib.DesignWideResources;
using NorleNo.Device.FitLib.DesignWideResources.Systems;
using NorleNo.Device.FitLib.Tools.TimingAnalyzer.Sdf;
using NorleNo.Device.FitLib.Tools.TimingAnalyzer.Verilog;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.DWR;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    /// <summary>
    /// One component instance in the timing netlist, either mapped from a design comp or created
    /// synthetically. Its ports are keyed by name.
    /// </summary>
    public class CyStaComp
    {
        private IDictionary<string, CyStaPort> m_ports;
        private IDictionary<string, string> m_generics;
        private string m_libCellName;

        public string Name { get; private set; }

        public string CompDefName { get; set; }

        public string LibCellName
        {
            // Falls back to CompDefName until a library cell name is set explicitly.
            get { return m_libCellName ?? CompDefName; }
            set { m_libCellName = value; }
        }

        /// <summary>
        /// Location of the component.  May be null.
        /// </summary>
        public CyLocation Location { get; private set; }

        public IDictionary<string, CyStaPort> Ports
        {
            get { return m_ports; }
        }

        public IDictionary<string, string> Generics
        {
            get { return m_generics; }
        }

     	public CyComp MappedComp { get; set; }


        /// <summary>
        /// The comp manager that owns this comp.
        /// </summary>
        public CyStaCompMgr CompMgr { get; set; }

        /// <summary>
        /// Copy constructor. Each port is rebuilt and bound to the new component, and the generics
        /// dictionary is copied. CompMgr is left null and no port mappings are registered.
        /// LibCellName is copied as its resolved value, so the copy keeps that cell name even if
        /// CompDefName changes later.
        /// </summary>
        public CyStaComp(CyStaComp o)
        {
            m_ports = new Dictionary<string, CyStaPort>();
            foreach (var kvp in o.Ports)
            {
                m_ports.Add(kvp.Key, new CyStaPort(kvp.Value, this));
            }

            m_generics = new Dictionary<string, string>(o.Generics);


            Name = o.Name;
            CompDefName = o.CompDefName;
            m_libCellName = o.LibCellName;
            Location = o.Location;
            MappedComp = o.MappedComp;
        }

        /// <summary>
        /// Location comes from the comp itself when it is a located cell, and otherwise from its
        /// carrier, if one is found.
        /// </summary>
        protected CyStaComp(CyComp comp, CyStaCompMgr mgr)
            : this(comp.Name, comp.CompDef.Name, null, mgr)
        {
            MappedComp = comp;

            var cell = comp as CyCell;
            if (cell != null && cell.Location != null)
            {
                Location = cell.Location;
            }
            else
            {
                var carrier = CyStaGraph.FindCarrier(comp);
                if (carrier != null)
                {
                    Location = carrier.Location;
                }
            }

            foreach (var port in comp.Ports)
            {
                // Only digital and clock ports get STA ports. Because CompMgr is already set by
                // the chained constructor, each new port is also registered in the manager's port
                // map.
                if (port.PortDef.IsDigital || port.PortDef.IsClockPort)
                {
                    GetOrCreatePort(port);
                }
            }

            foreach (var prop in comp.PropSet)
            {
                object value = prop.GetAs<object>();
                // Each property becomes a generic, formatted as a literal. Dictionary.Add throws
                // if two properties share a name.
                Generics.Add(prop.Name, CyVh2Gen.FormatLit(value));
            }
        }

        protected CyStaComp(string name, string compDefName, CyLocation location, CyStaCompMgr mgr)
        {
            m_ports = new Dictionary<string, CyStaPort>();
            m_generics = new Dictionary<string, string>();

            Name = name;
            CompDefName = compDefName;
            Location = location;
            CompMgr = mgr;
        }

        internal static CyStaComp pvt_Create(CyComp comp, CyStaCompMgr mgr)
        {
            return new CyStaComp(comp, mgr);
        }

        internal static CyStaComp pvt_Create(string name, string compDefName, CyLocation location, CyStaCompMgr mgr)
        {
            return new CyStaComp(name, compDefName, location, mgr);
        }

        /// <summary>
        /// Looks up by the design port's name and returns an existing port unchanged. A new port is
        /// registered in CompMgr's port map when the component has a manager.
        /// </summary>
        public CyStaPort GetOrCreatePort(CyPort port)
        {
            CyStaPort staPort;
            if (!m_ports.TryGetValue(port.Name, out staPort))
            {
                staPort = new CyStaPort(this, port);
                m_ports.Add(staPort.Name, staPort);

                if (CompMgr != null)
                {
                    CompMgr.AddPortMapping(staPort);
                }
            }
            return staPort;
        }

        public CyStaPort GetOrCreatePort(CyPort port, string name)
        {
            CyStaPort staPort;
            if (!m_ports.TryGetValue(name, out staPort))
            {
                staPort = new CyStaPort(this, port, name);
                m_ports.Add(staPort.Name, staPort);

                if (CompMgr != null)
                {
                    CompMgr.AddPortMapping(staPort);
                }
            }
            return staPort;
        }

        /// <summary>
        /// This overload has no design port behind it, so nothing is added to the manager's port
        /// map.
        /// </summary>
        public CyStaPort GetOrCreatePort(string name, CyDirection direction)
        {
            CyStaPort staPort;
            if (!m_ports.TryGetValue(name, out staPort))
            {
                staPort = new CyStaPort(this, name, direction);
                m_ports.Add(staPort.Name, staPort);
            }
            return staPort;
        }

        public void RemovePort(string name)
        {
            CyStaPort port;
            if (m_ports.TryGetValue(name, out port))
            {
                // The port is detached from this component before removal. Its mapping is dropped
                // only when it was mapped and a manager is set.
                port.Comp = null;
                m_ports.Remove(name);

                if (port.MappedPort != null && CompMgr != null)
                {
                    CompMgr.RemovePortMapping(port);
                }
            }
        }

        public CyStaPort GetPort(string name)
        {
            CyStaPort port;
            return name != null && Ports.TryGetValue(name, out port) ? port : null;
        }

        public CyStaPort GetPort(string baseName, int offset)
        {
            CyStaPort port;
            // Bus bits are stored under "base_offset". For example, GetPort("d", 3) looks up
            // "d_3".
            return baseName != null && Ports.TryGetValue(baseName + "_" + offset, out port) ? port : null;
        }

        public CyStaSignal GetSignal(string portName)
        {
            var port = GetPort(portName);
            return port == null ? null : port.Signal;
        }

        public CyStaSignal GetSignal(string portName, int offset)
        {
            var port = GetPort(portName, offset);
            return port == null ? null : port.Signal;
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Writes the component as a Graphviz subgraph with one labelled node per port, keyed by
        /// the port's qualified name. Ports with the same name on different components therefore
        /// stay distinct.
        /// </summary>
        internal void PrintDot(TextWriter writer, string prefix, string indent)
        {
            var subname = CyStaGraph.EscapeForDot(Name);
            writer.Write(prefix);
            writer.WriteLine("subgraph \"{0}\" {{", subname);
            writer.WriteLine("{0}{1}label=\"{2}\"; style=filled; color=lightgrey",
                prefix, indent, subname);

            foreach (var port in Ports.Values)
            {
                var name = CyStaGraph.EscapeForDot(port.QualifiedName);
                var label = CyStaGraph.EscapeForDot(port.Name);
                writer.WriteLine("{0}{1}\"{2}\" [label=\"{3}\"];", prefix, indent,
                    name, label);
            }
            writer.Write(prefix);
            writer.WriteLine("}");
        }
    }

    /// <summary>
    /// Owns the components by name and keeps a reverse map from design ports to STA ports. It also
    /// holds the set of used comp-def names, stored as dictionary keys with null values.
    /// </summary>
    public class CyStaCompMgr: IEnumerable<CyStaComp>
    {
        private IDictionary<string, CyStaComp> m_comps;
        private IDictionary<CyPort, CyStaPort> m_portMap;
        private IDictionary<string, object> m_compDefNames;

        public CyStaCompMgr()
        {
            m_comps = new Dictionary<string, CyStaComp>();
            m_portMap = new Dictionary<CyPort, CyStaPort>();
            m_compDefNames = new Dictionary<string, object>();
        }

        /// <summary>
        /// Each component created here registers its own ports in m_portMap during construction.
        /// Every comp-def name in the design is recorded so that UniqueCompDefName avoids it.
        /// </summary>
        public CyStaCompMgr(DralaLix design): this()
        {
            foreach (var comp in design.CompMgr)
            {
                var staComp = CyStaComp.pvt_Create(comp, this);
                m_comps.Add(staComp.Name, staComp);
            }

            foreach (var compDef in design.CompDefMgr)
            {
                m_compDefNames.Add(compDef.Name, null);
            }
        }

        /// <summary>
        /// Adopts an existing component: takes ownership, records its def name, and maps all of its
        /// ports. A duplicate component name, or a design port that is already mapped, makes
        /// Dictionary.Add throw.
        /// </summary>
        public void Add(CyStaComp comp)
        {
            comp.CompMgr = this;
            m_comps.Add(comp.Name, comp);
            if (comp.CompDefName != null)
            {
                m_compDefNames[comp.CompDefName] = null;
            }
            foreach (var staPort in comp.Ports.Values)
            {
                AddPortMapping(staPort);
            }
        }

        /// <summary>
        /// Ownership is cleared even when the component was not registered. Port mappings are
        /// removed only when the name was actually present.
        /// </summary>
        public void Remove(CyStaComp comp)
        {
            comp.CompMgr = null;
            if (m_comps.Remove(comp.Name))
            {
                foreach(var staPort in comp.Ports.Values)
                {
                    RemovePortMapping(staPort);
                }
            }
        }

        internal void AddPortMapping(CyStaPort port)
        {
            if (port.MappedPort != null)
            {
                m_portMap.Add(port.MappedPort, port);
            }
        }

        internal void RemovePortMapping(CyStaPort port)
        {
            if (port.MappedPort != null)
            {
                m_portMap.Remove(port.MappedPort);
            }
        }

        /// <summary>
        /// Returns null for a null or unmapped design port. Signals use this to resolve their
        /// endpoints.
        /// </summary>
        public CyStaPort LookupPort(CyPort port)
        {
            if (port == null)
            {
                return null;
            }

            CyStaPort staPort;
            m_portMap.TryGetValue(port, out staPort);
            return staPort;
        }

        /// <summary>
        /// Populates the STA component manager with a mapped comp.
        /// </summary>
        public CyStaComp Create(CyComp comp)
        {
            var staComp = CyStaComp.pvt_Create(comp, this);
            m_comps.Add(staComp.Name, staComp);
            return staComp;
        }

        /// <summary>
        /// Creates a synthetic component and adds it to the STA component
        /// manager.
        /// </summary>
        public CyStaComp Create(string name, string compDefName)
        {
            return Create(name, compDefName, null);
        }

        /// <summary>
        /// Creates a synthetic component and adds it to the STA component
        /// manager.
        /// </summary>
        public CyStaComp Create(string name, string compDefName, CyLocation location)
        {
            var staComp = CyStaComp.pvt_Create(name, compDefName, location, this);
            m_comps.Add(staComp.Name, staComp);
            return staComp;
        }

        public CyStaComp GetComp(string name)
        {
            CyStaComp comp;
            m_comps.TryGetValue(name, out comp);
            return comp;
        }

        /// <summary>
        /// Returns prefix+n with the smallest n the final linear scan reaches, and reserves it. For
        /// example, with A1, A2 and A3 taken, doubling stops at i=4, so hi=4 and lo=2. mid=3 is
        /// taken, so lo=4. The scan finds A4 free and returns "A4". The binary search only picks a
        /// starting point; the linear loop guarantees the returned name is unused.
        /// </summary>
        public string UniqueCompDefName(string prefix)
        {
            // Use binary search to find a non-colliding name.
            int i;
            // Doubles i until prefix+i is free. If prefix+1 is already free, i stays 1.
            for (i = 1; m_compDefNames.ContainsKey(prefix + i); i *= 2) { }
            Debug.Assert(i > 0);

            var hi = i;
            var lo = Math.Max(i / 2, 1);
            while (hi > lo)
            {
                var mid = (hi + lo) / 2;
                if (m_compDefNames.ContainsKey(prefix + mid))
                {
                    lo = mid + 1;
                }
                else
                {
                    hi = mid - 1;
                }
            }
            i = lo;

            // iterate to find the first non-colliding comp name.
            for (; m_compDefNames.ContainsKey(prefix + i); i += 1) { }

            // add new compdef name to the dictionary.
            m_compDefNames.Add(prefix + i, null);
            return prefix + i;
        }

        public IEnumerator<CyStaComp> GetEnumerator()
        {
            return m_comps.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// A net with one optional source port and a set of target ports. Each target keeps the graph
    /// edges that were created for that connection. The source and every target point back to the
    /// signal through their Signal property.
    /// </summary>
    public class CyStaSignal: IComparable<CyStaSignal>
    {
        private CyStaPort m_source;

        public string Name { get; private set; }

        public CyStaPort Source 
        {
            get { return m_source; }
            // Keeps both sides consistent: the old source's Signal is cleared and the new source's
            // Signal is set to this. Assigning null just detaches the current source.
            set
            {
                if (value != m_source)
                {
                    if (m_source != null)
                    {
                        m_source.Signal = null;
                    }
                    m_source = value;
                    if (m_source != null)
                    {
                        m_source.Signal = this;
                    }
                }
            }
        }

        /// <summary>
        /// Keyed by target port. Each list holds the edges that were registered for that target
        /// through AddEdge.
        /// </summary>
        public IDictionary<CyStaPort, IList<CyGraphEdge<CyStaNode, CyStaEdge>>> Targets { get; private set; }

        public CySignal MappedSignal { get; private set; }


        public CyStaSignal(string name)
        {
            Name = name;
            Targets = new Dictionary<CyStaPort, IList<CyGraphEdge<CyStaNode, CyStaEdge>>>();
        }

        protected CyStaSignal(CySignal signal, CyStaCompMgr compMgr)
            : this(signal.Name)
        {
            MappedSignal = signal;

            if (signal.Source != null)
            {
                Source = compMgr.LookupPort(signal.Source);
                if (Source != null)
                {
                    Source.Signal = this;
                }
            }
            // Design targets without an STA port, such as analog ports that were skipped, are left
            // out.
            foreach (var target in signal.Targets)
            {
                var staTarget = compMgr.LookupPort(target);
                if (staTarget != null)
                {
                    AddTarget(staTarget);
                }
            }
        }

        internal static CyStaSignal pvt_Create(string name)
        {
            return new CyStaSignal(name);
        }

        internal static CyStaSignal pvt_Create(CySignal signal, CyStaCompMgr compMgr)
        {
            return new CyStaSignal(signal, compMgr);
        }

        /// <summary>
        /// Overwrites port.Signal without removing the port from any other signal's targets. Adding
        /// the same port twice throws from Dictionary.Add.
        /// </summary>
        public void AddTarget(CyStaPort port)
        {
            port.Signal = this;
            Targets.Add(port, new List<CyGraphEdge<CyStaNode, CyStaEdge>>());
        }

        /// <summary>
        /// port.Signal is cleared only if it still points here. Edges recorded for the target lose
        /// their SignalName.
        /// </summary>
        public void RemoveTarget(CyStaPort port)
        {
            if (port.Signal == this)
            {
                port.Signal = null;
            }
            IList<CyGraphEdge<CyStaNode, CyStaEdge>> edges;
            if (Targets.TryGetValue(port, out edges))
            {
                Targets.Remove(port);
                foreach (var edge in edges)
                {
                    edge.Data.SignalName = null;
                }
            }
        }

        /// <summary>
        /// An edge for a port that is not a target is ignored and keeps its current SignalName.
        /// </summary>
        public void AddEdge(CyStaPort port, CyGraphEdge<CyStaNode, CyStaEdge> edge)
        {
            IList<CyGraphEdge<CyStaNode, CyStaEdge>> edges;
            if (Targets.TryGetValue(port, out edges))
            {
                edges.Add(edge);
                edge.Data.SignalName = Name;
            }
        }

        /// <summary>
        /// A null argument sorts before any signal. Otherwise the names are compared with
        /// string.CompareTo.
        /// </summary>
        public int CompareTo(CyStaSignal other)
        {
            if (other == null)
            {
                return 1;
            }
            return Name.CompareTo(other.Name);
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Emits one Graphviz edge per target from the source's qualified name, or an empty name
        /// when there is no source. The label is the signal name, or the hash code in hex if the
        /// name is null.
        /// </summary>
        internal void PrintDot(TextWriter writer, string prefix)
        {
            foreach (var target in Targets.Keys)
            {
                writer.WriteLine("{0}\"{1}\" -> \"{2}\" [label=\"{3}\"];", prefix,
                    CyStaGraph.EscapeForDot(Source == null ? string.Empty : Source.QualifiedName),
                    CyStaGraph.EscapeForDot(target.QualifiedName),
                    CyStaGraph.EscapeForDot(Name ?? String.Format("{0:X}", GetHashCode())));
            }
        }
    }

    /// <summary>
    /// Indexes signals by name and generates "_NET" names for unnamed ones.
    /// </summary>
    public class CyStaSigMgr: IEnumerable<CyStaSignal>
    {
        private const string GENERATED_NAME_FORMAT = "_NET{0}";
        private CySigMgr m_mappedSigMgr;

        private int m_generatedNameIndex;

        private IDictionary<string, CyStaSignal> m_signals;

        public CyStaSigMgr(CySigMgr mappedSigMgr)
        {
            m_mappedSigMgr = mappedSigMgr;
            m_signals = new Dictionary<string, CyStaSignal>();
        }

        public CyStaSigMgr(IEnumerable<CySignal> signals, CyStaCompMgr compMgr, CySigMgr mappedSigMgr)
            : this(mappedSigMgr)
        {
            foreach (var sig in signals)
            {
                // Keeps digital signals and analog clocks that have a driver or are constants.
                // Other analog nets and undriven nets get no STA signal.
                if ((!sig.IsAnalog || sig.IsAnalogClock) && (sig.Source != null || sig.IsConstant))
                {
                    Create(sig, compMgr);
                }
            }
        }

        public void Add(CyStaSignal signal)
        {
            m_signals.Add(signal.Name, signal);
        }

        public void Remove(string name)
        {
            if (!m_signals.Remove(name))
            {
                m_signals.Remove(name);
            }
        }

        /// <summary>
        /// A null or empty name is replaced with a generated one. A name already in the index makes
        /// Dictionary.Add throw.
        /// </summary>
        public CyStaSignal Create(string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                name = NextGeneratedName();
            }

            var signal = CyStaSignal.pvt_Create(name);
            m_signals.Add(signal.Name, signal);
            return signal;
        }

        public CyStaSignal Create(CySignal mappedSig, CyStaCompMgr compMgr)
        {
            var signal = CyStaSignal.pvt_Create(mappedSig, compMgr);
            m_signals.Add(signal.Name, signal);
            return signal;
        }

        public CyStaSignal GetSignal(String name)
        {
            CyStaSignal signal;
            m_signals.TryGetValue(name, out signal);
            return signal;
        }

        /// <summary>
        /// Counts up from the last index used, for example _NET0, _NET1 and so on. It skips any
        /// name that the mapped design signal manager can locate. The index only grows, so a name
        /// is never produced twice by one manager.
        /// </summary>
        private string NextGeneratedName()
        {
            string name;
            do
            {
                name = String.Format(GENERATED_NAME_FORMAT, m_generatedNameIndex++);
            } while (m_mappedSigMgr != null && m_mappedSigMgr.Locate(name) != null);

            return name;
        }


        public IEnumerator<CyStaSignal> GetEnumerator()
        {
            return m_signals.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }


    /// <summary>
    /// Base for passes that rewrite an STA design for a particular model. Subclasses override the
    /// per-def and per-component hooks and CreateInternalEdges; the defaults do nothing.
    /// </summary>
    public abstract class CyStaDesignTransform
    {
        protected CyStaModel Model { get; private set; }
        protected CyDWRMgr DWRMgr { get; private set; }
        protected CyStaDesign Design { get; private set; }
        protected CyStaDesignTransform(CyStaModel model, CyStaDesign design, CyDWRMgr dwrMgr)
        {
            Model = model;
            Design = design;
            DWRMgr = dwrMgr;
        }

        /// <summary>
        /// Fixed order: design attributes, removal of ignored comp defs, per-def transforms,
        /// per-comp transforms, then removal of ignored comps. The first error stops the pass and
        /// is returned.
        /// </summary>
        public virtual CyErr TransformComponents()
        {
            var err = CyErr.Ok;

            AddDesignAttributes();

            foreach (var name in Model.IgnoredCompDefs())
            {
                Design.CompDefMgr.RemoveCompDef(name);
            }

            // Iterates over a copy so that a TransformCompDef override can add or remove defs
            // without breaking the enumeration.
            var compDefs = new List<CyStaCompDef>(Design.CompDefMgr.CompDefs);
            foreach (CyStaCompDef def in compDefs)
            {
                err = TransformCompDef(def);
                if (err.IsNotOk)
                {
                    return err;
                }
            }

            // Retrieve list of comps.  Removing an input comp also removes
            // the corresponding pins and signal, so the transformation
            // must be done on a copy of the list.
            var comps = new List<CyStaComp>(Design.CompMgr);
            var removeComps = new List<CyStaComp>();
            // Ignored comps are only collected here and removed after the loop, so that
            // TransformComponent never meets a half-removed netlist.
            foreach (CyStaComp comp in comps)
            {
                if (!Model.IsIgnoredComp(comp.CompDefName))
                {
                    err = TransformComponent(comp);
                    if (err.IsNotOk)
                    {
                        return err;
                    }
                }
                else
                {
                    removeComps.Add(comp);
                }
            }

            foreach (var comp in removeComps)
            {
                err = RemoveComponent(comp);
                if (err.IsNotOk)
                {
                    return err;
                }
            }

            return err;
        }

        /// <summary>
        /// Adds one attribute per pin supply voltage, with dots removed from the pin name. For
        /// example, pin "P1.2" becomes "voltage_P12". Nothing is added when there is no system
        /// model.
        /// </summary>
        private void AddDesignAttributes()
        {
            var sysModel = DWRMgr.GetResourceModel<CySystemModel>(CyResourceTypes.SystemDWRResourceId);
            if (sysModel != null)
            {
                foreach(var kvp in sysModel.RetrievePinSupplyVoltages())
                {
                    var pinName = kvp.Key.Replace(".", "");
                    Design.Attributes.Add("voltage_"+pinName, CyVh2Gen.FormatReal(kvp.Value));
                }
            }       
        }

        protected virtual CyErr TransformCompDef(CyStaCompDef compDef)
        {
            return CyErr.Ok;
        }

        protected virtual CyErr TransformComponent(CyStaComp comp)
        {
            return CyErr.Ok;
        }

        public virtual CyErr CreateInternalEdges(CyStaGraph graph)
        {
            return CyErr.Ok;
        }

        /// <summary>
        /// The comp is taken out of its manager first, which drops its port mappings. Each port
        /// then leaves its signal. A signal this port drives is deleted completely, with all
        /// targets detached. A signal it only receives just loses this port as a target.
        /// </summary>
        protected CyErr RemoveComponent(CyStaComp comp)
        {
            Design.CompMgr.Remove(comp);

            foreach (var port in comp.Ports.Values)
            {
                var signal = port.Signal;

                if (signal != null)
                {
                    if (signal.Source == port)
                    {
                        signal.Source = null;

                        // The target keys are copied because RemoveTarget changes Targets while
                        // the loop runs.
                        var targets = new List<CyStaPort>(signal.Targets.Keys);
                        foreach (var target in targets)
                        {
                            signal.RemoveTarget(target);
                        }

                        Design.SigMgr.Remove(signal.Name);
                    }
                    else
                    {
                        signal.RemoveTarget(port);
                    }
                }
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// Null endpoints are ignored. A source with no signal gets a new one, named from its comp
        /// and port, and setting Source links it back to the port. The target is then added; a
        /// target that is already on that signal makes AddTarget throw.
        /// </summary>
        protected void Connect(CyStaPort source, CyStaPort target)
        {
            if (source == null || target == null)
            {
                return;
            }
            if (source.Signal == null)
            {
                string signalName = CyVh2Gen.AppendIdentifier(source.Comp.Name, "." + source.Name + "__sig");
                CyStaSignal signal = Design.SigMgr.Create(signalName);

                signal.Source = source;
            }
            source.Signal.AddTarget(target);
        }
    }
}
