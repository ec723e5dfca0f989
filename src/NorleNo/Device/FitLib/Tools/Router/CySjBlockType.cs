/*
 * Holds one block type of a routing architecture and writes it to XML. Nets, ports, wires,
 * instances and permutes live in named, sorted collections, and switches live in a separate switch
 * collection. Each Create method builds an element, registers it through the matching Add method
 * and returns it. Ports can also be indexed by jack number and grouped by side, but those lists
 * and the graph node id stay in memory and WriteXml does not write them. The dictionary-backed Add
 * methods throw on a repeated key, so a name can be used only once within each collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Arch;

namespace NorleNo.Device.FitLib.Tools.Router
{
    public class CySjBlockType
    {
        public String Name { get; private set; }
        public Int32 Width { get; set; }
        public Int32 Height { get; set; }
        /// <summary>
        /// These dictionaries are sorted by element name, and WriteXml emits children in this key
        /// order.
        /// </summary>
        public IDictionary<String, CySjNet> Nets { get; private set; }
        public IDictionary<String, CySjPort> Ports { get; private set; }
        public IDictionary<String, CySjWire> Wires { get; private set; }
        public IDictionary<String, CySjInst> Insts { get; private set; }
        public CySjSwitches Switches { get; private set; }
        public IDictionary<String, CySjPermute> Permutes { get; private set; }
        /// <summary>
        /// AddPortToSide fills these side lists, and every port in them is also held in Ports.
        /// </summary>
        public IList<CySjPort> Left { get; private set; }
        public IList<CySjPort> Right { get; private set; }
        public IList<CySjPort> Top { get; private set; }
        public IList<CySjPort> Bottom { get; private set; }
        /// <summary>
        /// Position i holds the port whose JackIdx is i, or null where no port has claimed that
        /// index.
        /// </summary>
        public IList<CySjPort> PortsByJack { get; private set; }
        
        public Int32 IntrusiveGraphNodeId { get; set; }
        
        public CySjBlockType(String name)
        {
            Name = name;
            Nets = new System.Collections.Generic.SortedDictionary<String, CySjNet>();
            Ports = new System.Collections.Generic.SortedDictionary<String, CySjPort>();
            Wires = new System.Collections.Generic.SortedDictionary<String, CySjWire>();
            Insts = new System.Collections.Generic.SortedDictionary<String, CySjInst>();
            Switches = new CySjSwitches();
            Permutes = new System.Collections.Generic.SortedDictionary<String, CySjPermute>();
            Left = new System.Collections.Generic.List<CySjPort>();
            Right = new System.Collections.Generic.List<CySjPort>();
            Top = new System.Collections.Generic.List<CySjPort>();
            Bottom = new System.Collections.Generic.List<CySjPort>();
            PortsByJack = new System.Collections.Generic.List<CySjPort>();
        }
        
        public override String ToString()
        {
            return Name;
        }


        public void AddNet(CySjNet net)
        {
            // A net name already present makes Add throw, so each net name can be registered only
            // once.
            Nets.Add(net.Name, net);
        }
        public void AddPort(CySjPort port)
        {
            Ports.Add(port.Name, port);
            // A negative JackIdx means the port has no jack. Otherwise the list is padded with
            // nulls up to the index: with an empty list and JackIdx 3, four nulls are added and
            // slot 3 is then set. A later port with the same JackIdx overwrites the slot, while
            // the earlier port stays in Ports.
            if (port.JackIdx >= 0)
            {
                while (port.JackIdx >= PortsByJack.Count)
                    PortsByJack.Add(null);
                PortsByJack[port.JackIdx] = port;
            }
        }
        public void AddWire(CySjWire wire)
        {
            Wires.Add(wire.Name, wire);
        }
        public void AddInst(CySjInst inst)
        {
            Insts.Add(inst.Name, inst);
        }
        public void AddSwitch(CySjSwitch sw)
        {
            Switches.Add(sw);
        }
        public void AddPermute(CySjPermute permute)
        {
            Permutes.Add(permute.Name, permute);
        }


        public CySjNet CreateNet(String name)
        {
            CySjNet net = new CySjNet(name);
            AddNet(net);
            return net;
        }
        /// <summary>
        /// Side codes are 0 left, 1 top, 2 right and 3 bottom. Any other code, or a null port,
        /// leaves every side list unchanged.
        /// </summary>
        private void AddPortToSide(CySjPort port, byte side)
        {
            IList<CySjPort> l = null;
            switch (side)
            {
                case 1: l = Top; break;
                case 3: l = Bottom; break;
                case 0: l = Left; break;
                case 2: l = Right; break;
            }
            if (l != null && port != null)
                l.Add(port);
        }

        /// <summary>
        /// Jack index -1 registers the port without a PortsByJack entry.
        /// </summary>
        public CySjPort CreatePort(String name, CyDirection dir)
        {
            return CreatePort(name, dir, -1);
        }
        public CySjPort CreatePortOnSide(String name, CyDirection dir, byte side)
        {
            // The suffix uses the same side codes as AddPortToSide, so name "a" with side 2
            // becomes "a_right" and goes into Right. An unknown side adds no suffix and puts the
            // port in no side list.
            String suffix = "";
            switch (side)
            {
                case 1: suffix = "_top"; break;
                case 3: suffix = "_bottom"; break;
                case 0: suffix = "_left"; break;
                case 2: suffix = "_right"; break;
            }

            CySjPort p = CreatePort(name + suffix, dir, -1);
            AddPortToSide(p, side);

            return p;
        }
        public CySjPort CreatePort(String name, CyDirection dir, Int32 jackIdx)
        {
            CySjPort port = new CySjPort(name, dir);
            port.JackIdx = jackIdx;
            AddPort(port);
            return port;
        }
        /// <summary>
        /// Unlike CreatePortOnSide, this keeps the name unchanged. The argument type picks the
        /// overload: a byte argument picks this side overload, while an int literal or Int32
        /// variable picks the jack-index overload.
        /// </summary>
        public CySjPort CreatePort(String name, CyDirection dir, byte side)
        {
            CySjPort port = CreatePort(name, dir);
            AddPortToSide(port, side);
            return port;
        }
        public CySjWire CreateWire(String name, Int32 x1, Int32 y1, Int32 x2, Int32 y2)
        {
            CySjWire wire = new CySjWire(name, x1, y1, x2, y2);
            AddWire(wire);
            return wire;
        }
        public CySjInst CreateInst(String name, CySjBlockType block)
        {
            CySjInst inst = new CySjInst(name, block);
            AddInst(inst);
            return inst;
        }
        public CySjSwitch CreateSwitch(String name, CySjNet net1, CySjNet net2)
        {
            CySjSwitch sw = new CySjSwitch(name, net1, net2);
            AddSwitch(sw);
            return sw;
        }
        public CySjSwitch CreateSwitch(String name, CySjNet net1, CySjNet net2, Boolean buffered)
        {
            // Buffered is set after the switch is registered, on the same object.
            CySjSwitch sw = CreateSwitch(name, net1, net2);
            sw.Buffered = buffered;
            return sw;
        }
        /// <summary>
        /// Models one two-way switch as two directed switches, name_f from net1 to net2 and name_b
        /// from net2 to net1, both with the same position and delay. The pair is returned forward
        /// first.
        /// </summary>
        public CyPair<CySjSwitch, CySjSwitch> CreateBidirSwitch(String name, CySjNet net1, CySjNet net2, Boolean buffered, Int32 x, Int32 y, Double delay)
        {
            CySjSwitch swForward = new CySjSwitch(name + "_f", net1, net2);
            swForward.X = x;
            swForward.Y = y;
            swForward.Delay = delay;
            AddSwitch(swForward);
            CySjSwitch swBackward = new CySjSwitch(name + "_b", net2, net1);
            swBackward.X = x;
            swBackward.Y = y;
            swBackward.Delay = delay;
            AddSwitch(swBackward);

            // Buffered is written on the two switches only when it differs from the
            // collection-level value; otherwise they keep what their constructor gave them.
            if (buffered != Switches.Buffered)
            {
                swForward.Buffered = buffered;
                swBackward.Buffered = buffered;
            }
            return new CyPair<CySjSwitch, CySjSwitch>(swForward, swBackward);
        }
        public CySjPermute CreatePermute(String name, Int32 capacity)
        {
            // The permute keeps this block as its Owner.
            CySjPermute permute = new CySjPermute(name, capacity, this);
            AddPermute(permute);
            return permute;
        }


        public CySjPort CreatePortAndNet(String name, CyDirection dir)
        {
            CySjNet net = new CySjNet(name);
            AddNet(net);
            // The net and the port share one name, which works because they live in separate
            // dictionaries. The port is linked to the new net.
            CySjPort port = new CySjPort(name, dir) { Net = net };
            AddPort(port);
            return port;
        }
        public CySjPort CreatePortAndNet(String name, CyDirection dir, Int32 jackIdx)
        {
            CySjNet net = new CySjNet(name);
            AddNet(net);
            // JackIdx is set before AddPort so that the port is also entered in PortsByJack.
            CySjPort port = new CySjPort(name, dir) { Net = net, JackIdx = jackIdx };
            AddPort(port);
            return port;
        }
        
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("block");
            writer.WriteAttributeString("name", Name);
            // Width and height are written as a pair when either is nonzero, so a 0x0 block gets
            // neither attribute.
            if (Width != 0 || Height != 0)
            {
                writer.WriteAttributeString("width", Width.ToString());
                writer.WriteAttributeString("height", Height.ToString());
            }

            // Each section is written only when its collection is non-empty, so an empty
            // collection produces no element at all.
            if (Nets.Count > 0)
            {
                writer.WriteStartElement("nets");
                foreach (CySjNet n in Nets.Values)
                    n.WriteXml(writer);
                writer.WriteEndElement();
            }
            if (Ports.Count > 0)
            {
                writer.WriteStartElement("ports");
                foreach (CySjPort p in Ports.Values)
                    p.WriteXml(writer);
                writer.WriteEndElement();
            }
            if (Wires.Count > 0)
            {
                writer.WriteStartElement("wires");
                foreach (CySjWire w in Wires.Values)
                    w.WriteXml(writer);
                writer.WriteEndElement();
            }
            if (Insts.Count > 0)
            {
                writer.WriteStartElement("instances");
                foreach (CySjInst i in Insts.Values)
                    i.WriteXml(writer);
                writer.WriteEndElement();
            }
            // The switch collection writes its own wrapper element.
            if (Switches.Switches.Count > 0)
                Switches.WriteXml(writer);
            if (Permutes.Count > 0)
            {
                writer.WriteStartElement("permutes");
                foreach (CySjPermute p in Permutes.Values)
                    p.WriteXml(writer);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }    
    }
}
