/*
 * Holds the table of global signal reference GUIDs that the selected device supports, with their
 * names, short names and descriptions, and checks every global signal reference instance in the
 * design against it. Create builds the table from the device's global signal flags and a
 * caller-supplied list per flag. On each design reload, ReloadDesignInfo rebuilds one
 * CyGlobalSignalRefInfo per instance, and CheckDRC attaches an error to each whose GUID is not in
 * the set for its version. UpdateErrors later turns those errors into notices, and the
 * IGarreTecGSRefQuery members answer lookups from the same tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Framework;


namespace NorleNo.Device.FitLib.DesignWideResources.GlobalSignals
{
    public class CyGlobalSignalRefModel : CyResourceModel, IGarreTecGSRefQuery
    {
        /// <summary>
        /// Immutable record for one known global signal. GUID is the key used in all three lookup
        /// dictionaries.
        /// </summary>
        public class GSR
        {
            public readonly string GUID;
            public readonly string Name;
            public readonly string ShortName;
            public readonly string Description;

            public GSR(string guid, string name, string shortName, string desc)
            {
                GUID = guid;
                Name = name;
                ShortName = shortName;
                Description = desc;
            }
        }

        /// <summary>
        /// Version values are used directly as indexes into m_gsrefSets, so MAX is the number of
        /// sets Create allocates: index 0 for UNKNOWN, 1 for V1 and 2 for V2.
        /// </summary>
        public static class ModelVersion
        {
            public const int UNKNOWN = 0;
            public const int V1 = 1;
            public const int V2 = 2;

            public const int MAX = 3;
        }

        internal const string GBLSIG_PARAM_GUID = "guid";
        internal const string GBLSIG_PARAM_NAME = "GSRefName";
        internal const string GBLSIG_TERM_NAME = "sig_out";
        internal const int GBLSIG_TERM_IDX = 0;

        private string m_defaultID;

        CyDictionary<string, string> m_gsrefIDToName;
        CyDictionary<string, string> m_gsrefIDToAbbrName;
        CyDictionary<string, string> m_gsrefIDToDescription;
        /// <summary>
        /// Indexed by ModelVersion value, and each entry lists the GUIDs valid for components of
        /// that version. The UNKNOWN entry stays empty.
        /// </summary>
        CyVector<CyVector<string>> m_gsrefSets;

        public static CyGlobalSignalRefModel Create(ICyResourceModelMgr dwrMgr, WellaTo framework, Dictionary<CyGlobalSignals, IList<GSR>> knownSignals, string defaultID)
        {
            CyVector<CyVector<string>> gsrefManifest = new CyVector<CyVector<string>>();
            CyDictionary<string, string> gsrefMap = new CyDictionary<string, string>();
            CyDictionary<string, string> gsrefMapAbbr = new CyDictionary<string, string>();
            CyDictionary<string, string> gsrefMapDesc = new CyDictionary<string, string>();

            // Allocates one empty GUID list per version so that the V1 and V2 indexes used below
            // are in range.
            for (int i = 0; i < ModelVersion.MAX; i++)
            {
                gsrefManifest.Add(new CyVector<string>());
            }

            ICyDcDevice device = dwrMgr.SelectedDevice;
            CyGlobalSignals globalSignals = device.DeviceParams.GlobalSignals;
            foreach (CyGlobalSignals knownSignal in Enum.GetValues(typeof(CyGlobalSignals)))
            {
                // The device value is treated as a bit set: a known signal is included when any of
                // its bits is set on the device, and an enum value of zero never passes. Example:
                // device flags 0b0101 and a known value 0b0100 give 0b0100, which is greater than
                // 0, so that value's GSR list is added.
                if (((int)globalSignals & (int)knownSignal) > 0)
                {
                    // The Dictionary indexer throws KeyNotFoundException when knownSignals has no
                    // entry for a flag the device sets, so the caller must supply a list for every
                    // such flag.
                    IList<GSR> known = knownSignals[knownSignal];
                    foreach (GSR d in known)
                    {
                        // Every GUID goes into the V1 list, and V2 receives the same list after
                        // the loop.
                        gsrefManifest[ModelVersion.V1].Add(d.GUID);
                        gsrefMap.Add(d.GUID, d.Name);
                        gsrefMapAbbr.Add(d.GUID, d.ShortName);
                        gsrefMapDesc.Add(d.GUID, d.Description);
                    }
                }
            }

            //Just copy all of the GSRef IDs for this version
            gsrefManifest[ModelVersion.V2] = gsrefManifest[ModelVersion.V1];

            return new CyGlobalSignalRefModel(dwrMgr, framework, gsrefManifest, gsrefMap, gsrefMapAbbr, gsrefMapDesc, defaultID);
        }

        /// <summary>
        /// This set is purged and published on design reloads, while the stored errors are reported
        /// through the base class's NoticeSet in UpdateErrors.
        /// </summary>
        private CyStsMsgNoticeSet m_noticeSet = new CyStsMsgNoticeSet(CyApp.GetCurrentApp().MessageManager);
        /// <summary>
        /// Rebuilt from scratch on every ReloadDesignInfo.
        /// </summary>
        private List<CyGlobalSignalRefInfo> m_refs = new List<CyGlobalSignalRefInfo>();

        public CyGlobalSignalRefModel(ICyResourceModelMgr dwrMgr, WellaTo framework, CyVector<CyVector<string>> gsrefs, CyDictionary<string, string> gsrefIDToName,
            CyDictionary<string, string> gsrefIDToAbbrName, CyDictionary<string, string> gsrefIDToDescription, string defaultID)
            : base(dwrMgr, framework)
        {
            m_defaultID = defaultID;
            m_gsrefSets = gsrefs;
            m_gsrefIDToName = gsrefIDToName;
            m_gsrefIDToAbbrName = gsrefIDToAbbrName;
            m_gsrefIDToDescription = gsrefIDToDescription;
        }

        #region CyResourceModel Members

        public override string ResourceLocalizedName
        {
            get
            {
                return ralrilor.GlobalSignalRef;
            }
        }

        public override CyResourceType ResourceType
        {
            get
            {
                return CyResourceType.GlobalSignalRef;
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
        /// Purges the base notice set before reporting, so each call reflects the errors currently
        /// held in m_refs. Each location list starts with the reference instance itself.
        /// </summary>
        protected override void UpdateErrors()
        {
            //Need to flag all known errors when the check results are requested
            NoticeSet.Purge();

            foreach (CyGlobalSignalRefInfo v in m_refs)
            {
                for (int i = 0; i < v.ErrorCount; i++)
                {
                    string msg = v.GetErrorMsg(i);
                    IEnumerable<CyDocLoc> locs = v.GetErrorLocs(i);

                    fit.GlobalSignalRefError(NoticeSet, GetProjectId(DWRMgr), null, locs, msg);
                }
            }
        }

        private static bool IsGlobalSignalRefInstance(CyInst inst)
        {
            return CySystemComponents.IsValidSystemComponent(inst.ComponentName, CySystemComponents.Set.GLOBAL_SIG_REF);
        }

        /// <summary>
        /// Order matters: the refs are cleared and the known instance list is refreshed before it
        /// is walked, and CheckDRC runs only after m_refs is complete. With a null design or no
        /// flat design, m_refs stays empty and CheckDRC reports nothing.
        /// </summary>
        protected override void ReloadDesignInfo(CyFullDesign design)
        {
            m_noticeSet.Purge(null, this);
            m_refs.Clear();
            UpdateKnownInstances(design, IsGlobalSignalRefInstance);

            if (design != null && design.FlatDesign != null)
            {
                CyFlatDesign flat = design.FlatDesign;
                foreach (string instID in InstIDs)
                {
                    CyInst inst = GetInstance(instID);
                    CyFlatInst flatInst = flat.GetInstByElabInst(inst);
                    // Instances without a flattened counterpart, or without the output terminal,
                    // are left out of m_refs and so are never checked.
                    if (flatInst != null)
                    {
                        CyGlobalSignalRefInfo refInfo = new CyGlobalSignalRefInfo();
                        if (refInfo.SetGlobalSignalRef(flatInst))
                        {
                            m_refs.Add(refInfo);
                        }
                    }
                }
            }
            CheckDRC();

            m_noticeSet.Publish(CyStsMsgNoticeReasons.InstancesChanged);
        }

        /// <summary>
        /// Picks the GUID set by the reference's version. Example: a version 1 reference whose GUID
        /// is absent from the V1 list gets a not-found error naming its hierarchical instance name,
        /// while a reference with a null or empty GUID gets no error at all.
        /// </summary>
        private void CheckDRC()
        {
            foreach (CyGlobalSignalRefInfo refInfo in m_refs)
            {
                if (!m_gsrefSets[refInfo.Version].Contains(refInfo.Id) &&
                    !string.IsNullOrEmpty(refInfo.Id))
                {
                    refInfo.AddError(
                        new CyErr(ralrilor.DWR_Error_GSReferenceNotFound, refInfo.GlobalSignalRef.ElabInst.HierName));
                }
            }
        }

        /// <summary>
        /// This model asks for no reload when other resource types change.
        /// </summary>
        protected override bool DoRequireReload(List<CyResourceType> resources)
        {
            return false;
        }

        protected override void ReloadDWRInfo(CyDWRChangeType changeType)
        {
            //Nothing to do here
        }

        public override bool UpdateInstGuidKey(string oldInstGuidPath, string newInstGuidPath)
        {
            return false;
        }

        #endregion

        #region IGarreTecGSRefQuery Members

        /// <summary>
        /// Uses the same major-version rule as CyGlobalSignalRefInfo.SetGlobalSignalRef, so the
        /// list offered for an instance is the set CheckDRC later checks it against.
        /// </summary>
        public IEnumerable<string> ValidGSRefIDs(CyInst inst)
        {
            CyCompName c = new CyCompName(inst.ComponentName);

            if (1 != c.Version.Major)
            {
                return m_gsrefSets[ModelVersion.V2];
            }
            else
            {
                return m_gsrefSets[ModelVersion.V1];
            }
        }

        /// <summary>
        /// An unknown GUID gives an empty string instead of a lookup failure.
        /// </summary>
        public string GetGSRefName(string gsRefID)
        {
            if (m_gsrefIDToName.ContainsKey(gsRefID))
            {
                return (m_gsrefIDToName[gsRefID]);
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Falls back to the full name when no short name is stored, and so to an empty string for
        /// an unknown GUID.
        /// </summary>
        public string GetGSRefAbbr(string gsRefID)
        {
            if (m_gsrefIDToAbbrName.ContainsKey(gsRefID))
            {
                return (m_gsrefIDToAbbrName[gsRefID]);
            }
            else
            {
                return GetGSRefName(gsRefID);
            }
        }

        public string GetGSRefDescription(string gsRefID)
        {
            if (m_gsrefIDToDescription.ContainsKey(gsRefID))
            {
                return (m_gsrefIDToDescription[gsRefID]);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Supplied by Create's caller and returned unchanged; it is not checked against the GUID
        /// sets.
        /// </summary>
        public string GSRefDefaultID
        {
            get { return m_defaultID; }
        }


        #endregion
    }
}
