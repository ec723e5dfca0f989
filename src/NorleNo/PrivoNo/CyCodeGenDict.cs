/*
 * Keeps a string-to-string expansion table in a red-black tree ordered by ordinal comparison of
 * keys, with lookup by key and in-order enumeration. A traversal counter on the dictionary lets
 * callers mark nodes visited without clearing flags: StartTraversal advances the counter, Visit
 * copies it into a node, and HaveVisited compares the two. NameFixupAdd derives keys from a cell
 * name and a map of register suffixes.
 */
#region using

using System;
using NorleNo.Common.Base;

#endregion


namespace NorleNo.PrivoNo
{
    public class CyCodeGenNode : CySortedPair<string, string>,
                                 IComparable<CyCodeGenNode>
    {
        public CyCodeGenNode(string key, string value)
            : base(key, value)
        {
        }

        public void Visit(CyCodeGenDict dict)
        {
            // VisitNum is implemented explicitly, so it is reachable only through the interface,
            // hence the cast.
            ICyVisitOwner owner = dict;

            m_visitNum = owner.VisitNum;
        }

        public bool HaveVisited(CyCodeGenDict dict)
        {
            ICyVisitOwner owner = dict;

            // Both counters start at zero, so before the first StartTraversal every node reports
            // itself visited.
            return (m_visitNum == owner.VisitNum);
        }

        public int CompareTo(CyCodeGenNode other)
        {
            // A null node or key sorts before this node.
            if (ReferenceEquals(other, null))
                return 1;

            return CompareTo(other.First);
        }

        public override int CompareTo(string other)
        {
            if (ReferenceEquals(other, null))
                return 1;

            // Ordinal comparison orders by character codes, so tree order does not depend on
            // culture.
            return String.Compare(First, other, StringComparison.Ordinal);
        }

        public override string ToString()
        {
            return (First);
        }

        private int m_visitNum = 0;
    }

    public class CyCodeGenDict : ICyTryGet<string, string>,
                                 ICyVisitOwner
    {
        public CyCodeGenDict()
        {
            m_rbTree = new CyRBTree<CyCodeGenNode, string>();
        }

        public void AddExpansion(string key, string value)
        {
            m_rbTree.Add(new CyCodeGenNode(key, value));
        }

        public CyRBTree<CyCodeGenNode, string> Tree
        {
            get { return (m_rbTree); }
        }

        public void StartTraversal()
        {
            // Bumping the counter makes every earlier Visit stale at once.
            m_visitNum += 1;
        }

        public void NameFixupAdd(string cellName, CyDictionary<string, string> regSuffixMap)
        {
            string cellPrefix = CyRTLUtils.ConvertRTLNameToHierName(cellName);

            string key;
            string key2;

            foreach (string key1 in regSuffixMap.Keys)
            {
                key = key1;

                key = key.Replace(':', '_');

                // A key starting with a backslash loses its first and last characters, so after
                // the colon replacement "\r:0 " becomes "r_0". An empty key fails at the index.
                if (key[0] == '\\')
                    key = key.Substring(1, (key.Length - 2));

                // For example, prefix P and key r_0 give "P__r_0".
                key2 = cellPrefix + "__" + key;

                AddExpansion(key2, regSuffixMap[key1]);
            }
        }

        public bool TryGetValue(string key, out string value)
        {
            CyRBNode<CyCodeGenNode, string> found = m_rbTree.LocateByKey(key);

            if (found != null)
            {
                value = found.Data.Second;
                return (true);
            }

            // A missing key yields false with a null value.
            value = null;
            return (false);
        }

        /// <summary>The expansions in key order.</summary>
        public System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<string, string>> GetEnumerator()
        {
            foreach (CyCodeGenNode node in m_rbTree)
            {
                yield return new System.Collections.Generic.KeyValuePair<string, string>(node.First, node.Second);
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        int ICyVisitOwner.VisitNum
        {
            get { return (m_visitNum); }
        }

        private int m_visitNum;
        private CyRBTree<CyCodeGenNode, string> m_rbTree;
    }

    internal interface ICyVisitOwner
    {
        int VisitNum
        {
            get;
        }
    }
}
