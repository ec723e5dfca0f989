using System.Collections.Generic;

using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.Base;
using NorleNo.Framework;


namespace NorleNo.Device.FitLib.DesignWideResources.GlobalSignals
{
    /// <summary>
    /// Base for voltage reference checks. Subclasses provide the valid IDs and the connection and
    /// version checks.
    /// </summary>
    public abstract class CyPkVRefModel : CyResourceModel, IGarreTecVRefQuery
    {
        internal const string AMUX_A_OUT_TERM_NAME = "AoutTerm";
        internal const string AMUX_B_OUT_TERM_NAME = "BoutTerm";
        internal const string AMUX_A_IN_TERM_PFX = "AinTerm";
        internal const string AMUX_B_IN_TERM_PFX = "BinTerm";
        internal const string AMUX_PARAM_TYPE = "MuxType";
        internal const int AMUX_PARAM_TYPE_SINGLE = 1;
        internal const int AMUX_PARAM_TYPE_DIFFERENTIAL = 2;

        internal const string VREF_PARAM_GUID = "guid";
        internal const string VREF_PARAM_NAME = "RefName";
        internal const string VREF_TERM_NAME = "vout";
        internal const string VREF_PARAM_IGNOR_SLEEP = "IgnoreSleep";
        internal const int VREF_TERM_IDX = 0;

        private CyStsMsgNoticeSet m_noticeSet = new CyStsMsgNoticeSet(CyApp.GetCurrentApp().MessageManager);
        protected List<CyPkVRefInfo> m_vrefs = new List<CyPkVRefInfo>();

        protected CyPkVRefModel(ICyResourceModelMgr mgr, WellaTo fwk)
            : base(mgr, fwk)
        {
        }

        protected static bool IsVRefInstance(CyInst inst)
        {
            return CySystemComponents.IsValidSystemComponent(inst.ComponentName, CySystemComponents.Set.VREF);
        }

        #region CyResourceModel Members

        public override string ResourceLocalizedName
        {
            get
            {
                return ralrilor.VRef;
            }
        }

        public override CyResourceType ResourceType
        {
            get
            {
                return CyResourceType.VRef;
            }
        }

        protected override void InitializeDeviceInfo(ICyDcDevice device)
        {
            //None required for this resource
        }

        public override void SaveAllDataInDWRMgr()
        {
            //Nothing to set in these Dynamic Library objects

            //Explicitly not saving any results in the DWRMgr.
            //  Generating the error messages and results is
            //  rather fast and saving the result is not.
            //  By NOT caching these results any DWR state
            //  change will automatically force a recalculation
            //  of these results.
            //  This method will only be called when the project
            //  is being saved and we want the check results
            //  saved in the .DesignWideResources file.  If,
            //  any other part of the code calls this method
            //  it will be a mistake and we do NOT want the
            //  check results saved.
        }

        /// <summary>
        /// Reports the stored errors and warnings, then runs the version and conflict checks and
        /// the ignore-sleep warnings. Those run after the purge, so their notices survive until the
        /// next request.
        /// </summary>
        protected override void UpdateErrors()
        {
            //Need to flag all known errors when the check results are requested
            NoticeSet.Purge();

            foreach (CyPkVRefInfo v in m_vrefs)
            {
                for (int i = 0; i < v.ErrorCount; i++)
                {
                    string msg = v.GetErrorMsg(i);
                    IEnumerable<CyDocLoc> locs = v.GetErrorLocs(i);

                    //Add all errors and warning
                    if (v.IsError(i))
                    {
                        fit.VRefError(NoticeSet, GetProjectId(DWRMgr), this, locs, msg);
                    }
                    else
                    {
                        fit.VRefInfo(NoticeSet, GetProjectId(DWRMgr), this, locs, msg);
                    }
                }
            }

            CheckVrefVersionAndConflicts();
            CheckAndWarnIgnoreSleep();
        }

        protected abstract void CheckIndividualVrefConnections();
        protected abstract void CheckVrefVersionAndConflicts();

        /// <summary>
        /// Rebuilds the reference list. The per-reference connection checks must run after the list
        /// is complete.
        /// </summary>
        protected override void ReloadDesignInfo(CyFullDesign design)
        {
            m_vrefs.Clear();
            UpdateKnownInstances(design, IsVRefInstance);

            if (design != null && design.FlatDesign != null)
            {
                CyFlatDesign flat = design.FlatDesign;
                foreach (string instID in InstIDs)
                {
                    CyInst inst = GetInstance(instID);
                    CyFlatInst flatInst = flat.GetInstByElabInst(inst);
                    if (flatInst != null)
                    {
                        CyPkVRefInfo refInfo = new CyPkVRefInfo();
                        if (refInfo.SetVRef(flatInst))
                        {
                            m_vrefs.Add(refInfo);
                        }
                    }
                }
            }

            // This runs at reload time, so errors added here are stored on each info object and
            // published by UpdateErrors.
            CheckIndividualVrefConnections();
            m_noticeSet.Publish(CyStsMsgNoticeReasons.InstancesChanged);
        }

        public override bool UpdateInstGuidKey(string oldInstGuidPath, string newInstGuidPath)
        {
            return false;
        }
        #endregion

        #region IGarreTecVRefQuery Members

        public abstract IEnumerable<string> VRefIDs { get; }
        public abstract string GetVRefName(string vRefID);
        public abstract string VRefDefaultID { get; }

        #endregion
        /// <summary>
        /// Adds a warning for each reference whose IgnoreSleep parameter was found set to true.
        /// </summary>
        private void CheckAndWarnIgnoreSleep()
        {
            foreach (var refInfo in m_vrefs)
            {
                if (refInfo.IgnoreSleep)
                {
                    CyDocLoc loc = refInfo.CreateDocLoc();
                    fit.VrefIgnoreSleepDisabled(NoticeSet, GetProjectId(DWRMgr), this, new[] { loc }, refInfo.Name);
                }
            }
        }

        protected override bool DoRequireReload(List<CyResourceType> resources)
        {
            return false;
        }

        protected override void ReloadDWRInfo(CyDWRChangeType changeType)
        {
            //Nothing to do here
        }
    }
}
