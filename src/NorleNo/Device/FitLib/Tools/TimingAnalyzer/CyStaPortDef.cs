using System;
using NorleNo.Common.Db.DeviceDb.Arch;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    /// <summary>
    /// Represents a component port definition.
    /// </summary>
    /// <remarks>
    /// Component port definitions are shared between all component instances of the same component definition. The actual ports in a component instance
    /// reference component port definitions. All arrayed ports that are expanded have the same port definition.
    /// </remarks>
    public class CyStaPortDef
    {
        /// <summary>
        /// Name of the port definition
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Direction of the port definition
        /// </summary>
        public CyDirection Direction { get; private set; }

        /// <summary>
        /// Abstraction data type of all port instances referencing this port definition
        /// </summary>
        public string Type { get; private set; }

        internal CyStaPortDef(string name, CyDirection direction, string type)
        {
            // Immutable after construction, since the definition is shared by all instances and
            // all expanded array bits.
            this.Name = name;
            this.Direction = direction;
            this.Type = type;
        }

        public override string ToString()
        {
            return Name + " : " + Direction + " " + Type;
        }
    }
}
