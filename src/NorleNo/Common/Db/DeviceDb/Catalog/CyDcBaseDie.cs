/*
 * Represents one hardware die in the device catalog and answers silicon revision questions from
 * its misc architecture data. SiliconRevInfo maps each catalog revision to its hardware versions,
 * and the revision methods translate between the two in both directions. Datasheet info and
 * register maps are loaded on first request and cached. Both of these lazy loads are guarded by
 * the same lock object. CyDcPart forwards its revision and register-map calls here.
 */
using System;
using System.IO;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog {
    internal class CyDcBaseDie : CyDcElementContainer, ICyDcHardwareDie {
        //Lazy Instantiation of the register maps
        private System.Collections.Generic.IDictionary<CyDcSiliconRev, CyBlockRegMap> m_regMaps;

        internal readonly CyDcMiscArch MiscArch;
        private CyDcDataSheetInfo m_datasheetInfo; //Lazy instantiation

        /// <summary>
        /// Single lock shared by DatasheetInfo and RegisterMap, so only one lazy load of either
        /// kind runs at a time on a die.
        /// </summary>
        private readonly object m_lock = new object();
        /// <summary>
        /// Reads miscArch.AdditionalDevCatResources before the body runs, so miscArch must be
        /// non-null.
        /// </summary>
        internal CyDcBaseDie(string name, string displayName, string memberName, string archMemberName, CyDcArchitecture parent, CyDcMiscArch miscArch, string defaultDeviceName) 
            : base(name, displayName, parent, miscArch.AdditionalDevCatResources, defaultDeviceName) 
        {
            MemberName = memberName;
            ArchMemberName = archMemberName;
            // Cache of register maps per revision, filled by RegisterMap; a revision whose file
            // could not be read stays cached as null.
            m_regMaps = new System.Collections.Generic.Dictionary<CyDcSiliconRev, CyBlockRegMap>();

            MiscArch = miscArch;

        }

        public String MemberName { get; private set; }

        public String ArchMemberName { get; private set; }

        public ICyDcHardwareArchitecture HardwareArchitecture {
            // The cast requires the parent to be a CyDcArchitecture; any other parent type throws
            // InvalidCastException here.
            get { return (CyDcArchitecture)Parent ; }
        }

        public System.Collections.Generic.IEnumerable<ICyDcMarketingFamily> MarketingFamilies {
            get { return this.GetChildren<ICyDcMarketingFamily>(); }
        }

        public System.Collections.Generic.IEnumerable<CyDcSiliconRev> SiliconRevisions {
            get { return this.SiliconRevInfo.Keys; }
        }

        public String UrlTrm {
            get { return MiscArch.DatasheetRscs[CyDcDataSheetRscs.URL_TRM]; }
        }

        public String UrlTrmRegisters {
            get { return MiscArch.DatasheetRscs[CyDcDataSheetRscs.URL_TRM_REGISTERS]; }
        }

        public CyDcDataSheetInfo DatasheetInfo {
            get {
                object localLock;
                // Enter and Exit inside try/finally is the expanded form of a lock statement; the
                // finally releases the lock even if parsing throws.
                System.Threading.Monitor.Enter(localLock = m_lock);

                try {
                    // Parsed once and then reused; if Parse returns null, parsing runs again on
                    // the next call.
                    if (m_datasheetInfo == null) {
                        m_datasheetInfo = CyDcDataSheetInfo.Parse(MiscArch.DatasheetRscs[CyDcDataSheetRscs.GENERAL_INFO]);
                    }

                    return m_datasheetInfo;
                } finally {
                    System.Threading.Monitor.Exit(localLock);
                }
            }
        }


        public CyDcSiliconRev DefaultSiliconRevision {
            get { return MiscArch.DefaultSilconRev; }
        }

        internal System.Collections.Generic.IDictionary<CyDcSiliconRev, CyDcRevInfo> SiliconRevInfo {
            get { return MiscArch.SiliconRevisions; }
        }

        /// <summary>
        /// returns -1 if the revision is not supported
        /// </summary>
        public int GetSiliconRevMapping(CyDcSiliconRev rev) {
            if (!SiliconRevInfo.ContainsKey(rev)) {
                return -1;
            }
            // Only the first hardware version of the revision is returned, so a revision listing
            // versions 3 and 4 maps to 3.
            return SiliconRevInfo[rev].HwVersions[0];
        }

        /// <summary>
        /// Returns the revision at once when any of its hardware versions equals the input.
        /// Otherwise it returns the revision holding the highest listed version when the input is
        /// above all of them, and UNASSIGNED when the input is below or between them. Example: with
        /// A {1,2} and B {4}, input 2 gives A, 5 gives B and 3 gives UNASSIGNED; an empty map
        /// always gives UNASSIGNED.
        /// </summary>
        public CyDcSiliconRev GetReverseSiliconRevMapping(int revision) {
            //Algorithm is to determine if revision in the list, if not give
            //the highest if higher than all
            int maxValue = -1;
            CyDcSiliconRev maxKey = CyDcSiliconRev.UNASSIGNED;
            foreach (System.Collections.Generic.KeyValuePair<CyDcSiliconRev, CyDcRevInfo> pair in SiliconRevInfo) {
                foreach (int rev in pair.Value.HwVersions) {
                    if (rev == revision) {
                        //We found an exact match
                        return pair.Key;
                    }

                    // The comparison is strict, so if two revisions share the highest version, the
                    // first one enumerated is kept.
                    if (rev > maxValue) {
                        maxValue = rev;
                        maxKey = pair.Key;
                    }
                }
            }

            if (revision > maxValue) {
                //Need to return the highest
                return maxKey;
            }

            return CyDcSiliconRev.UNASSIGNED;
        }

        public bool IsRevisionSupported(CyDcSiliconRev rev) {
            // A revision missing from the map counts as unsupported instead of throwing.
            return SiliconRevInfo.ContainsKey(rev) && (SiliconRevInfo[rev].Supported);
        }

        public bool AreRevisionsEquivilant(CyDcSiliconRev rev1, CyDcSiliconRev rev2) {
            // Two revisions are equivalent when they share at least one hardware version, no
            // matter which of them is newer.
            return (CompareRevisions(rev1, rev2) & CyDcSiRevRelative.EQUIVALENT) == CyDcSiRevRelative.EQUIVALENT;
        }

        /// <summary>
        /// ORs flags onto INVALID. EQUIVALENT is added if any hardware version appears in both
        /// lists. NEWER or OLDER is added from comparing each list's highest version, and equal
        /// highest versions add neither. If either revision is missing, INVALID is returned
        /// unchanged. Example: rev1 {1,2} and rev2 {2,3} give EQUIVALENT and OLDER.
        /// </summary>
        public CyDcSiRevRelative CompareRevisions(CyDcSiliconRev rev1, CyDcSiliconRev rev2) {
            //If either revision is not in the map then we can't actually compare them
            CyDcSiRevRelative ret = CyDcSiRevRelative.INVALID;
            CyDcRevInfo rev1Info, rev2Info;
            if (SiliconRevInfo.TryGetValue(rev1, out rev1Info) && SiliconRevInfo.TryGetValue(rev2, out rev2Info)) {
                // max2 is updated only inside the inner loop, so when rev1 lists no hardware
                // versions both maxima stay 0 and neither NEWER nor OLDER is set.
                byte max1 = 0, max2 = 0;
                foreach (byte hwVer1 in rev1Info.HwVersions) {
                    foreach (byte hwVer2 in rev2Info.HwVersions) {
                        if (hwVer2 > max2) {
                            max2 = hwVer2;
                        }
                        if (hwVer2 == hwVer1) {
                            ret |= CyDcSiRevRelative.EQUIVALENT;
                        }
                    }
                    if (hwVer1 > max1) {
                        max1 = hwVer1;
                    }
                }
                if (max1 > max2)
                    ret |= CyDcSiRevRelative.NEWER;
                else if (max2 > max1)
                    ret |= CyDcSiRevRelative.OLDER;
            }
            return ret;
        }

        internal byte GetJtagVersionFromRev(CyDcSiliconRev rev) {
            // Unknown revisions give JTAG version 0 instead of throwing.
            if (!SiliconRevInfo.ContainsKey(rev)) {
                return 0;
            }
            return SiliconRevInfo[rev].JtagVersion;
        }

        /// <summary>
        /// On first request for a revision, reads the file named in the misc data's RegisterMaps,
        /// relative to the install location, parses it and caches the map. If the read fails, null
        /// is cached, so later calls return null without retrying. A revision with no configured
        /// path is never cached and returns null on every call.
        /// </summary>
        public CyBlockRegMap RegisterMap(CyDcSiliconRev rev) {
            CyBlockRegMap map = null;
            object localLock;
            System.Threading.Monitor.Enter(localLock = m_lock);

            try {
                if (m_regMaps.ContainsKey(rev)) {
                    map = m_regMaps[rev];
                } else {
                    String path;
                    if (MiscArch.RegisterMaps.TryGetValue(rev, out path)) {
                        CyErr ret;
                        path = Path.Combine(CyApp.GetCurrentApp().InstallLocation, path);
                        Stream stream = CyDataFile.ReadFile(path, out ret);
                        if (ret.IsOk) {
                            // Disposing the StreamReader also disposes the stream returned by
                            // ReadFile.
                            using (TextReader sr = new StreamReader(stream)) {
                                map = CyBlockRegMap.Parse(sr, out ret);
                            }
                        }

                        m_regMaps[rev] = map;
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(localLock);
            }

            return map;
        }
    }
}
