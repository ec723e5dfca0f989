/*
 * Describes which n jacks connect to which m jacks in a switch: row i of the adjacency list holds
 * the m-jack ids reachable from n jack i. It also keeps a list of marked (n, m) pairs, each packed
 * into one ulong, which Print shows as 'm' in place of the 'o' used for a plain connection and
 * which the pvt_ methods copy out and back in for serialization.
 */
using System;
using System.IO;
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    public class CySwitchPattern
    {
        public readonly int NumMJacks;
        public readonly int NumNJacks;

        private int[][] m_adjList;
        private List<ulong> m_markList;

        /// <summary>
        /// Puts the n id in the high 32 bits and the m id in the low 32, so n=2, m=5 gives
        /// 0x0000000200000005; ids are expected to be non-negative, since casting a negative int to
        /// ulong sign-extends it across all 64 bits.
        /// </summary>
        private static ulong GetMarkedId(int nJackID, int mJackID)
        {
            ulong id1 = ((ulong)nJackID) << 32;
            ulong id2 = ((ulong)mJackID);
            return id1 | id2;
        }

        public CySwitchPattern(int nJacks, int mJacks, int[][] adjList)
        {
            NumMJacks = mJacks;
            NumNJacks = nJacks;
            // The adjacency array is kept by reference; rowIdx and nJackId index its rows.
            m_adjList = adjList;
            m_markList = new List<ulong>();
        }

        public IEnumerable<int> GetRowConnectionPoints(int rowIdx)
        {
            // Returns the stored row array itself, not a copy.
            return m_adjList[rowIdx]; // just return the array, is IEnumerable
        }

        public bool IsConnection(int nJackId, int mJackId)
        {
            // Linear scan of one row; false when the row does not list that m jack.
            foreach (int mJ in m_adjList[nJackId])
            {
                if (mJ == mJackId)
                    return true;
            }
            return false;
        }

        public bool IsMarked(int nJackId, int mJackId)
        {
            // Linear search of the mark list, so its cost grows with the number of marks.
            return m_markList.Contains(GetMarkedId(nJackId, mJackId));
        }

        internal void Mark(int nJackId, int mJackId)
        {
            // No check for an existing entry, so marking a pair twice stores it twice.
            m_markList.Add(GetMarkedId(nJackId, mJackId));
        }

        public void Print(TextWriter dst, CyPrintStyle style)
        {
            dst.WriteLine();
            style.PrintIndent(dst);
            dst.Write("{0,4}", "n/m");
            dst.Write("{0,4}", "|");
            for (int m = 0; m < NumMJacks; ++m)
            {
                dst.Write("{0,4}", m);
            }
            dst.WriteLine();
            style.PrintIndent(dst);
            dst.Write("----");
            dst.Write("---+");
            for (int m = 0; m < NumMJacks; ++m)
            {
                dst.Write("----");
            }
            dst.WriteLine();
            for (int n = 0; n < NumNJacks; ++n)
            {
                style.PrintIndent(dst);
                // Row labels are offset by NumMJacks, so with 4 m jacks the first n row is
                // labelled 4 and n jacks are numbered after the m jacks.
                dst.Write("{0,4}", n + NumMJacks);
                dst.Write("{0,4}", "|");
                for (int m = 0; m < NumMJacks; ++m)
                {
                    // A mark takes precedence over a connection, so a marked pair prints 'm' even
                    // when it is also a connection.
                    if (IsMarked(n, m))
                        dst.Write("{0,4}", "m");
                    else if (IsConnection(n, m))
                        dst.Write("{0,4}", "o");
                    else
                        dst.Write("{0,4}", ".");
                }
                dst.WriteLine();
            }
            dst.WriteLine();
        }

        /// @name marked list serialization methods
        internal CyVector<ulong> pvt_GetMarkedList()
        {
            // Both serialization helpers copy the list, so later marks do not change a vector
            // already handed out, and later changes to the caller's input list do not change the
            // marks.
            return new CyVector<ulong>(m_markList);
        }

        internal void pvt_SetMarkedList(IList<ulong> markedList)
        {
            m_markList = new List<ulong>(markedList);
        }
    } // class CySwitchPattern

} // namespace NorleNo.Common.Db.DeviceDb.Arch
