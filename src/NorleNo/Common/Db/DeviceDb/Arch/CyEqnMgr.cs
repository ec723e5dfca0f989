/*
 * Owns the design's equations together with the pterm manager that supplies their product terms.
 * Each equation's Id is its index in the equation vector. Destroy leaves a null hole and counts
 * the pterms it drops. Once that count reaches DEADPTERMCOUNTLIMIT, CleanUpIfNeeded runs CleanUp,
 * which simplifies every equation, frees unused pterms and compacts the vector.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    [Guid("01B7D796-784D-4816-8FAC-6E911ADB0AF6")]
    [CySerializable(Version = 1)]
    [CyTypeMapper]
    public class CyEqnMgr
    {

        #region Protected Constants

        protected const int DEADPTERMCOUNTLIMIT = 10000;

        #endregion

        protected CyEqnMgr(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        /// <summary>
        /// Zero is created empty and One receives the pterm manager's one pterm, so they take ids 0
        /// and 1.
        /// </summary>
        public CyEqnMgr(DralaLix design)
        {
            this.m_design = design;
            this.m_ptermMgr = new CyPtermMgr(design);
            this.m_eqns = new CyVector<CyEqn>(1000);
            this.m_deadPtermCount = 0;
            this.m_epochId = 0;

            this.m_zero = Create(0);
            this.m_one = Create(1);

            m_one.Insert(PtermMgr.One);
        }

        #region Public Methods

        public CyEqn Create()
        {
            return Create(6);
        }

        /// <summary>
        /// The id is the current vector length. It stays unique because destroyed equations leave
        /// null slots until CompressEqnVec renumbers.
        /// </summary>
        public CyEqn Create(int initialSize)
        {
            CyEqn eqn = new CyEqn(this, m_eqns.Count, initialSize);
            m_eqns.Add(eqn);
            return eqn;
        }

        /// <summary>
        /// A copy from another manager is deep-cloned so that its pterms come from this manager's
        /// pterm manager.
        /// </summary>
        public CyEqn Create(CyEqn copy)
        {
            CyEqn eqn = (copy.EqnMgr == this)
                 ? new CyEqn(this, m_eqns.Count, copy)
                 : DeepClone(m_eqns.Count, copy);

            m_eqns.Add(eqn);
            return eqn;
        }

        public CyEqn CreateEqn(CyPterm pterm)
        {
            CyEqn eqn = Create();
            eqn.Insert(pterm);
            return eqn;
        }

        public CyEqn CreateEqn(CySignal sig, CyPolarity pol)
        {
            return CreateEqn(PtermMgr.CreatePterm(sig, pol));
        }

        public CyEqn CreateEqn(CySignal sig)
        {
            return CreateEqn(PtermMgr.CreatePterm(sig, CyPolarity.POSITIVE));
        }

        /// <summary>
        /// The shared constants are never destroyed. Any other equation leaves a null slot at its
        /// id and adds its pterm count to the dead tally.
        /// </summary>
        public void Destroy(CyEqn eqn)
        {
            if ((eqn == this.m_zero) || (eqn == this.m_one))
                return;

            m_deadPtermCount += eqn.PtermCount;
            this.m_eqns[eqn.Id] = null;
        }

        public void AssertValid()
        {
            foreach (CyEqn eqn in m_eqns.NonNull)
            {
            }
        }

        public void Print(TextWriter dst, CyPrintStyle style)
        {
            CyPrintStyle.PrintHeader(dst, style, "Equations");

            switch (style.Level)
            {
                case CyPrintStyleLevel.DUMP:
                case CyPrintStyleLevel.HIGH:
                    foreach (CyEqn eqn in m_eqns.NonNull)
                        eqn.Print(dst, style);

                    dst.WriteLine();
                    CyPrintStyle.PrintIndent(dst, style);
                    dst.WriteLine("LocalItemCount(Equations) = " + m_eqns.Count);
                    CyPrintStyle.PrintIndent(dst, style);
                    dst.WriteLine("TotalItemCount(Equations) = " + ItemCount);
                    break;

                case CyPrintStyleLevel.MEDIUM:
                case CyPrintStyleLevel.LOW:
                    CyPrintStyle.PrintIndent(dst, style);
                    dst.WriteLine("LocalItemCount(Equations) = " + m_eqns.Count);
                    CyPrintStyle.PrintIndent(dst, style);
                    dst.WriteLine("TotalItemCount(Equations) = " + ItemCount);
                    break;
            }
        }

        /// <summary>
        /// The order matters. Pterm constants are propagated before each equation is simplified.
        /// pvt_CleanUp marks the pterms still used before unused ones are destroyed. The vector is
        /// compacted before the component manager cleans its equation ports, so ids are final by
        /// then.
        /// </summary>
        public void CleanUp()
        {
            m_deadPtermCount = 0;
            PtermMgr.pvt_PropagateConstants();

            foreach (CyEqn eqn in m_eqns.NonNull)
                eqn.pvt_CleanUp();

            PtermMgr.pvt_DestroyUnusedPterms();

            CompressEqnVec();
            Design.CompMgr.CleanUpEqnsPorts();
        }

        public void CleanUpIfNeeded()
        {
            if (m_deadPtermCount >= DEADPTERMCOUNTLIMIT)
                CleanUp();
        }

        /// <summary>
        /// Moves live equations down over null slots in order, rewriting each moved Id, then trims
        /// the tail. For [A, null, B, null, C], B moves to 1, C moves to 2, and the last two slots
        /// are removed. EpochId advances on every call, even when nothing moves.
        /// </summary>
        public void CompressEqnVec()
        {
            m_epochId++;
            int d = m_eqns.Count;
            int rem = 0;

            for (; rem < d; rem++)
                if (m_eqns[rem] == null)
                    break;

            for (int i = rem + 1; i < d; i++)
            {
                if (m_eqns[i] != null)
                {
                    m_eqns[i].Id = rem;
                    m_eqns[rem++] = m_eqns[i];
                }
            }
            if (rem < d)
                m_eqns.RemoveRange(rem, d - rem);
        }

        public void ReplaceSignal(CySignal from, CySignal to)
        {
            foreach (CyEqn eqn in m_eqns.NonNull)
            {
                eqn.ReplaceSignal(from, to);
            }
        }

        #endregion

        #region Public Properties

        public int ItemCount { get { return PtermMgr.ItemCount + m_eqns.Count; } }

        public CyEqn Zero { get { return m_zero; } }

        public CyEqn One { get { return m_one; } }

        public DralaLix Design { get { return this.m_design; } }

        public CyPtermMgr PtermMgr { get { return this.m_ptermMgr; } }

        public int EpochId { get { return m_epochId; } }
        #endregion

        #region Protected Properties

        protected CyVector<CyEqn> Eqns { get { return m_eqns; } }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Builds an unregistered copy with the given id by cloning each pterm in the source order;
        /// Create(CyEqn) then registers it.
        /// </summary>
        protected CyEqn DeepClone(int id, CyEqn eqn)
        {
            CyEqn ret = new CyEqn(this, id, eqn.PtermCount);
            foreach (CyPterm pt in eqn.Pterms.NonNull)
            {
                CyPterm newPt = this.PtermMgr.Clone(pt);
                ret.pvt_Append(newPt);
            }
            return ret;
        }
        #endregion

        #region Protected Data Members
        private DralaLix m_design;
        private CyPtermMgr m_ptermMgr;
        private CyEqn m_zero;
        private CyEqn m_one;
        private CyVector<CyEqn> m_eqns;
        private int m_deadPtermCount;
        private int m_epochId;
        #endregion
    }
}
