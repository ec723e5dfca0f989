using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Containers.Immutable;

namespace NorleNo.Common.Db.DeviceDb.CyRCGraph {
    /// <summary>
    /// This class contains labels information for edges in RCGraph.
    /// </summary>
    public class EdgeData {
        public enum EdgeType { RESISTOR, UNSET_SWITCH, BLOCKSTUB, COMPOSITE, CLOSED_SWITCH, AMUX_SWITCH }
        // When the resistance is represented not by a single resistor, 
        // but by a series of switches, this points to a first item on 
        // a linked list of (switch name, pump on res, pump off res) triplets
        // on a structure that supports list traversing in the order of addition.
        // Note: Must not be reordered (traversed in the order of insertion).
        private class SwitchList {
            /// <summary>
            /// Nodes can be shared between lists after Combine, so changing one list's node is
            /// visible through the other.
            /// </summary>
            private class SwitchListNode {
                public SwitchListNode Next { get; set;}
                public CyImmutableTriple<string, double, double> SwitchInfo { get; set;}
                public SwitchListNode(CyImmutableTriple<string, double, double> switchInfo) {
                    SwitchInfo = switchInfo;
                }
            }

            private SwitchListNode First {get;set;}
            private SwitchListNode Last {get;set;}

            // Gets the list of [switch name, resistance used at this switch] rapresenting
            // the sequence of swtiches used to traverse this edge. Whether open or closed
            // resistance is used at a processed switch depends on bool parameter.
            public List<CyPair<string,double>> GetTraversedSwitches(bool pumpOn) {
                List<CyPair<string,double>> switches=new List<CyPair<string,double>>();
                foreach (var switchNode in SwitchListNodes) {
                    var switchInfo = switchNode.SwitchInfo;
                    // Value2 holds the pump-on resistance and Value3 the pump-off resistance.
                    double switchRes = pumpOn ? switchInfo.Value2 : switchInfo.Value3;
                    switches.Add(new CyPair<string,double>(switchNode.SwitchInfo.Value1, switchRes));
                }
                return switches;
            }

            // Gets an enumerable of switch nodes of this list in the order they were added. 
            private IEnumerable<SwitchListNode> SwitchListNodes {
                get {
                    SwitchListNode current = First;
                    while (current != null) {
                        yield return current;
                        current = current.Next; 
                    }
                }
            }

            private bool IsEmpty { get { return First == null; } }
            
            public SwitchList() {
                First = null;
                Last = null;
            }

            // Renames all switch infos related to oldName to be related to newName.
            public void RenameSwitchInfo(string oldName, string newName) {
                foreach (var switchNode in SwitchListNodes) {
                    var switchInfo = switchNode.SwitchInfo;
                    if (switchInfo.Value1 == oldName) {
                        var newInfo = new CyImmutableTriple<string,double,double>(newName, switchInfo.Value2, switchInfo.Value3);
                        switchNode.SwitchInfo = newInfo;
                    }
                }
            }

            // Adds a switch triplet to an empty list.
            public void AddFirstSwitch(string switchName, double rPumpOn, double rPumpOff) {
                AddFirstSwitch(new CyImmutableTriple<string, double, double>(switchName, rPumpOn, rPumpOff));
            }
            /// <summary>
            /// Makes the list hold just this one switch; any earlier nodes are dropped.
            /// </summary>
            public void AddFirstSwitch(CyImmutableTriple<string,double,double> switchInfo) {
                var node = new SwitchListNode(switchInfo);
                First = node;
                Last = node;
            }

            // Adds a switch triplet on the other end of an already non-empty list.
            private void AddAdditionalSwitch(CyImmutableTriple<string, double, double> switchInfo) {
                var node = new SwitchListNode(switchInfo);
                Last.Next = node;
                Last = node;
            }

            // Returns a copy of this ordered list of switches.
            public SwitchList Clone() {
                SwitchList s=new SwitchList();
                foreach (var info in SwitchListNodes) {
                    if (s.IsEmpty) {
                        s.AddFirstSwitch(info.SwitchInfo);
                    }
                    else {
                        s.AddAdditionalSwitch(info.SwitchInfo);
                    }
                }
                return s;
            }

            // Merges list A with list B. Both lists will refer to this resulting list afterwards.
            // Note: Order in the lists remains independent of resistance labels, as the lists are
            // attached to different edges and one does not have a choice of traversing back and forth
            // within the parallel configuration across different nodes... The independence of the order 
            // on the resistance values is important, as the traversal still may fail if one resistance is
            // open and the other closed, meaning that using smaller switch resistance first may make it 
            // fail to traverse even if larger resistance alone would be enough to traversse the parallel edge.
            public static SwitchList Combine(SwitchList listA, SwitchList listB) {
                if (listA.IsEmpty) {
                    return listB;
                }
                if (listB.IsEmpty) {
                    return listA;
                }
                listA.Last.Next = listB.First;
                listA.Last = listB.Last;
                return listA;
            }
        }

