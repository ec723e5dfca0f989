/*
 * Holds the labels of one RC graph node: its type, its name, its accumulated capacitance, usage
 * and visit flags, a Vref voltage, and a set of back pointers to other graph nodes. Back pointers
 * are dictionary keys with null values, so PointsTo is a key lookup and adding the same node twice
 * is rejected. A candidate pointer can be parked in PotentialBackPointer and committed later
 * through StorePotentialBackpointer.
 */
using System;
using System.Collections.Generic;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.CyRCGraph {
    /// <summary>
    /// This class contains labels information for nodes in RCGraph.
    /// </summary>
    public class NodeData {
        public enum NodeType { SEGMENT_ENDPOINT, TERMINAL };

        private Dictionary<CyHGraphNode<NodeData, EdgeData>,string> m_backpointers;

        public string Name { get; set; }
        public NodeType Type { get; protected set; }
        public double Capacitance { get; protected set; }   
        public IEnumerable<CyHGraphNode<NodeData, EdgeData>> BackPointers {
            get { return m_backpointers.Keys;}
        }
        public CyHGraphNode<NodeData,EdgeData> PotentialBackPointer {get;set;}
        public bool Mark { get; set; }
        public bool IsUsed { get; internal set; }
        public bool IsUsedForNet { get; set; }
        public Int32 NumOfVisits { get; set; }
        public string VrefVoltage { get; set; }

        public NodeData(NodeType type, string name, double cap) {
            Name=name;
            Type = type;
            Capacitance = cap;
            IsUsed = false;
            Mark=false;
            m_backpointers = new Dictionary<CyHGraphNode<NodeData, EdgeData>, string>();
        }

        /// <summary>
        /// Adds this capacitance to this node.
        /// </summary>
        internal void IncreaseCapacitance(double cap) {
            Capacitance += cap;
        }

        /// <summary>
        /// The clone copies only type, name and capacitance; back pointers, flags, visit count and
        /// Vref voltage start fresh.
        /// </summary>
        public NodeData Clone() {
            return new NodeData(Type, Name, Capacitance);
        }
        
        internal void AddBackPointer(CyHGraphNode<NodeData, EdgeData> node) {
            // Dictionary.Add throws ArgumentException when the node is already a back pointer.
            m_backpointers.Add(node,null);
        }

        internal bool PointsTo(CyHGraphNode<NodeData, EdgeData> node) {
            return m_backpointers.ContainsKey(node);
        }

        /// <summary>
        /// Commits the pending pointer when one is set but does not clear it, so a second call with
        /// the same pending node throws on the duplicate add.
        /// </summary>
        internal void StorePotentialBackpointer() {
            if (PotentialBackPointer != null) AddBackPointer(PotentialBackPointer);
        }
    }
}
