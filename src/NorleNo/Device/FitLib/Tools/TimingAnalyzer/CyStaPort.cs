using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Db.DeviceDb.Arch;
using NorleNo.Common.Base;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    /// <summary>
    /// Represents a port on a <see cref="CyStaComp"/> object.
    /// </summary>
    public class CyStaPort
    {
        /// <summary>
        /// Name of the port
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Name of the port qualified by the name of the component that owns this port.
        /// </summary>
        public string QualifiedName { get { if (Comp == null) return Name; else return string.Format("{0}.{1}", Comp.Name, Name); } }

        /// <summary>
        /// Name of the port definition referenced by this port
        /// </summary>
        public string PortDef { get; set; }

        /// <summary>
        /// If the port is an instance of an arrayed/wide <see cref="CyPortDef"/>, indicates the instance number.
        /// Otherwise, it's value is -1
        /// </summary>
        public int Offset { get; set; }

        /// <summary>
        /// The signal connected to this port.
        /// </summary>
        public CyStaSignal Signal { get; set; }

        /// <summary>
        /// Synthesized from the port definition for convinience
        /// </summary>
        public CyDirection Direction { get; set; }

        /// <summary>
        /// The device database Port object that this port object represents
        /// </summary>
        public CyPort MappedPort { get; set; }

        /// <summary>
        /// The timing graph node corresponding to this port.
        /// </summary>
        public CyGraphNode<CyStaNode, CyStaEdge> Node { get; set; }

        /// <summary>
        /// The component that owns this port.
        /// </summary>
        public CyStaComp Comp { get; internal set; }

        /// <summary>
        /// Jacks that connect this port within this component's realization.
        /// </summary>
        public IList<CyJack> Jacks { get; private set; }

        /// <summary>
        /// Copies a port for a new owner component. Signal and Node are not copied, and the Jacks
        /// list is shared by reference with the source port.
        /// </summary>
        internal CyStaPort(CyStaPort o, CyStaComp owner)
        {
            this.Name = o.Name;
            this.PortDef = o.PortDef;
            this.Offset = o.Offset;
            this.Direction = o.Direction;
            this.MappedPort = o.MappedPort;
            this.Comp = owner;
            this.Jacks = o.Jacks;
        }

        internal CyStaPort(CyStaComp comp, CyPort port, string name)
            : this(comp, name, port.Direction)
        {
            MappedPort = port;
            // For array ports the port definition name differs from the port name, and Offset
            // gives the bit index.
            PortDef = port.PortDef.Name;
            Offset = port.Offset;
        }

        internal CyStaPort(CyStaComp comp, CyPort port)
            : this(comp, port.Name, port.Direction)
        {
            MappedPort = port;
            PortDef = port.PortDef.Name;
            Offset = port.Offset;
        }

        internal CyStaPort(CyStaComp comp, string name, CyDirection direction)
        {
            Name = name;
            // A port created without a device port is its own port definition and has Offset -1,
            // meaning it is scalar.
            PortDef = name;
            Offset = -1;
            Comp = comp;
            this.Direction = direction;
            this.Jacks = new List<CyJack>();
        }

        public override string ToString()
        {
            return QualifiedName;
        }
    }
}
