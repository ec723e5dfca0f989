using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    // signal_bit_seg: literally, a netname refers to a signal segment
    // segments can be compared by step or by containment
    // but it is errorneous for any 2 segments ever to overlap, and 
    // they NEVER do, (I believe) in S3DB.
    // no-ho: it is entirely possible for a segment to overlap, and
    // not be an error. Take the case of ACTIVECLOCK16_19.v.
    // reg[4] ctr_reg   continuous assignment, updated every time.
    // There are two segment pairs ctr_reg[1:2] and ctr_reg[3:4],
    // but both of them contain an access to the union.
    // The same issue exists with reg[1:4] ctr_parallel_load_reg
    // although only[1:2] is sourced. The other bits are matched by
    // the output segments.


    /// <summary>
    /// NETNAME level SIGSEG
    /// This object is the "netname" object.
    /// The SIGSEG object name is the the netname.
    /// This layer does not do much other than track reference counts.
    /// </summary>
    [CySerializable(Version = 1), Guid("224C0C65-80A5-413e-B7CE-AED0FC60F482")]
    [CyTypeMapper]
    [DebuggerDisplay("SigSeg {m_name} *terms={m_terminals.Count} *connectables={m_connectables.Count}")]
    public class CySigSeg
    {
        /// <summary>
        /// canonical full name of the segment name
        /// </summary>
        string m_name;

        /// <summary>
        /// canonical full signal object
        /// </summary>
        readonly CySignal m_signal;

        /// <summary>
        /// Rebuilt from m_name by the constructor and by DeserializationFixup, because it is not
        /// serialized.
        /// </summary>
        [CyNonSerializable]
        private GarreTecName m_fullName; //parsed canonical full name of the segment name

        // full list of associated terminals
        [CyNonSerializable]
        HashSet<CyTerminal> m_terminals;

        /// <summary>
        /// Lazily built, name-ordered copy of m_terminals; set to null whenever m_terminals changes
        /// so Terminals rebuilds it.
        /// </summary>
        [CyNonSerializable]
        List<CyTerminal> m_sortedTerminals;

        /// <summary>
        /// Maps each connectable to how many times it was inserted; an entry is removed once its
        /// count drops to zero.
        /// </summary>
        [CyNonSerializable] 
        CyDictionary<ICyConnectable, int> m_connectables;


        /// <summary>
        /// Counts terminals plus connectable insertions; it reaches the sentinel -57005 once the
        /// segment is purged.
        /// </summary>
        [CyNonSerializable]
        int m_refcount;


        #region Temp vars used by Session.ReloadAndElaborate()
        /// <summary>
        /// When set, this overrides both driver checks: true means driven and false means undriven.
        /// </summary>
        [CyNonSerializable]
        bool? m_forceDriven = null; // will be null except in special cases
        #endregion

        /// <summary>
        /// Starts with refcount 0, so nothing purges the segment until the first insert and remove
        /// pair.
        /// </summary>
        internal CySigSeg(string name, CySignal signal, bool? forceDriven = null)
        {
            m_name = name;
            m_signal = signal;
            m_fullName = new GarreTecName(m_name);
            m_terminals = new HashSet<CyTerminal>();
            m_connectables = new CyDictionary<ICyConnectable, int>();
            m_refcount = 0;
            m_forceDriven = forceDriven;
        }

        /// <summary>
        /// Deserialization path; m_name and m_signal come from the archiver, and m_fullName is
        /// restored in DeserializationFixup.
        /// </summary>
        protected CySigSeg(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);    // for now deserialization isn't ar based so ar isn't used

            m_terminals = new HashSet<CyTerminal>();
            m_connectables = new CyDictionary<ICyConnectable, int>();
            m_refcount = 0;
        }

        #region Public API
        public GarreTecName FullName
        {
            get { return m_fullName; }
        }

        public string Name
        {
            get { return m_name; }
        }

        public CySignal Signal
        {
            get { return m_signal; }
        }

        public IEnumerable<CyTerminal> Terminals
        {
            get
            {
                // The cached list is shared with callers until the next insert or remove
                // invalidates it.
                if (m_sortedTerminals == null)
                {
                    m_sortedTerminals = new List<CyTerminal>(m_terminals);
                    m_sortedTerminals.Sort(
                        delegate(CyTerminal term1, CyTerminal term2)
                        {
                            return term1.CanonicalName.CompareTo(term2.CanonicalName);
                        });
                }
                return m_sortedTerminals;
            }
        }

        public int TerminalCount
        {
            get { return m_terminals.Count; }
        }


        public IEnumerable<ICyConnectable> Connectables
        {
            get { return m_connectables.Keys; }
        }


        public int ConnectableCount
        {
            get { return m_connectables.Count; }
        }

        /// <summary>
        /// Used exclusively by CyNetlist during:
        /// 1) elaboration
        /// 2) labelNets
        /// 3) findOrphanNets
        /// </summary>
        public bool NetlistHasNoDrivers()
        {
            // A forced value takes priority over the driver flag copied during elaboration.
            if(m_forceDriven != null)
            {
                return ! m_forceDriven.Value;
            }
            // Set only by CopyForElaboration; on a segment that was not copied it keeps its
            // default of false.
            return m_sourceHadNoDrivers;
        }


        /* public api, used by mapper,router and fitter */
        public bool HasNoDrivers()
        {
            if (m_forceDriven != null)
            {
                return !m_forceDriven.Value;
            }

            // Analog and annotation nets always count as driven, and unknown types always count as
            // undriven.
            switch (Signal.Type)
            {
            case CyTermType.ANALOG:
            case CyTermType.ANNOTATION:
                return false;
            case CyTermType.DIGITAL:
                // The name is parsed again here instead of reusing m_fullName; for a scalar, the
                // Min and Max indexes cover a single bit.
                GarreTecName thisSegName = new GarreTecName(m_name);
                int minIndex = thisSegName.MinIndex;
                int maxIndex = thisSegName.MaxIndex;
                CyBitStatusArray bsa = Signal.BitStatusArray;
                // The segment is driven if any bit in its range has an instance output or inout,
                // or a schematic input or inout, because a schematic input feeds the net from
                // outside.
                for (int bitPos = minIndex; bitPos <= maxIndex; bitPos++)
                {
                    if (bsa.GetBitStatus(bitPos, CyBitStatus.INSTANCE_OUTPUT) != 0 ||
                            bsa.GetBitStatus(bitPos, CyBitStatus.INSTANCE_INOUT) != 0 ||
                            bsa.GetBitStatus(bitPos, CyBitStatus.SCHEMATIC_INPUT) != 0 ||
                            bsa.GetBitStatus(bitPos, CyBitStatus.SCHEMATIC_INOUT) != 0)
                    {
                        return false;
                    }
                }
                return true;
            default:
                return true;
            }
        }
        #endregion

        #region Private API

        /* private api : record BELONGS inside signal_bit_seg */
        /* public api, used and f*cked with by generator! */
        public void pvt_InsertTerminal(CyTerminal terminal)
        {
            // A null terminal is logged and ignored, so the refcount and the signal state stay
            // unchanged.
            if (terminal == null) // I can't believe this is actually happening!
            {
                CyApp.CurrentLogFileMsgMgr.WriteLine
                    (
                    "Error: CySigSeg.pvt_InsertTerminal was called with a null terminal. " +
                    Environment.StackTrace
                    );
                return;
            }
            // The increment comes before the old segment is detached, so a move within the same
            // segment never drops the count to zero and purges it.
            RefCount++;
            Signal.SetIsNotUpToDate();
            // once you acquire a signal object 
            // no matter what happens during element elaboration
            // that signal object lasts until deletion.
            // here we should force that every terminal that is part of the original sigseg has a sigseg
            // if you want to preserve what your sigseg "was"
            // copy it to your session, but you can't register it with a signal
            // and you can't move it.
            if (terminal.SigSeg != null)
            {
                // A terminal belongs to at most one segment; detaching it drops the old segment's
                // refcount and may purge that segment.
                terminal.SigSeg.pvt_RemoveTerminal(terminal);
            }
            if (terminal.Connectable != null && terminal.Connectable.pvt_ConnNode != null
                && terminal.Connectable.pvt_ConnNode is CyConnNode)
            {
                CyConnNode connnode = (CyConnNode)terminal.Connectable.pvt_ConnNode;
                // A conn node cached for another segment is cleared so it cannot keep pointing at
                // a stale segment.
                if (connnode.SigSeg != this)
                {
                    connnode.pvt_NukeSigSeg();
                }
            }
            m_terminals.Add(terminal);
            // Invalidates the sorted cache, because the set has changed.
            m_sortedTerminals = null;
            terminal.SetSigSegBackLink(this);
        }


        /* private api : record BELONGS inside signal_bit_seg */
        /* public api, used and f*cked with by generator! */
        public void pvt_RemoveTerminal(CyTerminal terminal)
        {
            // The back link is cleared first; the refcount decrement comes last because it can
            // purge this segment from its signal.
            terminal.SetSigSegBackLink(null);
         
            m_terminals.Remove(terminal);
            m_sortedTerminals = null;
            Signal.SetIsNotUpToDate();
            // If this was the last reference, the setter purges the segment, so the caller must
            // not reuse it afterwards.
            RefCount--;
        }

        /* private api : record BELONGS inside signal_bit_seg */
        public void pvt_InsertConnectable(ICyConnectable c)
        {
            // Every insertion counts, including a duplicate of the same connectable, and each one
            // needs a matching remove.
            RefCount++;
            Signal.SetIsNotUpToDate();
            if(m_connectables.ContainsKey(c))
            {
                m_connectables[c]++;
            }
            else
            {
                m_connectables[c] = 1;
            }
        }

        /* private api : record BELONGS inside signal_bit_seg */
        public void pvt_RemoveConnectable(ICyConnectable c)
        {
            // The connectable must already be present; removing an unknown one throws instead of
            // being ignored.
            m_connectables[c]--;
            if ( m_connectables[c] <= 0 )
            {
                m_connectables.Remove(c);
            }
            RefCount--;
            Signal.SetIsNotUpToDate();
        }

        public CySigSegState SigSegState
        {
            get{ return CalcSigSegState(); }
        }

        internal CySigSegState CalcSigSegState()
        {
            CySigSegState state;
            CyBitStatusArray bsa = m_signal.BitStatusArray;
            GarreTecName segName = new GarreTecName(m_name);
            int thisMinIndex = segName.MinIndex;
            int thisMaxIndex = segName.MaxIndex;
            bool noneIsolated = true;
            bool allIsolated = true;
            for (int bitPos = thisMinIndex; bitPos <= thisMaxIndex; bitPos++)
            {
                // Counts how many bits have more than one connection point versus exactly one; a
                // bit with zero points affects neither flag.
                if (bsa.GetBitStatus(bitPos, CyBitStatus.CONN_POINT) > 1)
                {
                    noneIsolated = false;
                }
                if (bsa.GetBitStatus(bitPos, CyBitStatus.CONN_POINT) == 1)
                {
                    allIsolated = false;
                }
            }
            // The state names are reversed relative to the flags: noneIsolated gives ALL_ISOLATED,
            // and allIsolated gives NONE_ISOLATED. Keep this mapping as it is, because callers
            // depend on it.
            if (noneIsolated)
            {
                state = CySigSegState.ALL_ISOLATED;
            }
            else if (allIsolated)
            {
                state = CySigSegState.NONE_ISOLATED;
            }
            else
            {
                state = CySigSegState.MIXED_ISOLATED;
            }
            return state;
        }

        // "destruction" must be sensitive to MaybePurge
        public int RefCount
        {
            get { return m_refcount; }
            internal set
            {
                m_refcount = value;
                // Any value at or below zero marks the segment dead with the sentinel and removes
                // it from its signal by name; a later decrement on a dead segment calls purge
                // again.
                if(m_refcount <= 0)
                {
                    m_refcount = -57005;
                    Signal.PurgeDeadSigSeg(this);
                }
            }
        }

        public bool pvt_IsDead
        {
            // Dead means exactly the sentinel value that the RefCount setter stores.
            get{ return m_refcount == -57005; }
        }

        // this is sigseg.MaybePurgeSigSeg not signal.MaybePurgeSignal 
        public void MaybePurgeSigSeg()
        {
            // gross. but it causes Purge to be called if appropriate...
            RefCount = RefCount;
        }

        #region Elaboration

        /// <summary>
        /// deep copy sigseg with zero refcount and up-to-date status.
        /// termMap has every term that is associated with 'this'
        ///          mapped onto a term that is associated with sigCopy.Name
        /// </summary>
        internal CySigSeg CopyForElaboration(Dictionary<CyTerminal, CyTerminal> termMap, CySignal sigCopy)
        {
            // The copy has no forced value; instead it records the source's driver result, so
            // NetlistHasNoDrivers on the copy reflects the source netlist.
            CySigSeg sigsegCopy = new CySigSeg(this.m_name, sigCopy, forceDriven: null);
            sigsegCopy.m_sourceHadNoDrivers = this.HasNoDrivers();

            CyTerminal dest;
            foreach(CyTerminal src in this.Terminals)
            {
                // Every source terminal must be a key in termMap, or this throws; a null value
                // skips that terminal.
                dest = termMap[src];
                if(dest != null)
                {
                    // Each insert raises the copy's refcount, so the copy ends with one reference
                    // per mapped terminal.
                    sigsegCopy.pvt_InsertTerminal(dest);
                }
            }

            return sigsegCopy;
        }

        #endregion

        #endregion

        #region De-Serialization Callback
        [CyOnDeserializationFixup]
        public void DeserializationFixup(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            ZalroVio.SuppressUnused(inst);  // wo not supported by this mapper
            ZalroVio.SuppressUnused(oldCD);  // wo not supported by this mapper

            // The parsed name is not serialized, so it is rebuilt from the restored m_name.
            m_fullName = new GarreTecName(m_name);
        }
        #endregion

        /// <summary>
        /// Meaningful only on copies made by CopyForElaboration; NetlistHasNoDrivers reads it
        /// unless a forced value is set.
        /// </summary>
        [CyNonSerializable]
        private bool m_sourceHadNoDrivers;
    }
}