        private SwitchList m_switches;

        // Properties and methods below operate on an ordered sequence of switch names and resistances
        // used to traverse this edge (at this configuration of rPumpOn). 
        public List<CyPair<string,double>> GetTraversedSwitches(bool pumpOn) {
            return m_switches.GetTraversedSwitches(pumpOn);
        }

        internal void AddFirstSwitch(string switchName, double rPumpOn, double rPumpOff) {
            m_switches.AddFirstSwitch(switchName, rPumpOn, rPumpOff);
        }
        
        public string Name { get; set; }
        public EdgeType Type { get; internal set; }
        public double RpumpOn { get; protected set; }
        public double RpumpOff { get; protected set; }
        public bool Used { get; internal set; }
        public bool IsUsedForNet { get; set; }
        public Int32 NumOfVisits { get; set; }

        /// <summary>
        /// True only with two or more AMUX controls. Clone does not copy m_amuxCtrls.
        /// </summary>
        public bool IsMultipleCtrls { get { return m_amuxCtrls.Count > 1; } }

        private List<String> m_amuxCtrls;

        public List<String> AMuxCtrls {
            get { return m_amuxCtrls; }
        }

        public void AddAmuxCtrl(String amuxCtrl) {
            m_amuxCtrls.Add(amuxCtrl);
        }

        // Creates edge data for a single resistor.
        public EdgeData(EdgeType type, double rPumpOn, double rPumpOff) {
            Type = type ;
            RpumpOn = rPumpOn ;
            RpumpOff = rPumpOff ;
            Used = false;
            m_switches = new SwitchList();
            m_amuxCtrls = new List<string>();
        }

        // Creates edge data for a single resistor, or the first switch on a series of switches.
        public EdgeData(EdgeType type, string name, double rPumpOn, double rPumpOff):this(type, rPumpOn, rPumpOff) {
            Name = name;
        }

        public EdgeData Clone() {
            // Used and the AMUX controls are not carried over; the switch list is deep-copied.
            return new EdgeData(Type, Name, RpumpOn, RpumpOff) { m_switches = m_switches.Clone()};
        }

        public void UpdateEdgeName(string oldName, string newName) {
            m_switches.RenameSwitchInfo(oldName, newName);
            Name = newName;
        }

        // Creates a composite edge from a series connection of switch edges.
        internal static EdgeData MergeSeriesData(EdgeData dataA, EdgeData dataB) {
            // Series resistances add. Example: s1 with 100 and s2 with 200 give "[s1+s2]" with
            // 300. Mixed types become COMPOSITE.
            string name = "[" + dataA.Name + "+" + dataB.Name + "]";
            var type = (dataA.Type == dataB.Type)?dataA.Type:EdgeType.COMPOSITE;
            double rPumpOn = dataA.RpumpOn + dataB.RpumpOn;
            double rPumpOff = dataA.RpumpOff + dataB.RpumpOff;
            // Combine relinks dataA's switch list, so dataA and the new edge share switch nodes
            // afterwards.
            return new EdgeData(type, name, rPumpOn, rPumpOff) { m_switches = SwitchList.Combine(dataA.m_switches, dataB.m_switches) };
        }

        // Updates the edge data for composite parallel resistor.
        internal void MergeDataFromParallelEdge(EdgeData data) {
            // Example: 100 in parallel with 300 gives 30000 / 400 = 75.
            RpumpOn = CalculateParallelResistance(RpumpOn, data.RpumpOn);
            RpumpOff = CalculateParallelResistance(RpumpOff, data.RpumpOff);
            if (Type != data.Type) {
                Type = EdgeData.EdgeType.COMPOSITE;
            }
            m_switches = SwitchList.Combine(m_switches, data.m_switches);
        }

        // Returns a resistance of a parallel resistor. If one resistor has resistance of 0, 
        // returns 0. If one resistance is infinite, returns the other. If both resistance 
        // are infinite, returns infinity.
        private static double CalculateParallelResistance(double res1, double res2) {
            // Infinity stands for an open path, so the other branch alone decides the result.
            if (double.IsInfinity(res1)) return res2;
            if (double.IsInfinity(res2)) return res1;
            if (res1 == 0 || res2 == 0) return 0;
            try {
                return (res1 * res2) / (res1 + res2);
            }
            catch {//always return some value 
                return 0;
            }
        }
    }
}
