/*
 * Base for a static timing model. It holds the operating condition and report writer given at
 * construction, and declares the steps subclasses implement: loading timing parameters, building
 * the graph, adding signal routes, creating components, the ignore rules and the Liberty and
 * design-transform factories. Its static helpers turn component ports into graph nodes.
 * CreateInternalPortNode and CreateInternalPortRegNode add internal nodes named "._" plus the name
 * and record them in a port map. CreatePortNodes then links each component port whose definition
 * appears in that map, so the map must be filled first.
 */
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Arch;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    public abstract class CyStaModel
    {
        #region public properties

        /// <summary>
        /// Verbose level.
        /// 0 = off
        /// 1 = verbose
        /// 2 = very verbose
        /// </summary>
        public int VerboseLevel { get; set; }

        public bool EnableRouteCycleWarning { get; set; }
        #endregion

        #region public fields
        public CyStaCondition OperatingCondition { get; protected set; }
        #endregion

        #region public methods

        public abstract CyGraphNode<CyStaNode, CyStaEdge> DefaultClock { get; }

        public abstract string MasterClockId { get; }

        public abstract CyErr InitTimingParams();

        public abstract CyErr Build();

        public abstract CyStaDesignTransform CreateDesignTransform(CyStaDesign design);

        public abstract ICyStaLibertyModel CreateLibertyModel(ICyLibertyGenerator libFile, CyStaDesign design);

        public abstract IEnumerable<string> IgnoredCompDefs();

        public abstract bool IsIgnoredComp(string compDefName);

        public abstract bool IsIgnoredPort(CyStaPort staPort);

        /// <summary>
        /// In the base class this returns null for every clock.
        /// </summary>
        public virtual string GetFFBClockName(CyPort clock)
        {
            return null;
        }
        #endregion

        #region protected fields

        /// <summary>
        /// Subclasses assign this, typically during Build.
        /// </summary>
        public CyStaGraph Graph { get; protected set; }
        protected TextWriter ReportFile { get; private set; }

        /// <summary>
        /// Both static properties read from application-wide objects on each access, so there is no
        /// cached copy.
        /// </summary>
        protected static CyStsMsgMgr MsgMgr { get { return EvreRen.DsFitMsgMgr; } }

        protected static string ExeName { get { return CyApp.GetCurrentApp().ExecutableName; } }
        #endregion

        #region constructor
        
        protected CyStaModel(CyStaCondition condition, TextWriter rptFile)
        {
            OperatingCondition = condition;
            ReportFile = rptFile;
        }

        #endregion

        #region protected methods
        protected abstract bool IsIgnoredPort(CyPort port);

        protected abstract CyErr AddSignalRoutes();

        /// <summary>
        /// The returned collection is never null. A port's own jacks are copied into a new list. If
        /// it has none and is mapped, the jacks come from the carrier box of the mapped port's
        /// component. A missing component or box issues an internal warning, and a port with
        /// neither jacks nor a mapping quietly gives an empty list.
        /// </summary>
        protected ICollection<CyJack> GetOwnedJacksForPort(CyStaPort port)
        {
            ICollection<CyJack> jacks = null;
            if (port.Jacks.Count != 0)
                jacks = new List<CyJack>(port.Jacks);

            // If we are mapped to another CyPort, check jacks of those instead.
            else if (port.MappedPort != null)
            {
                var mapped = port.MappedPort;
                var comp = mapped.Comp;
                if (comp != null)
                {
                    // A carrier that is not a CyBox counts as missing and triggers the warning.
                    var box = CyStaGraph.FindCarrier(comp) as CyBox;
                    if (box != null)
                        jacks = box.GetOwnedJacksForPort(mapped);
                    else
                    {
                        var exe = CyApp.GetCurrentApp();
                        sta.InternalWarning(MsgMgr, exe.ExecutableName, string.Format(cystares.NoBoxFoundForComp, comp.Name));
                    }
                }
                else
                {
                    var exe = CyApp.GetCurrentApp();
                    sta.InternalWarning(MsgMgr, exe.ExecutableName, string.Format(cystares.NoCompForPort, port.QualifiedName));
                }
            }

            // The fallback also covers a null result from box.GetOwnedJacksForPort.
            return jacks ?? new List<CyJack>();
        }

        public static CyGraphNode<CyStaNode, CyStaEdge> CreateInternalPortNode(CyStaGraph graph, CyStaComp comp, string name, IDictionary<string, CyGraphNode<CyStaNode, CyStaEdge>> portMap)
        {
            // Leading dots are stripped, so "..clk" is stored under key "clk" with node name
            // "._clk". Add throws if the key already exists.
            name = name.TrimStart(new char[] { '.' });
            CyGraphNode<CyStaNode, CyStaEdge> node = graph.CreateNode(comp, "._" + name);
            portMap.Add(name, node);
            return node;
        }

        public static CyGraphNode<CyStaNode, CyStaEdge> CreateInternalPortRegNode(CyStaGraph graph,
                                                                                   CyStaComp comp,
                                                                                   string name, IDictionary<string, CyGraphNode<CyStaNode, CyStaEdge>> portMap,
                                                                                   double setup, double hold)
        {
            name = name.TrimStart(new char[] { '.' });
            // Same naming and map rules as CreateInternalPortNode, but it creates a register node
            // that carries the given setup and hold values.
            CyGraphNode<CyStaNode, CyStaEdge> node = graph.CreateRegNode(comp, null, "._" + name, null, false, setup, hold);
            portMap.Add(name, node);
            return node;
        }

        public static void CreatePortNodes(CyStaGraph graph, IDictionary<string, CyGraphNode<CyStaNode, CyStaEdge>> portMap, CyStaComp comp)
        {
            CyGraphNode<CyStaNode, CyStaEdge> destNode;
            // The map is looked up by port.PortDef, so the keys of internal nodes must match port
            // definition names. A null map entry skips the port.
            foreach (CyStaPort port in comp.Ports.Values)
            {
                if (portMap.TryGetValue(port.PortDef, out destNode) && destNode != null)
                {
                    if (port.Node == null)
                        graph.CreateNode(comp, port, "." + port.Name);

                    // Outputs drive the internal node and inputs are driven by it, both with zero
                    // delay. A port with any other direction gets its node but no edge.
                    if (port.Direction == CyDirection.OUT)
                        graph.CreateEdge(port.Node, destNode, 0.0);
                    else if (port.Direction == CyDirection.IN)
                        graph.CreateEdge(destNode, port.Node, 0.0);
                }
            }
        }

        protected abstract void CreateComponent(CyStaComp comp);

        #endregion
    }
}
