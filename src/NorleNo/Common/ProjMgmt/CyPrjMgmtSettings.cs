/*
 * Holds the project manager's per-user options as named settings that are read and written through
 * the base class indexer, using the settings provider named in the attribute. Most properties are
 * plain typed casts over one key each. The dependency path lists pass through m_pathUtil instead,
 * converting between canonical and persistent forms on every get and set. The two PDL locations
 * fill themselves in on first read, by scanning the disk or asking the installed-tools lookup, and
 * then store the result. The constructor runs a one-time upgrade step and needs a current app to
 * exist, because it takes its path helper from it.
 */
namespace NorleNo.Common.ProjMgmt {
    [System.Configuration.SettingsProviderAttribute(typeof(NorleNo.Common.Base.CyLocalFileSettingsProvider))]
    public sealed class CyPrjMgmtSettings : NorleNo.Common.Base.CyApplicationSettingsBase {
        /// <summary>
        /// Key names for the settings below, so other code can refer to a setting by the same
        /// string the indexer uses. Some constant names differ from their values:
        /// LastUVision5InstPath holds the key LastUVision5Path and Pdl2LocationName holds
        /// PdlLocation, so match on the value, not the name.
        /// </summary>
        public const string LastExportTargetName = "LastExportTarget";

        public const string LastUVision5InstPath = "LastUVision5Path";

        public const string LastInstPackChecked = "LastInstallPackChecked";

        public const string LastPackVendor = "LastUVision5PackVendor";

        public const string RecentPrjName = "RecentPrjs";

        public const string ShowErrorWinName = "ShowErrorWin";

        public const string ShowWrkspcName = "ShowWrkspc";

        public const string ShowOutputName = "ShowOutput";

        public const string ReloadDocsName = "ReloadDocs";

        public const string ReloadWrkspcName = "ReloadWrkspc";

        public const string NoKeilRegistrationName = "NoKeilRegistrationDialog";

        public const string OpenCodeExampleDocsOnProjectCreationName = "OpenCodeExampleDocsOnProjectCreation";

        public const string NoFamilyMigrationDialogName = "NoFamilyMigrationDialog";

        /// <summary>
        /// Private copy of the key used by LastUsedNewProjectTemplateType; that property spells the
        /// key out itself, so renaming it means changing both places.
        /// </summary>
        private const string LastUsedNewProjectTemplateTypeString = "LastUsedNewProjectTemplateType";

        /// <summary>
        /// Keys for the per-toolchain generic platform locations; each value equals the name of the
        /// property further down that stores it.
        /// </summary>
        public const string DP8051KeilGenericToolLocSetting = "DP8051KeilGenericPlatLoc";

        public const string ArmGNUGenericToolLocSetting = "GnuArmGenericPlatLoc";

        public const string ArmRealViewGenericToolLocSetting = "RealViewArmGenericPlatLoc";

        public const string ArmMDKGenericToolLocSetting = "KeilMDKArmGenericPlatLoc";

        public const string ArmIARGenericToolLocSetting = "IarArmGenericPlatLoc";

        public const string DP8051DefaultToolchainName = "DP8051DefaultToolchain";

        public const string ARMDefaultToolchainName = "ARMDefaultToolchain";

        public const string LastLoadedWkspOrPrjName = "LastLoadedWkspOrPrj";

        public const string ReloadWrkspcNeededName = "ReloadWrkspcNeeded";

        public const string AutoArchiveWkspName = "AutoArchiveWksp";

        public const string DefaultCodeDependenciesName = "DefaultCodeDependencies";

        public const string DefaultComponentDependenciesName = "DefaultComponentDependencies";

        public const string ComponentSecurePathName = "ComponentSecurePath";

        public const string DefaultUnusedDependenciesName = "DefaultUnusedDependencies";

        public const string InstalledDefaultDependenciesName = "InstalledDefaultDependencies";

        /// <summary>
        /// The value is PdlLocation, the key of the PdlLocation property, while Pdl3LocationName
        /// matches Pdl3Location exactly.
        /// </summary>
        public const string Pdl2LocationName = "PdlLocation";

        public const string Pdl3LocationName = "Pdl3Location";

