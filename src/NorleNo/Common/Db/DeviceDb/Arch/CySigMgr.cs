/*
 * Holds every signal of one design in a red-black tree keyed by signal name, hands out signal ids,
 * and keeps the constant signals Zero and One. Create allocates an id when none is given and
 * inserts the signal. When the design has a control file, Create also applies the matching
 * attribute lines to the signal's properties. Clone reuses a cached or same-named signal before
 * making a copy. Duplicate always makes a new, uniquely named signal and records the pair in the
 * CySigDupMgr, and Remove clears those records again. The class also keeps index-addressed tables
 * of global clock and control signals and can remove signals that have no connections.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Collections.Generic;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    [NorleNo.Common.Base.CyTypeMapper]
    [Guid("C8D55D05-1AB1-401a-8B21-7D60D92C4230")]
    [CySerializable(Version = 1)]
    public class CySigMgr : IEnumerable<CySignal>
    {
        #region Constructors
        protected CySigMgr(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        /// <summary>
        /// m_design is set first because Create reads Design.NameMgr and Design.DB, and m_tree must
        /// exist before Create inserts into it. Zero and One take the fixed ids 0 and 1 rather than
        /// ids from GetNewSigId, so m_maxInUseSigId stays at startingSigId. With startingSigId 10,
        /// the first signal made by Create without an id gets 11.
        /// </summary>
        public CySigMgr(DralaLix design, int startingSigId)
        {
            m_design = design;

            m_sigDupMgr = new CySigDupMgr();
            m_tree = new CyRBTree<CySignal, string>();

            m_maxInUseSigId = startingSigId;

            //Create the zero sig here...and set constant to 0
            m_zero = Create(Design.NameMgr.FindName("__ZERO__"),
                            0, CySignalType.DIGITAL);

            m_one = Create(Design.NameMgr.FindName("__ONE__"), 1, CySignalType.DIGITAL);

            m_zero.MakeConstant(false);
            m_one.MakeConstant(true);
            
            m_analogGlobalClocks = new CyVector<CySignal>();
            m_digitalGlobalClocks = new CyVector<CySignal>();
            m_globalControls = new CyVector<CySignal>();
        }
        #endregion

        #region Public Methods

        public CySignal Create(string name, CySignalType sigType)
        {
            CyName n = this.Design.NameMgr.FindName(name);
            return Create(n, sigType);
        }
        public CySignal Create(CyName name, CySignalType sigType)
        {
            return Create(name, -1, sigType);
        }

        /// <summary>
        /// An id of -1 means allocate the next id. Any other id is used as given and leaves
        /// m_maxInUseSigId unchanged. Control-file attributes are applied after Insert, once the
        /// signal can already be found by name.
        /// </summary>
        public CySignal Create(CyName name, int id, CySignalType sigType)
        {
            if (id == -1)
                id = GetNewSigId();
            
            CySignal sig = new CySignal(this, id, name, sigType);

            Insert(sig);

            if (Design.DB.ControlFile != null)      // Attached control file info
                AttachControlFileAttributes(sig);

            return sig;
        }
        /// <summary>
        /// When no clone is cached, the match is made on the source's name, not its Id. The result,
        /// found or newly made, is cached on src, so later clones of the same source skip both
        /// lookups. CyPtermMgr.DeepClone copies its signals through this method.
        /// </summary>
        public CySignal Clone(CySignal src)
        {
            CySignal dst;

            // If there is already a clone for the source, 
            //  use that
            dst = src.Clone;
            if (dst != null)
                return dst;

            // If there already exists a signal with the
            //  same name as the source, use it.
            dst = Locate(src.Name);
            if (dst == null)
                //  Clone the signal.
                dst = DeepClone(src);

            src.Clone = dst;
            return dst;
        }
        /// <summary>
        /// The duplicate gets a fresh id and a unique name derived from the original's name, keeps
        /// the original's signal type, and links back through Original.
        /// </summary>
        public CySignal Duplicate(CySignal sig )
        {
            @CyName name = Design.NameMgr.GetUniqueName((string)sig.Name);

            //  create a signal of the same type and name
            CySignal dsig = Create(name, sig.SignalType); 
            
            //  mark that it is a duplicate
            dsig.Original = sig;

            //  note on the original (master) sig that it has been
            //  duplicated already so that its constant status can be set
            //  correctly. 
            sig.pvt_MarkDuplicated();
                    
            //  add a dup list for the this original signal
            SigDupMgr.Insert(sig, dsig);
        
            //  duplication is done, say 'ta-daa'
            return dsig;
        }
        public void GetDuplicates(CySignal s, IList<CySignal> v)
        {
            SigDupMgr.GetDuplicates(s, v);   
        }
        public void Insert(CySignal sig)
        {
            m_tree.Add(sig);
        }
        /// <summary>
        /// Removes the signal from both sides of the duplicate records. If it is itself a
        /// duplicate, its own pair is dropped. If it is an original, all its pairs are dropped and
        /// those duplicates lose their Original link.
        /// </summary>
        public void Remove(CySignal sig)
        {
            m_tree.RemoveByData(sig);

            CySignal orig = sig.Original;
            if (orig != null)
                SigDupMgr.Remove(orig, sig);

            SigDupMgr.Remove(sig, null);
        }
        public CySignal Locate(CyName name)
        {
            return Locate(name.Value);
        }
        /// <summary>
        /// An exact lookup on the name string the tree is keyed by; it returns null when the name
        /// is absent.
        /// </summary>
        public CySignal Locate(string name)
        {
            CyRBNode<CySignal, string> node = m_tree.LocateByKey(name);
            if (node != null)
                return node.Data;
            return null;
        }
        public void UnAttach(CySignal sig)  // LEAVING HERE FOR BACK COMPATIBILITY 
        {
            //  remove it from nametable.  still in list.
            m_tree.RemoveByData(sig);
        }
        /// <summary>
        /// Applies control-file attributes again, as Create does, before putting the signal back
        /// into the name tree.
        /// </summary>
        public void ReAttach(CySignal sig) // LEAVING HERE FOR BACK COMPATIBILITY
        {
            if (Design.DB.ControlFile != null)      // Attached control file info
                AttachControlFileAttributes(sig);

            Insert(sig);
        }

        /// <summary>
        /// An existing signal with that name is returned whatever its type. Only a missing name
        /// leads to a new DIGITAL signal with a fresh id.
        /// </summary>
        public CySignal FindDigitalSignal(CyName name)
        {
            CySignal s = Locate(name);
            if (s != null)
                return s;
            return Create(name, CySignalType.DIGITAL);
        }

        public CySignal GetDigitalGlobalClock(int id)
        { return m_digitalGlobalClocks[id]; }

        /// <summary>
        /// The table only grows: slots from the current count up to n are added as null, and an n
        /// at or below the count changes nothing. Example: with count 2 and n 4, slots 2 and 3 are
        /// added. pvt_SetDigitalGlobalClock later fills slots by index.
        /// </summary>
        public void SetNumDigitalGlobalClocks(int n)
        { 
          //The following is spaghetti code that is in here for backward
        //  compatibiltiy (IML_vers = -3) with old Arch ASM devices    
            for(int i = m_digitalGlobalClocks.Count; i < n; i++ )
                m_digitalGlobalClocks.Add( null );
        }

        public int NumDigitalGlobalClocks
        {
            get { return m_digitalGlobalClocks.Count; }
        }

        public CySignal GetAnalogGlobalClock(int id)
        { return m_analogGlobalClocks[id]; }

        /// <summary>
        /// Uses the same null padding as SetNumDigitalGlobalClocks, for the analog table.
        /// </summary>
        public void SetNumAnalogGlobalClocks(int n)
        {
            //The following is spaghetti code that is in here for backward
        //  compatibiltiy (IML_vers = -3) with old Arch ASM devices    
            for(int i = m_analogGlobalClocks.Count; i < n; i++ )
                m_analogGlobalClocks.Add( null );
        }

        public int NumAnalogGlobalClocks
        {
            get { return m_analogGlobalClocks.Count; }
        }

        public CySignal GetGlobalControl(int id)
        { return m_globalControls[id]; }

        /// <summary>
        /// Makes a single pass. Each signal that IsUnusedSignal accepts goes through Remove, so its
        /// duplicate records are dropped too. The next signal is fetched before the removal so the
        /// walk resumes after the removed one.
        /// </summary>
        public void RemoveUnusedSignals()
        {
            IEnumerator<CySignal> itor = m_tree.GetEnumerator();
            CySignal currSig = itor.MoveNext() ? itor.Current : null;

            while (currSig != null)
            {
                if (IsUnusedSignal(currSig))
                {
                    CySignal nextSig = itor.MoveNext() ? itor.Current : null;
                    Remove(currSig);
                    currSig = nextSig;
                }
                else
                {
                    currSig = itor.MoveNext() ? itor.Current : null;
                }
            }
        }

        /// <summary>
        /// Sorts the vector behind the set in place by Id, as a selection sort: for each position n
        /// below MaxIndex, the smallest Id from n onward is swapped in. Example with Ids 7, 3, 5:
        /// n=0 swaps 3 to the front, giving 3, 7, 5; n=1 swaps 5 forward, giving 3, 5, 7; the last
        /// slot needs no pass.
        /// </summary>
        public void Canonicalize(CySet<CySignal> signals)
        {
            CyVector<CySignal> vector = signals.GetInternalVectorRepresentation();
        
            //  a silly sort to get the signals in canonical order.
            
            int n, m;
            int maxIndex = vector.MaxIndex;
            for (n = 0; n < maxIndex; n++)
            {
                CySignal sig = vector[n];
                int id = sig.Id;
                int k = n;
                // k holds the index of the smallest Id seen so far. It starts at n, so when n
                // already holds the smallest Id the swap is with itself.
                for (m = n + 1; m <= maxIndex; m++)
                {
                    sig = vector[m];
                    if (id > sig.Id)
                    {
                        id = sig.Id;
                        k = m;
                    }
                }
                vector.SwapAt(n, k);
            }
        }

        public void AssertValid()
        {
        }

        /// <summary>
        /// The running result is passed into each signal's check and replaced by what that check
        /// returns. An empty tree gives true.
        /// </summary>
        public bool VerifyIsConsistent()
        {
            bool result = true;

            foreach (CySignal signal in m_tree)
            {
                result = signal.VerifyIsConsistent(result);
            }
            return result;
        }

        /// <summary>
        /// Only REALLY_VERBOSE adds the highest id handed out. The listing and count otherwise
        /// follow the same levels as the pterm and duplicate managers.
        /// </summary>
        public void Print(TextWriter dst, CyPrintStyle style)
        {
            //  print the duplicate signal manager and then the signal
            //  manager

            SigDupMgr.Print(dst, style);
            dst.WriteLine();
            CyPrintStyle.PrintHeader(dst, style, "Signals");
            switch (style.Level)
            {
                case CyPrintStyleLevel.REALLY_VERBOSE:
                    CyPrintStyle.PrintIndent(dst, style);
                    dst.WriteLine("Max InUse Signal Id = " + m_maxInUseSigId );

                    foreach (CySignal sig in m_tree)
                    {
                        sig.Print(dst, style);
                    }

                    dst.WriteLine();
                    CyPrintStyle.PrintIndent(dst, style);
                    dst.WriteLine("TotalItemCount(Signals) = " + ItemCount);

                    break;
                case CyPrintStyleLevel.VERY_VERBOSE:
                    foreach (CySignal sig in m_tree)
                    {
                        sig.Print(dst, style);
                    }

                    dst.WriteLine();
                    CyPrintStyle.PrintIndent(dst, style);
                    dst.WriteLine("TotalItemCount(Signals) = " + ItemCount);

                    break;
                case CyPrintStyleLevel.FAIRLY_VERBOSE:
                    CyPrintStyle.PrintIndent(dst, style); 
                    dst.WriteLine("TotalItemCount(Signals) = " + ItemCount);

                    break;
                case CyPrintStyleLevel.JUST_IDS:
                    CyPrintStyle.PrintIndent(dst, style); 
                    dst.WriteLine("TotalItemCount(Signals) = " + ItemCount);

                    break;
            }
        } 
        /// <summary>
        /// A signal counts as unused only when it is not an external pin, has no source, has no
        /// targets, and is neither Zero nor One. The two constants are therefore kept even when
        /// nothing is connected to them.
        /// </summary>
        public bool IsUnusedSignal(CySignal s)
        {
            if (s.IsExternalPin ||
                s.Source != null ||
                s.Targets.Count != 0 ||
                s == m_zero ||
                s == m_one)
                return false;

            return true;
        }
        public CySignal Zero
        {
            get { return m_zero; }
        }
        public CySignal One
        {
            get { return m_one; }
        }
        public DralaLix Design
        {
            get { return m_design; }
        }
        public int ItemCount
        {
            get { return m_tree.Count; }
        }

        #endregion

        public IEnumerator<CySignal> GetEnumerator()
        {
            return m_tree.GetEnumerator();
        }

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Internal Interface
        /// <summary>
        /// Slots are added by SetNumDigitalGlobalClocks, which fills them with null until they are
        /// set here.
        /// </summary>
        internal void pvt_SetDigitalGlobalClock(CySignal sig, int id )
        {
            m_digitalGlobalClocks[id] = sig;
        }
        internal void pvt_SetAnalogGlobalClock(CySignal sig, int id )
        {
            m_analogGlobalClocks[id] = sig;
        }
        internal void pvt_SetGlobalControl(CySignal sig, int id )
        {
            m_globalControls[id] = sig;
        }
        #endregion

        public int MaxInUseSigId
        {
            get { return m_maxInUseSigId; }
        }

        #region Protected Methods
        /// <summary>
        /// Pre-increment: the returned id is one above the highest so far and becomes the new
        /// highest.
        /// </summary>
        protected int GetNewSigId()
        {
            return ++m_maxInUseSigId;
        }

        /// <summary>
        /// Clone a signal, copy its attributes and insert the clone.
        /// </summary>
        /// <param name="sig">signal to attempt to clone</param>
        /// <returns>a clone of the signal passed in</returns>
        protected CySignal DeepClone(CySignal sig)
        {
            // The copy keeps the source's Id instead of taking a new one, so m_maxInUseSigId does
            // not advance.
            CySignal n = new CySignal(this, sig.Id, sig.Name, sig.SignalType);
            n.CloneAttributes(sig);

            //Insert the signal
            Insert(n);

            return n;
        }
        #endregion

        #region Protected Properties
        protected CySigDupMgr SigDupMgr
        {
            get { return m_sigDupMgr; }
        }
        #endregion

        #region Data Members
        DralaLix m_design;                  // Pointer to our design
        int m_maxInUseSigId;                //  Highest signal id handed out so far

        CySignal m_zero;                  // Pointer to our zero signal
        CySignal m_one;                   // Pointer to our one signal

        CyVector<CySignal> m_analogGlobalClocks;	//  Set of signals connected to analog globals
        CyVector<CySignal> m_digitalGlobalClocks;	//  Set of signals connected to digital globals
        CyVector<CySignal> m_globalControls;		// Set of signals connected to controls

        CySigDupMgr m_sigDupMgr;		    // Signal duplication subsystem
        CyRBTree<CySignal, string> m_tree; //  tree of signals

        #endregion
        
        #region Private methods
        /// <summary>
        /// Handles each control-file line that matches this signal's name under the "signal" kind
        /// by setting one property on the signal. Enum lines store the enum's int value, after
        /// dropping any string property of the same name. String lines store the value as a CyName,
        /// and Integer lines store the int. Each applied line's pattern is flagged in the control
        /// file. needToApplyRule is set only when the stored value differs from what was there
        /// before: absent, another type, or another value. Only then, at verbose level 3 or more,
        /// is the change reported.
        /// </summary>
        protected void AttachControlFileAttributes(CySignal sig)
        {
            CyControlFile.SearchRslt list = new CyControlFile.SearchRslt();
            
            CyControlFile cf = Design.DB.ControlFile;
            
            CyNameMgr names = Design.DB.NameMgr;

            cf.Match(list, sig.Name.Value, "signal");
            for (int i = 0; i < list.Count; i++)
            {
                int intValue;
                bool needToApplyRule = false;
                @CyName nameValue;
                CyControlFileAttributeLine line = list[i];
                
                CyName name = names.FindName(line.Name);
                CyPropSet ap = sig.PropSet;
                switch (line.Attr)
                {
                    // An existing string property of the same name is
                    // replaced by the enum value.
                    case CyControlFileAttributeLine.AttrType.Enum:
                        intValue = line.GetIntEnumValue(cf);
                    
                        {
                            CyProp p = ap.Locate(name);
                            if (p == null
                                || !p.IsType<int>()
                                || p.GetAs<int>() != intValue)
                                needToApplyRule = true;
                            if (p != null && p.IsType<string>())
                                ap.Destroy(p);
                        }

                        // The insert runs even when the property already holds this value;
                        // needToApplyRule only decides whether the change is reported below.
                        ap.Insert(name, intValue);
                        cf.FlagAppliedAttribute(line.Pattern);
                        break;
                    case CyControlFileAttributeLine.AttrType.String:
                        nameValue = names.FindName(line.StringValue);
                        {
                            CyProp p = ap.Locate(name);
                            if (p == null
                                || !p.IsType<string>()
                                || p.GetAsString() != (string)nameValue)
                                needToApplyRule = true;
                        }

                        ap.Insert(name, nameValue);
                        cf.FlagAppliedAttribute(line.Pattern);
                        break;
                    case CyControlFileAttributeLine.AttrType.Integer:
                        intValue = line.IntValue;

                        {
                            CyProp p = ap.Locate(name);

                            if (p == null
                                || !p.IsType<int>()
                                || p.GetAs<int>() != intValue)
                                needToApplyRule = true;
                        }

                        ap.Insert(name, intValue);
                        cf.FlagAppliedAttribute(line.Pattern);
                        break;
                }
            
                if(needToApplyRule &&
                    Design != null && Design.DB != null &&
                    Design.DB.Options != null &&
                    Design.DB.Options.VerboseLevel >= 3)
                {
                    string flag = "";
                    string rule = line.Pattern;
                    string prop = line.Name;
                    string part = sig.Name.Value;
                    // Exact, Case and NoCase matches map to three report flags; any other match
                    // type is reported with an empty flag.
                    switch(line.Match)
                    {
                        case CyControlFileAttributeLine.MatchType.Exact:
                            flag = "FIXEDATTRIBUTE";
                            break;
                        case CyControlFileAttributeLine.MatchType.Case:
                            flag = "CSATTRIBUTE";
                            break;
                        case CyControlFileAttributeLine.MatchType.NoCase:
                            flag = "ATTRIBUTE";
                            break;
                    }

                    CyApp app = CyApp.GetCurrentApp();
                    ddb.SetAttributeFromRule(app.MessageManager, app.ExecutableName, flag, rule, prop, part);
                }

            }
        }
        #endregion
    }
}
