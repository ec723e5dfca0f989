using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using System.Linq;

namespace NorleNo.Common.Db.GarreTec
{
    // signal: It represents a name-bit correspondence.

    /// <summary>
    /// TYPENAME level SIGNAL 
    /// The signal objects the name of the signal is in its FullName.
    /// </summary>
    [DebuggerDisplay("Signal {m_baseName} {m_type} used={m_useCount}")]
    [CySerializable(Version = 1), Guid("6C6479A0-F824-4335-8374-5FFD16803B91")]
    [CyTypeMapper]
    public class CySignal
    {
        /// <summary>
        /// the model that holds this signal
        /// </summary>
        private CySsModel m_model;

        /// <summary>
        /// the creator
        /// </summary>
        private CySignalCreator m_creator;
        
        /// <summary>
        /// must be unique
        /// </summary>
        private string m_baseName;

        /// <summary>
        /// The canonical synthesized signal name
        /// </summary>
        private GarreTecName m_fullName;

        /// <summary>
        /// recalculated with each full name recalculation
        /// </summary>
        [CyNonSerializable]
        private CyBitStatusArray m_bitStatusArray;

        /// <summary>
        /// Goes up on each pvt_Acquire and down on each Release; when it reaches 0,
        /// MaybePurgeSignal removes the signal and stores the sentinel -20070518.
        /// </summary>
        private int m_useCount;
        
        /// <summary>
        /// Staged count that ActivateAltUseCount copies into m_useCount.
        /// </summary>
        [CyNonSerializable]
        private int m_altUseCount;
        
        /// <summary>
        /// This class maintains a strict 1:1 mapping of segments to terminals
        /// So,
        /// MaxUseIndex == Terminals.Keys.Max
        /// MinUseIndex == Terminals.Keys.Min
        /// 
        /// Summary: A signal now strictly owns only those segments that 
        /// overlap with the overall bit-range of the signal at present.
        /// 
        /// Further, the signal now owns more segments than designed,
        /// because of:
        /// 
        /// //wire [3:0] SIGNAL_NAME; NOT VALID!!!!
        /// wire bob; 
        /// assign bob = SIGNAL_NAME[1];
        /// nandgate B1 (SIGNAL_NAME[2]);
        /// nandgate B2 ({bob, SIGNAL_NAME[3:2]}); VALID!! the {A,B,C} operation preserves the original names.
        /// 
        /// When CySchematic.AcquireSignal is called, and the desired signal already exists
        /// CySignal.HandOffSegmentsTo() is called. (0.9.15)
        /// 
        /// Formerly, a segment may span the desgired MinUse, thus
        /// a sigseg was never 'useless' and never needed to be removed from the session!
        /// There are active, issued, references to numbers (see 0.9.15)
        /// that may not be used any more.
        /// </summary>
        private CyDictionary<string, CySigSeg> m_sigSegs;

        /// <summary>
        /// Cleared by every change to the segments; FullNetName and BitStatusArray recompute lazily
        /// when they see it false.
        /// </summary>
        [CyNonSerializable]
        private bool m_isUpToDate;

        //used by qw_info
        [CyNonSerializable]
        private CyTermType m_type = CyTermType.UNDEFINED;

        /// <summary>
        /// Per-bit cache of netlist names; it is never invalidated, so names stay fixed after their
        /// first use.
        /// </summary>
        [CyNonSerializable]
        private Dictionary<int, string> m_netlistName;

        internal CySignal(string baseName, CySsModel model)
        {
            m_model = model;
            m_creator = CySignalCreator.INVALID;
            m_baseName = baseName;
            m_fullName = new GarreTecName(GarreTecNameType.NETNAME);
            m_sigSegs = new CyDictionary<string, CySigSeg>();
            m_bitStatusArray = new CyBitStatusArray(this);
            SetIsNotUpToDate();
        }

        protected CySignal(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);    // for now deserialization isn't ar based so ar isn't used
            m_bitStatusArray = new CyBitStatusArray(this);
        }

        #region Public API
        /// <summary>
        /// Only input and inout terminal creators may replace an existing creator in pvt_Acquire.
        /// </summary>
        public static bool IsTermAndWireIsOK(CySignalCreator creator)
        {
            return creator == CySignalCreator.INPUT_TERMINAL ||
                   creator == CySignalCreator.INOUT_TERMINAL;
        }

        public static bool IsTerm(CySignalCreator creator)
        {
            switch (creator)
            {
            case CySignalCreator.INPUT_TERMINAL:
            case CySignalCreator.INOUT_TERMINAL:
            case CySignalCreator.OUTPUT_TERMINAL:
                return true;
            default:
                return false;
            }
        }