        /// <summary>
        /// Created fresh by each settings instance and exposed through LibraryToInstallerMap; it
        /// has no settings key in this class.
        /// </summary>
        private readonly NorleNo.Common.Db.DeviceDb.Catalog.CyLibraryToInstallerMap m_installedLibaryMap;

        /// <summary>
        /// Path helper that MakePersistent and MakeCanonical use to convert dependency paths;
        /// captured once from the current app in the constructor.
        /// </summary>
        private readonly NorleNo.Common.Base.CyPathUtil m_pathUtil;

        public CyPrjMgmtSettings() {
            // UpgradeRequired defaults to true, so it reads true whenever the store has no saved
            // value for it, as in a fresh settings file. Upgrade then runs once and the flag is
            // cleared, so later instances reading the same store skip this step.
            if (this.UpgradeRequired) {
                this.Upgrade();
                this.UpgradeRequired = false;
            }
            this.m_installedLibaryMap = new NorleNo.Common.Db.DeviceDb.Catalog.CyLibraryToInstallerMap();
            // GetCurrentApp must return an app at this point; app.PathUtil is dereferenced
            // directly, so constructing the settings before the app exists fails.
            NorleNo.Common.Base.CyApp app = NorleNo.Common.Base.CyApp.GetCurrentApp();
            this.m_pathUtil = app.PathUtil;
        }

        public NorleNo.Common.Db.DeviceDb.Catalog.CyLibraryToInstallerMap LibraryToInstallerMap {
            get {
                return this.m_installedLibaryMap;
            }
        }

        /// <summary>
        /// Flag checked and cleared by the constructor to run Upgrade only once per store.
        /// </summary>
        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("true")]
        public bool UpgradeRequired {
            get {
                return ((bool)(this["UpgradeRequired"]));
            }
            set {
                this["UpgradeRequired"] = value;
            }
        }

