/*
 * Defines a vertex of the static-timing graph. A node ties a component and port (or a clock
 * source) to its timing data: arrival time, setup/hold limits, the clock that drives it, and the
 * predecessor edge picked during data-path analysis. The constructor is protected, so nodes are
 * built through the static Create* factories. Each factory fills in the subset of properties its
 * kind of node needs. A node's signal is taken from an explicit override if one is set, and
 * otherwise from its port.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using NorleNo.Device.FitLib.DesignWideResources.Clocks;
using NorleNo.Common.Base;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    [DebuggerDisplay("name={FullName} kind={m_kind} arrival={m_arrivalTime}")]
    public class CyStaNode
    {
        /// <summary>
        /// Explicit signal override. While this is null, Signal falls back to Port.Signal.
        /// </summary>
        private CyStaSignal m_signal;

        public CyStaComp Comp { get; protected set; }
        public CyStaNodeKind Kind { get; set; }
        public string Extension { get; set; }
        public double ArrivalTime { get; set; }
        public CyStaPort Port { get; set; }
        public double Setup{ get; set; }
        public double Hold { get; set; }
        /// <summary>
        /// Recovery and Removal have no storage of their own. They alias Setup and Hold, so setting
        /// Recovery changes Setup and the other way round.
        /// </summary>
        public double Recovery { get { return Setup; } set { Setup = value; } }
        public double Removal { get { return Hold; } set { Hold = value; } }

        public CyStaSignal Signal 
        { 
            get
            {
                // Lookup order is override first, then the port's signal, then null when the node
                // has no port.
                if (m_signal != null)
                {
                    return m_signal;
                }
                if (Port == null)
                {
                    return null;
                }
                return Port.Signal;
            }
            set
            {
                m_signal = value;
            }
        }

        public CyGraphNode<CyStaNode, CyStaEdge> AssociatedClock { get; set; }
        public bool IsClockInverted { get; set; }
        public ICyClockInfoQuery ClockInfo { get; set; }

        public static string CreateNodeName(CyStaComp comp, string extension)
        {
            // Produces "compName:compDefName" followed by the extension with no separator. For
            // example, comp U1 of def DFF with extension ".q" gives "U1:DFF.q". Comp must be
            // non-null.
            return String.Format(CultureInfo.InvariantCulture, "{0}:{1}{2}", comp.Name, comp.CompDefName, extension);
        }

        public string FullName
        {
            get
            {
                // A clock-source node is named by its netlist name from ClockInfo, and Comp and
                // Extension are ignored. Without a comp, the bare Extension is the name.
                if (ClockInfo != null)
                {
                    return ClockInfo.NetlistName;
                }
                return Comp == null ? Extension : CreateNodeName(Comp, Extension);
            }
        }

        /// <summary>
        /// For data path analysis: the edge from the predecessor to this
        /// node with the max arrival time.
        /// </summary>
        public CyGraphEdge<CyStaNode, CyStaEdge> Predecessor { get; set; }

        /// <summary>
        /// Arrival starts at negative infinity so that the first real arrival compared against it
        /// with a max always wins.
        /// </summary>
        protected CyStaNode()
        {
            Kind = CyStaNodeKind.MISC;
            ArrivalTime = Double.NegativeInfinity;
        }

        public static CyStaNode Create()
        {
            return new CyStaNode {
            };
        }
        
        public static CyStaNode Create(CyStaComp comp, string extension )
        {
            return new CyStaNode {
                Comp = comp,
                Extension = extension
            };
        }
        public static CyStaNode Create(CyStaComp comp, CyStaPort port, string extension)
        {
            return new CyStaNode { 
                Comp = comp, 
                Port = port,
                Extension = extension
            };
        }
        /// <summary>
        /// A null signalOverride leaves the node using the port's signal, the same as the
        /// three-argument overload.
        /// </summary>
        public static CyStaNode Create(CyStaComp comp, CyStaPort port, CyStaSignal signalOverride, string extension)
        {
            return new CyStaNode {
                Comp = comp,
                Port = port,
                Signal = signalOverride,
                Extension = extension
            };
        }

        /// <summary>
        /// Register nodes carry the clock node that captures them, whether that clock is inverted,
        /// and the setup and hold limits. Recovery and removal share the same two fields.
        /// </summary>
        public static CyStaNode CreateRegNode(CyStaComp comp, CyStaPort port, string extension, 
            CyGraphNode<CyStaNode, CyStaEdge> clockNode, bool isClockInverted, double setup, double hold)
        {
            return new CyStaNode { 
                Comp = comp, 
                Port = port,
                Extension = extension,
                AssociatedClock = clockNode, 
                IsClockInverted = isClockInverted, 
                Setup = setup, 
                Hold = hold
            };
        }

        /// <summary>
        /// Setting ClockInfo makes FullName report the clock's netlist name, and Kind is set to
        /// GCLK instead of the default MISC.
        /// </summary>
        public static CyStaNode CreateClockSourceNode(CyStaComp comp, CyStaPort port, ICyClockInfoQuery clockInfo, string extension)
        {
            return new CyStaNode { 
                Comp = comp, 
                Port = port,
                Extension = extension,
                ClockInfo = clockInfo,
                Kind = CyStaNodeKind.GCLK
            };
        }

        public override string ToString()
        {
            return FullName;
        }

        /// <summary>
        /// Shallow copy: the component, port, signal, clock, ClockInfo and predecessor edge are
        /// shared with the original, not duplicated. It copies m_signal rather than Signal, so a
        /// node without an override still follows its port's current signal.
        /// </summary>
        public virtual CyStaNode Clone()
        {
            return new CyStaNode { 
                Comp = Comp,
                Kind = Kind,
                Extension = Extension,
                ArrivalTime = ArrivalTime,
                Port = Port,
                Setup = Setup,
                Hold = Hold,
                m_signal = m_signal,
                AssociatedClock = AssociatedClock,
                IsClockInverted = IsClockInverted,
                ClockInfo = ClockInfo,
                Predecessor = Predecessor
            };
        }
    }
}
