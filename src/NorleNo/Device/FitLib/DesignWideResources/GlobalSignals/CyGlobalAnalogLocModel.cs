/*
 * Builds and checks the design-wide model of global analog location instances. ReloadDesignInfo
 * collects the instances whose component is in the MARS_RESERVE or MARS_CONSTRAINT set. For each
 * one with a flat counterpart, it builds a CyGlobalAnalogLocDwrInfo that reads the guid and name
 * parameters, collects the other terminals on the "connect" signal, and classifies its usage.
 * CheckDRC then attaches errors for guids that are not in the guid-to-name map. UpdateErrors later
 * turns those stored errors into notices and adds one notice for each guid whose instances
 * disagree on usage or mux tag. The same map answers name and abbreviation queries, and it
 * defaults to a single Auto entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.Base;
using NorleNo.Framework;

namespace NorleNo.Device.FitLib.DesignWideResources.GlobalSignals
{
    public class CyGlobalAnalogLocModel : CyResourceModel, IGarreTecGblAnaLocQuery
    {
        #region Constructors
        /// <summary>
        /// With no map supplied, EMPTY_MAP is used, so the Auto guid is the only known guid and any
        /// other non-empty guid fails CheckDRC.
        /// </summary>
        public CyGlobalAnalogLocModel(ICyResourceModelMgr dwrMgr, WellaTo framework)
            : this(dwrMgr, framework, EMPTY_MAP)
        {
        }

        /// <summary>
        /// The map is keyed by guid and holds (name, abbreviation) pairs; it is kept by reference.
        /// </summary>
        public CyGlobalAnalogLocModel(ICyResourceModelMgr dwrMgr, WellaTo framework, CyDictionary<string, CyPair<string, string>> mapGuidToNameAndAbbr)
            : base(dwrMgr, framework)
        {
            m_mapGuidToNameAndAbbr = mapGuidToNameAndAbbr;
        }
        #endregion

        #region Overrides
        public override string ResourceLocalizedName
        {
            get { return ralrilor.GlobalAnalogLoc; }
        }
        public override CyResourceType ResourceType
        {
            get { return CyResourceType.GlobalAnalogLoc; }
        }
        protected override void InitializeDeviceInfo(ICyDcDevice device)
        {
        }
        public override void SaveAllDataInDWRMgr()
        {
        }

        /// <summary>
        /// NoticeSet is cleared completely and rebuilt from the list that ReloadDesignInfo last
        /// produced. Guid errors were already attached by CheckDRC, so they are only reported here,
        /// not rechecked; the over-usage check runs afresh each time.
        /// </summary>
        protected override void UpdateErrors()
        {
            NoticeSet.Purge(null, null, null);

            for (int i = 0; i < m_instInfo.Count; i++)
            {
                for (int j = 0; j < m_instInfo[i].ErrorCount; j++)
                {
                    string errorMsg = m_instInfo[i].GetErrorMsg(j);
                    IEnumerable<CyDocLoc> locs = m_instInfo[i].GetErrorLocs(j);
                    fit.GlobalAnalogLocError(NoticeSet, GetProjectId(DWRMgr), null, locs, errorMsg);
                }
            }
            CheckAnalogLocOverUsage();
        }

        /// <summary>
        /// Throws for every id; messages are published through UpdateErrors instead.
        /// </summary>
        public override string GetErrorMsg(string id)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// An instance qualifies if its component is in either set; FindGlobalAnalogLocUsage later
        /// tells the two apart.
        /// </summary>
        private static bool IsGlobalAnalogLocInstance(CyInst inst)
        {
            return CySystemComponents.IsValidSystemComponent(inst.ComponentName, CySystemComponents.Set.MARS_RESERVE) 
                || CySystemComponents.IsValidSystemComponent(inst.ComponentName, CySystemComponents.Set.MARS_CONSTRAINT);
        }

        protected override void ReloadDesignInfo(CyFullDesign design)
        {
            // Old notices and infos are dropped first so nothing from a previous design survives.
            // UpdateKnownInstances is then given the selection predicate before InstIDs is walked.
            m_noticeSet.Purge(null, this, null);
            m_instInfo.Clear();
            UpdateKnownInstances(design, IsGlobalAnalogLocInstance);

            // A null design or flat design leaves the list empty, but CheckDRC and Publish still
            // run.
            if (null != design && null != design.FlatDesign)
            {
                CyFlatDesign flatDesign = design.FlatDesign;
                foreach (string id in InstIDs)
                {
                    CyInst inst = GetInstance(id);
                    CyFlatInst finst = flatDesign.GetInstByElabInst(inst);
                    // Instances without a flat counterpart are skipped and get no info or error.
                    if (null != finst)
                    {
                        CyGlobalAnalogLocDwrInfo rInfo = new CyGlobalAnalogLocDwrInfo();
                        // This order matters: FindGlobalAnalogLocUsage reads the target terminals
                        // that SetGlobalAnalogLoc collects.
                        rInfo.SetGlobalAnalogLoc(finst);
                        rInfo.FindGlobalAnalogLocUsage(finst);
                        m_instInfo.Add(rInfo);
                    }
                }
            }
            CheckDRC();

            m_noticeSet.Publish(CyStsMsgNoticeReasons.InstancesChanged);
        }

        /// <summary>
        /// Flags each info whose guid is non-empty but absent from the map. An empty guid, meaning
        /// no guid parameter, is skipped. The error is stored on the info so that UpdateErrors
        /// reports it.
        /// </summary>
        private void CheckDRC()
        {
            foreach (CyGlobalAnalogLocDwrInfo info in m_instInfo)
            {
                if (false == m_mapGuidToNameAndAbbr.ContainsKey(info.Guid) && 
                    false == String.IsNullOrEmpty(info.Guid))
                {
                    info.AddError(new CyErr(ralrilor.DWR_Error_AnalogLocNotFound, info.GlobalAnalogLoc.ElabInst.HierName));
                }
            }
        }

        /// <summary>
        /// Groups infos by guid and compares each later member with the first one in its group. Any
        /// difference in Usage or LocUsageTag marks the guid as conflicting, and it is listed only
        /// once. For example, with guid G on Mux tagged "AMux_1", then Mux tagged "AMux_2", then
        /// Static, G is flagged once and its message names all three instances.
        /// </summary>
        private void CheckAnalogLocOverUsage()
        {
            CyDictionary<string, List<CyGlobalAnalogLocDwrInfo>> dictionary = new CyDictionary<string, List<CyGlobalAnalogLocDwrInfo>>();
            List<string> analogLocArray = new List<string>();

            foreach (CyGlobalAnalogLocDwrInfo info in m_instInfo)
            {
                // Instances without a guid take no part in over-usage grouping.
                if (String.IsNullOrEmpty(info.Guid)) continue;

                if (!dictionary.ContainsKey(info.Guid))
                {
                    dictionary.Add(info.Guid, new List<CyGlobalAnalogLocDwrInfo>() { info });
                }
                else
                {
                    if (dictionary[info.Guid][0].Usage != info.Usage || dictionary[info.Guid][0].LocUsageTag != info.LocUsageTag)
                    {
                        if (!analogLocArray.Contains(info.Guid))
                        {
                            analogLocArray.Add(info.Guid);
                        }
                    }
                    // Every member is added, including matching ones, so the message and locations
                    // cover all instances that share the guid.
                    dictionary[info.Guid].Add(info); 
                }
            }

            if (analogLocArray.Count > 0)
            {
                foreach (string id in analogLocArray)
                {
                    // For each conflicting guid, instance names are bucketed by usage and then
                    // joined into one message in the fixed order Reserved, Mux, Static, Free.
                    StringBuilder msg = new StringBuilder();

                    StringBuilder sbReserved = new StringBuilder();
                    StringBuilder sbMux = new StringBuilder();
                    StringBuilder sbStatic = new StringBuilder();
                    StringBuilder sbFree = new StringBuilder();
                    List<CyDocLoc> docLocs = new List<CyDocLoc>();

                    List<CyGlobalAnalogLocDwrInfo> infos = dictionary[id];
                    for (int i = 0; i < infos.Count; i++)
                    {
                        var info = infos[i];
                        CyDocLoc docLoc = info.GlobalAnalogLoc.ElabInst.CreateDocLoc();
                        docLocs.Add(docLoc);

                        switch (info.Usage)
                        {
                            case CyGlobalAnalogLocUsage.Reserved:
                                sbReserved.Append(info.GlobalAnalogLoc.Name);
                                sbReserved.Append(", ");
                                break;
                            case CyGlobalAnalogLocUsage.Mux:
                                sbMux.Append(info.GlobalAnalogLoc.Name);
                                sbMux.Append(", ");
                                break;
                            case CyGlobalAnalogLocUsage.Static:
                                sbStatic.Append(info.GlobalAnalogLoc.Name);
                                sbStatic.Append(", ");
                                break;
                            case CyGlobalAnalogLocUsage.Free:
                                sbFree.Append(info.GlobalAnalogLoc.Name);
                                sbFree.Append(", ");
                                break;
                        }
                    }

                    if (sbReserved.Length != 0)
                    {
                        // Strips the trailing ", " left by the loop, so "A, B, " becomes "A, B";
                        // the same is done for each bucket.
                        sbReserved.Remove(sbReserved.Length - 2, 2);
                        msg.Append("Instance(s) ");
                        msg.Append(sbReserved.ToString());
                        msg.Append(" are used to reserve analog routing resource for firmware access. ");
                    }

                    if (sbMux.Length != 0)
                    {
                        sbMux.Remove(sbMux.Length - 2, 2);
                        msg.Append("Instance(s) ");
                        msg.Append(sbMux.ToString());
                        msg.Append(" are used to dedicate analog routing resource for an Analog Mux. ");
                    }

                    if (sbStatic.Length != 0)
                    {
                        sbStatic.Remove(sbStatic.Length - 2, 2);
                        msg.Append("Instance(s) ");
                        msg.Append(sbStatic.ToString());
                        msg.Append(" are used to dedicate analog routing resource for static route. ");
                    }

                    if (sbFree.Length != 0)
                    {
                        sbFree.Remove(sbFree.Length - 2, 2);
                        msg.Append("Instance(s) ");
                        msg.Append(sbFree.ToString());
                        msg.Append(" are free. ");
                    }

                    // One notice is raised per conflicting guid, titled with the name parameter of
                    // the group's first instance.
                    fit.GlobalAnalogLocOverUse(NoticeSet, GetProjectId(DWRMgr), null, docLocs, dictionary[id][0].Name, msg.ToString());
                }
            }
        }

        /// <summary>
        /// Never asks for a reload on other resource changes; DWR changes and guid-key renames are
        /// likewise ignored.
        /// </summary>
        protected override bool DoRequireReload(List<CyResourceType> resources)
        {
            return false;
        }

        protected override void ReloadDWRInfo(CyDWRChangeType changeType)
        {
        }

        public override bool UpdateInstGuidKey(string oldInstGuidPath, string newInstGuidPath)
        {
            return false;
        }

        #endregion Overrides

        #region IGarreTecGblAnaLocQuery
        /// <summary>
        /// Lists exactly the map's keys; Auto appears only if the map holds it, which EMPTY_MAP
        /// does.
        /// </summary>
        public IEnumerable<string> GblAnaLocIDs { get { return m_mapGuidToNameAndAbbr.Keys; } }
        /// <summary>
        /// An unknown guid returns an empty string rather than throwing.
        /// </summary>
        public string GetGblAnaLocName(string guid)
        {
            CyPair<string,string> pair;
            if (false == m_mapGuidToNameAndAbbr.TryGetValue(guid, out pair))
                return string.Empty;

            return pair.First; // name
        }
        public string GetGblAnaLocAbbr(string guid)
        {
            CyPair<string, string> pair;
            if (false == m_mapGuidToNameAndAbbr.TryGetValue(guid, out pair))
                return string.Empty;

            return pair.Second; // abbr
        }
        /// <summary>
        /// Always the Auto guid constant, whether or not the supplied map contains it.
        /// </summary>
        public string GblAnaLocDefaultID { get { return GBLANALOC_GUID_Auto; } }

        #endregion
        #region Auto GBLANALOC Constants
        public const string GBLANALOC_GUID_Auto   = "5EB32E90-88C3-4d0f-8294-C4FCE73C6495";
        public const string GBLANALOC_NAME_Auto   = "Auto";
        public const string GBLANALOC_ABBR_Auto   = "Auto";

        /// <summary>
        /// These are the parameter and terminal names that SetGlobalAnalogLoc reads; the signal is
        /// taken at terminal index 0.
        /// </summary>
        public const string GBLANALOC_COMMON_PARM_GUID = "guid";
        public const string GBLANALOC_COMMON_PARM_NAME = "name";
        public const string GBLANALOC_COMMON_TERM_NAME = "connect";
        public const int GBLANALOC_COMMON_TERM_INDEX = 0;
        #endregion
        #region Private Members
        /// <summary>
        /// Field initializers run before the constructor body, so the notice set is bound to the
        /// current app's message manager at construction.
        /// </summary>
        private CyStsMsgNoticeSet m_noticeSet = new CyStsMsgNoticeSet(CyApp.GetCurrentApp().MessageManager);

        /// <summary>
        /// One static dictionary is shared by every model built without a map; readonly prevents
        /// reassignment only, not changes to its contents.
        /// </summary>
        protected static readonly CyDictionary<string, CyPair<string, string>> EMPTY_MAP = new CyDictionary<string, CyPair<string, string>>() {
            { GBLANALOC_GUID_Auto, new CyPair<string, string>(GBLANALOC_NAME_Auto, GBLANALOC_ABBR_Auto ) }
        };
        private readonly CyDictionary<string, CyPair<string, string>> m_mapGuidToNameAndAbbr;

        private List<CyGlobalAnalogLocDwrInfo> m_instInfo = new List<CyGlobalAnalogLocDwrInfo>();
        #endregion
    }

    #region CyGlobalAnalogLocDwrInfo
    /// <summary>
    /// Holds the data for one instance: guid and name from its parameters, the flat instance, the
    /// signal on its connect terminal with the other terminals on it, attached errors, and a usage
    /// classification.
    /// </summary>
    internal class CyGlobalAnalogLocDwrInfo
    {
        #region Constructor
        /// <summary>
        /// Guid, name, instance and signal stay null until SetGlobalAnalogLoc runs; usage starts as
        /// Free, which FindGlobalAnalogLocUsage depends on.
        /// </summary>
        public CyGlobalAnalogLocDwrInfo()
        {
            this.m_guid   = null;
            this.m_name   = null;
            this.m_inst   = null;
            this.m_signal = null;

            this.m_targetTerm = new List<CyFlatTerminal>();
            this.m_targetIdx  = new List<int>();

            this.m_err        = new List<CyErr>();
            this.m_errInsts   = new List<CyFlatInst[]>();

            this.m_usage      = CyGlobalAnalogLocUsage.Free;
            this.m_locUsageTag = String.Empty;
        }
        #endregion

        public CyFlatInst GlobalAnalogLoc { get { return m_inst; } }

        #region Error 
        public int ErrorCount { get { return m_err.Count; } }
        /// <summary>
        /// m_err and m_errInsts are parallel lists, and the same index in each describes one error;
        /// with no extra instances an empty array is stored.
        /// </summary>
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
        /// The info's own instance is always the first location, followed by the extra instances
        /// for that error; this needs SetGlobalAnalogLoc to have set GlobalAnalogLoc.
        /// </summary>
        public IEnumerable<CyDocLoc> GetErrorLocs(int errIdx)
        {
            List<CyDocLoc> retVal = new List<CyDocLoc>();
            retVal.Add(GlobalAnalogLoc.ElabInst.CreateDocLoc());

            foreach (CyFlatInst inst in m_errInsts[errIdx])
            {
                retVal.Add(inst.ElabInst.CreateDocLoc());
            }
            return retVal;
        }
        #endregion
        #region Signal 
        public CyFlatSignal Signal { get { return m_signal; } }
        public int TargetCount { get { return m_targetTerm.Count; } }
        #endregion
        #region Global Analog Loc
        public string Guid         { get { return m_guid; } }
        public string Name         { get { return m_name; } }
        public CyFlatTerminal GetTerminal(int termNum) { return m_targetTerm[termNum]; }
        public int            GetTerminalIdx(int termNum) { return m_targetIdx[termNum]; }
        #endregion

        public CyGlobalAnalogLocUsage Usage { get { return m_usage; } }
        public string LocUsageTag { get { return m_locUsageTag; } }

        /// <summary>
        /// Guid and name reset to empty, not null, so a missing parameter yields an empty guid that
        /// both checks skip. Calling this again appends to the target lists without clearing them.
        /// </summary>
        public void SetGlobalAnalogLoc(CyFlatInst inst)
        {
            m_guid = string.Empty;
            m_name = string.Empty;

            CyParam param = inst.ElabInst.ActiveParams[CyGlobalAnalogLocModel.GBLANALOC_COMMON_PARM_GUID];
            if (null != param)
            {
                m_guid = param.ValueAsString;
            }
            param = inst.ElabInst.ActiveParams[CyGlobalAnalogLocModel.GBLANALOC_COMMON_PARM_NAME];
            if (null != param)
            {
                m_name = param.ValueAsString;
            }
            m_inst = inst;

            // Without a connect terminal, the signal stays null and there are no targets, so usage
            // ends up Free unless the instance is reserved.
            CyFlatTerminal term = inst.GetTerminalByName(CyGlobalAnalogLocModel.GBLANALOC_COMMON_TERM_NAME);
            if (null != term)
            {
                m_signal = term.GetSignal(CyGlobalAnalogLocModel.GBLANALOC_COMMON_TERM_INDEX);
                FindDestinations(term, CyGlobalAnalogLocModel.GBLANALOC_COMMON_TERM_INDEX);
            }
        }
        /// <summary>
        /// Collects every terminal and index pair on the signal except the starting pair. Both must
        /// match for a pair to be excluded, so another index on the same terminal still counts as a
        /// target.
        /// </summary>
        private void FindDestinations(CyFlatTerminal term, int termIdx)
        {
            CyFlatSignal signal = term.GetSignal(termIdx);
            for (int i = 0; i < signal.TerminalCount; i++)
            {
                CyFlatTerminal tempTerm = signal.GetTerminal(i);
                int tempTermIdx = signal.GetTerminalIndex(i);
                if (tempTerm != term || tempTermIdx != termIdx)
                {
                    m_targetTerm.Add(tempTerm);
                    m_targetIdx.Add(tempTermIdx);
                }
            }
        }

        /// <summary>
        /// Precedence: reserve-set components are Reserved whatever they connect to. Otherwise,
        /// targets produce Mux if any target is on an analog-mux component at a terminal other than
        /// AoutTerm or BoutTerm, and Static if none is; no targets leaves Free. For example,
        /// targets only on a mux's AoutTerm give Static.
        /// </summary>
        public void FindGlobalAnalogLocUsage(CyFlatInst inst)
        {
            bool isLocUsed = CySystemComponents.IsValidSystemComponent(inst.ElabInst.ComponentName, CySystemComponents.Set.MARS_CONSTRAINT);
            bool isLocReserved = CySystemComponents.IsValidSystemComponent(inst.ElabInst.ComponentName, CySystemComponents.Set.MARS_RESERVE);

            if (isLocReserved)
            {
                // If inst associated is EtmAwe or EtmSnk, the GlobleAnalogLoc should be 
                // Reserved.
                m_usage = CyGlobalAnalogLocUsage.Reserved;
                return;
            }

            if (m_targetTerm.Count > 0)
            {
                foreach (var term in m_targetTerm)
                {
                    string compName = term.Inst.ElabInst.ComponentName;
                    if (CySystemComponents.IsValidSystemComponent(compName
                        , CySystemComponents.Set.ANALOG_MUX)
                        && term.Name != "AoutTerm"
                        && term.Name != "BoutTerm")
                    {
                        // The first qualifying target wins, and its mux instance name becomes the
                        // tag that over-usage compares.
                        m_usage = CyGlobalAnalogLocUsage.Mux;
                        m_locUsageTag = term.Inst.Name;
                        break;
                    }
                }

                // Usage is still Free only if no mux target was found, because it starts as Free.
                if (m_usage == CyGlobalAnalogLocUsage.Free)
                {
                    m_usage = CyGlobalAnalogLocUsage.Static;
                }
            }
        }

        #region Private Members
        private string m_guid;
        private string m_name;
        private CyFlatInst m_inst;
        private CyFlatSignal m_signal;
        /// <summary>
        /// Parallel with m_targetIdx, so entry i in each forms one terminal and index pair.
        /// </summary>
        private List<CyFlatTerminal> m_targetTerm;
        private List<int> m_targetIdx;
        private List<CyErr> m_err;
        private List<CyFlatInst[]> m_errInsts;
        private CyGlobalAnalogLocUsage m_usage;
        private string m_locUsageTag; // For Mux, the tag is Name of Analog Mux instance

        #endregion
    }
    #endregion
}
