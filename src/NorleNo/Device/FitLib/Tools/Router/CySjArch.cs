/*
 * Models a routing architecture in memory and writes it as XML. CySjArch registers block types by
 * name. Wires, switches, ports and instance terminals implement ICySjNetAcceptor and keep
 * themselves listed in their net's Terminals whenever their net changes, so Merge can reach every
 * connection. Generate orders block types so that each instanced type is written before the types
 * that instance it, and each object's WriteXml emits its own element, mostly omitting optional
 * attributes that are unset or zero. Validate reads a written file back against the version 2
 * schema under the install location.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Arch;
using NorleNo.Device.FitLib.Tools;
using System.Xml.Schema;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;


namespace NorleNo.Device.FitLib.Tools.Router
{
	#region SjArch
    
    /// <summary>
    /// Owns the block types and the top one, and starts writing. The element and attribute names
    /// declared here are shared by every WriteXml in the file.
    /// </summary>
    public class CySjArch
    {
        private const string SCHEMA_PATH_2 = @"dtd/cy_route_arch_2.xsd";
        private const string XMLNS_2 = @"http://www.routearch.example/xsd/cy_route_arch_2";
        /// <summary>
        /// Written as the version attribute of the root element.
        /// </summary>
        private const int CURRENT_VERSION = 2;

        // element and attribute names
        internal const string ELEM_ROUTEARCH = "routearch";
        internal const string ELEM_BLOCK = "block";
        internal const string ELEM_NETS = "nets";
        internal const string ELEM_NET = "net";
        internal const string ELEM_PORTS = "ports";
        internal const string ELEM_PORT = "port";
        internal const string ELEM_WIRES = "wires";
        internal const string ELEM_WIRE = "wire";
        internal const string ELEM_SWITCHES = "switches";
        internal const string ELEM_SWITCH = "switch";
        internal const string ELEM_INSTANCES = "instances";
        internal const string ELEM_INSTANCE = "inst";
        internal const string ELEM_TERM = "term";
        internal const string ELEM_PERMUTES = "permutes";
        internal const string ELEM_PERMUTE = "permute";
        internal const string ELEM_IN = "in";
        internal const string ELEM_OUT = "out";
        internal const string ELEM_CONN = "conn";

        internal const string ATTR_NAME = "name";
        internal const string ATTR_TOP = "top";
        internal const string ATTR_VERSION = "version";
        internal const string ATTR_BIDIR = "bidir";
        internal const string ATTR_BUFFERED = "buffered";
        internal const string ATTR_RESISTANCE = "resistance";
        internal const string ATTR_X1 = "x1";
        internal const string ATTR_Y1 = "y1";
        internal const string ATTR_X2 = "x2";
        internal const string ATTR_Y2 = "y2";
        internal const string ATTR_R_PER_LEN = "r_per_len";
        internal const string ATTR_C_PER_LEN = "c_per_len";
        internal const string ATTR_NET1 = "net1";
        internal const string ATTR_NET2 = "net2";
        internal const string ATTR_LOCX = "locX";
        internal const string ATTR_LOCY = "locY";
        internal const string ATTR_FLIP = "flip";
        internal const string ATTR_MIRROR = "mirror";
        internal const string ATTR_DELAY = "delay";
        internal const string ATTR_DIR = "dir";
        internal const string ATTR_NET = "net";
        internal const string ATTR_WIRE = "wire";
        internal const string ATTR_WIRELOC = "wireloc";
        internal const string ATTR_CAPACITANCE = "capacitance";
        internal const string ATTR_WIDTH = "width";
        internal const string ATTR_HEIGHT = "height";
        internal const string ATTR_BLOCK = "block";
        internal const string ATTR_ORIGIN = "origin";
        internal const string ATTR_ROW = "row";
        internal const string ATTR_COL = "col";
        internal const string ATTR_COMPID = "compId";
        internal const string ATTR_PORTID = "portId";
        internal const string ATTR_PINID = "pinId";
        internal const string ATTR_CAPACITY = "capacity";

        public CySjBlockType Top { get; set; }
        public string ArchName { get; set; }

        /// <summary>
        /// Block types are stored by name in a sorted dictionary, so iteration, and therefore node
        /// creation order in the dependency graph, follows key order.
        /// </summary>
        private IDictionary<string, CySjBlockType> m_blockTypes;

        #region Constructors
        public CySjArch (string archName)
        {
            ArchName = archName;
            m_blockTypes = new SortedDictionary<string, CySjBlockType> ();
        }
        #endregion

        /// <summary>
        /// Produces the lowercase XML Schema boolean forms; bool.ToString would give "True" or
        /// "False".
        /// </summary>
        internal static string ToXmlValue(bool value)
        {
            return (value ? "true" : "false");
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for an unknown name; BlockTypeExists or
        /// TryGetBlockType avoid that when the name may be missing.
        /// </summary>
        public CySjBlockType GetBlockType (string name)
        {
            return m_blockTypes [name];
        }

        public bool BlockTypeExists (string name)
        {
            return m_blockTypes.ContainsKey (name);
        }

        public bool TryGetBlockType (string name, out CySjBlockType blockType)
        {
            return m_blockTypes.TryGetValue (name, out blockType);
        }

        /// <summary>
        /// Add throws ArgumentException when the name is already registered, so each name maps to
        /// exactly one block type.
        /// </summary>
        public CySjBlockType CreateBlockType (string name)
        {
            CySjBlockType newBlockType = new CySjBlockType(name);
            m_blockTypes.Add(name, newBlockType);
            return newBlockType;
        }

        /// <summary>
        /// Writes UTF-8 without a byte order mark, indented with tabs. Only IOException becomes a
        /// returned CyErr; any other exception propagates. The using block closes the writer on
        /// every path.
        /// </summary>
        public CyErr Generate (string filename)
        {
            CyErr err = CyErr.Ok;
            try {
                XmlWriterSettings settings = new XmlWriterSettings {
                    Encoding = new UTF8Encoding(false),
                    Indent = true, IndentChars = "\t"
                };

                // need to have access to Dispose method
                using (XmlWriter writer = XmlWriter.Create(filename, settings)) {
                    writer.WriteStartDocument ();
                    GenerateRouteArch (writer);
                    writer.WriteEndDocument ();
                }
            } catch (IOException ex) {
                err = new CyErr (ex, "Error writing architecture XML file \"{0}\"", filename);
            }

            return (err);
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private static CyErr Validate (string filename)
        {
            CyErr err = CyErr.Ok;

            CyApp app = CyApp.GetCurrentApp();
            string schemaPath = Path.Combine(app.InstallLocation, SCHEMA_PATH_2);
            try {
                // need to have access to Dispose method
                using (XmlReader schema = XmlReader.Create (schemaPath)) {
                    
                    XmlReaderSettings settings = new XmlReaderSettings ();
                    settings.ValidationType = ValidationType.Schema;
                    settings.Schemas.Add (XMLNS_2, schema);
                    settings.ValidationEventHandler += 
                        delegate (object sender, ValidationEventArgs args) {
                        app.MessageManager.WriteLine (
                            "Validation error in \"{0}\": {1}", filename, args.Message);
                        if (err.IsOk) {
                            err = new CyErr (args.Message);
                        }
                    };

                    using (Stream inputFile = new FileStream(filename, FileMode.Open, 
                            FileAccess.Read, FileShare.Read)) {
                        // need to have access to Dispose method
                        using (XmlReader reader = XmlReader.Create (inputFile, settings)) {
                            // Reading to the end is what triggers validation; the content itself
                            // is not used.
                            while (reader.Read ()) {
                            }
                        }
                    }
                }
            } catch (IOException ex) {
                err = new CyErr (ex, "Failed to validate \"{0}\" with schema \"{1}\"",
                    filename, schemaPath);
            } catch (XmlException ex) {
                err = new CyErr (ex, "Failed to validate \"{0}\" with schema \"{1}\"",
                    filename, schemaPath);
            } catch (XmlSchemaException ex) {
                err = new CyErr (ex, "Failed to validate \"{0}\" with schema \"{1}\"",
                    filename, schemaPath);
            }

            return (err);
        }

        /// <summary>
        /// Writes the root element with name, version and top type, then every registered block
        /// type in dependency order. Top must be set, because its Name is read without a check.
        /// </summary>
        private void GenerateRouteArch (XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement (ELEM_ROUTEARCH, XMLNS_2);
            xmlWriter.WriteAttributeString (ATTR_NAME, ArchName);
            xmlWriter.WriteAttributeString (ATTR_VERSION, CURRENT_VERSION.ToString ());
            xmlWriter.WriteAttributeString (ATTR_TOP, Top.Name);

            // topologically sort the blocks so that dependencies come first
            CyGraph<CySjBlockType,int> blockDepGraph = new CyGraph<CySjBlockType, int> (true);
            foreach (CySjBlockType block in m_blockTypes.Values) {
                // The node id is kept on the block type so the edge loop can find a type's node
                // from an instance's Block.
                block.IntrusiveGraphNodeId = blockDepGraph.AddNode (block).Id;
            }
            foreach (CySjBlockType block in m_blockTypes.Values) {
                // This set is created for each instancing block, so a block with three instances
                // of one type adds a single edge, not three.
                HashSet<string> blockInstNames = new HashSet<string>();
                foreach (CySjInst inst in block.Insts.Values) {
                    // don't create graph edges for multiple instances of same block
                    if (!blockInstNames.Contains(inst.Block.Name)) {
                        // graph edge is from instanced block to instancing block, to
                        // as to preserve graph sources
                        blockDepGraph.AddEdge (blockDepGraph.Nodes [
                                inst.Block.IntrusiveGraphNodeId],
                            blockDepGraph.Nodes [block.IntrusiveGraphNodeId]);

                        blockInstNames.Add(inst.Block.Name);
                    }
                }
            }

            // Sources come first. Since edges run from instanced to instancing type, a type that
            // instances nothing precedes every type using it. Example: if T instances A and A
            // instances B, the output order is B, A, T.
            CyGraphTopologicalSort<CySjBlockType,int> topSort = 
                new CyGraphTopologicalSort<CySjBlockType, int> (blockDepGraph);
            IEnumerable<CyGraphNode<CySjBlockType,int>> nodesSorted = topSort.TopologicalSort ();

            // generate all block types, using structured dependency graph
            foreach (CyGraphNode<CySjBlockType,int> node in nodesSorted) {
                node.Data.WriteXml (xmlWriter);
            }
            
            xmlWriter.WriteEndElement ();   // routearch
        }

    }

    // corresponds to Router wire net
    public class CySjNet
    {
        public string Name { get; private set; }
        /// <summary>
        /// This lists every acceptor currently on this net. The acceptors maintain the list
        /// themselves, in net setters, AddNet, RemoveNet and ReplaceNet. It is a linked list, so
        /// one wire can appear more than once.
        /// </summary>
        public ICollection<ICySjNetAcceptor> Terminals { get; private set; }

        #region Constructors
        public CySjNet (string name)
        {
            Name = name;
            Terminals = new LinkedList<ICySjNetAcceptor> ();
        }
        #endregion       

        /// <summary>
        /// Moves every terminal of other onto this net through ReplaceNet and leaves other with no
        /// terminals. Merging a net with itself does nothing.
        /// </summary>
        public void Merge (CySjNet other)
        {
            if (other != this) {
                // create a copy to iterate through since we're going to be modifying
                // the Terminals collection as we iterate 
                List<ICySjNetAcceptor> copy = new List<ICySjNetAcceptor> (other.Terminals);
                foreach (ICySjNetAcceptor terminal in copy) {
                    terminal.ReplaceNet (other, this);
                }

                // Ensures other ends empty whatever each ReplaceNet did to its list.
                other.Terminals.Clear ();
            }
        }

        public void WriteXml (XmlWriter writer)
        {
            writer.WriteStartElement (CySjArch.ELEM_NET);
            writer.WriteAttributeString (CySjArch.ATTR_NAME, Name);
            writer.WriteEndElement ();
        }

        public override string ToString ()
        {
            return Name;
        }
    }
    
    public class CySjWire : ICySjNetAcceptor
    {
        /// <summary>
        /// Connections stored as pairs of a coordinate along the wire and a net; one net may appear
        /// at several coordinates.
        /// </summary>
        private List<KeyValuePair<int,CySjNet>> m_nets;
        public string Name { get; private set; }
        public int X1 { get; set; }
        public int Y1 { get; set; }
        public int X2 { get; set; }
        public int Y2 { get; set; }
        public double RperLen { get; set; }
        public double CperLen { get; set; }
        public double Delay { get; set; }

        public CySjWire (string name, int x1, int y1, int x2, int y2)
        {
            Name = name;
            m_nets = new List<KeyValuePair<int,CySjNet>> ();
            X1 = x1;
            X2 = x2;
            Y1 = y1;
            Y2 = y2;
        }

        /// <summary>
        /// Every call adds this wire to net.Terminals again, so a net attached at two coordinates
        /// lists the wire twice.
        /// </summary>
        public void AddNet (int coordinate, CySjNet net)
        {
            m_nets.Add (new KeyValuePair<int, CySjNet>(coordinate, net));
            net.Terminals.Add(this);
        }

        public void RemoveNet (CySjNet net)
        {
            m_nets.RemoveAll (p => p.Value == net);
            // LinkedList.Remove drops only the first match, so it repeats until no copy of this
            // wire is left.
            while (net.Terminals.Remove(this)) {
            }
        }

        /// <summary>
        /// Zero RperLen, CperLen and Delay are left out. Nonzero doubles use the invariant culture,
        /// so 0.5 is written as "0.5" in every locale.
        /// </summary>
        public void WriteXml (XmlWriter writer)
        {
            writer.WriteStartElement (CySjArch.ELEM_WIRE);
            writer.WriteAttributeString (CySjArch.ATTR_NAME, Name);
            writer.WriteAttributeString (CySjArch.ATTR_X1, X1.ToString ());
            writer.WriteAttributeString (CySjArch.ATTR_Y1, Y1.ToString ());
            writer.WriteAttributeString (CySjArch.ATTR_X2, X2.ToString ());
            writer.WriteAttributeString (CySjArch.ATTR_Y2, Y2.ToString ());
            if (RperLen != 0.0) {
                writer.WriteAttributeString (CySjArch.ATTR_R_PER_LEN, RperLen.ToString (CultureInfo.InvariantCulture));
            }
            if (CperLen != 0.0) {
                writer.WriteAttributeString (CySjArch.ATTR_C_PER_LEN, CperLen.ToString (CultureInfo.InvariantCulture));
            }
            if (Delay != 0.0) {
                writer.WriteAttributeString (CySjArch.ATTR_DELAY, Delay.ToString (CultureInfo.InvariantCulture));
            }

            foreach (KeyValuePair<int,CySjNet> conn in m_nets) {
                writer.WriteStartElement(CySjArch.ELEM_CONN);
                writer.WriteAttributeString(CySjArch.ATTR_NET, conn.Value.Name);
                string position = conn.Key.ToString();
                // A wire with equal X ends is treated as vertical, so the stored coordinate
                // becomes locY; otherwise it becomes locX and Y1 is used. Example: wire
                // (3,0)-(3,10) with a net at 4 writes locX=3 locY=4; wire (0,2)-(8,2) with a net
                // at 5 writes locX=5 locY=2.
                if (X1 == X2) {
                    writer.WriteAttributeString(CySjArch.ATTR_LOCX, X1.ToString());
                    writer.WriteAttributeString(CySjArch.ATTR_LOCY, position);
                } else {
                    writer.WriteAttributeString(CySjArch.ATTR_LOCX, position);
                    writer.WriteAttributeString(CySjArch.ATTR_LOCY, Y1.ToString());
                }
                writer.WriteEndElement();
            }

            writer.WriteEndElement ();
        }

        public override string ToString ()
        {
            return string.Format ("{0} ({1},{2}) to ({3},{4})",
                Name, X1, Y1, X2, Y2);
        }

        #region ICySjNetAcceptor Members

        public IEnumerable<CySjNet> GetNets ()
        {
            foreach (var pair in m_nets) {
                yield return pair.Value;
            }
        }

        /// <summary>
        /// Repoints every connection on origNet to newNet and keeps its coordinate. Then it removes
        /// all copies from origNet's list and adds the wire to newNet's list once, however many
        /// connections moved. Equal nets do nothing.
        /// </summary>
        public void ReplaceNet (CySjNet origNet, CySjNet newNet)
        {
            if (origNet != newNet) {
                for (int i = 0; i < m_nets.Count; i++) {
                    var origPair = m_nets[i];
                    if (origPair.Value == origNet) {
                        m_nets[i] = new KeyValuePair<int,CySjNet> (m_nets[i].Key, newNet);
                    }
                }
                while (origNet.Terminals.Remove(this)) {
                }
                newNet.Terminals.Add (this);
            }
        }

        #endregion
    }
    
    public class CySjSwitch : ICySjNetAcceptor
    {
        /// <summary>
        /// Net1 and Net2 may be the same net; the setters keep the switch listed only once in that
        /// net's Terminals.
        /// </summary>
        private CySjNet m_net1;
        private CySjNet m_net2;
        
        public string Name { get; private set; }
        public CySjNet Net1 {
            get {
                return m_net1;
            }
            set {
                if (value != m_net1) {
                    // since we're changing the net list, remove self from old net's list of
                    // terminals if it is (must be) not pointed at by net2
                    if (m_net1 != null && m_net1 != m_net2) {
                        m_net1.Terminals.Remove (this);
                    }

                    // Example: with Net1 = Net2 = A, setting Net1 to B leaves the switch in A's
                    // list, since Net2 still uses A, and adds it to B's list.
                    m_net1 = value;

                    // add net to new terminal
                    if (m_net1 != null && m_net1 != m_net2) {
                        m_net1.Terminals.Add (this);
                    }
                }
            }
        }
        public CySjNet Net2 {
            get {
                return m_net2;
            }
            set {
                if (value != m_net2) {
                    // since we're changing the net list, remove self from old net's list of
                    // terminals if it is (must be) not pointed at by net1
                    if (m_net2 != null && m_net2 != m_net1) {
                        m_net2.Terminals.Remove (this);
                    }

                    m_net2 = value;

                    // add net to new terminal
                    if (m_net2 != null && m_net2 != m_net1) {
                        m_net2.Terminals.Add (this);
                    }
                }
            }
        }
        public int? X { get; set; }
        public int? Y { get; set; }
        /// <summary>
        /// Null means the switch has no value of its own; WriteXml then writes nothing for that
        /// property.
        /// </summary>
        public bool? Buffered { get; set; }
        public double? Capacitance { get; set; }
        public double? Resistance { get; set; }
        public double? Delay { get; set; }

        #region Constructors
        public CySjSwitch (string name, CySjNet net1, CySjNet net2)
        {
            Name = name;
            // Net1 is set while m_net2 is still null, so a non-null net1 is registered; Net2 then
            // registers only if it differs from Net1.
            Net1 = net1;
            Net2 = net2;
        }
        #endregion

        /// <summary>
        /// An unset net is written as an empty string. The location is written only when both X and
        /// Y are set. The buffered, capacitance, resistance and delay attributes appear only when
        /// set and different from the owner's defaults. Example: if the owner's Buffered is true, a
        /// switch with false writes buffered="false", while one with true or null writes nothing.
        /// </summary>
        public void WriteXml (XmlWriter writer, CySjSwitches owner)
        {
            writer.WriteStartElement (CySjArch.ELEM_SWITCH);

            writer.WriteAttributeString (CySjArch.ATTR_NAME, Name);
            writer.WriteAttributeString (CySjArch.ATTR_NET1, Net1 != null ? Net1.Name : string.Empty);
            writer.WriteAttributeString (CySjArch.ATTR_NET2, Net2 != null ? Net2.Name : string.Empty);
            if (X != null && Y != null) {
                writer.WriteAttributeString (CySjArch.ATTR_LOCX, X.ToString ());
                writer.WriteAttributeString (CySjArch.ATTR_LOCY, Y.ToString ());
            }

            if (Buffered != null && Buffered.Value != owner.Buffered) {
                writer.WriteAttributeString (CySjArch.ATTR_BUFFERED, CySjArch.ToXmlValue (Buffered.Value));
            }
            if (Capacitance != null && Capacitance.Value != owner.Capacitance) {
                writer.WriteAttributeString (CySjArch.ATTR_CAPACITANCE, Capacitance.Value.ToString (CultureInfo.InvariantCulture));
            }
            if (Resistance != null && Resistance.Value != owner.Resistance) {
                writer.WriteAttributeString (CySjArch.ATTR_RESISTANCE, Resistance.Value.ToString (CultureInfo.InvariantCulture));
            }
            if (Delay != null && Delay.Value != owner.Delay) {
                writer.WriteAttributeString (CySjArch.ATTR_DELAY, Delay.Value.ToString (CultureInfo.InvariantCulture));
            }

            writer.WriteEndElement ();
        }

        public override string ToString ()
        {
            // Prints "inherit" when Buffered is null.
            return string.Format ("{0} net1={1} net2={2} buf={3}",
                Name, Net1, Net2, Buffered != null ? Buffered.Value.ToString () : "inherit");
        }

        #region ICySjNetAcceptor Members

        public IEnumerable<CySjNet> GetNets ()
        {
            // Always two entries, which may be null or the same net twice.
            return new CySjNet[] { Net1, Net2 };
        }

        /// <summary>
        /// Both ends are checked, so a switch with both ends on origNet moves both; the setters
        /// update the Terminals lists.
        /// </summary>
        public void ReplaceNet (CySjNet origNet, CySjNet newNet)
        {
            if (Net1 == origNet) {
                Net1 = newNet;
            }
            if (Net2 == origNet) {
                Net2 = newNet;
            }
        }

        #endregion
    }
    
    public class CySjSwitches
    {
        // array
        public IDictionary<string, CySjSwitch> Switches { get; private set; }

        // defaults
        public bool Buffered { get; set; }
        /// <summary>
        /// These are group defaults that each switch's own values are compared with when written.
        /// Buffered starts true and the numbers start at zero.
        /// </summary>
        public double Capacitance { get; set; }
        public double Resistance { get; set; }
        public double Delay { get; set; }

        #region Constructors
        public CySjSwitches ()
        {
            Switches = new SortedDictionary<string, CySjSwitch> ();
            Buffered = true;
        }
        #endregion

        /// <summary>
        /// Throws ArgumentException on a duplicate switch name.
        /// </summary>
        public void Add (CySjSwitch sw)
        {
            Switches.Add (sw.Name, sw);
        }

        /// <summary>
        /// Buffered is always written, while numeric defaults are written only when nonzero.
        /// Switches follow in the sorted dictionary's key order, each given this group to compare
        /// its overrides with.
        /// </summary>
        public void WriteXml (XmlWriter writer)
        {
            writer.WriteStartElement (CySjArch.ELEM_SWITCHES);
            writer.WriteAttributeString (CySjArch.ATTR_BUFFERED, CySjArch.ToXmlValue (Buffered));
            if (Capacitance != 0.0) {
                writer.WriteAttributeString (CySjArch.ATTR_CAPACITANCE, Capacitance.ToString (CultureInfo.InvariantCulture));
            }
            if (Resistance != 0.0) {
                writer.WriteAttributeString (CySjArch.ATTR_RESISTANCE, Resistance.ToString (CultureInfo.InvariantCulture));
            }
            if (Delay != 0.0) {
                writer.WriteAttributeString (CySjArch.ATTR_DELAY, Delay.ToString (CultureInfo.InvariantCulture));
            }

            foreach (CySjSwitch sw in Switches.Values) {
                sw.WriteXml (writer, this);
            }

            writer.WriteEndElement ();
        }
    }

    public class CySjPort : ICySjNetAcceptor
    {
        private CySjNet m_net;
        public string Name { get; private set; }
        public int? X { get; set; }
        public int? Y { get; set; }
        public CyDirection Direction { get; set; }
        /// <summary>
        /// Changing Net moves the port from the old net's Terminals to the new one's. Null on
        /// either side skips that step, and assigning the current net does nothing.
        /// </summary>
        public CySjNet Net { 
            get {
                return m_net;
            }
            set {
                if (value != m_net) {
                    if (m_net != null) {
                        m_net.Terminals.Remove (this);
                    }

                    m_net = value;

                    // add net to new terminal
                    if (m_net != null) {
                        m_net.Terminals.Add (this);
                    }
                }
            }
        }
        public double Capacitance { get; set; }
        /// <summary>
        /// Starts at -1; not written to XML.
        /// </summary>
        public int JackIdx { get; set; }

        #region Constructors
        public CySjPort (string name, CyDirection dir)
        {
            Name = name;
            Direction = dir;
            JackIdx = -1;
        }
        #endregion

        public void WriteXml (XmlWriter writer)
        {
            writer.WriteStartElement (CySjArch.ELEM_PORT);
            writer.WriteAttributeString (CySjArch.ATTR_NAME, Name);
            if (X != null && Y != null) {
                writer.WriteAttributeString (CySjArch.ATTR_LOCX, X.ToString ());
                writer.WriteAttributeString (CySjArch.ATTR_LOCY, Y.ToString ());
            }
            writer.WriteAttributeString (CySjArch.ATTR_DIR, DirectionName (Direction));
            if (Net != null) {
                // omit net name as attribute for subcircuit instance
                writer.WriteAttributeString (CySjArch.ATTR_NET, Net.Name);
            }
            if (Capacitance != 0.0) {
                writer.WriteAttributeString (CySjArch.ATTR_CAPACITANCE, Capacitance.ToString (CultureInfo.InvariantCulture));
            }
                
            writer.WriteEndElement ();
        }

        /// <summary>
        /// Gives lowercase names for the three known directions; any other value falls back to the
        /// enum's own name.
        /// </summary>
        private static string DirectionName (CyDirection dir)
        {
            switch (dir) {
                case CyDirection.IN:
                    return "in";
                case CyDirection.OUT:
                    return "out";
                case CyDirection.INOUT:
                    return "inout";
                default:
                    return dir.ToString ();
            }
        }


        public override string ToString ()
        {
            return string.Format ("{0} : {1} std_ulogic", Name, DirectionName (Direction));
        }

        #region ICySjNetAcceptor Members

        public IEnumerable<CySjNet> GetNets ()
        {
            return new CySjNet[] { Net };
        }

        public void ReplaceNet (CySjNet origNet, CySjNet newNet)
        {
            if (Net == origNet) {
                Net = newNet;
            }
        }

        #endregion
    }

    public class CySjTerm : ICySjNetAcceptor
    {
        private CySjNet m_net;
        public CySjPort Port { get; private set; }
        /// <summary>
        /// Registration works the same way as in CySjPort.Net.
        /// </summary>
        public CySjNet Net { 
            get {
                return m_net;
            }
            set {
                if (value != m_net) {
                    if (m_net != null) {
                        m_net.Terminals.Remove (this);
                    }

                    m_net = value;

                    // add net to new terminal
                    if (m_net != null) {
                        m_net.Terminals.Add (this);
                    }
                }
            }
        }
        public CySjInst Inst { get; private set; }

        #region Constructors
        /// <summary>
        /// Assigning through Net registers the term with net; a null net leaves it unregistered.
        /// </summary>
        public CySjTerm (CySjPort port, CySjNet net, CySjInst inst)
        {
            Port = port;
            Net = net;
            Inst = inst;
        }
        #endregion

        /// <summary>
        /// Net.Name is read without a null check, so the term must have a net when written, whereas
        /// ToString prints an empty name instead.
        /// </summary>
        public void WriteXml (XmlWriter writer)
        {
            writer.WriteStartElement (CySjArch.ELEM_TERM);
            writer.WriteAttributeString (CySjArch.ATTR_NAME, Port.Name);
            writer.WriteAttributeString (CySjArch.ATTR_NET, Net.Name);
            writer.WriteEndElement ();
        }

       
        public override string ToString ()
        {
            return string.Format ("{0}={1}",
                Port.Name, Net != null ? Net.Name : string.Empty);
        }

        #region ICySjNetAcceptor Members

        public IEnumerable<CySjNet> GetNets ()
        {
            return new CySjNet[] { Net };
        }

        public void ReplaceNet (CySjNet origNet, CySjNet newNet)
        {
            if (Net == origNet) {
                Net = newNet;
            }
        }

        #endregion
    }
    
    public class CySjInst
    {
        public string Name { get; private set; }
        /// <summary>
        /// CySjArch follows this to the instanced type's graph node when ordering block types.
        /// </summary>
        public CySjBlockType Block { get; set; }
        public int? X { get; set; }
        public int? Y { get; set; }
        public bool Flip { get; set; }
        public bool Mirror { get; set; }
        public int? CompRow { get; set; }
        public int? CompCol { get; set; }
        public int? CompIdx { get; set; }
        /// <summary>
        /// Terms are keyed by port name, so an instance holds at most one term per port and writes
        /// them in key order.
        /// </summary>
        public IDictionary<string,CySjTerm> Terminals { get; private set; }

        #region Constructors
        public CySjInst (string name, CySjBlockType block)
        {
            Name = name;
            Block = block;
            Terminals = new SortedDictionary<string, CySjTerm> ();
        }
        #endregion

        public void AddTerm (CySjTerm term)
        {
            Terminals.Add (term.Port.Name, term);
        }

        /// <summary>
        /// Builds a term bound to this instance and registers it; a second term for the same port
        /// name throws, as with AddTerm.
        /// </summary>
        public CySjTerm CreateTerm (CySjPort port, CySjNet net)
        {
            CySjTerm term = new CySjTerm (port, net, this);
            AddTerm (term);
            return (term);
        }

        /// <summary>
        /// Returns null when no term exists for that port name.
        /// </summary>
        public CySjTerm GetTerm (string name)
        {
            CySjTerm term;
            Terminals.TryGetValue (name, out term);
            return term;
        }

        /// <summary>
        /// Location is written only when both X and Y are set, flip and mirror only when true, and
        /// row, col and compId each only when set.
        /// </summary>
        public void WriteXml (XmlWriter writer)
        {
            writer.WriteStartElement (CySjArch.ELEM_INSTANCE);
            writer.WriteAttributeString (CySjArch.ATTR_NAME, Name);
            writer.WriteAttributeString (CySjArch.ATTR_BLOCK, Block.Name);
            if (X != null && Y != null) {
                writer.WriteAttributeString (CySjArch.ATTR_LOCX, X.ToString ());
                writer.WriteAttributeString (CySjArch.ATTR_LOCY, Y.ToString ());
            }
            if (Flip) {
                writer.WriteAttributeString(CySjArch.ATTR_FLIP, "true");
            }
            if (Mirror) {
                writer.WriteAttributeString(CySjArch.ATTR_MIRROR, "true");
            }
            if (CompRow != null) {
                writer.WriteAttributeString (CySjArch.ATTR_ROW, CompRow.Value.ToString ());
            }
            if (CompCol != null) {
                writer.WriteAttributeString (CySjArch.ATTR_COL, CompCol.Value.ToString ());
            }
            if (CompIdx != null) {
                writer.WriteAttributeString (CySjArch.ATTR_COMPID, CompIdx.Value.ToString ());
            }

            foreach (CySjTerm term in Terminals.Values) {
                term.WriteXml (writer);
            }

            writer.WriteEndElement ();
        }

        public override string ToString ()
        {
            return string.Format ("{0}:{1} row={2} col={3} compid={4} x={5} y={6} flip={7} mirror={8}",
                Name, Block.Name, CompRow, CompCol, CompIdx, X, Y, Flip, Mirror);
        }
    }
    #endregion

}
