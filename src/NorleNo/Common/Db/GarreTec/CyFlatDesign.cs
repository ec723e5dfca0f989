using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Library;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Given an elaborated hierarchical schematic produce a flat extracted schematic (more or less)
    /// </summary>
    public class CyFlatDesign
    {
        public CyFlatDesign()
        {
        }

        /// <summary>
        /// Created by the creator. Top most elab schematic.
        /// </summary>
        public CySchematic ElabRoot
        {
            get { return m_elabRoot; }
        }

        /// <summary>
        /// Count of instances in the flattened design
        /// </summary>
        public int InstCount
        {
            get { return m_insts.Count; }
        }

        /// <summary>
        /// Gets the flat instances in this design.
        /// </summary>
        public IEnumerable<CyFlatInst> Insts
        {
            get { return m_insts.Values; }
        }

        /// <summary>
        /// Find a flat instance by name.  Note that a flat instance is a hierarchical instance plus any hierarchical name.  
        /// For example, if the hierarchical instance is A, and A has a child named B, then the flat instance, whose
        /// HierName is "A.B", is the instance look up by calling this method. Note there is no direct connection to the
        /// "B" instance of A and this instance of A.B.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public CyFlatInst GetInstByName(string name)
        {
            CyFlatInst flatInst;
            if (m_insts.TryGetValue(name, out flatInst))
            {
                return flatInst;
            }

            return null;
        }

        public IEnumerable<CyFlatInst> GetInstsByCompName(CyCompName compName)
        {
            List<CyFlatInst> result = new List<CyFlatInst>();

            foreach (CyFlatInst flatInst in m_insts.Values)
            {
                CyCompName flatInstCompName = new CyCompName(flatInst.ElabInst.ComponentName);
                // Matches on base name only, so every variant of a component with that base name
                // is returned.
                if (flatInstCompName.BaseName == compName.BaseName)
                {
                    result.Add(flatInst);
                }
            }

            return result;
        }

        public CyFlatInst GetInstByElabInst(CyInst elabInst)
        {
            CyFlatInst flatInst;
            if (m_insts.TryGetValue(elabInst.HierName, out flatInst))
            {
                return flatInst;
            }
            return null;
        }



        /// <summary>
        /// Count of signals in the flattened design
        /// </summary>
        public int SignalCount
        {
            get { return m_signals.Count; }
        }

        /// <summary>
        /// Gets all of the signals in this design.
        /// </summary>
        public IEnumerable<CyFlatSignal> Signals
        {
            get { return m_signals.Values; }
        }

        /// <summary>
        /// Find a flat signal by name.  Note that a flat signal is the child-most net name for a set of aliases.  For 
        /// example, if the hierarchical instance A has a net name, "A_foo", which connects to a child named B, then the
        /// child is instance A.B has a net name "A_B_foo". When looking up this signal, there is only one of A_foo and
        /// A_B_foo returned by this method.  If A_B_foo disappears and "A_foo" remains, the flat signal will be "A_foo"
        /// </summary>
        public CyFlatSignal GetSignalByName(string name)
        {
            CyFlatSignal flatSig;
            if (m_signals.TryGetValue(name, out flatSig))
            {
                return flatSig;
            }
            return null;
        }

        /// <summary>
        /// Given an elaborated signal and an index, find the corresponding flat signal
        /// </summary>
        /// <param name="bus"></param>
        /// <param name="ix"></param>
        /// <returns></returns>
        public CyFlatSignal GetSignalByElabSignal(CySignal bus, int ix)
        {
            CySchematic sch = bus.Model as CySchematic;
            string flatName = GetFlatName(sch, bus, ix);
            // Elaborated names map to the dominator's flat signal, because only dominators, or
            // names with no alias, are given flat signals.
            string flatDominatorName = m_info.GetDominator(flatName);
            if (flatDominatorName != null && flatDominatorName != flatName)
            {
                flatName = flatDominatorName;
            }
            return GetSignalByName(flatName);
        }

        /// <summary>
        /// Given a scalar elaborated signal, find the equivalent flat signal
        /// </summary>
        /// <param name="sig"></param>
        /// <returns></returns>
        public CyFlatSignal GetSignalByElabSignal(CySignal sig)
        {
            return GetSignalByElabSignal(sig, 0);
        }

        /// <summary>
        /// Count of terminals in the flattened design
        /// </summary>
        public int TerminalCount
        {
            get { return m_terminals.Count; }
        }

        /// <summary>
        /// Get all of the terminals in the design.  Half of these are "outside" the design (ie. the terminals with
        /// null parents) and half are "inside" the design (ie. the terminals which are element of instances).  
        /// </summary>
        public IEnumerable<CyFlatTerminal> Terminals
        {
            get { return m_terminals.Values; }
        }

        /// <summary>
        /// Get a specific terminal, possibly an instance terminal, by name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public CyFlatTerminal GetTerminalByName(string name)
        {
            CyFlatTerminal flatTerm;
            if (m_terminals.TryGetValue(name, out flatTerm))
            {
                return flatTerm;
            }
            return null;
        }

        /// <summary>
        /// Count of notices reported while flattening the design
        /// </summary>
        public int ErrorCount
        {
            get { return m_noticeSet.Count; }
        }

        /// <summary>
        /// Notices reported while flattening the design
        /// </summary>
        public CyStsMsgNoticeSet Notices
        {
            get { return m_noticeSet; }
        }

        /// <summary>
        /// The extract information used to build the flat design
        /// </summary>
        public CyFlatExtractInfo pvt_Info
        {
            get { return m_info; }
        }

        /// <summary>
        /// Create a flat schematic from an elaborated top level file
        /// </summary>
        /// <param name="elabRoot"></param>
        public void GenerateFlatDesign(CySchematic elabRoot)
        {
            // All state is rebuilt on each call, so an instance can be run again on another root.
            // Notices from earlier runs of this design are purged.
            m_elabRoot = elabRoot;
            m_info = new CyFlatExtractInfo();

            m_signals.Clear();
            m_insts.Clear();
            m_terminals.Clear();
            m_undrivenCircularSignals.Clear();
            m_noticeSet.Purge(null, this);

            DiscoverAliases(elabRoot);

            GenerateFlatDesign();
        }


        public CyFlatTerminal FindDriver(CySignal sig, int sigIx)
        {
            CyFlatSignal flatSig = GetSignalByElabSignal(sig, sigIx);
            if (flatSig == null)
            {
                return null;
            }

            return flatSig.FindDriver();
        }

        /// <summary>
        /// Go through and gather alias information bottom up.
        /// </summary>
        /// <param name="sch"></param>
        private void DiscoverAliases(CySchematic sch)
        {
            // Virtual muxes are collected here and aliased only after this level's signals are
            // processed. Their input and output names must already resolve to their final
            // dominators.
            List<CyInst> virtualMuxses = new List<CyInst>();        // Workbench #6104. Virtual muxses must be processed after hierarchical signals are done.

            //
            // Find all of the names of the signals in this child
            //
            foreach (CySignal sig in sch.Signals)
            {
                // The first pass reserves a unique flat name for every bit of every signal.
                // GetFlatName further on can only look up names reserved here, and it throws for a
                // name that was never reserved.
                int min = sig.FullNetName.MinIndex;
                int max = sig.FullNetName.MaxIndex;
                CyTerminal schTerm = sch.GetTerminalByBaseName(sig.BaseName);
                for (int ix = min; ix <= max; ix++)
                {
                    string flatName = CreateFlatName(sch, sig, ix);
                    m_info.AddSignal(flatName, sig, ix, schTerm);
                }
            }

            //
            // Find all of the children of this schematic
            //
            foreach (CyInst inst in sch.Insts)
            {
                if (inst.ChildSchematic != null)
                {
                    DiscoverAliases(inst.ChildSchematic);
                }
                else if (IsVirtualMux(inst))
                {
                    virtualMuxses.Add(inst);        // Workbench #6104. Virtual muxses must be processed after hierarchical signals are done.
                }
                else
                {
                    m_info.AddPrimitive(inst);
                }
            }

            //
            // This indicates that we are done with the hierarchical levels below us and
            // we can now purge our local alias cache of information.
            //
            m_info.PurgeLocalAliasCache();

            //
            // Now that we are all the way at the end of recursion, create what we know about
            // the signals that reside entirely below this level.
            //
            foreach (CySignal sig in sch.Signals)
            {
                int min = sig.FullNetName.MinIndex;
                int max = sig.FullNetName.MaxIndex;

                for (int ix = min; ix <= max; ix++)
                {
                    string flatName = GetFlatName(sch, sig, ix);
                    // Skips any bit that an earlier signal at this level has already aliased,
                    // either as the dominated or the dominating name, so a net is not claimed by
                    // two satisfiers.
                    if (!m_info.IsLocalAliasKnown(flatName))
                    {
                        ProcessSignal(sch, flatName, sig, ix);
                    }
                }
            }

            //
            // Workbench #6104. Process the virtual muxses at this level.
            //
            foreach (CyInst virtualMux in virtualMuxses)
            {
                // Runs after ProcessSignal and before ProcessHierarchy, so mux aliases are in
                // place before this level's terminals are linked to the parent.
                ProcessVirtualMux(sch, virtualMux);
            }

            //
            // Recursion has returned and we are trying to leave level, time to
            // process the hierarchy.
            //
            if (sch.ParentInst != null)
            {
                foreach (CyTerminal term in sch.Terminals)
                {
                    int min = term.FullName.MinIndex;
                    int max = term.FullName.MaxIndex;

                    for (int ix = min; ix <= max; ix++)
                    {
                        ProcessHierarchy(sch, term, ix);
                    }
                }
            }
        }

        /// <summary>
        /// Process a single signal of interest (having its own database connection, perhaps aliases to
        /// near children.
        /// </summary>
        /// <param name="sch">the schematic associated with the signal</param>
        /// <param name="sigName">the global name of this signal</param>
        /// <param name="sig">the signal name</param>
        /// <param name="ix">The index of the signal</param>
        private void ProcessSignal(CySchematic sch, string sigName, CySignal sig, int ix)
        {
            string bestSchTermName = null;          // This is NOT the dominating name.
            CyTerminal bestSchTerm = null;
            int bestSchTermIx = -1;

            // Satisfier terminals are sought only while the name has no dominator. If a lower
            // level already dominated it, bestSchTermName stays null and the alias block below is
            // skipped.
            if (m_info.GetDominator(sigName) == null)
                foreach (CyTerminal term in sig.GetAssociatedSchTerms(ix))
                {
                    int schTermIx = ConvertIndex(ix, term.SigSeg.FullName, term.FullName);

                    if (IsBetterTerminal(term, schTermIx, bestSchTerm, bestSchTermIx))
                    {
                        bestSchTermName = GetFlatName(sch, term, schTermIx);
                        bestSchTerm = term;
                        bestSchTermIx = schTermIx;
                    }
                }

            // A signal created by a schematic terminal relies on AddSignal having recorded that
            // terminal under this flat name. When the terminal's own net is only a plain wire,
            // this signal joins that wire's dominator.
            if (sig.Creator == CySignalCreator.INOUT_TERMINAL || sig.Creator == CySignalCreator.INPUT_TERMINAL || sig.Creator == CySignalCreator.OUTPUT_TERMINAL)
            {
                // This sch terminal assigned this signal
                CyTerminal term = m_info.GetTerminal(sigName);
                CySignal termSig = term.SigSeg.Signal;
                if (termSig.Creator == CySignalCreator.WIRE_BY_AUTO_NAME || termSig.Creator == CySignalCreator.WIRE_BY_USER_NAME)
                {
                    // The higher level net is not a terminal satisfier, so use the underlying net.
                    int termIx = ConvertIndex(ix, term.FullName, term.SigSeg.FullName);
                    // A terminal can be wider than the signal segment it sits on, so bits outside
                    // the signal's range are left unaliased.
                    if (termSig.FullNetName.IsValidIndex(termIx))
                    {
                        string termSigName = GetFlatName(sch, termSig, termIx);
                        string termSigDominator = m_info.GetDominator(termSigName);
                        if (termSigDominator != null)
                        {
                            AddAlias(sigName, termSigDominator);    // alias this signal to the higher level net.
                        }
                    }
                }
            }

            if (bestSchTermName != null)
            {
                //
                // now given our satisfier, create aliases to it.  
                // 1) create an alias for this very same name (assuming we did not have a better satisfier from below)
                // 2) create an alias for each unused terminals (these are callees)
                //
                if (sig.Creator == CySignalCreator.WIRE_BY_AUTO_NAME || sig.Creator == CySignalCreator.WIRE_BY_USER_NAME)
                {
                    AddAlias(sigName, bestSchTermName);
                }

                // Every other terminal on the same bit is made dominated by the chosen one, so a
                // bit ends with a single representative name.
                foreach (CyTerminal term in sig.GetAssociatedSchTerms(ix))
                {
                    if (term != bestSchTerm)
                    {
                        int ix2 = ConvertIndex(ix, term.SigSeg.FullName, term.FullName);
                        string schTermName2 = GetFlatName(sch, term, ix2);
                        AddAlias(schTermName2, bestSchTermName);
                    }
                }
            }
        }

        /// <summary>
        /// Checks to see if candidate terminal is a better choice for the "driver" of an alias tree.
        /// </summary>
        /// <param name="candidate"></param>
        /// <param name="prevBest"></param>
        /// <returns></returns>
        private bool IsBetterTerminal(CyTerminal candidate, int candidateIx, CyTerminal prevBest, int prevBestIx)
        {
            // The preference order is: connected to the parent level, then an INPUT direction,
            // then the ordinally smaller canonical name, ignoring case. Equal names return false,
            // so the earlier best is kept.
            if (prevBest == null)
            {
                return true;
            }

            // SW579358: This condition causes physical nets to transfer their attributes to UDBs when
            // those physical nets alias to signals that have been connected to inputs of blocks.
            // The old message -- "Signal '{0}' has attributes and connects to a known output,
            // but its connections to '{1}[{2}]' are preventing it from doing this." -- contains the hint.
            //
            // we want to choose any physical or virtual inputs as we would like to propagate up that signal if
            // ourselves are an input.
            //
            // Check cases in the RTLElaborator project file DB.
            //
            bool candidateIsParentConnected = IsTermParentConnected(candidate, candidateIx);
            bool prevBestIsParentConnected = IsTermParentConnected(prevBest, prevBestIx);
            // Only a difference in parent connection decides at this step. When both sides agree,
            // the direction and name checks below decide.
            if (candidateIsParentConnected == false)
            {
                if (prevBestIsParentConnected == true)
                {
                    return false;
                }
            }
            if (candidateIsParentConnected == true && prevBestIsParentConnected == false)
            {
                return true;
            }

            //
            // this logic is to allow inputs to be preferred over outputs or inouts (if there are
            // tie ups).
            //
            if (candidate.Direction != prevBest.Direction)
            {
                if (prevBest.Direction == CyTermDir.INPUT)
                {
                    return false;
                }
                if (candidate.Direction == CyTermDir.INPUT)
                {
                    return true;
                }
            }

            //
            // finally, allow the shorter value
            //
            return (String.Compare(candidate.CanonicalName, prevBest.CanonicalName, StringComparison.OrdinalIgnoreCase) < 0);
        }

        /// <summary>
        /// Checks to see if the terminal in question is the endpoint of a connection involving the parent terminal.
        /// </summary>
        /// <remarks>This wasn't as straight forward as it may seem... Given a schematic's terminal, one can "GetConnectedItems"
        /// from the signal attached to the terminal.  However, the end point is the terminal or wire that the terminal
        /// connects to.  In the case of hierarchical designs, that end point would be the connected terminal of the parent.
        /// Unfortunately, similar to how using get connected items from a signal does not filter out all of the instances
        /// that are involved, getting connected points from the signal does not filter out the signal's own hierarchical
        /// terminals.  Thus, we have to use local terminal map logic below.  This logic is checking for an upper level
        /// terminal with the same name and then assigning its signal to determine if it corrects to-or-from the 
        /// lower level terminal being checked.</remarks>
        /// <param name="term"></param>
        /// <param name="ix"></param>
        /// <returns></returns>
        private bool IsTermParentConnected(CyTerminal term, int ix)
        {
            // This assumes the terminal's model is a schematic. At the top level there is no
            // parent, so no terminal there counts as parent-connected.
            CySchematic sch = term.Model as CySchematic;
            if (sch.ParentInst == null)
            {
                return false;
            }

            CyTerminal aboveTerm = sch.ParentInst.GetTerminal(term.CanonicalName);
            // The parent terminal must have the same name and the same index range. Otherwise it
            // is treated as not connected.
            if (aboveTerm == null ||
                aboveTerm.FullName.MinIndex != term.FullName.MinIndex ||
                aboveTerm.FullName.MaxIndex != term.FullName.MaxIndex)
            {
                return false;
            }

            // if they are different in vectorness, then there's a connection
            if (aboveTerm.SigSeg.FullName.Width != aboveTerm.FullName.Width)
            {
                return true;
            }

            if ((aboveTerm != null) && (aboveTerm.SigSeg != null))
            {
                int tix = ConvertIndex(ix, term.FullName, aboveTerm.SigSeg.FullName);

                // More than one connected item on the parent's bit means something besides this
                // terminal uses the net.
                if (aboveTerm.SigSeg.Signal.GetConnectedItemCount(tix) > 1)
                {
                    return true;
                }
            }            
            return false;
        }

        /// <summary>
        /// Process a virtual mux.  More info can be found in the work-book
        /// </summary>
        /// <remarks>Waiting for processing to be complete means that the mux isn't built until all hierarchy has
        /// been exhausted.</remarks>
        /// <param name="sch"></param>
        /// <param name="inst"></param>
        private void ProcessVirtualMux(CySchematic sch, CyInst inst)
        {
            // A mux that failed to bind is reported and skipped, so none of its bits are aliased.
            if (inst.BindStatus.IsNotOk)
            {
                CyDocLoc[] srcs = new CyDocLoc[] { inst.CreateDocLoc() };
                sdb.BindError(m_noticeSet, CySsModel.GetProjectId(m_elabRoot), this, srcs,
                    inst.GetUserGivenName(), inst.ComponentName, inst.BindStatus.Message);
                return;
            }

            CyParam selectedParam = inst.GetParamByName("SelectedInput");
            int selected = selectedParam.ValueAsInt;

            CyParam termWidthParam = inst.GetParamByName("TerminalWidth");
            int minIx = 0;
            // The terminal width gives a range of 0 to width-1, and that range is then clipped to
            // both signals. Example: TerminalWidth 8 with a 4-bit input signal leaves bits 0 to 3.
            int maxIx = termWidthParam.ValueAsInt - 1;
            // The selected input's number picks the terminal: SelectedInput 2 reads terminal "i2".
            string iTermName = "i" + selected;
            string outTermName = "lm_out";

            //
            // get the selected input and output terminals
            //
            CyTerminal i = inst.GetTerminalByBaseName(iTermName);
            CyTerminal o = inst.GetTerminalByBaseName(outTermName);

            CySignal isig = i.SigSeg.Signal;
            CySignal osig = o.SigSeg.Signal;

            //
            // trim the min and max indices by the actual width of the signals.
            // this is mainly to allow for unpacked cases where the terminal is much wider
            // than the actual pack.
            // 
            maxIx = Math.Min(maxIx, isig.FullNetName.Width - 1);
            maxIx = Math.Min(maxIx, osig.FullNetName.Width - 1);

            //
            // for each index of the mux register the alias(es)
            //
            for (int termIx = minIx; termIx <= maxIx; termIx++)
            {
                int isigIx = ConvertIndex(termIx, i.FullName, i.SigSeg.FullName);
                string inName = GetFlatName(sch, isig, isigIx);

                int osigIx = ConvertIndex(termIx, o.FullName, o.SigSeg.FullName);
                string outName = GetFlatName(sch, osig, osigIx);

                // Both ends are resolved to their current dominators first, so that the alias
                // links whole groups and not only the local names.
                string inDomName = m_info.GetDominator(inName);
                string outDomName = m_info.GetDominator(outName);

                if (inDomName != null)
                {
                    inName = inDomName;
                }
                if (outDomName != null)
                {
                    outName = outDomName;
                }

                CyTerminal dominatingSchTerm = m_info.GetTerminal(inName);
                CyTerminal dominatedSchTerm = m_info.GetTerminal(outName);

                // When both ends already share a dominator, nothing is added, which also avoids a
                // name aliasing itself.
                if (inName != outName)
                {
                    // When both ends carry terminals, IsBetterTerminal picks which group
                    // dominates. When only one end has a terminal, that end wins.
                    if (dominatingSchTerm != null && dominatedSchTerm != null)
                    {
                        //
                        // Here, we need to figure out who is going to be the top dog.
                        //
                        int dominatingSchTermIx = m_info.GetTerminalIx(inName);
                        int dominatedSchTermIx = m_info.GetTerminalIx(outName);

                        if (IsBetterTerminal(dominatingSchTerm, dominatingSchTermIx, dominatedSchTerm, dominatedSchTermIx))
                        {
                            AddAlias(outName, inName);
                        }
                        else
                        {
                            AddAlias(inName, outName);
                        }
                    }
                    else if (dominatingSchTerm != null)
                    {
                        // dominating has terminal - no contest
                        AddAlias(outName, inName);
                    }
                    else if (dominatedSchTerm != null)
                    {
                        // dominated has terminal - no contest
                        AddAlias(inName, outName);
                    }
                    else
                    {
                        //
                        // input and output are not hooked to terminals - this is the typical
                        // virtual mux case, chose one to be the "the" virtual mux "terminal."
                        // in this case, the chosen name is the same as the terminal name
                        //
                        AddAlias(inName, outName);
                    }
                }
            }
        }

        private void ProcessHierarchy(CySchematic sch, CyTerminal schTerm, int ix)
        {
            string flatName = GetFlatName(sch, schTerm, ix);

            string dominatorName = m_info.GetDominator(flatName);

            if (dominatorName != null)
            {
                string aboveName = null;

                //
                // Set the name which might be connected "above" this level.
                // Only if one of:
                // 1) our dominator was from a child, set his terminal connection
                // 2) we can find us in the parent
                //
                // In the below case, we can't find ourselves because we were
                // a bad instance, therefore the schematic was not reconstructed.
                // if we are here, then another schematic element object found us.
                //
                CyTerminal dominatorTerm = m_info.GetTerminal(dominatorName);
                // A dominator that came from a child, or that has no terminal, is itself the name
                // carried up to the parent.
                if ((dominatorTerm == null) || (dominatorTerm.Model != schTerm.Model))
                {
                    aboveName = dominatorName;
                }
                else
                {
                    // Otherwise the dominator is this level's own terminal, and the name above
                    // becomes the parent's net on the matching bit.
                    CyTerminal aboveTerm = sch.ParentInst.GetTerminal(dominatorTerm.FullName.CanonicalName);
                    if (aboveTerm == null)
                    {
                        // No matching terminal on the parent, so this terminal's name is bound to
                        // its dominator at this level only.
                        AddAlias(flatName, dominatorName);
                    }
                    else
                    {
                        CySignal aboveSig = aboveTerm.SigSeg.Signal;
                        int aboveIx = ConvertIndex(ix, schTerm.FullName, aboveTerm.SigSeg.FullName);
                        aboveName = GetFlatName(sch.ParentInst.Host as CySchematic, aboveSig, aboveIx);
                    }
                }

                //
                // Add the alias across the hierarchical boundary
                //
                CyTerminal thisTerm = sch.ParentInst.GetTerminal(schTerm.FullName.CanonicalName);
                if (thisTerm != null)
                {
                    CySignal thisSig = thisTerm.SigSeg.Signal;
                    int thisIx = ConvertIndex(ix, schTerm.FullName, thisTerm.SigSeg.FullName);
                    string thisName = GetFlatName(sch.ParentInst.Host as CySchematic, thisSig, thisIx);
                    string aboveDom = m_info.GetDominator(thisName);

                    // The names are compared ignoring case, so that a parent net is never aliased
                    // to itself.
                    if (aboveName != null && String.Compare(thisName, aboveName, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        AddAlias(thisName, aboveName);
                    }
                }
            }
            else if (IsTermParentConnected(schTerm, ix))
            {
                CyTerminal thisTerm = sch.ParentInst.GetTerminal(schTerm.FullName.CanonicalName);

                CySignal thisSig = thisTerm.SigSeg.Signal;
                int thisIx = ConvertIndex(ix, schTerm.FullName, thisTerm.SigSeg.FullName);

                //
                // check the index - even if connected from above, the above could be
                // vectorized while this level is scalar
                //
                if ((thisSig.FullNetName.MaxIndex >= thisIx) &&
                    (thisSig.FullNetName.MinIndex <= thisIx))
                {
                    string thisName = GetFlatName(sch.ParentInst.Host as CySchematic, thisSig, thisIx);
                    string aboveDom = m_info.GetDominator(thisName);

                    //
                    // add an alias, if above already added, no need
                    //
                    if (aboveDom == null)
                    {
                        AddAlias(flatName, thisName);
                    }
                }
            }
        }

        /// <summary>
        /// The Conditional attribute removes calls to this method unless DISABLED_CODE is defined.
        /// </summary>
        [Conditional("DISABLED_CODE")]      // Old way of propagating up undriven circ nets. 
        private void ProcessUndrivenCircularNets()
        {
            // find a terminal for this signal
            // if not found, report undriven
            foreach (CyFlatSignal sig in this.Signals)
            {
                CyFlatTerminal driver = sig.FindDriver();
                if (driver == null)
                {
                    //
                    // gather up all of the places signal is used to report it to the user
                    //
                    List<CyDocLoc> srcs = new List<CyDocLoc>();
                    for (int cnt = 0; cnt < sig.AliasCount; cnt++)
                    {
                        CySignal elabSig = sig.GetAliasedSignal(cnt);
                        int elabSigIx = sig.GetAliasedIndex(cnt);
                        foreach (CySigSeg sigSeg in elabSig.GetAssociatedSigSegs(elabSigIx))
                        {
                            CyConnDRC.AddSigSegSources(srcs, sigSeg);
                        }
                    }
                    sdb.UndrivenCircularNet(m_noticeSet, CySsModel.GetProjectId(m_elabRoot), this, srcs);
                }
            }
        }

        private bool IsVirtualMux(CyInst inst)
        {
            CySystemComponents.Set symbolSubType;
            bool validSymbol = CySystemComponents.TryGetSystemComponentType(inst.ComponentName, out symbolSubType);
            // Only the two multiplexer system types count as virtual muxes. Unknown component
            // names return false.
            return validSymbol && (symbolSubType == CySystemComponents.Set.VIRTUAL_MUX || symbolSubType == CySystemComponents.Set.ANALOG_VIRTUAL_MUX);
        }

        /// <summary>
        /// Create generic flat name
        /// </summary>
        /// <returns></returns>
        public string CreateFlatName(CySchematic sch, CySignal sig, int ix)
        {
            // This reserves a new unique name. GetFlatName only looks up one already reserved, so
            // it must not be used here.
            string inType = CreateHierSigName(sch, sig.FullNetName.BaseName, sig.FullNetName.IsScalar, ix);
            inType = m_info.AcquireUniqueSignalName(sch, inType);
            return inType;
        }

        /// <summary>
        /// Given a schematic, a terminal and an index, create an appropriate name.
        /// </summary>
        /// <param name="sch"></param>
        /// <param name="term"></param>
        /// <param name="ix"></param>
        /// <returns></returns>
        public string GetFlatName(CySchematic sch, CyTerminal term, int ix)
        {
            //
            // special case for inout port - directly name them if they are associated with internal routes
            // (they would not necessarily be the default name generated below which uses hierarchy to create new names)
            //
            string name = null;
            // An inout terminal whose base name matches its signal is named after that signal's
            // flat name, so both refer to the same flat net rather than to a separate generated
            // terminal name.
            if (term.Direction == CyTermDir.INOUT)
            {
                CySignal sig = term.SigSeg.Signal;
                if (sig.FullNetName.BaseName == term.FullName.BaseName)
                {
                    int sigIx = ConvertIndex(ix, term.FullName, term.SigSeg.FullName);
                    name = GetFlatName(sch, sig, sigIx);
                }
            }

            if (name == null)
            {
                name = CreateHierSigName(sch, term.FullName.BaseName, term.FullName.IsScalar, ix);
            }
            return name;
        }

        /// <summary>
        /// Given a schematic, a signal and an index, create the appropriate name.
        /// </summary>
        /// <param name="sch"></param>
        /// <param name="sig"></param>
        /// <param name="ix"></param>
        /// <returns></returns>
        public string GetFlatName(CySchematic sch, CySignal sig, int ix)
        {
            string name = CreateHierSigName(sch, sig.FullNetName.BaseName, sig.FullNetName.IsScalar, ix);
            name = m_info.GetUniqueSignalName(sch, name);
            return name;
        }

        /// <summary>
        /// Given the elements of a signal in a schematic, create a name suitable for the next, less
        /// nested, level (or this level if requested).
        /// </summary>
        /// <param name="sch"></param>
        /// <param name="baseName"></param>
        /// <param name="isScalar"></param>
        /// <param name="ix"></param>
        /// <returns></returns>
        private string CreateHierSigName(CySchematic sch, string baseName, bool isScalar, int ix)
        {
            StringBuilder sb = new StringBuilder();
            // Flat names are built as parent hierarchical name, "_", base name, then "__" and the
            // bit for vectors. Example: parent "A", base "foo", bit 3 gives "A_foo__3". A scalar
            // at the top level stays "foo".
            if (sch.ParentInst != null)
            {
                sb.Append(sch.ParentInst.HierName);
                sb.Append("_");
            }
            sb.Append(baseName);

            if (!isScalar)
            {
                sb.Append("__");
                sb.Append(ix);
            }

            return sb.ToString();
        }

        private void AddAlias(string dominated, string dominator)
        {
            // A dominated name keeps only one dominator, and a later call overwrites an earlier
            // one. The check only skips writing the very same pair again, which would otherwise
            // re-enter the local alias cache.
            if (!m_info.AliasExists(dominator, dominated))
            {
                m_info.AddAlias(dominated, dominator);
            }
        }

        /// <summary>
        /// Convert an index from one schematic file name to another (within one schematic hierarchy) 
        /// </summary>
        /// <param name="ix"></param>
        /// <param name="srcName"></param>
        /// <param name="dstName"></param>
        /// <returns></returns>
        public static int ConvertIndex(int ix, GarreTecName srcName, GarreTecName dstName)
        {
            // Maps a bit position between two ranges by its offset from each left index. Example:
            // source [7:0] (down-to, left 7) with ix 5 gives offset 2, and destination [0:7] (left
            // 0) gives 2. For a destination of [10:3] the result is 8.
            int relativeIx;
            if (srcName.IsDownTo)
            {
                relativeIx = srcName.LeftIndex - ix;
            }
            else
            {
                relativeIx = ix - srcName.LeftIndex;
            }

            int newIx;
            if (dstName.IsDownTo)
            {
                newIx = dstName.LeftIndex - relativeIx;
            }
            else
            {
                newIx = dstName.LeftIndex + relativeIx;
            }

            return newIx;
        }

        /// <summary>
        /// This method is the main loop that generates the flat design using the extract info file.
        /// </summary>
        private void GenerateFlatDesign()
        {
            //
            // create all of the flat signals and
            // add the elaborated signals to it.
            //
            foreach (string name in m_info.SignalNames)
            {
                // A name with a dominator adds its elaborated bit to the dominator's flat signal.
                // A name with no dominator gets a flat signal of its own, unless one already
                // exists, and adds its own elaborated bit to it.
                string flatName = m_info.GetDominator(name);
                if (flatName != null)
                {
                    //
                    // get or create the flat signal with this name
                    //
                    if (!m_signals.ContainsKey(flatName))
                    {
                        CyFlatSignal flatSig = new CyFlatSignal(this, flatName);
                        m_signals.Add(flatSig.Name, flatSig);
                    }

                    //
                    // add the elab signal to the flat signal
                    //
                    CySignal elabSig = m_info.GetSignal(name);
                    int ix = m_info.GetSignalIx(name);

                    m_signals[flatName].AddElabSignal(elabSig, ix);
                }
                else
                {
                    if (!m_signals.ContainsKey(name))
                    {
                        CyFlatSignal flatSig = new CyFlatSignal(this, name);
                        m_signals.Add(flatSig.Name, flatSig);
                    }
                    m_signals[name].AddElabSignal(m_info.GetSignal(name), m_info.GetSignalIx(name));
                }
            }

            //
            // create the flat instances and add them to the flat design
            //
            foreach (CyInst elabPrim in m_info.Primitives)
            {
                CyFlatInst flatInst = new CyFlatInst(this, elabPrim);
                // On a clash of hierarchical names the first instance is kept and the later one is
                // only reported.
                if (!m_insts.ContainsKey(flatInst.Name))
                {
                    m_insts.Add(flatInst.Name, flatInst);
                }
                else
                {
                    List<CyDocLoc> sources = new List<CyDocLoc>();
                    sources.Add(flatInst.ElabInst.CreateDocLoc());
                    sources.Add(m_insts[flatInst.Name].ElabInst.CreateDocLoc());

                    sdb.HierarchicalNameConflict(m_noticeSet, CySsModel.GetProjectId(m_elabRoot), this, sources, flatInst.Name);
                }
            }

            //
            // Create flat terminals (these were never aliased, being on a higher level)
            //
            foreach (CyTerminal elabTerm in m_elabRoot.Terminals)
            {
                // Root terminals have no parent instance. Dictionary.Add throws if two root
                // terminals share a base name.
                CyFlatTerminal flatTerm = new CyFlatTerminal(this, null, elabTerm);
                m_terminals.Add(flatTerm.Name, flatTerm);
            }
        }

        private CySchematic m_elabRoot;
        private CyFlatExtractInfo m_info;
        private Dictionary<string, CyFlatSignal> m_signals = new Dictionary<string, CyFlatSignal>();
        private Dictionary<string, CyFlatInst> m_insts = new Dictionary<string, CyFlatInst>();
        private Dictionary<string, CyFlatTerminal> m_terminals = new Dictionary<string, CyFlatTerminal>();
        private List<CyPair<CySignal, int>> m_undrivenCircularSignals = new List<CyPair<CySignal, int>>();   // signals involved in undriven circular alias sets
        private CyStsMsgNoticeSet m_noticeSet = new CyStsMsgNoticeSet(CyApp.GetCurrentApp().MessageManager);
    }

    /// <summary>
    /// A diagnosticable parent class for all of the two flat tree classes
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    public abstract class CyFlatObj
    {
        protected CyFlatObj(CyFlatDesign design, string name)
        {
            m_name = name;
            m_design = design;
        }

        public string Name
        {
            get { return m_name; }
        }

        public CyFlatDesign Design
        {
            get { return m_design; }
        }

        public override string ToString()
        {
            return String.Format("{0}:Name={1}", GetType().Name, this.Name);
        }

        private string m_name;
        private CyFlatDesign m_design;
    }

    [DebuggerDisplay("{ToString()}")]
    public class CyFlatInst : CyFlatObj
    {
        public CyFlatInst(CyFlatDesign design, CyInst elabInst)
            : base(design, elabInst.HierName)
        {
            m_elabInst = elabInst;

            // Terminals are keyed by base name, so Add throws on duplicate base names within one
            // instance.
            m_terminals = new Dictionary<string, CyFlatTerminal>();

            //
            // Create the terminal "children" now
            // They will in turn link back to the signals after all first level signals are created
            //
            foreach (CyTerminal term in elabInst.Terminals)
            {
                CyFlatTerminal flatTerm = new CyFlatTerminal(design, this, term);
                m_terminals.Add(flatTerm.Name, flatTerm);
            }
        }

        public CyInst ElabInst
        {
            get { return m_elabInst; }
        }

        public int TerminalCount
        {
            get { return m_terminals.Count; }
        }

        /// <summary>
        /// Get the terminals of this flat instance.  Note that with hierarchical flat schematics, a terminal is either
        /// the terminal attached to a child instance, or a terminal attached to the top node.
        /// </summary>
        public IEnumerable<CyFlatTerminal> Terminals
        {
            get { return m_terminals.Values; }
        }

        /// <summary>
        /// Gets a terminal of this elaborated instance by name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public CyFlatTerminal GetTerminalByName(string name)
        {
            CyFlatTerminal flatTerm;
            if (m_terminals.TryGetValue(name, out flatTerm))
            {
                return flatTerm;
            }
            return null;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format(" TermCount={0}", TerminalCount);
        }

        private CyInst m_elabInst;
        private Dictionary<string, CyFlatTerminal> m_terminals;
    }

    [DebuggerDisplay("{ToString()}")]
    public class CyFlatTerminal : CyFlatObj
    {
        public CyFlatTerminal(CyFlatDesign design, CyFlatInst inst, CyTerminal elabTerm)
            : base(design, elabTerm.BaseName)
        {
            m_elabTerm = elabTerm;
            m_inst = inst;

            m_signals = new List<CyFlatSignal>();

            //
            // map in all of the aliased signals that this terminal has.
            //
            m_minIx = elabTerm.FullName.MinIndex;

            int maxIx = elabTerm.FullName.MaxIndex;
            for (int cnt = m_minIx; cnt <= maxIx; cnt++)
            {
                CyFlatSignal flatSig = null;
                // Each terminal bit is converted into the segment's range. Bits the segment does
                // not cover get no flat signal and are not added to the list.
                int sigIx = CyFlatDesign.ConvertIndex(cnt, this.ElabTerm.FullName, elabTerm.SigSeg.FullName);
                if (elabTerm.SigSeg.FullName.IsValidIndex(sigIx))
                {
                    // This runs during construction and needs the design's signals already built,
                    // which is why GenerateFlatDesign creates signals before instances.
                    flatSig = design.GetSignalByElabSignal(elabTerm.SigSeg.Signal, sigIx);
                }

                if (flatSig != null)
                {
                    m_signals.Add(flatSig);
                    flatSig.AddTerminal(this, cnt);
                }
            }
        }

        public CyTerminal ElabTerm
        {
            get { return m_elabTerm; }
        }

        public CyFlatInst Inst
        {
            get { return m_inst; }
        }

        public int MinIndex
        {
            get { return m_elabTerm.FullName.MinIndex; }
        }

        public int MaxIndex
        {
            get { return m_elabTerm.FullName.MaxIndex; }
        }

        public int LeftIndex
        {
            get { return m_elabTerm.FullName.LeftIndex; }
        }

        public int RightIndex
        {
            get { return m_elabTerm.FullName.RightIndex; }
        }

        public bool IsScalar
        {
            get { return m_elabTerm.FullName.IsScalar; }
        }

        public int Width
        {
            get { return m_elabTerm.FullName.Width; }
        }

        public CyFlatSignal GetSignal(int ix)
        {
            CyFlatSignal flatSig = null;
            int indexInArray = ix - m_minIx;
            // Bit ix is found at position ix minus the lowest index. A position past the end gives
            // null.
            if (indexInArray < m_signals.Count)
            {
                flatSig = m_signals[ix - m_minIx];
            }
            return flatSig;
        }

        public override string ToString()
        {
            string output = base.ToString();

            if (!IsScalar)
            {
                output += String.Format("[{0}:{1}]", LeftIndex, RightIndex);
            }

            return output;
        }

        private CyTerminal m_elabTerm;
        private CyFlatInst m_inst;
        private List<CyFlatSignal> m_signals;
        private int m_minIx;
    }

    [DebuggerDisplay("{ToString()}")]
    public class CyFlatSignal : CyFlatObj
    {
        public CyFlatSignal(CyFlatDesign design, string name)
            : base(design, name)
        {
            // The signal and offset lists are parallel, so entry n of one always pairs with entry
            // n of the other.
            m_elabSignals = new List<CySignal>();
            m_elabOffsets = new List<int>();

            m_terminals = new List<CyFlatTerminal>();
            m_termOffsets = new List<int>();
        }

        public int AliasCount
        {
            get { return m_elabSignals.Count; }
        }

        public CySignal GetAliasedSignal(int cnt)
        {
            return m_elabSignals[cnt];
        }

        public int GetAliasedIndex(int cnt)
        {
            return m_elabOffsets[cnt];
        }

        public void AddElabSignal(CySignal sig, int ix)
        {
            m_elabSignals.Add(sig);
            m_elabOffsets.Add(ix);
        }


        public int TerminalCount
        {
            get { return m_terminals.Count; }
        }

        public CyFlatTerminal GetTerminal(int termNum)
        {
            return m_terminals[termNum];
        }

        public int GetTerminalIndex(int termNum)
        {
            return m_termOffsets[termNum];
        }

        public void AddTerminal(CyFlatTerminal term, int termIx)
        {
            m_terminals.Add(term);
            m_termOffsets.Add(termIx);
        }

        public CyFlatTerminal FindDriver()
        {
            // Returns the first OUTPUT or INOUT terminal in the order attached, or null when only
            // inputs touch the net.
            for (int cnt = 0; cnt < TerminalCount; cnt++)
            {
                CyFlatTerminal term = GetTerminal(cnt);
                if ((term.ElabTerm.Direction == CyTermDir.OUTPUT) || (term.ElabTerm.Direction == CyTermDir.INOUT))
                {
                    return term;
                }
            }

            return null;
        }

        public override string ToString()
        {
            return base.ToString() + String.Format(" AliasCount={0} TerminalCount={1}", AliasCount, TerminalCount);
        }

        private List<CySignal> m_elabSignals;
        private List<int> m_elabOffsets;

        private List<CyFlatTerminal> m_terminals;
        private List<int> m_termOffsets;
    }

    /// <summary>
    /// Trace (and potentially visualize) flat extract information.
    /// </summary>
    public class CyFlatExtractInfo
    {
        /// <summary>
        /// Generator of each signal created.  NOTE, some of these may be mapped and won't really
        /// exist.
        /// </summary>
        public IEnumerable<string> SignalNames
        {
            get { return m_flatNameSigMap.Keys; }
        }

        public string AcquireUniqueSignalName(CySchematic sch, string flatSigName)
        {
            if (!m_uniqueFlatNameMap.ContainsKey(sch))
            {
                m_uniqueFlatNameMap[sch] = new Dictionary<string, string>();
            }

            string result = flatSigName;
            // Tries the plain name first, then "_1" up to "_1000". For example, if "A_foo" is
            // taken, the name becomes "A_foo_1". If all of them are taken, a fixed marker string
            // is returned, so several signals can share that name.
            for (int cnt = 0; m_flatNameSigMap.ContainsKey(result) && (cnt < 1000); cnt++)
            {
                result = String.Format("{0}_{1}", flatSigName, cnt + 1);
            }

            if (m_flatNameSigMap.ContainsKey(result))
            {
                return "--UNABLE TO GENERATE UNIQUE SIGNAL NAME--";
            }

            // Remembers the chosen name under the generated name, per schematic, so that
            // GetUniqueSignalName gives the same answer for the same schematic and base name.
            m_uniqueFlatNameMap[sch][flatSigName] = result;
            return result;
        }

        public string GetUniqueSignalName(CySchematic sch, string flatSigName)
        {
            // Throws KeyNotFoundException when this schematic, or this name within it, was never
            // passed to AcquireUniqueSignalName.
            return m_uniqueFlatNameMap[sch][flatSigName];
        }

        /// <summary>
        /// Add an elaborated signal to our results.
        /// </summary>
        /// <param name="flatSigName"></param>
        /// <param name="sig"></param>
        /// <param name="sigIx"></param>
        /// <param name="schTerm"></param>
        public void AddSignal(string flatSigName, CySignal sig, int sigIx, CyTerminal schTerm)
        {
            // Dictionary.Add throws on a duplicate flat name, so every name passed in must come
            // from AcquireUniqueSignalName.
            m_flatNameSigMap.Add(flatSigName, sig);
            m_flatNameIxMap.Add(flatSigName, sigIx);

            if (schTerm != null)
            {
                // The terminal index is stored in the terminal's own range, converted from the
                // signal's range. GetTerminalIx returns -1 when no terminal was recorded.
                int termIx = CyFlatDesign.ConvertIndex(sigIx, schTerm.SigSeg.FullName, schTerm.FullName);
                m_sigTermMap.Add(flatSigName, schTerm);
                m_sigTermIxMap.Add(flatSigName, termIx);
            }
        }

        public CySignal GetSignal(string flatSigName)
        {
            return m_flatNameSigMap[flatSigName];
        }

        public int GetSignalIx(string flatSigName)
        {
            return m_flatNameIxMap[flatSigName];
        }

        public CyTerminal GetTerminal(string flatSigName)
        {
            CyTerminal term;
            // Returns null when no schematic terminal was recorded for the name.
            m_sigTermMap.TryGetValue(flatSigName, out term);
            return term;
        }

        public int GetTerminalIx(string flatSigName)
        {
            int index;
            if (!m_sigTermIxMap.TryGetValue(flatSigName, out index))
            {
                index = -1;
            }
            return index;
        }

        /// <summary>
        /// Create an "equals" mapping between two flat names
        /// </summary>
        /// <param name="dominatedFlatName"></param>
        /// <param name="dominatorFlatName"></param>
        public void AddAlias(string dominatedFlatName, string dominatorFlatName)
        {
            // The global map drives the final grouping, while the local cache records only what
            // was added since the last purge, so IsLocalAliasKnown can tell what the current level
            // has already handled.
            m_aliasMap[dominatedFlatName] = dominatorFlatName;
            m_localAliasCache[dominatedFlatName] = dominatorFlatName;
        }

        public bool AliasExists(string dominated, string dominator)
        {
            string aliasName;
            return m_aliasMap.TryGetValue(dominated, out aliasName) && dominator == aliasName;
        }

        /// <summary>
        /// Find a flat name's "highest" alias.  Note the highest alias may be null if
        /// no alias is present.  Also, updates the alias (short-circuits) for faster 
        /// operations when needed again.
        /// </summary>
        /// <param name="flatName"></param>
        /// <returns></returns>
        public string GetDominator(string flatName)
        {
            // Follows the alias chain to its end and returns the last name, or null when the name
            // has no alias. The chain is also compressed on the way back: with a->b->c, asking for
            // "a" returns "c" and rewrites a's entry to point straight at "c", so later lookups
            // take one step.
            string domName;
            if (m_aliasMap.TryGetValue(flatName, out domName))
            {
                var dom = GetDominator(domName);
                if (dom != null)
                {
                    m_aliasMap[flatName] = dom;
                    domName = dom;
                }
            }
            return domName;
        }

        public void AddPrimitive(CyInst inst)
        {
            m_primitives.Add(inst);
        }

        public IEnumerable<CyInst> Primitives
        {
            get { return m_primitives; }
        }

        /// <summary>
        /// Clear the local alias cache.
        /// </summary>
        public void PurgeLocalAliasCache()
        {
            m_localAliasCache.Clear();
        }

        public bool IsLocalAliasKnown(string flatSigName)
        {
            // ContainsValue is a linear scan of the cache, so this check costs time in proportion
            // to the aliases made at the current level.
            if (m_localAliasCache.ContainsKey(flatSigName) || m_localAliasCache.ContainsValue(flatSigName))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Flat name to elaborated signal
        /// </summary>
        private Dictionary<string, CySignal> m_flatNameSigMap = new Dictionary<string, CySignal>();

        /// <summary>
        /// Flat name to elaborated signal index
        /// </summary>
        private Dictionary<string, int> m_flatNameIxMap = new Dictionary<string, int>();

        /// <summary>
        /// Key is flat name dominated, value is flat name dominates
        /// </summary>
        private Dictionary<string, string> m_aliasMap = new Dictionary<string, string>();

        /// <summary>
        /// Key is a flat name, value is schematic terminal
        /// </summary>
        private Dictionary<string, CyTerminal> m_sigTermMap = new Dictionary<string, CyTerminal>();

        /// <summary>
        /// All indicies kept as elaborated signal indicies
        /// </summary>
        private Dictionary<string, int> m_sigTermIxMap = new Dictionary<string, int>();

        /// <summary>
        /// dominated -> dominator
        /// </summary>
        private Dictionary<string, string> m_localAliasCache = new Dictionary<string, string>();

        /// <summary>
        /// Key is flat signal name, value is unique (within a schematic) signal name.
        /// </summary>
        private Dictionary<CySchematic, Dictionary<string, string>> m_uniqueFlatNameMap = new Dictionary<CySchematic, Dictionary<string, string>>();

        /// <summary>
        /// collect all of the primitives for dominated inst set generation
        /// </summary>
        private List<CyInst> m_primitives = new List<CyInst>();
    }
}
