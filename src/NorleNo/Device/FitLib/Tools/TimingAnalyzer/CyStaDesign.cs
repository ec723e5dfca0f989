using System;
using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Db;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Arch;
using System.IO;
using NorleNo.Common.Db.DeviceDb;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    /// <summary>
    /// Represents the STA circuit graph - a set of components and nets between them
    /// </summary>
    public class CyStaDesign
    {
        /// <summary>
        /// The component definition manager - contains all the distinct component definitions used
        /// by this circuit graph
        /// </summary>
        /// <remarks>
        /// Logically, the component definition manager contains all the distinct component definitions,
        /// but manages a list of component definitions that are referenced by this circuit graph. From the user 
        /// of this type perspective, a component definition is like a template that is shared by multiple
        /// component instances. A component instance (CyStaComp) references a component definition.
        /// </remarks>
        public CyStaCompDefMgr CompDefMgr { get; private set; }

        /// <summary>
        /// Manager of all the components used in the circuit graph
        /// </summary>
        public CyStaCompMgr CompMgr { get; private set; }

        /// <summary>
        /// The signal manager that manages all the signals used in the circuit graph.
        /// </summary>
        public CyStaSigMgr SigMgr { get; private set; }

        /// <summary>
        /// String attributes of the circuit graph.
        /// </summary>
        public IDictionary<string, string> Attributes { get; private set; }

        /// <summary>
        /// Create an empty circuit graph
        /// </summary>
        /// <param name="portDefWidthFixup">delegate that maps port defintion width from module attributes to a scalar width (port definition array)</param>
        public CyStaDesign(Func<CyCompDef, CyPortDef, int> portDefWidthFixup)
        {
            // This constructor builds an empty design with no components or signals.
            this.CompDefMgr = new CyStaCompDefMgr(portDefWidthFixup);
            this.CompMgr = new CyStaCompMgr();
            this.SigMgr = new CyStaSigMgr(null);
            this.Attributes = new Dictionary<string, string>();
        }

        /// <summary>
        /// Create a circuit graph from a designer design
        /// </summary>
        /// <param name="design">the design to convert from</param>
        /// <param name="portDefWidthFixup">delegate that maps port definition width from module attributes to a scalar width (port definition array)</param>
        public CyStaDesign(DralaLix design, Func<CyCompDef, CyPortDef, int> portDefWidthFixup)
            : this(portDefWidthFixup)
        {
            // These replace the empty managers built by the chained constructor.
            this.CompDefMgr = new CyStaCompDefMgr(design.CompDefMgr, portDefWidthFixup);
            this.CompMgr = new CyStaCompMgr(design);
            // The design's signal manager is passed twice, and the component manager must be built
            // first because it is passed in here.
            this.SigMgr = new CyStaSigMgr(design.SigMgr, this.CompMgr, design.SigMgr);
        }

        /// <summary>
        /// Checks the consistency of all ports and signal members in the design. Used only for debugging purposes.
        /// </summary>
        public bool CheckSignalConsistency()
        {
            // ensure that all cached signal members are valid within the signal, double check that components ports match
            foreach (CyStaComp comp in this.CompMgr)
            {
                foreach (CyStaPort port in comp.Ports.Values)
                {
                    // A port's signal must list it either as the source or as a target.
                    if (port.Signal != null && port.Signal.Source != port && !port.Signal.Targets.ContainsKey(port))
                        return false;
                }
            }

            // ensure that all port references are valid, double check that signal members match
            foreach (CyStaSignal sig in this.SigMgr)
            {
                // Checks the reverse link: every port named by a signal must point back to that
                // signal.
                if (sig.Source != null && sig.Source.Signal != sig)
                    return false;
                foreach (CyStaPort target in sig.Targets.Keys)
                {
                    if (target.Signal != sig)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the design as a Graphviz digraph. The rank spacing of 2 spreads out the ranks,
        /// and component nodes are emitted before signal edges.
        /// </summary>
        public void PrintDot(TextWriter writer)
        {
            string indent = "\t";

            writer.WriteLine("digraph G {");
            writer.Write(indent);
            writer.WriteLine("graph [ranksep=2];");
            writer.WriteLine();

            foreach (CyStaComp comp in this.CompMgr)
                comp.PrintDot(writer, indent, indent);

            foreach (CyStaSignal sig in this.SigMgr)
                sig.PrintDot(writer, indent);

            writer.WriteLine("}");
        }

        internal static string FixBrokenName(string orig)
        {
            // Only spaces are replaced, e.g. "my comp" becomes "my_comp"; other characters are
            // kept.
            return orig.Replace(' ', '_');
        }
    }
}
