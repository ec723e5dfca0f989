/*
 * Records which signals were made as duplicates of which originals, with one tree node per
 * (original, duplicate) pair. Nodes are ordered by the original's Id and then the duplicate's Id,
 * and a null duplicate sorts ahead of every real one. A probe built with a null duplicate
 * therefore sits at the start of one original's run. GetDuplicates and the bulk form of Remove
 * both look up that start with LocateHeadByKey, then step forward with a node iterator while the
 * original stays the same.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    [NorleNo.Common.Base.CyTypeMapper]
    [Guid("6E11FCD2-D542-4455-8A70-7021562C2F23")]
    [CySerializable(Version = 1)]
    public class CySigDupMgr
    {
        #region Constructors
        protected CySigDupMgr(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        public CySigDupMgr()
        {
            m_tree = new CyRBTree<CySigDupNode, CySigDupNode>();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// CySigMgr.Duplicate calls this once for each new duplicate it creates.
        /// </summary>
        public void Insert(CySignal original, CySignal duplicate)
        {
            CySigDupNode node = new CySigDupNode(original, duplicate);
            m_tree.Add(node);
        }
        /// <summary>
        /// When a duplicate is given, only the node found for the pair is removed. When duplicate
        /// is null, every node for original is removed, and each of those duplicates has its
        /// Original link cleared. The method returns quietly when nothing matches.
        /// </summary>
        public void Remove(CySignal original, CySignal duplicate)
        {
            CySigDupNode node = new CySigDupNode(original, duplicate);
            CyRBNode<CySigDupNode, CySigDupNode> found = m_tree.LocateHeadByKey(node);
            if (found == null)
                return;

            // if duplicate !null, remove that
            if (duplicate != null)
            {
                m_tree.Remove(found);
                return;
            }

            CyRBNode<CySigDupNode, CySigDupNode> next;
            CyRBNodeItor<CySigDupNode, CySigDupNode> itor = new CyRBNodeItor<CySigDupNode, CySigDupNode>(m_tree);

            itor.Current = found;
            while (found != null && found.Data.Original == original)
            {
                // The node to remove is held in next while the iterator moves on, so the walk
                // carries on from the following node after the removal.
                next = found;
                found = itor.Next();
                //iterate through rb-tree of dups with same original and remove each from Design's tree, clearing 
                // out the internal ptr
                next.Data.Duplicate.Original = null;
                m_tree.Remove(next);
            }
        }
        /// <summary>
        /// v is emptied first, so a signal with no duplicates leaves it empty. Otherwise the
        /// duplicates are appended in ascending Id order, the order CompareTo gives within one
        /// original.
        /// </summary>
        public void GetDuplicates(CySignal s, IList<CySignal> v)
        {
            v.Clear(); // make sure the vector is empty
            CySigDupNode node = new CySigDupNode(s, null);
            CyRBNode<CySigDupNode, CySigDupNode> first = m_tree.LocateHeadByKey(node);
            if (first == null)
                return;

            CyRBNodeItor<CySigDupNode, CySigDupNode> itor = new CyRBNodeItor<CySigDupNode, CySigDupNode>(m_tree);

            itor.Current = first;
            while (first != null && first.Data.Original == s)
            {
                v.Add(first.Data.Duplicate);
                first = itor.Next();
            }
        }
        /// <summary>
        /// The two most verbose levels list each pair and then the count. FAIRLY_VERBOSE and
        /// JUST_IDS print only the count.
        /// </summary>
        public void Print(TextWriter dst, CyPrintStyle style)
        {
            CyPrintStyle.PrintHeader(dst, style, "Duplicate Signals");
            switch (style.Level)
            {
                case CyPrintStyleLevel.REALLY_VERBOSE:
                case CyPrintStyleLevel.VERY_VERBOSE:
                    foreach (CySigDupNode node in m_tree)
                    {
                        node.Print(dst, style);
                    }

                    dst.WriteLine();
                    CyPrintStyle.PrintIndent(dst, style); 
                    dst.WriteLine("TotalItemCount(DuplicateSignals) = " + ItemCount);

                    break;
                case CyPrintStyleLevel.FAIRLY_VERBOSE:
                    CyPrintStyle.PrintIndent(dst, style); 
                    dst.WriteLine("TotalItemCount(DuplicateSignals) = " + ItemCount);

                    break;
                case CyPrintStyleLevel.JUST_IDS:
                    CyPrintStyle.PrintIndent(dst, style); 
                    dst.WriteLine("TotalItemCount(DuplicateSignals) = " + ItemCount);
                    break;
            }
        }
        #endregion

        #region Public Properties
        public int ItemCount
        {
            get { return m_tree.Count; }
        }
        #endregion

        #region Data Members
        CyRBTree<CySigDupNode, CySigDupNode> m_tree;
        #endregion

        #region CySigDupNode class
        [CyTypeMapper]
        [Guid("A172CAD0-6399-48e6-BFDA-CBC07C23D72F")]
        [CySerializable(Version = 1)]
        [DebuggerDisplay("Orig={m_original == null ? \"(((NONE))))\" : m_original.Name.Value}, Dup={m_duplicate == null ? \"(((NONE)))\" : m_duplicate.Name.Value}")] 
        private class CySigDupNode : IComparable<CySigDupNode>
        {
            #region Constructors
            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            protected CySigDupNode(CyArchiver ar)
            {
                ZalroVio.SuppressUnused(ar);
            }

            public CySigDupNode(CySignal original, CySignal duplicate)
            {
                m_original = original;
                m_duplicate = duplicate;
            }
            #endregion

            #region implemetnatnio
            /// <summary>
            /// Writes one indented line: the original's name, then the duplicate's name.
            /// </summary>
            public void Print(TextWriter dst, CyPrintStyle style)
            {
                CyPrintStyle.PrintIndent(dst, style);
                dst.WriteLine(m_original.Name.Value + " " + m_duplicate.Name.Value );
            }
            /// <summary>
            /// Orders first by the original's Id, then, for the same original, puts a null
            /// duplicate before any other, then orders by the duplicate's Id. Example with original
            /// Id 5: (5,null) &lt; (5,dup Id 7) &lt; (5,dup Id 9), and a pair whose original has Id
            /// 4 comes before all three. Two nodes are equal only when both references match, and a
            /// null other sorts first.
            /// </summary>
            public int CompareTo(CySigDupNode other)
            {
                // "this" is never null
                if( object.ReferenceEquals(other, null) )
                    return 1;

                if (m_original == other.m_original && m_duplicate == other.m_duplicate)
                    return 0;
                else if (m_original.Id < other.m_original.Id)
                    return -1;
                else if (m_original != other.m_original)
                    return 1;
                else if (m_duplicate == null)       // orig same, sig NULL
                    return -1;
                else if (other.m_duplicate != null && m_duplicate.Id < other.m_duplicate.Id)
                    return -1;
                else
                    return 1;
            }
            #endregion

            #region Public Properties
            public CySignal Original
            {
                get { return m_original; }
            }
            public CySignal Duplicate
            {
                get { return m_duplicate; }
            }
            #endregion

            #region Data Members
            CySignal m_original;            // Pointer to original signal(source signal)
            CySignal m_duplicate;           // Pointer to the signal which is a duplicate
            #endregion
        }
        #endregion
    }
}
