/*
 * Collects, for one global signal reference instance in the flattened design, its GUID and name
 * parameters, a model version taken from the component's major version, the signal on its output
 * terminal and every terminal that signal reaches. SetGlobalSignalRef must be called first. It
 * fills the fields and runs FindDestinations, and GlobalSignalRef and Signal are set only when it
 * returns true. Errors are then attached through AddError and read back by index through
 * ErrorCount, GetErrorMsg and GetErrorLocs, which the owning model turns into notices.
 */
using System;
using System.Collections.Generic;

using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt.Library;


namespace NorleNo.Device.FitLib.DesignWideResources.GlobalSignals
{
    public class CyGlobalSignalRefInfo
    {
        private string m_id;
        private string m_name;
        private int m_version;
        private CyFlatInst m_ref;
        private CyFlatSignal m_signal;
        /// <summary>
        /// m_targets and m_targetIdx are parallel lists: entry k of one pairs with entry k of the
        /// other, and GetTerminal and GetTerminalIdx read them with the same index.
        /// </summary>
        List<CyFlatTerminal> m_targets;
        List<int> m_targetIdx;
        /// <summary>
        /// m_err and m_errInsts are parallel as well, and AddError appends to both, so they always
        /// have equal length.
        /// </summary>
        List<CyErr> m_err;
        List<CyFlatInst[]> m_errInsts;

        public CyGlobalSignalRefInfo()
        {
            m_id = null;
            m_name = null;
            m_ref = null;
            m_signal = null;
            // Stays UNKNOWN until SetGlobalSignalRef runs, which then sets either V1 or V2.
            m_version = CyGlobalSignalRefModel.ModelVersion.UNKNOWN;
            m_targets = new List<CyFlatTerminal>();
            m_targetIdx = new List<int>();
            m_err = new List<CyErr>();
            m_errInsts = new List<CyFlatInst[]>();
        }

        public CyFlatInst GlobalSignalRef
        {
            get { return m_ref; }
        }

        public int ErrorCount
        {
            get { return m_err.Count; }
        }

        public void AddError(CyErr err, params CyFlatInst[] insts)
        {
            m_err.Add(err);
            m_errInsts.Add(insts);
        }

        public string GetErrorMsg(int errIdx)
        {
            return m_err[errIdx].Message;
        }

        /// <summary>
        /// Needs a successful SetGlobalSignalRef, because the first location comes from
        /// GlobalSignalRef. The instances passed to AddError follow in their given order, so an
        /// error added with no instances yields exactly one location.
        /// </summary>
        public IEnumerable<CyDocLoc> GetErrorLocs(int errIdx)
        {
            List<CyDocLoc> locs = new List<CyDocLoc>();
            locs.Add(GlobalSignalRef.ElabInst.CreateDocLoc());

            foreach (CyFlatInst i in m_errInsts[errIdx])
            {
                locs.Add(i.ElabInst.CreateDocLoc());
            }

            return locs;
        }

        public CyFlatSignal Signal
        {
            get { return m_signal; }
        }

        public int TargetCount
        {
            get { return m_targets.Count; }
        }

        public string Id
        {
            get { return m_id; }
        }

        public string Name
        {
            get { return m_name; }
        }

        public int Version
        {
            get { return m_version; }
        }

        public CyFlatTerminal GetTerminal(int termNum)
        {
            return m_targets[termNum];
        }

        public int GetTerminalIdx(int termNum)
        {
            return m_targetIdx[termNum];
        }

        public bool SetGlobalSignalRef(CyFlatInst inst)
        {
            // Id, name and version are stored even when the method later returns false because the
            // output terminal is missing.
            m_id = (inst.ElabInst.ActiveParams[CyGlobalSignalRefModel.GBLSIG_PARAM_GUID].ValueAsString);
            m_name = (inst.ElabInst.ActiveParams[CyGlobalSignalRefModel.GBLSIG_PARAM_NAME].ValueAsString);

            CyCompName c = new CyCompName(inst.ElabInst.ComponentName);
            // Major version 1 maps to V1, and any other major version, for example 2 or 3, maps to
            // V2.
            m_version = (1 == c.Version.Major) ? CyGlobalSignalRefModel.ModelVersion.V1 : CyGlobalSignalRefModel.ModelVersion.V2;

            CyFlatTerminal term = inst.GetTerminalByName(CyGlobalSignalRefModel.GBLSIG_TERM_NAME);
            if (term != null)
            {
                m_ref = inst;
                m_signal = term.GetSignal(CyGlobalSignalRefModel.GBLSIG_TERM_IDX);
                FindDestinations(term, CyGlobalSignalRefModel.GBLSIG_TERM_IDX);
                return true;
            }
            return false;
        }

        private void FindDestinations(CyFlatTerminal term, int termIdx)
        {
            CyFlatSignal s = term.GetSignal(termIdx);

            for (int i = 0; i < s.TerminalCount; i++)
            {
                CyFlatTerminal t = s.GetTerminal(i);
                int n = s.GetTerminalIndex(i);
                // Skips only the reference's own output terminal at its own index, so the
                // reference is never listed as its own target.
                if (t != term || n != termIdx)
                {
                    if (t.Inst != null)
                    {
                        CySystemComponents.Set type;
                        bool knownComp = CySystemComponents.TryGetSystemComponentType(t.Inst.ElabInst.ComponentName, out type);

                        // Drops terminals on other global signal reference instances and keeps
                        // those on unknown components or other system components. Example: a
                        // signal touching this ref's sig_out, input index 2 of an ordinary
                        // instance and another ref's sig_out leaves one target, with index 2.
                        if (!knownComp || type != CySystemComponents.Set.GLOBAL_SIG_REF)
                        {
                            m_targets.Add(t);
                            m_targetIdx.Add(n);
                        }
                    }
                    else
                    {
                        // Terminals with no instance are always kept as targets.
                        m_targets.Add(t);
                        m_targetIdx.Add(n);
                    }
                }
            }
        }
    }
}