        public static CySignalCreator GetTermCreator(CyTermDir dir)
        {
            switch (dir)
            {
            case CyTermDir.INPUT:
                return CySignalCreator.INPUT_TERMINAL;
            case CyTermDir.OUTPUT:
                return CySignalCreator.OUTPUT_TERMINAL;
            case CyTermDir.INOUT:
                return CySignalCreator.INOUT_TERMINAL;
            default:
                return CySignalCreator.INVALID;
            }
        }

        /* public api used by generator */
        public CySigSeg pvt_GrabSigSeg(string name)
        {
            // force this netname to be parsed, thus
            // throwing exceptions if the netname is "malformed"
            var netname = new GarreTecName(name, GarreTecNameType.NETNAME);
            CySigSeg sigseg;
            // The dictionary is keyed by the exact netname string, so two spellings of the same
            // range give two separate segments.
            if(m_sigSegs.TryGetValue(name, out sigseg) == false)
            {
                // create a new sigseg that lives IN this signal's name
                sigseg = new CySigSeg(name, this);

                // 0.9.15
                // the client can possibly add more sigsegs into the session,
                // eventually exceeding the bit-range of the signal as known at some
                // point in time.  This scheme is effectively lazy contact info evaluation.
                // T05590 :(
                m_sigSegs.Add(name, sigseg);
                // A new segment can widen the signal's range, so the full name and bit status must
                // be recomputed.
                SetIsNotUpToDate();
            }
            return sigseg;
        }

        public CySsModel Model
        {
            get { return m_model; }
        }
        
        public CySignalCreator Creator
        {
            get { return m_creator; }
        }

        public string BaseName
        {
            get { return m_baseName; }
        }

        /// <summary>
        /// used by message annotator
        /// </summary>
        public string LowerCasedBaseName
        {
            get { return m_baseName.ToLower(); }
        }

        public GarreTecName FullNetName
        {
            get { if( !IsUpToDate) { MakeUpToDate(); } return m_fullName; }
        }

