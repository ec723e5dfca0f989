/*
 * Describes a node of the parasitics graph: its kind, name and accumulated capacitance, plus
 * traversal flags and a set of back pointers to other CyHGraphNode entries. A candidate back
 * pointer can be parked in PotentialBackPointer and later committed with
 * StorePotentialBackpointer. PointsTo then tests whether a node is in that set.
 */
using System;
using System.Collections.Generic;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Parasitics
{
    public class NodeData
    {
        public enum NodeType
        {
            SEGMENT_ENDPOINT,
            TERMINAL
        }

        public string Name { get; set; }
        public NodeType Type { get; protected set; }
        public double Capacitance { get; protected set; }

        /// <summary>
        /// Used as a set: only the keys matter, and every value is null.
        /// </summary>
        private Dictionary<CyHGraphNode<NodeData, EdgeData>, string> m_backpointers;

        public IEnumerable<CyHGraphNode<NodeData, EdgeData>> BackPointers
        {
            get
            {
                return m_backpointers.Keys;
            }
        }
        public CyHGraphNode<NodeData, EdgeData> PotentialBackPointer { get; set; }

        public bool Mark { get; set; }
        public bool IsUsed { get; internal set; }
        public bool IsUsedForNet { get; set; }


        public int NumOfVisits { get; set; } 

        public string VrefVoltage { get; set; }

        public NodeData(NodeType type, string name, double cap)
        {
            Name = name;
            Type = type;
            Capacitance = cap;
            IsUsed = false;
            Mark = false;
            m_backpointers = new Dictionary<CyHGraphNode<NodeData,EdgeData>, string>();
        }

        internal void IncreaseCapacitance(double cap)
        {
            // Accumulates rather than replaces; a node at 1.5 given 0.5 ends at 2.0.
            Capacitance += cap;
        }

        public NodeData Clone()
        {
            // Only type, name and capacitance are copied; back pointers, flags, visit count and
            // VrefVoltage start empty in the copy.
            return new NodeData(Type, Name, Capacitance);
        }

        internal void AddBackPointer(CyHGraphNode<NodeData, EdgeData> node)
        {
            // Dictionary.Add throws ArgumentException if this node is already a back pointer.
            m_backpointers.Add(node, null);
        }

        internal bool PointsTo(CyHGraphNode<NodeData, EdgeData> node)
        {
            return m_backpointers.ContainsKey(node);
        }

        /// <summary>
        /// Does nothing when no candidate is set; storing the same candidate a second time makes
        /// the add throw.
        /// </summary>
        internal void StorePotentialBackpointer()
        {
            if (PotentialBackPointer != null)
                AddBackPointer(PotentialBackPointer);
        }
    }
}
