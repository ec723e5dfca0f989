using System;
using System.Diagnostics;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// CyHod represents a "hierarchy of doom". A Hod represents an architectuer
    /// device structural unit.
    /// Hods contains Buses, Boxes, or other Hods as well as an imposed structural
    /// order reflecting how the Hod is laid out in silicon.
    /// </summary>
    [CyTypeMapper]
    [CySerializable(Version = 1u)]
    [System.Runtime.InteropServices.Guid("9D316DA4-8426-4861-98A0-745CB44ED386")]
    public abstract class CyHod : CyCarrier
    {
        #region Public Members

        /// <summary>
        /// Initializes this hod.
        /// </summary>
        public virtual void Initialize()
        {
            // Order matters: hods and buses must exist before boxes are created, and sorting comes
            // last once everything is owned.
            CreateHodsAndBuses();
            CreateBoxes();
            OrderOwned();
        }

        /// <summary>
        /// Prints hod under particular style.
        /// </summary>
        /// <param name="dst">Output writer.</param>
        /// <param name="style">Print style.</param>
        public override void Print(TextWriter dst, CyPrintStyle style)
        {
            switch (style.Level)
            {
                case CyPrintStyleLevel.SHORT:
                case CyPrintStyleLevel.MEDIUM:
                case CyPrintStyleLevel.VERBOSE:
                    {
                        style.PrintIndent(dst);
                        int ownedCount = m_owned.Count;
                        string ownsVerb = "these";
                        string objects = "objects";
                        // Chooses singular wording for exactly one owned object.
                        if (ownedCount == 1)
                        {
                            ownsVerb = "this";
                            objects = "object";
                        }
                        dst.Write(this.GetType().Name);
                        // Assumes every hod has a location; a null location throws here.
                        dst.Write(" Location {0}", this.Location.ToString());
                        dst.WriteLine(" owns {0} {1} {2} {{", ownsVerb, ownedCount, objects);
                        style.IncrIndent();
                        for (int i = 0; i < m_owned.Count; ++i)
                        {
                            m_owned[i].Print(dst, style);
                        }
                        style.DecrIndent();
                        style.PrintIndent(dst);
                        dst.WriteLine("}");
                    }
                    break;
                case CyPrintStyleLevel.TERSE:
                    {
                        int jackCount = 0;
                        int wireCount = 0;
                        // Terse output gives totals over the whole subtree, not just direct
                        // children.
                        this.SumJackWireCount(out jackCount, out wireCount);

                        style.PrintIndent(dst);
                        dst.Write("{0} {1}", this.GetType().Name, this.Location.ToString());
                        dst.WriteLine(" ownedCount={0} jackCount={1} wireCount={2}", m_owned.Count, jackCount, wireCount);
                    }
                    break;
                default:
                    Trace.Fail("unexpected level");
                    break;
            }
        }

        /// <summary>
        /// Performs assertion on this instance.
        /// </summary>
        public override void AssertConsistent()
        {
            foreach (CyCarrier c in m_owned)
            {
                c.AssertConsistent();
            }
        }

        /// <summary>
        /// Performs validation on this instance.
        /// </summary>
        public override void AssertValid()
        {
        }

        /// <summary>
        /// Computes number of owned jacks.
        /// </summary>
        public void SumJackWireCount(out int jackCount, out int wireCount)
        {
            jackCount = 0;
            wireCount = 0;

            foreach (CyCarrier carrier in m_owned)
            {
                if (carrier.IsBox) { jackCount = jackCount + carrier.AsBox.OwnedJackCount; }
                if (carrier.IsBus) { wireCount = wireCount + carrier.AsBus.OwnedWireCount; }
                if (carrier.IsHod)
                {
                    int subJackCount, subWireCount;
                    carrier.AsHod.SumJackWireCount(out subJackCount, out subWireCount);
                    jackCount = jackCount + subJackCount;
                    wireCount = wireCount + subWireCount;
                }
            }
        }

        /// <summary>
        /// Performs sanity check.
        /// </summary>
        public override void SanityCheck()
        {
            foreach (CyCarrier carrier in m_owned)
            {
                carrier.SanityCheck();
            }
        }

        /// <summary>
        /// Determines if carrier is owned by this hod.
        /// </summary>
        /// <param name="carrier">Carrier to check for.</param>
        /// <returns>If found true; otherwise, false.</returns>
        public bool DoesOwn(CyCarrier carrier)
        {
            return m_owned.Contains(carrier);
        }

        /// <summary>
        /// Returns owned carriers.
        /// </summary>
        public CyCarrierVec Owned
        {
            get { return m_owned; }
        }

        #endregion

        #region Constructors and Finalizer

        protected CyHod(CyHod owner, CyLocation loc)
            : base(owner, loc)
        {
            m_owned = new CyCarrierVec();
        }

        /// <summary>
        /// Serialization constructor.
        /// </summary>
        /// <param name="ar">Archive.</param>
        protected CyHod(CyArchiver ar) : base(ar) { }

        #endregion Constructors

        #region Public Methods (internal)

        /// <summary>
        /// Function added to reduce the amount of coupling to the 'long' CyHod.
        /// </summary>
        /// <param name="carrier"></param>
        internal void SetOwning(CyCarrier carrier)
        {
            // Appends without a duplicate check; the owner link is set only if not already this
            // hod.
            m_owned.Add(carrier);
            if (carrier.Owner != this)
            {
                carrier.Owner = this;
            }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Internal member used to orders owned items.
        /// </summary>
        protected void OrderOwned()
        {
            // Sorts this level, then recurses so every nested hod is ordered too.
            Owned.Sort();
            foreach (CyCarrier carrier in Owned)
            {
                if (carrier.IsHod)
                    carrier.AsHod.OrderOwned();
            }
        }

        /// <summary>
        /// Returns true if hod.
        /// </summary>
        public override bool IsHod { get { return true; } }

        #region IDisposable Related

        /// <summary>
        /// Deterministic cleanup interface.
        /// </summary>
        /// <param name="isDisposing">True if member objects to be destroyed should be dispsosed.</param>
        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                // ** Cleanup managed resources **
                foreach (CyCarrier c in Owned)
                {
                    // Owned carriers are disposed before the base, so children go before their
                    // owner.
                    c.Dispose();
                }
            }
            
            base.Dispose(isDisposing);
        }

        #endregion IDisposable Implementation

        /// <summary>
        /// Virtual function to create all hods and buses under this hod (including
        /// this hod).
        /// </summary>
        protected virtual void CreateHodsAndBuses()
        {
            // The base only recurses; overrides create this hod's own parts and should call down
            // so nested hods also build.
            foreach (CyCarrier c in Owned)
            {
                if (c.IsHod)
                    c.AsHod.CreateHodsAndBuses();
            }
        }

        /// <summary>
        /// Virtual function to create all boxes under (and including) this box.
        /// </summary>
        protected virtual void CreateBoxes()
        {
            foreach (CyCarrier c in Owned)
            {
                if (c.IsHod)
                    c.AsHod.CreateBoxes();
            }
        }

        #endregion

        #region Private Members

        private readonly CyCarrierVec m_owned;

        #endregion
    }
}
