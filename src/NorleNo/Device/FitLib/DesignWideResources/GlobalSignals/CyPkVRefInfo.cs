/*
 * Gathers, for one VRef instance in the flattened design, its GUID, name and optional IgnoreSleep
 * flag, plus the set of terminals its output reaches, following the signal through analog muxes.
 * SetVRef screens the instance with IsSane, reads the parameters and then starts FindDestinations.
 * That method collects direct targets and a queue of mux terminals, which _processAMux drains,
 * while _processAMuxTerminal follows each mux output and appends newly reached mux terminals to
 * the same queue. Errors and informational entries are stored side by side with a flag and read
 * back by index; CreateDocLoc and GetErrorLocs need SetVRef to have succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt.Library;


namespace NorleNo.Device.FitLib.DesignWideResources.GlobalSignals
{
    public class CyPkVRefInfo
    {
        private string m_id;
        private string m_name;
        /// <summary>
        /// Stays false when the instance has no IgnoreSleep parameter, because neither the
        /// constructor nor SetVRef assigns it in that case.
        /// </summary>
        private bool m_ignoreSleep;
        private CyFlatInst m_vref;
        List<CyFlatTerminal> m_targets;
        List<int> m_targetIdx;
        List<CyErr> m_err;
        List<CyFlatInst[]> m_errInsts;
        /// <summary>
        /// m_err, m_errInsts and m_isError are parallel lists filled only by the private AddError,
        /// so they always share one length and one index.
        /// </summary>
        List<bool> m_isError;

        public CyPkVRefInfo()
        {
            m_id = null;
            m_name = null;
            m_vref = null;
            m_targets = new List<CyFlatTerminal>();
            m_targetIdx = new List<int>();
            m_err = new List<CyErr>();
            m_errInsts = new List<CyFlatInst[]>();
            m_isError = new List<bool>();
        }

        public string Id
        {
            get { return m_id; }
        }

        public string Name
        {
            get { return m_name; }
        }

        public bool IgnoreSleep
        {
            get { return m_ignoreSleep; }
        }

        public int TargetCount
        {
            get { return m_targets.Count; }
        }

        public CyFlatTerminal GetTerminal(int termNum)
        {
            return m_targets[termNum];
        }

        public int GetTerminalIdx(int termNum)
        {
            return m_targetIdx[termNum];
        }

        public CyFlatInst VRef
        {
            get { return m_vref; }
        }

        public int ErrorCount
        {
            get { return m_err.Count; }
        }

        /// <summary>
        /// Records the entry with its flag set to true, so IsError returns true for it.
        /// </summary>
        public void AddError(CyErr err, params CyFlatInst[] insts)
        {
            AddError(true, err, insts);
        }

        /// <summary>
        /// Records the entry with its flag set to false, so IsError returns false and IsWarning
        /// returns true for it.
        /// </summary>
        public void AddInfo(CyErr err, params CyFlatInst[] insts)
        {
            AddError(false, err, insts);
        }

        private void AddError(bool isError, CyErr err, params CyFlatInst[] insts)
        {
            m_err.Add(err);
            m_errInsts.Add(insts);
            m_isError.Add(isError);
        }

        public string GetErrorMsg(int errIdx)
        {
            return m_err[errIdx].Message;
        }

        public IEnumerable<CyDocLoc> GetErrorLocs(int errIdx)
        {
            List<CyDocLoc> locs = new List<CyDocLoc>();
            // Needs a successful SetVRef, since VRef is null before that. The VRef instance comes
            // first, followed by the instances given when the entry was added.
            locs.Add(VRef.ElabInst.CreateDocLoc());

            foreach (CyFlatInst i in m_errInsts[errIdx])
            {
                locs.Add(i.ElabInst.CreateDocLoc());
            }

            return locs;
        }

        public bool IsError(int errIdx)
        {
            return m_isError[errIdx];
        }

        public bool IsWarning(int errIdx)
        {
            return !m_isError[errIdx];
        }

        public bool SetVRef(CyFlatInst inst)
        {
            // On rejection nothing is stored. Once past this check, id and name are stored even if
            // the output terminal is then not found and false is returned.
            if (!IsSane(inst.ElabInst))
            {
                return false;
            }

            m_id = (inst.ElabInst.ActiveParams[CyPkVRefModel.VREF_PARAM_GUID].ValueAsString);
            m_name = (inst.ElabInst.ActiveParams[CyPkVRefModel.VREF_PARAM_NAME].ValueAsString);
            // The parameter is optional, and its absence leaves m_ignoreSleep unchanged.
            if (inst.ElabInst.ActiveParams.ContainsParam(CyPkVRefModel.VREF_PARAM_IGNOR_SLEEP))
            {
                m_ignoreSleep = inst.ElabInst.ActiveParams[CyPkVRefModel.VREF_PARAM_IGNOR_SLEEP].ValueAsBool;
            }

            CyFlatTerminal term = inst.GetTerminalByName(CyPkVRefModel.VREF_TERM_NAME);
            if (term != null)
            {
                m_vref = inst;
                FindDestinations(term, CyPkVRefModel.VREF_TERM_IDX);
                return true;
            }
            return false;
        }

        protected void FindDestinations(CyFlatTerminal term, int termIdx)
        {
            // Works in two phases: a pass over the VRef's own signal fills direct targets and
            // seeds the mux queue, then _processAMux drains it. Everything reached through muxes
            // lands in the same m_targets.
            List<CyFlatTerminal> amuxes = new List<CyFlatTerminal>();
            _findDestinations(term, termIdx, amuxes);
            _processAMux(amuxes);
        }

        protected void _findDestinations(CyFlatTerminal term, int termIdx, List<CyFlatTerminal> amuxes)
        {
            CyFlatSignal s = term.GetSignal(termIdx);

            for (int i = 0; i < s.TerminalCount; i++)
            {
                CyFlatTerminal t = s.GetTerminal(i);
                int n = s.GetTerminalIndex(i);
                // Skips only the source terminal at its own index.
                if (t != term || n != termIdx)
                {
                    if (t.Inst != null)
                    {
                        CySystemComponents.Set type;
                        bool knownComp = CySystemComponents.TryGetSystemComponentType(t.Inst.ElabInst.ComponentName, out type);

                        //Follow muxes
                        if (knownComp && type == CySystemComponents.Set.ANALOG_MUX)
                        {
                            //Connection to a Mux... need to add any Mux outputs
                            //  to the connection list
                            if (!amuxes.Contains(t))
                            {
                                // A mux terminal is queued at most once here; terminals reached
                                // later through mux outputs are filtered again in
                                // _processAMuxTerminal.
                                amuxes.Add(t);
                            }
                        }
                        else
                        {
                            // Terminals on non-mux instances, including other system components,
                            // become targets together with their index.
                            m_targets.Add(t);
                            m_targetIdx.Add(n);
                        }
                    }
                    else
                    {
                        // Terminals without an instance are kept as targets as well.
                        m_targets.Add(t);
                        m_targetIdx.Add(n);
                    }
                }
            }
        }

        protected void _processAMux(List<CyFlatTerminal> amuxes)
        {
            List<CyFlatInst> processedMuxes = new List<CyFlatInst>();
            // Breadth-first walk: the loop re-reads amuxes.Count on each pass, so terminals
            // appended during the walk are handled in turn. Entries are never removed and none is
            // added twice, so the walk ends after each queued terminal is handled once.
            for (int j = 0; j < amuxes.Count; j++)
            {
                CyFlatTerminal t = amuxes[j];
                CyFlatInst pInst = t.Inst;
                // A differential mux has two independent sides, so its instance is not marked.
                if (pInst.ElabInst.ActiveParams[CyPkVRefModel.AMUX_PARAM_TYPE].ValueAsInt != CyPkVRefModel.AMUX_PARAM_TYPE_DIFFERENTIAL)
                {
                    // The mux is marked before its outputs are followed, so a path that loops back
                    // onto any of its terminals is not queued again.
                    processedMuxes.Add(pInst);
                }

                //Ignore Mux "outputs", only process Mux "inputs"
                if (string.Compare(t.Name, CyPkVRefModel.AMUX_A_OUT_TERM_NAME, true) != 0
                    && string.Compare(t.Name, CyPkVRefModel.AMUX_B_OUT_TERM_NAME, true) != 0)
                {
                    // Name comparisons ignore case. Mux types other than single or differential
                    // fall through the switch and are not followed. Example: on a differential
                    // mux, a queued terminal whose name starts with AinTerm is followed through
                    // AoutTerm, and one starting with BinTerm through BoutTerm; on a single mux,
                    // any input follows AoutTerm.
                    int type = pInst.ElabInst.ActiveParams[CyPkVRefModel.AMUX_PARAM_TYPE].ValueAsInt;
                    switch (type)
                    {
                        case CyPkVRefModel.AMUX_PARAM_TYPE_SINGLE:
                            {
                                CyFlatTerminal amuxOutTerm = pInst.GetTerminalByName(CyPkVRefModel.AMUX_A_OUT_TERM_NAME);
                                _processAMuxTerminal(amuxOutTerm, amuxes, processedMuxes);
                            }
                            break;
                        case CyPkVRefModel.AMUX_PARAM_TYPE_DIFFERENTIAL:
                            string ts = t.Name;
                            StringComparison comp = StringComparison.OrdinalIgnoreCase;
                            // A differential input whose name matches neither prefix is not
                            // followed.
                            if (ts.StartsWith(CyPkVRefModel.AMUX_A_IN_TERM_PFX, comp))
                            {
                                CyFlatTerminal amuxOutTerm = pInst.GetTerminalByName(CyPkVRefModel.AMUX_A_OUT_TERM_NAME);
                                _processAMuxTerminal(amuxOutTerm, amuxes, processedMuxes);
                            }
                            else if (ts.StartsWith(CyPkVRefModel.AMUX_B_IN_TERM_PFX, comp))
                            {
                                CyFlatTerminal amuxOutTerm = pInst.GetTerminalByName(CyPkVRefModel.AMUX_B_OUT_TERM_NAME);
                                _processAMuxTerminal(amuxOutTerm, amuxes, processedMuxes);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Queues the mux terminals reached from this output, except those already queued or on
        /// muxes already handled, which prevents endless loops. Index 0 is used for the output terminal as well.
        /// </summary>
        protected void _processAMuxTerminal(CyFlatTerminal amuxOutTerm, List<CyFlatTerminal> amuxes, List<CyFlatInst> processedMuxes)
        {
            List<CyFlatTerminal> ods = new List<CyFlatTerminal>();
            // ods receives only the mux terminals on this output's signal; non-mux destinations
            // are added straight to m_targets by _findDestinations.
            _findDestinations(amuxOutTerm, CyPkVRefModel.VREF_TERM_IDX, ods);
            foreach (CyFlatTerminal terminal in ods)
            {
                // processedMuxes only holds instances that have already been dequeued, so the
                // queue itself is checked as well.
                if (!processedMuxes.Contains(terminal.Inst) && !amuxes.Contains(terminal))
                {
                    amuxes.Add(terminal);
                }
            }
        }

        /// <summary>
        /// Rejects instances whose binding failed or that lack the GUID parameter, the name
        /// parameter or the output terminal, all of which SetVRef reads afterwards.
        /// </summary>
        protected static bool IsSane(CyInst inst)
        {
            if (inst.BindStatus.IsNotOk)
            {
                return false;
            }

            if (!inst.ActiveParams.ContainsParam(CyPkVRefModel.VREF_PARAM_GUID))
            {
                return false;
            }

            if (!inst.ActiveParams.ContainsParam(CyPkVRefModel.VREF_PARAM_NAME))
            {
                return false;
            }

            //Getting the vref config output terminal may actually be a
            //  redundant check...
            if (inst.GetTerminalByBaseName(CyPkVRefModel.VREF_TERM_NAME) == null)
            {
                return false;
            }

            return true;
        }

        public CyDocLoc CreateDocLoc()
        {
            // Throws NullReferenceException if SetVRef has not succeeded, because m_vref is still
            // null.
            return m_vref.ElabInst.CreateDocLoc();
        }
    }
}