        /// <summary>
        /// The default is given as text, so the settings machinery must be able to turn it into a
        /// CyAutoPmNewPrjProjectTemplate value when nothing is stored.
        /// </summary>
        [System.Configuration.DefaultSettingValueAttribute("PRE_POPULATED")]
        [System.Configuration.UserScopedSettingAttribute()]
        public NorleNo.JalneMex.CyAutoPmNewPrjProjectTemplate LastUsedNewProjectTemplateType {
            get {
                return ((NorleNo.JalneMex.CyAutoPmNewPrjProjectTemplate)(this["LastUsedNewProjectTemplateType"]));
            }
            set {
                this["LastUsedNewProjectTemplateType"] = value;
            }
        }

        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("")]
        public string LastExportTarget {
            get {
                return ((string)(this["LastExportTarget"]));
            }
            set {
                this["LastExportTarget"] = value;
            }
        }

        /// <summary>
        /// Defaults to a fixed absolute file path and returns that until another value is stored.
        /// </summary>
        [System.Configuration.DefaultSettingValueAttribute("C:\\Keil_v5\\TOOLS.INI")]
        [System.Configuration.UserScopedSettingAttribute()]
        public string LastUVision5Path {
            get {
                return ((string)(this["LastUVision5Path"]));
            }
            set {
                this["LastUVision5Path"] = value;
            }
        }

        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("true")]
        public bool LastInstallPackChecked {
            get {
                return ((bool)(this["LastInstallPackChecked"]));
            }
            set {
                this["LastInstallPackChecked"] = value;
            }
        }

        [System.Configuration.DefaultSettingValueAttribute("PrivoNo")]
        [System.Configuration.UserScopedSettingAttribute()]
        public string LastUVision5PackVendor {
            get {
                return ((string)(this["LastUVision5PackVendor"]));
            }
            set {
                this["LastUVision5PackVendor"] = value;
            }
        }

        /// <summary>
        /// Empty by default; each toolchain's generic platform location lives under its own key and
        /// is only read or written here, never derived.
        /// </summary>
        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("")]
        public string DP8051KeilGenericPlatLoc {
            get {
                return ((string)(this["DP8051KeilGenericPlatLoc"]));
            }
            set {
                this["DP8051KeilGenericPlatLoc"] = value;
            }
        }

        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("")]
        public string GnuArmGenericPlatLoc {
            get {
                return ((string)(this["GnuArmGenericPlatLoc"]));
            }
            set {
                this["GnuArmGenericPlatLoc"] = value;
            }
        }

        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("")]
        public string RealViewArmGenericPlatLoc {
            get {
                return ((string)(this["RealViewArmGenericPlatLoc"]));
            }
            set {
                this["RealViewArmGenericPlatLoc"] = value;
            }
        }

        [System.Configuration.DefaultSettingValueAttribute("")]
        [System.Configuration.UserScopedSettingAttribute()]
        public string KeilMDKArmGenericPlatLoc {
            get {
                return ((string)(this["KeilMDKArmGenericPlatLoc"]));
            }
            set {
                this["KeilMDKArmGenericPlatLoc"] = value;
            }
        }

        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("")]
        public string IarArmGenericPlatLoc {
            get {
                return ((string)(this["IarArmGenericPlatLoc"]));
            }
            set {
                this["IarArmGenericPlatLoc"] = value;
            }
        }

        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("00000000-0000-0000-0000-000000000000")]
        public System.Guid DP8051DefaultToolchain {
            get {
                return ((System.Guid)(this["DP8051DefaultToolchain"]));
            }
            set {
                this["DP8051DefaultToolchain"] = value;
            }
        }

        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("00000000-0000-0000-0000-000000000000")]
        public System.Guid ARMDefaultToolchain {
            get {
                return ((System.Guid)(this["ARMDefaultToolchain"]));
            }
            set {
                this["ARMDefaultToolchain"] = value;
            }
        }

        /// <summary>
        /// The getter returns a new CyRecentlyUsedList built from the stored one, and the setter
        /// stores a new list built from the value. A caller therefore never holds the stored
        /// instance itself; to change the list, modify the returned one and assign it back.
        /// </summary>
        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("")]
        public NorleNo.Framework.CyRecentlyUsedList RecentPrjs {
            get {
                NorleNo.Framework.CyRecentlyUsedList l = ((NorleNo.Framework.CyRecentlyUsedList)(this["RecentPrjs"]));
                return new NorleNo.Framework.CyRecentlyUsedList(l);
            }
            set {
                this["RecentPrjs"] = new NorleNo.Framework.CyRecentlyUsedList(value);
            }
        }

        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("true")]
        public bool ShowErrorWin {
            get {
                return ((bool)(this["ShowErrorWin"]));
            }
            set {
                this["ShowErrorWin"] = value;
            }
        }

        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("true")]
        public bool ShowWrkspc {
            get {
                return ((bool)(this["ShowWrkspc"]));
            }
            set {
                this["ShowWrkspc"] = value;
            }
        }

        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("true")]
        public bool ShowOutput {
            get {
                return ((bool)(this["ShowOutput"]));
            }
            set {
                this["ShowOutput"] = value;
            }
        }

        [System.Configuration.DefaultSettingValueAttribute("true")]
        [System.Configuration.UserScopedSettingAttribute()]
        public bool ReloadDocs {
            get {
                return ((bool)(this["ReloadDocs"]));
            }
            set {
                this["ReloadDocs"] = value;
            }
        }

        /// <summary>
        /// Defaults to false, while the related ReloadWrkspcNeeded below defaults to true, so on a
        /// fresh store the two flags disagree.
        /// </summary>
        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("false")]
        public bool ReloadWrkspc {
            get {
                return ((bool)(this["ReloadWrkspc"]));
            }
            set {
                this["ReloadWrkspc"] = value;
            }
        }

        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("")]
        public string LastLoadedWkspOrPrj {
            get {
                return ((string)(this["LastLoadedWkspOrPrj"]));
            }
            set {
                this["LastLoadedWkspOrPrj"] = value;
            }
        }

        [System.Configuration.DefaultSettingValueAttribute("true")]
        [System.Configuration.UserScopedSettingAttribute()]
        public bool ReloadWrkspcNeeded {
            get {
                return ((bool)(this["ReloadWrkspcNeeded"]));
            }
            set {
                this["ReloadWrkspcNeeded"] = value;
            }
        }

        // No default value: the list starts null, which the device selector expects (an empty
        // default makes Mono's settings try to construct a string[]).
        [System.Configuration.UserScopedSettingAttribute()]
        public string[] LastSelectedDeviceNamesKeys {
            get {
                return ((string[])(this["LastSelectedDeviceNamesKeys"]));
            }
            set {
                this["LastSelectedDeviceNamesKeys"] = value;
            }
        }

        /// <summary>
        /// Like LastSelectedDeviceNamesKeys, this has no default and so reads null until it is
        /// first assigned.
        /// </summary>
        [System.Configuration.UserScopedSettingAttribute()]
        public string[] LastSelectedDeviceNamesValues {
            get {
                return ((string[])(this["LastSelectedDeviceNamesValues"]));
            }
            set {
                this["LastSelectedDeviceNamesValues"] = value;
            }
        }

        [System.Configuration.DefaultSettingValueAttribute("")]
        [System.Configuration.UserScopedSettingAttribute()]
        public string LastSelectedDevice {
            get {
                return ((string)(this["LastSelectedDevice"]));
            }
            set {
                this["LastSelectedDevice"] = value;
            }
        }

        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("")]
        public string LastSelectedKitName {
            get {
                return ((string)(this["LastSelectedKitName"]));
            }
            set {
                this["LastSelectedKitName"] = value;
            }
        }

        [System.Configuration.DefaultSettingValueAttribute("")]
        [System.Configuration.UserScopedSettingAttribute()]
        public string LastSelectedModuleName {
            get {
                return ((string)(this["LastSelectedModuleName"]));
            }
            set {
                this["LastSelectedModuleName"] = value;
            }
        }

        [System.Configuration.DefaultSettingValueAttribute("")]
        [System.Configuration.UserScopedSettingAttribute()]
        public string LastSelectedTarget {
            get {
                return ((string)(this["LastSelectedTarget"]));
            }
            set {
                this["LastSelectedTarget"] = value;
            }
        }

        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("")]
        public string LastSelectedWorkspacePath {
            get {
                return ((string)(this["LastSelectedWorkspacePath"]));
            }
            set {
                this["LastSelectedWorkspacePath"] = value;
            }
        }

        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("true")]
        public bool AutoArchiveWksp {
            get {
                return ((bool)(this["AutoArchiveWksp"]));
            }
            set {
                this["AutoArchiveWksp"] = value;
            }
        }

        [System.Configuration.DefaultSettingValueAttribute("false")]
        [System.Configuration.UserScopedSettingAttribute()]
        public bool NoKeilRegistrationDialog {
            get {
                return ((bool)(this["NoKeilRegistrationDialog"]));
            }
            set {
                this["NoKeilRegistrationDialog"] = value;
            }
        }

        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("true")]
        public bool OpenCodeExampleDocsOnProjectCreation {
            get {
                return ((bool)(this["OpenCodeExampleDocsOnProjectCreation"]));
            }
            set {
                this["OpenCodeExampleDocsOnProjectCreation"] = value;
            }
        }

        /// <summary>Whether a new starter project keeps the example's start document.</summary>
        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("true")]
        public bool IncludeStarterDoc {
            get {
                return ((bool)(this["IncludeStarterDoc"]));
            }
            set {
                this["IncludeStarterDoc"] = value;
            }
        }

        /// <summary>
        /// The default is an XML-serialized empty string array, so on a fresh store the getter sees
        /// a zero-length array rather than null and returns an empty one. Get converts each stored
        /// persistent path to canonical form, and set converts canonical paths back before storing,
        /// so the store only ever holds persistent forms.
        /// </summary>
        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute(@"<?xml version=""1.0"" encoding=""utf-16""?>
<ArrayOfString xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
</ArrayOfString>")]
        public string[] DefaultCodeDependencies {
            get {
                return this.MakeCanonical(((string[])(this["DefaultCodeDependencies"])));
            }
            set {
                this["DefaultCodeDependencies"] = this.MakePersistent(value);
            }
        }

        /// <summary>
        /// Same persistent and canonical round trip as DefaultCodeDependencies, under its own key.
        /// </summary>
        [System.Configuration.DefaultSettingValueAttribute(@"<?xml version=""1.0"" encoding=""utf-16""?>
<ArrayOfString xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
</ArrayOfString>")]
        [System.Configuration.UserScopedSettingAttribute()]
        public string[] DefaultComponentDependencies {
            get {
                return this.MakeCanonical(((string[])(this["DefaultComponentDependencies"])));
            }
            set {
                this["DefaultComponentDependencies"] = this.MakePersistent(value);
            }
        }

        /// <summary>
        /// Unlike the neighbouring dependency lists, this one is stored and returned as is, with no
        /// path conversion, so its entries keep whatever form the caller gave them.
        /// </summary>
        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute(@"<?xml version=""1.0"" encoding=""utf-16""?>
<ArrayOfString xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
</ArrayOfString>")]
        public string[] ComponentSecurePath {
            get {
                return ((string[])(this["ComponentSecurePath"]));
            }
            set {
                this["ComponentSecurePath"] = value;
            }
        }

        /// <summary>
        /// Same path conversion as the other Default lists; an entry that fails conversion on read
        /// comes back null at its index.
        /// </summary>
        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute(@"<?xml version=""1.0"" encoding=""utf-16""?>
<ArrayOfString xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
</ArrayOfString>")]
        public string[] DefaultUnusedDependencies {
            get {
                return this.MakeCanonical(((string[])(this["DefaultUnusedDependencies"])));
            }
            set {
                this["DefaultUnusedDependencies"] = this.MakePersistent(value);
            }
        }

        /// <summary>
        /// Same persistent and canonical round trip as the Default lists above.
        /// </summary>
        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute(@"<?xml version=""1.0"" encoding=""utf-16""?>
<ArrayOfString xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
</ArrayOfString>")]
        public string[] InstalledDefaultDependencies {
            get {
                return this.MakeCanonical(((string[])(this["InstalledDefaultDependencies"])));
            }
            set {
                this["InstalledDefaultDependencies"] = this.MakePersistent(value);
            }
        }

        /// <summary>
        /// A null, empty or whitespace-only stored value is replaced on read by the newest PDL 2
        /// folder found on disk and written back through the setter, so later reads reuse it. If
        /// nothing is found, an empty string is stored and the next read scans again. A non-empty
        /// stored value is returned trimmed but stays untrimmed in the store; for example, "  abc
        /// " reads as "abc".
        /// </summary>
        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("")]
        public string PdlLocation {
            get {
                string loc = (((string)(this["PdlLocation"])) ?? string.Empty);
                loc = loc.Trim();
                if (string.IsNullOrEmpty(loc)) {
                    loc = CalculateDefaultPdl2Location();
                    this.PdlLocation = loc;
                }
                return loc;
            }
            set {
                this["PdlLocation"] = value;
            }
        }

        /// <summary>
        /// Same lazy fill and write-back as PdlLocation, but the default comes from the
        /// installed-tools lookup instead of a folder scan.
        /// </summary>
        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("")]
        public string Pdl3Location {
            get {
                string loc = (((string)(this["Pdl3Location"])) ?? string.Empty);
                loc = loc.Trim();
                if (string.IsNullOrEmpty(loc)) {
                    loc = CalculateDefaultPdl3Location();
                    this.Pdl3Location = loc;
                }
                return loc;
            }
            set {
                this["Pdl3Location"] = value;
            }
        }

        /// <summary>
        /// Picks the highest version from GetPdl2Versions. SortedDictionary orders its Version keys
        /// ascending and numerically, so Last is the newest; for example, 2.10 beats 2.9. An empty
        /// result gives an empty string.
        /// </summary>
        private static string CalculateDefaultPdl2Location() {
            System.Collections.Generic.SortedDictionary<System.Version, string> knownLocs = GetPdl2Versions();
            if (knownLocs.Count <= 0) {
                return string.Empty;
            }
            System.Collections.Generic.KeyValuePair<System.Version, string> latestVersion = System.Linq.Enumerable.Last(knownLocs);
            return latestVersion.Value;
        }

        /// <summary>
        /// Lists PDL 2 installs under a fixed subfolder of the user's Personal folder, keyed by
        /// version. A subfolder counts only if its name parses as a System.Version and it directly
        /// contains at least one .pdsc file; for example, folders 2.4.0 holding a .pdsc, an empty
        /// 3.0 and notes give one entry, 2.4.0. Any exception, such as a missing base folder, ends
        /// the scan and returns what was collected so far, possibly nothing.
        /// </summary>
        public static System.Collections.Generic.SortedDictionary<System.Version, string> GetPdl2Versions() {
            System.Collections.Generic.SortedDictionary<System.Version, string> knownLocs = new System.Collections.Generic.SortedDictionary<System.Version, string>();
            try {
                string pdl2BasePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                pdl2BasePath = System.IO.Path.Combine(pdl2BasePath, "Galdenia", "PDL");
                System.Collections.Generic.IEnumerable<string> directories = System.IO.Directory.EnumerateDirectories(pdl2BasePath);
                foreach (string directory in directories) {
                    string versionString = System.IO.Path.GetFileName(directory);
                    System.Version version;
                    if (System.Version.TryParse(versionString, out version)) {
                        System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(directory);
                        if (di.GetFiles("*.pdsc").Length > 0) {
                            knownLocs.Add(version, directory);
                        }
                    }
                }
            }
            catch {
            }
            return knownLocs;
        }

        /// <summary>
        /// Returns the ExePath of the latest tool registered under PDL_3_0_GUID, or an empty string
        /// when the lookup returns null.
        /// </summary>
        private static string CalculateDefaultPdl3Location() {
            LanmeFen.CyInstalledTool loc = LanmeFen.CyInstalledTools.GetLatestTool(LanmeFen.CyInstalledTools.PDL_3_0_GUID);
            if (loc == null) {
                return string.Empty;
            }
            return loc.ExePath;
        }

        /// <summary>
        /// Routes to the lazily filled location property for the given type, so a call can store a
        /// default as a side effect. Any other enum value returns an empty string without touching
        /// settings.
        /// </summary>
        public string GetPdlLocation(NorleNo.Common.Db.DeviceDb.Catalog.CyPdlType pdlType) {
            switch (pdlType) {
                case NorleNo.Common.Db.DeviceDb.Catalog.CyPdlType.PDL_2:
                    return this.PdlLocation;
                case NorleNo.Common.Db.DeviceDb.Catalog.CyPdlType.PDL_3:
                    return this.Pdl3Location;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Diagnostic dump: a header line followed by that list's entries, then key=value lines.
        /// Reading the dependency lists here runs path conversion, so entries that fail conversion
        /// print as blank lines. The PDL locations are not included, so printing never triggers
        /// their default lookup and write-back.
        /// </summary>
        public override string ToString() {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            result.AppendLine("DefCompDeps=");
            foreach (string path in this.DefaultComponentDependencies) {
                result.AppendLine(path);
            }
            result.AppendLine("DefCodeDeps=");
            foreach (string path1 in this.DefaultCodeDependencies) {
                result.AppendLine(path1);
            }
            result.AppendLine("DefUnusedDeps=");
            foreach (string path2 in this.DefaultUnusedDependencies) {
                result.AppendLine(path2);
            }
            result.AppendLine("InstalledDefDeps=");
            foreach (string path4 in this.InstalledDefaultDependencies) {
                result.AppendLine(path4);
            }
            result.AppendLine("CompSecurePath=");
            foreach (string path3 in this.ComponentSecurePath) {
                result.AppendLine(path3);
            }
            result.AppendLine("RecentProjs=");
            foreach (string prj in this.RecentPrjs) {
                result.AppendLine(prj);
            }
            result.AppendLine("InstalledLibraries=");
            foreach (string filename in this.LibraryToInstallerMap.InstalledLibraries) {
                result.AppendLine(filename);
            }
            result.AppendLine(("DP8051KeilGenericPlatLoc=" + this.DP8051KeilGenericPlatLoc));
            result.AppendLine(("GnuArmGenericPlatLoc=" + this.GnuArmGenericPlatLoc));
            result.AppendLine(("KeilMDKArmGenericPlatLoc=" + this.KeilMDKArmGenericPlatLoc));
            result.AppendLine(("RealViewArmGenericPlatLoc=" + this.RealViewArmGenericPlatLoc));
            result.AppendLine(("SettingsKey=" + this.SettingsKey));
            result.AppendLine("AutoArchiveWkspName=AutoArchiveWksp");
            result.AppendLine(("AutoArchiveWksp=" + this.AutoArchiveWksp));
            result.AppendLine(("IsSynchronized=" + this.IsSynchronized));
            result.AppendLine(("LastLoadedWkspOrPrj=" + this.LastLoadedWkspOrPrj));
            result.AppendLine(("LastSelectedDeviceNamesKeys=" + this.LastSelectedDeviceNamesKeys));
            result.AppendLine(("LastSelectedDeviceNamesValues=" + this.LastSelectedDeviceNamesValues));
            result.AppendLine(("NoKeilRegistrationDialog=" + this.NoKeilRegistrationDialog));
            result.AppendLine(("ReloadDocs=" + this.ReloadDocs));
            result.AppendLine(("ReloadWrkspc=" + this.ReloadWrkspc));
            result.AppendLine(("ReloadWrkspcNeeded=" + this.ReloadWrkspcNeeded));
            result.AppendLine(("ShowErrorWin=" + this.ShowErrorWin));
            result.AppendLine(("ShowOutput=" + this.ShowOutput));
            result.AppendLine(("ShowWrkspc=" + this.ShowWrkspc));
            result.AppendLine(("UpgradeRequired=" + this.UpgradeRequired));
            return result.ToString();
        }

        /// <summary>
        /// Archiver options. ArchiverLevel is a free-form string here, and nothing in this class
        /// restricts its values.
        /// </summary>
        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("true")]
        public bool ArchiverCompress {
            get {
                return ((bool)(this["ArchiverCompress"]));
            }
            set {
                this["ArchiverCompress"] = value;
            }
        }

        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("COMPLETE")]
        public string ArchiverLevel {
            get {
                return ((string)(this["ArchiverLevel"]));
            }
            set {
                this["ArchiverLevel"] = value;
            }
        }

        [System.Configuration.DefaultSettingValueAttribute("false")]
        [System.Configuration.UserScopedSettingAttribute()]
        public bool ArchiverIncludeGaldeniaLibraries {
            get {
                return ((bool)(this["ArchiverIncludeGaldeniaLibraries"]));
            }
            set {
                this["ArchiverIncludeGaldeniaLibraries"] = value;
            }
        }

        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("true")]
        public bool ArchiverOpenInWinExplorer {
            get {
                return ((bool)(this["ArchiverOpenInWinExplorer"]));
            }
            set {
                this["ArchiverOpenInWinExplorer"] = value;
            }
        }

        /// <summary>
        /// Converts each canonical path to persistent form through m_pathUtil, keeping index order.
        /// The array must not be null, because its Length is read first.
        /// </summary>
        private string[] MakePersistent(string[] canonicalPaths) {
            string[] persistentPaths = new string[canonicalPaths.Length];
            for (int i = 0; (i < canonicalPaths.Length); i++) {
                persistentPaths[i] = this.m_pathUtil.CreatePersistent(canonicalPaths[i], string.Empty);
            }
            return persistentPaths;
        }

        /// <summary>
        /// Inverse of MakePersistent, index for index. When a conversion reports an error, that
        /// slot is left null rather than dropped, so the result always has the input's length and
        /// callers must handle null entries.
        /// </summary>
        private string[] MakeCanonical(string[] persistentPaths) {
            string[] canonicalPaths = new string[persistentPaths.Length];
            for (int i = 0; (i < persistentPaths.Length); i++) {
                NorleNo.Common.Base.CyErr err;
                string canPath = this.m_pathUtil.CreateCanonical(persistentPaths[i], string.Empty, out err);
                // Only a successful conversion is copied; the error value itself is discarded.
                if (err.IsOk) {
                    canonicalPaths[i] = canPath;
                }
            }
            return canonicalPaths;
        }
    }
}
