/*
 * Keeps the product terms of one design in a red-black tree keyed by the terms themselves, so a
 * term equal to a given one can be found with Locate and reused. The constructor builds two
 * literal-free terms, Zero and One, and marks both frozen. New terms are made with Create, given a
 * literal and then frozen. Clone and DeepClone copy a term into this manager, passing each of its
 * signals through the design's signal manager. pvt_DestroyUnusedPterms sweeps the tree in two
 * passes, driven by each term's IsUnused flag.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.IO;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    [CyTypeMapper]
    [Guid("B00EF40C-EA01-4659-9A1B-822B7688FCD9")]
    [CySerializable(Version = 1)]
    public class CyPtermMgr : CyLogObject, IEnumerable<CyPterm>
    {
        #region Constructor & Destructor
        protected CyPtermMgr(CyArchiver ar)
            : base(ar)
        {
        }

        /// <summary>
        /// m_tree is created before Zero and One. Both are built empty with no literals, and the
        /// IsZero flag is the only thing set here that tells them apart.
        /// </summary>
        public CyPtermMgr(DralaLix design)
        {
            m_design = design;
            m_tree = new CyRBTree<CyPterm, CyPterm>();

            m_zero = Create(0);
            m_zero.IsZero = true;
            m_zero.IsFrozen = true;

            m_one = Create(0);
            m_one.IsFrozen = true;
        }
        #endregion

        #region Public Methods

        public CyPterm Create()
        {
            // Six is the starting size handed to CyPterm when the caller gives none.
            return Create(6);
        }
        public CyPterm Create(int initialSize)
        {
            CyPterm pterm = new CyPterm(this, initialSize);
            return pterm;
        }
        public CyPterm Create(CyPterm copy)
        {
            CyPterm pterm = new CyPterm(this, copy);
            return pterm;
        }
        public CyPterm CreatePterm(CySignal sig)
        {
            return CreatePterm(sig, CyPolarity.POSITIVE);
        }
        public CyPterm CreatePterm(CySignal sig, CyPolarity pol)
        {
            //  Create a pterm by inserting one literal (the given signal &
            //  polarity).
            CyPterm pterm = Create();
            pterm.Insert(sig, pol);
            // The value Freeze returns, not the term built above, is what the caller receives.
            pterm = pterm.Freeze();
            return pterm;
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters",MessageId="pterm")]
        public void Destroy(CyPterm pterm)
        {
        }
        public void Insert(CyPterm key)
        {
            m_tree.Add(key);
        }
        /// <summary>
        /// The lookup goes by the tree's ordering of CyPterm, so it returns a stored term equal to
        /// key, which need not be key itself. It returns null when no term matches.
        /// </summary>
        public CyPterm Locate(CyPterm key)
        {
            CyRBNode<CyPterm, CyPterm> node = m_tree.LocateByData(key);
            if (node != null)
                return node.Data;
            return null;
        }
        /// <summary>
        /// Tries three sources in turn: the source's own Clone cache, then an equal term already in
        /// this manager, then a fresh DeepClone. Whichever answers is stored back on source, so a
        /// second call with the same source returns that term without searching.
        /// </summary>
        public CyPterm Clone(CyPterm source)
        {
            CyPterm pt;

            //  Look for the clone cache of the source pterm
            //
            pt = source.Clone;
            if (pt != null)
                return pt;

            //  If it's not their, attempt to locate a pterm which exactly match the
            //  source in the pterm manager tree
            //
            pt = Locate(source);

            //  If neither, we must creat a new clone
            //
            if (pt == null)
                pt = DeepClone(source);

            //  Save the clone in the source as the clone cache
            //
            source.Clone = pt;

            return pt;
        }

        public override void AssertValid()
        {
            foreach (CyPterm pterm in m_tree)
            {
            }
        }
        /// <summary>
        /// REALLY_VERBOSE and VERY_VERBOSE list every term, each followed by a blank line, and then
        /// the count. FAIRLY_VERBOSE and JUST_IDS give only the count, and any other level prints
        /// just the header.
        /// </summary>
        public override void Print(TextWriter dst, CyPrintStyle style)
        {
            CyPrintStyle.PrintHeader(dst, style, "Product Terms");
            switch (style.Level)
            {
                case CyPrintStyleLevel.REALLY_VERBOSE:
                case CyPrintStyleLevel.VERY_VERBOSE:
                    foreach (CyPterm pterm in m_tree)
                    {
                        pterm.Print(dst, style);
                        dst.WriteLine();
                    }

                    CyPrintStyle.PrintIndent(dst, style); 
                    dst.WriteLine("TotalItemCount(Pterms) = " + ItemCount);

                    break;
                case CyPrintStyleLevel.FAIRLY_VERBOSE:
                    CyPrintStyle.PrintIndent(dst, style); 
                    dst.WriteLine("TotalItemCount(Pterms) = " + ItemCount);

                    break;

                case CyPrintStyleLevel.JUST_IDS:
                    CyPrintStyle.PrintIndent(dst, style); 
                    dst.WriteLine("TotalItemCount(Pterms) = " + ItemCount);
                    break;
            }
        }
        public IEnumerator<CyPterm> GetEnumerator()
        {
            return m_tree.GetEnumerator();
        }

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
        #endregion

        #region Public Properties
        public CyPterm Zero
        {
            get { return m_zero; }
        }
        public CyPterm One
        {
            get { return m_one; }
        }
        public DralaLix Design
        {
            get { return m_design; }
        }
        public CySigMgr SigMgr
        {
            get { return Design.SigMgr; }
        }
        public int ItemCount
        {
            get { return m_tree.Count; }
        }
        #endregion

        #region Internal Interface
        /// <summary>
        /// The copy starts with a size equal to the source's literal count. Each signal goes
        /// through the design's CySigMgr.Clone, so it picks up that manager's cached or same-named
        /// signal. OnBits is then assigned from the source, and the frozen result is returned.
        /// </summary>
        internal CyPterm DeepClone(CyPterm pterm)
        {
            //Create pterm size of pterm
            CyPterm nPt = new CyPterm(this, pterm.LiteralCount);

            //  copy the signals from pterm 
            foreach (CySignal pSig in pterm.Signals)
            {
                // Clone sig from ptermigal and add into new pterm
                CySignal nSig = SigMgr.Clone(pSig);

                //Add sig to new Pterm.  May be a different order
                //  if sig is a control sig and done in pt_append
                nPt.pvt_Append(nSig);
            }

            // OnBits Clone
            nPt.OnBits = pterm.OnBits;

            //Freeze pterm so no new
            nPt = nPt.Freeze();

            //Return this pterm
            return nPt;
        }
        internal void Remove(CyPterm key)
        {
            m_tree.RemoveByData(key);
        }
        internal void pvt_PropagateConstants()
        {
            foreach (CyPterm pterm in m_tree)
            {
                pterm.pvt_PropagateConstants();
            }
        }
        /// <summary>
        /// Works over two calls as a mark and sweep. A term already flagged IsUnused is removed,
        /// except Zero, and every other term is flagged IsUnused. A term that is live now is
        /// therefore flagged on this call and dropped on the next one, unless something clears its
        /// flag in between.
        /// </summary>
        internal void pvt_DestroyUnusedPterms()
        {
            IEnumerator<CyPterm> itor = m_tree.GetEnumerator();
            // An empty tree returns at once.
            if( !itor.MoveNext() )
                return;

            CyPterm currPterm = itor.Current;

            while (currPterm != null)
            {
                if (currPterm.IsUnused && currPterm != m_zero)
                {
                    // The enumerator is advanced before Remove, so the walk resumes from the
                    // following term rather than from the one being taken out.
                    CyPterm nextPterm = itor.MoveNext() ? itor.Current : null;
                    Remove(currPterm);
                    currPterm = nextPterm;
                }
                else
                {
                    currPterm.IsUnused = true;
                    currPterm = itor.MoveNext() ? itor.Current : null;
                }
            }
        }
        #endregion

        #region Private Data
        private DralaLix m_design;
        private CyPterm m_zero;
        private CyPterm m_one;
        private CyRBTree<CyPterm, CyPterm> m_tree;
        #endregion
    }
}
