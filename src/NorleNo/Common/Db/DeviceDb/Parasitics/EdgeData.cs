/*
 * Models an edge of a parasitics graph as a pair of resistances, one per pump state, plus an
 * ordered chain of the switches the edge passes through. MergeSeriesData and
 * MergeDataFromParallelEdge reduce two edges to one. A series merge adds the resistances, while a
 * parallel merge combines them as product over sum, and both splice the switch chains by relinking
 * nodes rather than copying them. Clone builds fresh chain nodes, so merging a clone does not
 * relink the source's chain. GetTraversedSwitches reads each switch's resistance for the chosen
 * pump state.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Parasitics
{
    public class EdgeData
    {
        /// <summary>
        /// Singly linked chain of (name, pump-on resistance, pump-off resistance) tuples, tracked
        /// by First and Last so that appending and splicing take constant time.
        /// </summary>
        private class SwitchList
        {
            private class SwitchListNode
            {
                public SwitchListNode Next { get; set; }
                public Tuple<string, double, double> SwitchInfo { get; set; }

                public SwitchListNode(Tuple<string, double, double> switchInfo)
                {
                    SwitchInfo = switchInfo;
                }
            }

            private SwitchListNode First { get; set; }
            private SwitchListNode Last { get; set; }

            public List<CyPair<string, double>> GetTraversedSwitches(bool pumpOn)
            {
                var result = new List<CyPair<string, double>>();
                foreach(var node in SwitchListNodes)
                {
                    var switchInfo = node.SwitchInfo;
                    // Item2 is the pump-on value and Item3 the pump-off value; for ("sw1", 100,
                    // 250) with pumpOn false the pair is ("sw1", 250).
                    double res = pumpOn ? switchInfo.Item2 : switchInfo.Item3;
                    result.Add(new CyPair<string, double>(node.SwitchInfo.Item1, res));
                }

                return result;
            }

            /// <summary>
            /// Walks lazily from First along Next until null, so an empty list yields nothing.
            /// </summary>
            private IEnumerable<SwitchListNode> SwitchListNodes 
            {
                get 
                {
                    SwitchListNode current = First;
                    while(current != null)
                    {
                        yield return current;
                        current = current.Next;
                    }
                }
            }

            private bool IsEmpty
            {
                get
                {
                    return First == null;
                }
            }

            public SwitchList()
            {
                First = null;
                Last = null;
            }

            public void RenameSwitchInfo(string oldName, string newName)
            {
                foreach (var node in SwitchListNodes)
                {
                    var switchInfo = node.SwitchInfo;
                    // Every node whose name equals oldName is renamed, not just the first; the
                    // whole tuple is replaced because Tuple items are read-only.
                    if (switchInfo.Item1 == oldName)
                    {
                        var newSwitchInfo = new Tuple<string, double, double>(newName, switchInfo.Item2,
                                                                              switchInfo.Item3);
                        node.SwitchInfo = newSwitchInfo;
                    }
                }
            }

            public void AddFirstSwitch(string switchName, double rPumpOn, double rPumpOff)
            {
                AddFirstSwitch(new Tuple<string, double, double>(switchName, rPumpOn, rPumpOff));
            }

            /// <summary>
            /// Sets First and Last to one new node, so any existing chain is dropped from this
            /// list; Clone calls it only while the clone is still empty.
            /// </summary>
            public void AddFirstSwitch(Tuple<string, double, double> switchInfo)
            {
                var node = new SwitchListNode(switchInfo);
                First = node;
                Last = node;
            }



            /// <summary>
            /// Requires a non-empty list because Last is dereferenced; on an empty list this throws
            /// NullReferenceException.
            /// </summary>
            private void AddAdditionalSwitch(Tuple<string, double, double> switchInfo)
            {
                var node = new SwitchListNode(switchInfo);
                Last.Next = node;
                Last = node;
            }

            /// <summary>
            /// New nodes are created but each tuple is shared; tuples are immutable, so the clone
            /// and the source can be relinked independently.
            /// </summary>
            public SwitchList Clone()
            {
                var clonedList = new SwitchList();
                foreach (var node in SwitchListNodes)
                {
                    if (clonedList.IsEmpty)
                        clonedList.AddFirstSwitch(node.SwitchInfo);
                    else
                        clonedList.AddAdditionalSwitch(node.SwitchInfo);
                }

                return clonedList;
            }

            /// <summary>
            /// Splices by relinking: listA's tail is pointed at listB's head, so listA itself is
            /// modified and the returned chain shares listB's nodes. If either list is empty, the
            /// other list object is returned as is.
            /// </summary>
            public static SwitchList Combine(SwitchList listA, SwitchList listB)
            {
                if (listA.IsEmpty)
                    return listB;

                if (listB.IsEmpty)
                    return listA;

                listA.Last.Next = listB.First;
                listA.Last = listB.Last;

                return listA;
            }
        }

        public enum EdgeType
        {
            RESISTOR,
            UNSET_SWITCH,
            BLOCKSTUB,
            COMPOSITE,
            CLOSED_SWITCH,
            AMUX_SWITCH
        }

        public string Name { get; set; }
        public EdgeType Type { get; internal set; }

        public double RpumpOn { get; protected set; }
        public double RpumpOff { get; protected set; }

        public bool Used { get; internal set; }
        private SwitchList m_switches;
        private List<string> m_amuxCtrls;
        public bool IsUsedForNet { get; set; }

        public int NumOfVisits { get; set; }

        /// <summary>
        /// True only with two or more controls; AddAmuxCtrl does not reject duplicates, so adding
        /// the same control twice also counts.
        /// </summary>
        public bool IsMultipleCtrls { get { return m_amuxCtrls.Count > 1; } }
        
        public List<string> AMuxCtrls { get { return m_amuxCtrls; } }

        public void AddAmuxCtrl(string amuxCtrl)
        {
            m_amuxCtrls.Add(amuxCtrl);
        }

        /// <summary>
        /// With this constructor Name stays null; Used starts false, and the switch chain and
        /// control list start empty.
        /// </summary>
        public EdgeData(EdgeType type, double rPumpOn, double rPumpOff)
        {
            Type = type;
            RpumpOn = rPumpOn;
            RpumpOff = rPumpOff;
            Used = false;
            m_switches = new SwitchList();
            m_amuxCtrls = new List<string>();
        }

        public EdgeData(EdgeType type, string name, double rPumpOn, double rPumpOff)
            : this(type, rPumpOn, rPumpOff)
        {
            Name = name;
        }

        public EdgeData Clone()
        {
            // Only type, name, resistances and the switch chain are carried over; Used,
            // IsUsedForNet, NumOfVisits and the AMux controls start fresh in the copy.
            EdgeData result = new EdgeData(Type, Name, RpumpOn, RpumpOff);
            result.m_switches = m_switches.Clone();
            return result;
        }

        public void UpdateEdgeName(string oldName, string newName)
        {
            // Renames matching switch entries as well as the edge itself; because chains can share
            // nodes after a merge, the switch rename also shows in any other edge sharing those
            // nodes.
            m_switches.RenameSwitchInfo(oldName, newName);
            Name = newName;
        }

        public List<CyPair<string, double>> GetTraversedSwitches(bool pumpOn)
        {
            return m_switches.GetTraversedSwitches(pumpOn);
        }

        internal void AddFirstSwitch(string switchName, double rPumpOn, double rPumpOff)
        {
            m_switches.AddFirstSwitch(switchName, rPumpOn, rPumpOff);
        }

        internal static EdgeData MergeSeriesData(EdgeData dataA, EdgeData dataB)
        {
            // For A named r1 with 10 pump-on and 20 pump-off and B named r2 with 30 and 40, the
            // result is "[r1+r2]" with 40 pump-on and 60 pump-off.
            string name = "[" + dataA.Name + "+" + dataB.Name + "]";

            // Matching types are kept, and any mix, such as RESISTOR with CLOSED_SWITCH, becomes
            // COMPOSITE.
            EdgeType type = dataA.Type == dataB.Type ? dataA.Type : EdgeType.COMPOSITE;

            double rPumpOn = dataA.RpumpOn + dataB.RpumpOn;
            double rPumpOff = dataA.RpumpOff + dataB.RpumpOff;

            EdgeData result = new EdgeData(type, name, rPumpOn, rPumpOff);
            // Combine links dataA's chain into dataB's, so dataA's own switch list now also runs
            // on through dataB's switches.
            result.m_switches = SwitchList.Combine(dataA.m_switches, dataB.m_switches);
            return result;
        }

        internal void MergeDataFromParallelEdge(EdgeData data)
        {
            // Product over sum: 100 and 300 give 30000 / 400 = 75.
            RpumpOn = CalculateParallelResistance(RpumpOn, data.RpumpOn);
            RpumpOff = CalculateParallelResistance(RpumpOff, data.RpumpOff);

            if( Type != data.Type )
                Type = EdgeType.COMPOSITE;

            m_switches = SwitchList.Combine(m_switches, data.m_switches);
        }

        /// <summary>
        /// Returns 0 when the sum is exactly zero, for example with both inputs 0 or with 5 and -5,
        /// instead of dividing by zero.
        /// </summary>
        private static double CalculateParallelResistance(double res1, double res2)
        {
            try
            {
                if (res1 + res2 == 0)
                    return 0;

                return (res1 * res2) / (res1 + res2);
            }
            catch
            {
                return 0;
            }
        }
    }
}
