using System;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// A link from one connection node to a neighbour, with where the two touch. Two edges are
    /// equal when they lead to the same node, whatever the touch info.
    /// </summary>
    internal class CyConnEdge : IEquatable<CyConnEdge>
    {
        internal readonly CyTouchInfo m_touchInfo;
        internal readonly CyConnNode m_node;

        internal CyConnEdge(CyTouchInfo touchInfo, CyConnNode node)
        {
            m_touchInfo = touchInfo;
            m_node = node;
        }

        public bool Equals(CyConnEdge other)
        {
            return other != null && ReferenceEquals(m_node, other.m_node);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CyConnEdge);
        }

        public override int GetHashCode()
        {
            return m_node == null ? 0 : m_node.GetHashCode();
        }
    }
}