        public string GetNetlistName(int bitPos)
        {
            // The result is used without a null check below, so this method needs the model to be
            // a CySchematic.
            CySchematic schematic = Model as CySchematic;  // can be null
            if (m_netlistName == null)
            {
                m_netlistName = new Dictionary<int, string>();
            }

            if (!m_netlistName.ContainsKey(bitPos))
            {
                string prefix = "";
                if (schematic.ParentInst != null)
                {
                    prefix = schematic.ParentInst.NetlistName;
                }

                // Strips the backslash escape from the parent name. This assumes the name is
                // wrapped as \...\, so both the first and last characters are dropped.
                if (prefix.StartsWith(@"\"))
                {
                    prefix = prefix.Substring(1, prefix.Length - 2);
                }

                if (!string.IsNullOrEmpty(prefix))
                {
                    prefix += ":";
                }

                // Example: with parent "U1" and signal a[3:0], bit 2 gives \U1:a_2\. The name is
                // escaped because it contains a colon.
                string retVal = prefix + FullNetName.BaseName;
                if (!FullNetName.IsScalar)
                {
                    retVal += "_" + bitPos;
                }
                if (retVal.IndexOf(':') >= 0)
                {
                    retVal = string.Format("\\{0}\\", retVal);
                }

                m_netlistName[bitPos] = retVal;
            }

            return m_netlistName[bitPos];
        }

        private void pvt_SetFullName(string value)
        {
            m_fullName.UserGivenName = value;
        }

        public IEnumerable<CySigSeg> SigSegs
        {
            get { return m_sigSegs.Values; }
        }

        public CyBitStatusArray BitStatusArray
        {
            get
            {
                if (!IsUpToDate)
                {
                    MakeUpToDate();
                }
                return m_bitStatusArray;
            }
        }

        public bool IsConnectedToSchTerm(int sigBit)
        {
            // Bits outside the signal's overall range are never connected.
            if(FullNetName.MinIndex <= sigBit && sigBit <= FullNetName.MaxIndex)
            {
                foreach(CySigSeg seg in GetAssociatedSigSegs(sigBit))
                {
                    foreach(CyTerminal term in seg.Terminals)
                    {
                        if(term.IsSchematicTerminal)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public IEnumerable<CySigSeg> GetAssociatedSigSegs(int sigBit)
        {
            foreach (CySigSeg seg in SigSegs)
            {
                if (seg.FullName.MinIndex <= sigBit &&
                    sigBit <= seg.FullName.MaxIndex)
                {
                    yield return seg;
                }
            }
        }

        public IEnumerable<CySigSeg> GetAssociatedSigSegs(IEnumerable<int> sigBits)
        {
            // The dictionary removes duplicates, because a segment that spans several requested
            // bits is yielded only once.
            CyDictionary<CySigSeg, int> dict = new CyDictionary<CySigSeg, int>();
            foreach (int sigBit in sigBits)
            {
                IEnumerable<CySigSeg> segs = GetAssociatedSigSegs(sigBit);
                foreach (CySigSeg seg in segs)
                {
                    if (!dict.ContainsKey(seg))
                    {
                        dict.Add(seg, 0);
                    }
                }
            }
            return dict.Keys;
        }

        public IEnumerable<CyTerminal> GetAssociatedSchTerms(int ix)
        {
            foreach (CySigSeg seg in GetAssociatedSigSegs(ix))
            {
                foreach (CyTerminal term in seg.Terminals)
                {
                    if (term.IsSchematicTerminal)
                    {
                        yield return term;
                    }
                }
            }
        }

        public int GetConnectedItemCount(int ix)
        {
            // Sums every direction of instance and schematic connection on the bit; connection
            // points are not counted.
            int connectedItems = BitStatusArray.GetBitStatus(ix, CyBitStatus.INSTANCE_INOUT);
            connectedItems += BitStatusArray.GetBitStatus(ix, CyBitStatus.INSTANCE_INPUT);
            connectedItems += BitStatusArray.GetBitStatus(ix, CyBitStatus.INSTANCE_OUTPUT);
            connectedItems += BitStatusArray.GetBitStatus(ix, CyBitStatus.SCHEMATIC_INOUT);
            connectedItems += BitStatusArray.GetBitStatus(ix, CyBitStatus.SCHEMATIC_INPUT);
            connectedItems += BitStatusArray.GetBitStatus(ix, CyBitStatus.SCHEMATIC_OUTPUT);
            return connectedItems;
        }

        public CyTermType Type
        {
            get { return m_type; }
            set { m_type = value; }
        }
        #endregion

        #region Private API
        internal int UseCount
        { 
            get { return m_useCount; }
        }


        // Signal recovery!
        internal void MaybePurgeSignal()
        {
            // 
            // The assigned value is always less than zero.  Very useful debugging.
            // 
            if (m_useCount == 0)
            {
                // also blank "creator" and "lsb/msb".
                m_useCount = -20070518;
                m_creator = CySignalCreator.INVALID;
                Model.RemoveSignal(this);
                SetIsNotUpToDate();
            }
        }


        public void pvt_Acquire(CySignalCreator creator)
        {
            // we are "interested" in remembering the creator of 
            // the current connectable.

            // not only that, we can say more than that. If the creator 
            // is a terminal, and it's the only terminal that's interested 
            // in this signal, the signal takes on that identity.
            if (m_useCount == 0)
            {
                m_creator = creator;
            }

            // should be safe to just set this as last-in-wins, since we can only get a
            // wire by user name if it wasn't coercing to a terminal name to start with.
            if (creator != m_creator && creator != CySignalCreator.WIRE_BY_USER_NAME)
            {
                if (IsTermAndWireIsOK(creator))
                {
                    m_creator = creator;
                }
                else
                {
                    // nothing to do here!
                }
            }
            m_useCount++;
        }

        /// <summary>
        /// signal purge.
        /// This method is used during the post-midnight cleanup phase of schematic verification and analysis.
        /// This is where hierarchical "virtual" signals are deleted.
        /// </summary>
        /// <param name="creator"></param>
        internal void Release(CySignalCreator creator)
        {
            // Releasing an input or inout terminal resets the creator to WIRE_BY_USER_NAME before
            // the count drops.
            if (IsTermAndWireIsOK(creator))
            {
                // we got a name for a wire, but the object was already known as
                // a terminal. this same terminal is now the driver of its driving 
                // signal.  
                // The creator of the driver is still saved as a terminal we can ignore the wire
                m_creator = CySignalCreator.WIRE_BY_USER_NAME;
            }

            m_useCount--;
            MaybePurgeSignal();
        }

        /// <summary>
        /// signal_bit_range purge.
        /// </summary>
        /// <param name="s"></param>
        public void PurgeDeadSigSeg(CySigSeg s)
        {
            // Removal is by name, so this removes whatever segment is currently registered under
            // that name.
            m_sigSegs.Remove(s.Name);
            SetIsNotUpToDate();
        }

        /// <summary>
        /// Recalculate the original signal's name based on all available information.
        /// This may be true name space(NETNAME) information or possibly 
        /// LABELLED_TO_INST/LABELLED_TO_SCHEM.
        /// </summary>
        private void CalcFullName()
        {
            bool first = true;
            int origLSB = 0;
            int origMSB = 0;
            bool isScalar = true;
            int descendingCount = 0, ascendingCount = 0;

            foreach (CySigSeg seg in SigSegs)
            {
                var names = new GarreTecName(seg.Name);
                isScalar = isScalar && names.IsScalar;
                var lsb = names.MinIndex;
                var msb = names.MaxIndex;
                // The overall range spans from the smallest low index to the largest high index.
                // For example, segments a[1:0] and a[5:4] give a[5:0].
                if (first || lsb < origLSB) origLSB = lsb;
                if (first || msb > origMSB) origMSB = msb;
                first = false;
                if (names.Width > 1)
                {
                    if (names.IsDownTo) descendingCount++;
                    else ascendingCount++;
                }
            }

            // The signal stays scalar only if every segment is scalar; a signal with no segments
            // is also scalar.
            if (isScalar)
            {
                pvt_SetFullName(BaseName);
            }
            else
            {
                // Direction follows the majority of multi-bit segments, and a tie means
                // descending. A range of 0..5 gives a[5:0] when descending and a[0:5] when
                // ascending.
                bool downTo = (descendingCount >= ascendingCount);
                int msb = ( downTo ) ? origMSB : origLSB;
                int lsb = ( downTo ) ? origLSB : origMSB;

                pvt_SetFullName(string.Format("{0}[{1}:{2}]", BaseName, msb, lsb));
            }
        }


        internal CySchematic Schematic
        {
            get { return Model as CySchematic; }
        }

        internal int AltUseCount
        {
            get { return m_altUseCount; }
            set { m_altUseCount = value; }
        }

        /// <summary>
        /// This is used in 
        /// CySchematic::CommitAddSignalOffsets
        /// must be func.
        /// </summary>
        internal void ActivateAltUseCount( CyVector<CySignal> deadSigs )
        {
            // Commits the staged count; a signal left at zero is handed back in deadSigs instead
            // of being purged here.
            m_useCount = m_altUseCount;
            if( m_useCount == 0 )
            {
                deadSigs.Add(this);
            }
        }

        public void Print(TextWriter tw)
        {
            string strName = BaseName;
            GarreTecName fullNetName = FullNetName;
            string bit_type = "bit"; // fake default
            if(fullNetName.IsNotScalar)
            {
                string downtoOrTo = "to";
                if (fullNetName.IsDownTo)
                {
                    downtoOrTo = "downto";
                }
// ReSharper disable RedundantStringFormatCall
                bit_type = string.Format("bit_vector ( {0} {2} {1} )",
                                                fullNetName.LeftIndex, fullNetName.RightIndex, downtoOrTo);
// ReSharper restore RedundantStringFormatCall
            }
// ReSharper disable RedundantStringFormatCall
            tw.WriteLine("signal {0} : {1};", strName, bit_type);
// ReSharper restore RedundantStringFormatCall
        }


        internal void GenerateVerilog(TextWriter dst, CyPrintStyle style)
        {
            string strWidth = "";
            if (FullNetName.IsNotScalar)
            {
                // Writes the Verilog declaration; a scalar wire is written with no width.
                strWidth = string.Format("[{0}:{1}] ", 
                    FullNetName.LeftIndex, FullNetName.RightIndex);
            }

            style.PrintIndent(dst);
            dst.WriteLine("wire {0}{1};", strWidth, BaseName);
        }
        #endregion

        #region Elaboration
        /// <summary>
        /// deep copy signal with zero refcount and up-to-date status.
        /// </summary>
        internal CySignal CopyForElaboration(Dictionary<CyTerminal, CyTerminal> termMap, CySsModel modelCopy)
        {
            // The constructor marks the copy not up to date and registers it with modelCopy as
            // changed.
            CySignal sigCopy = new CySignal(BaseName, modelCopy);
            // The full name is copied from the source, which also brings the source up to date.
            sigCopy.m_fullName = new GarreTecName(FullNetName);
            sigCopy.m_creator = m_creator;
            sigCopy.m_type = m_type;
            // The use count is copied, but segment refcounts are rebuilt from the mapped
            // terminals.
            sigCopy.m_useCount = m_useCount;

            CySigSeg segCopy;
            foreach(CySigSeg seg in SigSegs)
            {
                segCopy = seg.CopyForElaboration(termMap, sigCopy);
                sigCopy.m_sigSegs.Add(segCopy.Name, segCopy);
            }

            return sigCopy;
        }
        #endregion

        #region Helper Methods

        private void MakeUpToDate()
        {
            CalcFullName();
            // The full name must be computed first, because the bit status array is sized from it.
            m_bitStatusArray.CalcBitStatus(m_fullName);
            m_isUpToDate = true;
        }

        private bool IsUpToDate
        {
            get { return m_isUpToDate; }
        }

        internal void SetIsNotUpToDate()
        {
            m_isUpToDate = false;
            // Every invalidation is also reported to the model, so the model needs to exist before
            // any change.
            Model.AddChangedSignal(this);
        }
        #endregion
    }
}
