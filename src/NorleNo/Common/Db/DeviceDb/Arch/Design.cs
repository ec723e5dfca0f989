/*
 * DralaLix is a design that owns a signal manager, an equation manager, a component-definition
 * manager and a component manager, each built with a reference back to the design. It belongs to a
 * CyDB and uses that DB's name manager. GetStartingSigId picks a signal id start above an older
 * design's ids. Serialization hooks copy the chip's data into m_serData before saving and clear it
 * afterwards. PostDeserializationFixup restores the chip from that data and fixes every component
 * and signal. DralaLixRtl registers itself as its DB's RTL design and creates six component
 * definitions, while DralaLixMapped is an abstract base for mapped designs.
 */
using System.Runtime.InteropServices;
using System.IO;

using NorleNo.Common.Base;
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// DralaLix states types.
    /// </summary>
    [CyTypeMapper, CySerializable(Version = 1), Guid("B4D1E3FC-E10A-4485-81A9-D89B5C75C59A")]
    public class DralaLix
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ar"></param>
        protected DralaLix(CyArchiver ar) //to avoid warning
        {
            // The archiver constructor only passes ar to SuppressUnused and assigns no fields, so
            // the managers and m_db keep their default values here.
            ZalroVio.SuppressUnused( ar ); 
        }

        /// <summary>
        /// Construct an RTL or Mapped Design.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="startingSigId"></param>
        public DralaLix(CyDB db, int startingSigId)
        {
            // The DB is stored before the managers are built, and each manager receives this
            // design.
            m_db = db;
            // startingSigId seeds the signal manager. GetStartingSigId computes a value that
            // avoids clashes with an older design.
            m_sigMgr = new CySigMgr(this, startingSigId);
            m_eqnMgr = new CyEqnMgr(this);
            m_compDefMgr = new CyCompDefMgr(this);
            m_compMgr = new CyCompMgr(this);

            // The chip and its serialization data start null. Subclasses set the chip through the
            // protected Chip setter or m_chip.
            m_chip = null;   // until initialized.
            m_serData = null;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Configure so that there will be no conflict for sig Ids between a new design, and some older version of the design.
        /// </summary>
        /// <param name="other">other design (the older version)</param>
        /// <returns></returns>
        public static int GetStartingSigId(DralaLix other)
        {
            const int REMAP_GUID = 8192;

            // With no older design, numbering starts at 1.
            if (other == null) return 1;

            // The older design's highest in-use id is doubled and then offset by REMAP_GUID. For
            // example, a highest id of 100 gives 100 * 2 + 8192 = 8392.
            return other.SigMgr.MaxInUseSigId * 2 + REMAP_GUID; // sig-ids are unique up to the highest one in use, plus 2 times for RTL and maaped-design copies, 
        }

        /// <summary>
        /// Validate class internal consistency.
        /// </summary>
        public void AssertValid()
        {
            // Only the four managers are validated. The chip is not checked.
            SigMgr.AssertValid();
            EqnMgr.AssertValid();
            CompDefMgr.AssertValid();
            CompMgr.AssertValid();
        }

        /// <summary>
        /// Print Design.
        /// </summary>
        /// <param name="dst"></param>
        /// <param name="style"></param>
        public void Print(TextWriter dst, CyPrintStyle style)
        {
            // The header is written at every level, including levels the switch below does not
            // handle.
            CyPrintStyle.PrintHeader(dst, style, "Design");

            switch (style.Level)
            {
                case CyPrintStyleLevel.VERBOSE:
                case CyPrintStyleLevel.TERSE:
                case CyPrintStyleLevel.TERSE_MEM:
                    {
                        SigMgr.Print(dst, style);
                        EqnMgr.Print(dst, style);

                        // The product-term manager is reached through the equation manager and
                        // printed right after it.
                        EqnMgr.PtermMgr.Print(dst, style);

                        CompDefMgr.Print(dst, style);
                        CompMgr.Print(dst, style);

                        // The chip is optional, so it is printed only when one has been attached.
                        if (Chip != null)
                        {
                            Chip.Print(dst, style);
                        }

                        dst.WriteLine();

                        CyPrintStyle.PrintIndent(dst, style);
                        dst.WriteLine("TotalItemCount(Design) = " + ItemCount);
                        break;
                    }
                case CyPrintStyleLevel.TERSEST:
                    {
                        CyPrintStyle.PrintIndent(dst, style);
                        dst.WriteLine("TotalItemCount(Design) = " + ItemCount);
                        break;
                    }
            }
        }

        /// <summary>
        /// Replace signal 'from' with signal 'to'.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        public void ReplaceSignal(CySignal from, CySignal to)
        {
            // The two-argument form always passes insOnly as true.
            ReplaceSignal(from, to, true);
        }

        /// <summary>
        /// Replace signal 'from' with signal 'to'.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="insOnly"></param>
        public void ReplaceSignal(CySignal from, CySignal to, bool insOnly)
        {
            // Equations are updated first, then components. Only the component manager receives
            // insOnly.
            EqnMgr.ReplaceSignal(from, to);
            CompMgr.ReplaceSignal(from, to, insOnly);
        }

        #endregion Methods
        #region Properties

        /// <summary>
        /// Designs always have a parent db.
        /// </summary>
        public CyDB DB
        {
            get { return m_db; }
        }

        public CySigMgr SigMgr
        {
            get { return m_sigMgr; }
        }

        public CyEqnMgr EqnMgr
        {
            get { return m_eqnMgr; }
        }

        public CyCompMgr CompMgr
        {
            get { return m_compMgr; }
        }

        /// <summary>
        /// Chip currently associated with the DB
        /// </summary>
        public CyChip Chip
        {
            get { return m_chip; }
            protected set { m_chip = value; }
        }

        /// <summary>
        /// Name manager instance referenced by this Design
        /// </summary>
        public CyNameMgr NameMgr
        {
            // The design has no name manager of its own. It returns its DB's manager, so the
            // design and the DB share one set of names.
            get { return DB.NameMgr; }
        }

        public CyCompDefMgr CompDefMgr
        {
            get { return m_compDefMgr; }
        }

        /// <summary>
        /// Get the total Item count for this design.
        /// </summary>
        internal int ItemCount
        {
            get
            {
                // The count sums the four managers. For example, 10 signals, 5 equations, 6
                // definitions and 20 components give 41.
                int sum = 0;

                sum += SigMgr.ItemCount;
                sum += EqnMgr.ItemCount;
                sum += CompDefMgr.ItemCount;
                sum += CompMgr.ItemCount;

                return sum;
            }
        }

        #endregion Properties
        #region Fields and Members

        private CyDB m_db;

        private CySigMgr m_sigMgr;
        private CyEqnMgr m_eqnMgr;
        private CyCompDefMgr m_compDefMgr;
        private CyCompMgr m_compMgr;

        /// <summary>
        /// The chip carries CyNonSerializable. Its state goes through m_serData around
        /// serialization instead.
        /// </summary>
        [CyNonSerializable]
        protected CyChip m_chip;
        private CyChipSerData m_serData;
        #endregion Fields and Members
        #region V2 Serialization methods

        [CyOnBeforeSerializationV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void OnBeforeSerializationV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            // The chip's data is captured just before saving. When there is no chip, m_serData is
            // left as it was.
            if (m_chip != null)
            {
                m_serData = m_chip.SerializationData();
            }
        }

        [CyOnAfterSerializationV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void OnAfterSerializationV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            // The snapshot is dropped after saving, so it is not kept on the live design.
            m_serData = null;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyOnDeserializationFixupV2]
        private void OnDeserializationFixupV2(CyInstanceDesc id, CyClassDesc cd)
        {
            // The deserialization fixup hook ignores both of its arguments. The real fixup happens
            // in PostDeserializationFixup.
            ZalroVio.SuppressUnused(id);
            ZalroVio.SuppressUnused(cd);
        }

        #endregion

        #region Virtual Methods
        public virtual CyErr PostDeserializationFixup()
        {
            // The chip is restored only when both the chip and its saved data exist. The data is
            // then cleared, so a second call does not restore it again.
            if (m_chip != null && m_serData != null)
            {
                m_serData.RestoreSerializationInfo(m_chip);
                m_serData = null;
            }

            // Components are fixed up first, then signals, and the method always returns CyErr.Ok.
            foreach (CyComp comp in CompMgr)
            {
                comp.PostDeserializationFixup();
            }

            foreach (CySignal signal in SigMgr)
            {
                signal.PostDeserializeFixup();
            }

            return CyErr.Ok;
        }
        #endregion
    };

    //
    // DralaLixMapped states types.
    //
    [CyTypeMapper, CySerializable(Version = 1), Guid("763F015F-FAD4-4e1e-A516-CFE97FCF2EFB")]
    public abstract class DralaLixMapped : DralaLix
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ar"></param>
        protected DralaLixMapped(CyArchiver ar)
            : base(ar)
        {
        }

        /// <summary>
        /// Construct an RTL or Mapped Design.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="startingSigId"></param>
        protected DralaLixMapped(CyDB db, int startingSigId)
            : base(db, startingSigId)
        {
        }

        #endregion Constructors
    };

    //
    // DralaLixRtl states types.
    //
    [CyTypeMapper, CySerializable(Version = 1), Guid("65591371-D3EA-4f4f-90B9-28AB014CD4A7")]
    public class DralaLixRtl : DralaLix
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ar"></param>
        protected DralaLixRtl(CyArchiver ar)
            : base(ar)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="startingSigId"></param>
        public DralaLixRtl(CyDB db, int startingSigId)
            : base(db, startingSigId)
        {
            // The constructor runs Init, so the DB points at this design once construction
            // finishes.
            Init();
        }

        #endregion Constructors
        #region Properties

        public CyCompDefBuf CompDefBuf
        {
            get { return m_compDefBuf; }
        }

        public CyCompDefBufoe CompDefBufoe
        {
            get { return m_compDefBufoe; }
        }

        public CyCompDefDsrffe CompDefDsrffe
        {
            get { return m_compDefDsrffe; }
        }

        public CyCompDefEqn CompDefEqn
        {
            get { return m_compDefEqn; }
        }

        public CyCompDefTsrff CompDefTsrff
        {
            get { return m_compDefTsrff; }
        }

        public CyCompDefABufInternal CompDefABufInternal
        {
            get { return m_compDefABufInternal; }
        }

        #endregion Properties
        #region Methods

        protected void Init()
        {
            // This design is registered as the DB's RTL design, replacing any earlier one.
            DB.RtlDesign = this;

            // Six built-in component definitions are created, each bound to this design, and are
            // exposed through the read-only properties above.
            m_compDefBuf = new CyCompDefBuf(this);
            m_compDefBufoe = new CyCompDefBufoe(this);
            m_compDefDsrffe = new CyCompDefDsrffe(this);
            m_compDefEqn = new CyCompDefEqn(this);
            m_compDefTsrff = new CyCompDefTsrff(this);
            m_compDefABufInternal = new CyCompDefABufInternal(this);
        }

        #endregion Methods
        #region Fields and Members	

        /// <summary>
        /// These fields are set only in Init and stay null when the design is built through the
        /// archiver constructor.
        /// </summary>
        private CyCompDefBuf m_compDefBuf;
        private CyCompDefBufoe m_compDefBufoe;
        private CyCompDefDsrffe m_compDefDsrffe;
        private CyCompDefEqn m_compDefEqn;
        private CyCompDefTsrff m_compDefTsrff;
        private CyCompDefABufInternal m_compDefABufInternal;

        #endregion Fields and Members
    };

#pragma warning restore 1591
};
