/*
 * Defines the generic ARM Keil MDK toolchain platform on top of the RealView generic platform,
 * locating its tools through the KeilMDKArmGenericPlatLoc application setting. The armcc version
 * is detected once, by running the compiler as a preprocessor, and cached in a static field. A
 * settings-change listener clears that cache so the next Is4_1 read detects it again. Is4_1 then
 * chooses between the base RealView processor flags and the older --device flags. It also picks
 * which environment variable names GetEnv fills with the bin, include and library directories
 * derived from the bin path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.Platforms {
    /// <summary>
    /// The type's GUID is read back into m_guid and used as the key under which GetAppPlugin looks
    /// up the instance in the application's data repository.
    /// </summary>
    [Guid("FDB8E1AE-F83A-46cf-9446-1D703716F38A")]
    [CyTypeMapper]
    public class CyARMMDKGenericPlatform : CyARMRealViewGenericPlatform {

        #region Constructors
        /// <summary>
        /// The public constructor fixes the name, type GUID and description; the protected one lets
        /// subclasses supply their own.
        /// </summary>
        public CyARMMDKGenericPlatform()
            : this(CyArmMDKGenericName, m_guid, "RealView MDK RVCT40 Generic") {
        }
        protected CyARMMDKGenericPlatform(string name, Guid guid, string description)
            : base(name, guid, description) {
        }
        #endregion

        #region Instance Members
        /// <summary>
        /// Every build context of this platform gets MDK RVCT40 tool settings.
        /// </summary>
        protected override CyToolChainSettings BuildNewSettingsForBuildContext(CyBuildContext context) {
            return new CyMDKRVCT40Settings(context);
        }
        #endregion

        #region Abstract Members
        public override string GenericName {
            get { return GENERIC_NAME; }
        }
        public override string SpecificName {
            get { return CyArmMDKSpecificName; }
        }

        internal override string GenericPlatformLocSettingName {
            get { return GenericMDKPlatLocSetting; }
        }

        /// <summary>
        /// The value is read from application settings on each access, so a changed location takes
        /// effect on the next read.
        /// </summary>
        protected override string GetBinDir {
            get {
                return LookupBinDirectory();
            }
        }
        #endregion

        #region Constants
        internal const string GENERIC_NAME = "ARM Keil MDK";
        public const string CyArmMDKGenericName = "ARM MDK Generic";
        public const string CyArmMDKSpecificName = "ARM_MDK_Generic";
        private const string ArmCCVersionMacro = "__ARMCC_VERSION";
        private const string KEIL_BIN_DIR = "BIN40";
        private const string KEIL_INC_DIR = @"RV31\INC";
        private const string KEIL_LIB_DIR = @"RV31\LIB";
        private static readonly Guid m_guid = typeof(CyARMMDKGenericPlatform).GUID;

        public const string GenericMDKPlatLocSetting = "KeilMDKArmGenericPlatLoc";
        #endregion

        #region Private Members
        /// <summary>
        /// The current version of KEIL
        /// </summary>
        private static CyVersion m_toolchainVersion = null;
        /// <summary>
        /// The version of the toolchain where 4.1 and higher use a different processor flag format
        /// </summary>
        private static readonly CyVersion m_4_1Version = new CyVersion(4, 1);
        /// <summary>
        /// Lookup the bin directory by settings
        /// </summary>
        /// <returns></returns>
        private static string LookupBinDirectory() {
            // Null or empty here means no toolchain location has been chosen; InitializeVersion
            // and GetEnv both handle that case.
            CyPrjMgmtSettings settings = CyApp.AquireSettings<CyPrjMgmtSettings>();
            return (string)settings[GenericMDKPlatLocSetting];
        }

        /// <summary>
        /// Flags are yielded lazily, so the first enumeration may trigger version detection through
        /// Is4_1. Before 4.1, CM0 maps to --device=DARMCM1 and CM3 to --device=DLM; any other
        /// processor yields no flags.
        /// </summary>
        internal static IEnumerable<string> GetProcessorFlags(CyDcProcessorType processor) {
            // In 4.1 a entirely different flag for specifying the processor was released
            if (Is4_1) {
                foreach (string s in CyARMRealViewGenericPlatform.GetProcessorFlags(processor)) {
                    yield return s;
                }
            } else {
                switch (processor) {
                    case CyDcProcessorType.CYPROCTYPE_ARM_CM0:
                        yield return "--device=DARMCM1";
                        break;
                    case CyDcProcessorType.CYPROCTYPE_ARM_CM3:
                        yield return "--device=DLM";
                        break;
                }
            }
        }

        /// <summary>
        /// Whether or not the currently selected kiel is version 4.1 or above.
        /// </summary>
        internal static bool Is4_1 {
            // A detection error is reported to the message manager only when one exists, and only
            // on the read that ran detection. Later reads find the cached placeholder and get Ok
            // until the location setting changes. The comparison runs either way, on whatever
            // version detection left behind.
            get {
                // Initialize the toolchain version if it hasn't been already
                CyErr error = InitializeVersion();
                if (!error.IsOk) {
                    CyApp app = CyApp.GetCurrentApp();
                    if (app != null && app.MessageManager != null) {
                        prj.UnableToFindToolChainVersion(app.MessageManager, CyArmMDKGenericName, error.Message);
                    }
                }

                // If armcc reports a value starting with 41, the version is 4.1 and the comparison
                // with 4.1 gives true. A value starting with 40 gives 4.0 and false.
                return m_toolchainVersion.CompareTo(m_4_1Version) >= 0;
            }
        }

        #endregion

        /// <summary>
        /// Runs once, before the first static member use, and subscribes to application settings.
        /// Changing the Keil location resets the cached version to null, forcing the next Is4_1
        /// read to detect it again.
        /// </summary>
        static CyARMMDKGenericPlatform() {
            CyPrjMgmtSettings appSettings = CyApp.AquireSettings<CyPrjMgmtSettings>();
            appSettings.PropertyChanged += delegate(object sender, PropertyChangedEventArgs e) {
                if (e.PropertyName == GenericMDKPlatLocSetting) {
                    m_toolchainVersion = null;
                }
            };
        }

        private static CyErr InitializeVersion() {
            CyErr ret = CyErr.Ok;
            // Detection runs only when the cache is null. The 0.0 placeholder stored first stays
            // cached after any failure, so Is4_1 always has a version to compare and later calls
            // return Ok without retrying.
            if (m_toolchainVersion == null) {       
// The version information is determined by invoking the armcc on a preprecessor script and using the 
// __ARMCC_VERSION macro.  If that fails, then an error is returned without atempting any other logic.

                m_toolchainVersion = new CyVersion(0, 0);

                string kbindir = LookupBinDirectory();
                if (String.IsNullOrEmpty(kbindir)) {
                    // A missing location is reported as an error while the version stays at 0.0;
                    // no process is started.
                    ret = new CyErr(String.Format(CyPrjMgmtResource.NoToolchainLocationSelected, CyArmMDKGenericName));
                } else {
                    string filename = Path.Combine(kbindir, "armcc.exe");
                    if (!File.Exists(filename)) {
                        return new CyErr(CyPrjMgmtResource.FileNotFound + " (" + filename + ")");
                    }
                    // With -E, armcc only preprocesses standard input, so the macro name written
                    // next comes back replaced by its numeric value.
                    using (CySpawner proc = new CySpawner(filename, "-E --device=DLM", "ARM")) {
                        ret = proc.Start("");
                        if (!ret.IsOk) {
                            return ret;
                        }

                        // Disposing the writer closes standard input, letting armcc reach the end
                        // of its input and produce output.
                        using (StreamWriter process_in = new StreamWriter(proc.StandardInput)) {
                            process_in.WriteLine(ArmCCVersionMacro);
                            process_in.Write((char)0x1a);
                        }

                        using (StreamReader process_out = new StreamReader(proc.StandardOutput)) {
                            string versionMacro;
                            // Lines starting with # are skipped. An empty line or the end of the
                            // stream before any other line means the version could not be read.
                            do {
                                versionMacro = process_out.ReadLine();
                                if (String.IsNullOrEmpty(versionMacro)) {
                                    return new CyErr(String.Format(CyPrjMgmtResource.UnableToReadVersionFrom, filename));
                                }
                            } while (versionMacro.StartsWith(@"#"));

                            // Only the first two characters are used, each as a single digit. For
                            // example, output "410713" gives major 4 and minor 1, i.e. version
                            // 4.1, and a one-character line fails.
                            bool success = !String.IsNullOrEmpty(versionMacro) && versionMacro.Length >= 2;
                            if (success) {
                                int majorVer, minorVer;
                                // If only one digit parses, the version is still stored from the
                                // parsed values before the error is returned.
                                success &= Int32.TryParse(versionMacro.Substring(0, 1), out majorVer);
                                success &= Int32.TryParse(versionMacro.Substring(1, 1), out minorVer);
                                m_toolchainVersion = new CyVersion(majorVer, minorVer);
                            }
                            if (!success) {
                                return new CyErr(String.Format(CyPrjMgmtResource.UnableToReadVersionFrom, filename));
                            }
                        }

                        // If the process is still running it is interrupted, then given up to 500
                        // ms to end. The early returns above skip this step and rely only on
                        // disposal of the spawner.
                        if (!proc.HasExited) {
                            proc.SendCtrlC();
                        }

                        proc.WaitOnProcess(500);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Is4_1 is read first so the variable names match the detected version. The bin setting is
        /// trimmed of trailing separators and its parent becomes the Keil root. For
        /// C:\Keil\ARM\BIN40\, the bin variable gets C:\Keil\ARM\BIN40. The include and library
        /// variables get C:\Keil\ARM\RV31\INC and C:\Keil\ARM\RV31\LIB, each only if that folder
        /// exists. A location with no separator, including an empty one, adds no variables.
        /// </summary>
        protected override IEnumerable<KeyValuePair<string, string>> GetEnv() {
            bool is4_1 = Is4_1;

            string check_bin_dir = is4_1 ? ENV_BIN_DIR_4_1 : ENV_BIN_DIR;
            string check_inc_dir = is4_1 ? ENV_INC_DIR_4_1 : ENV_INC_DIR;
            string check_lib_dir = is4_1 ? ENV_LIB_DIR_4_1 : ENV_LIB_DIR;

            List<KeyValuePair<string, string>> envVars = new List<KeyValuePair<string, string>>();

            char[] seps = new char[] {Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar};

            string genericPlatformLoc = (GetBinDir ?? String.Empty).TrimEnd(seps);
            int final_sep = genericPlatformLoc.LastIndexOfAny(seps);
            if (final_sep >= 0) {
                envVars.Add(new KeyValuePair<string, string>(check_bin_dir, genericPlatformLoc));

                genericPlatformLoc = genericPlatformLoc.Substring(0, final_sep);
                    
                string kincdir = Path.Combine(genericPlatformLoc, KEIL_INC_DIR);
                if (Directory.Exists(kincdir)) {
                    envVars.Add(new KeyValuePair<string, string>(check_inc_dir, kincdir));
                }

                string klibdir = Path.Combine(genericPlatformLoc, KEIL_LIB_DIR);
                if (Directory.Exists(klibdir)) {
                    envVars.Add(new KeyValuePair<string, string>(check_lib_dir, klibdir));
                }
            }

            return envVars;
        }

        /// <summary>
        /// Returns the application wide instance of the CyARMMDKGenericPlatform
        /// </summary>
        /// <returns>Singleton instance of the platform or null if it can't find it</returns>
        public static CyARMMDKGenericPlatform GetAppPlugin() {
            // Returns null when there is no current app, when nothing is registered under the type
            // GUID string, or when the registered object is of another type.
            CyApp app = CyApp.GetCurrentApp();
            if (app != null) {
                object plat;
                if (app.DataRepository.TryGetValue(m_guid.ToString(), out plat)) {
                    return plat as CyARMMDKGenericPlatform;
                }
            }
            return null;
        }

        /// <summary>
        /// Only generic instances are checked, against the bin directory from settings; all others
        /// return Ok.
        /// </summary>
        public override CyErr CheckProjectValidity(CyPrjMgmtProject proj) {
            CyErr ret = CyErr.Ok;
            // only check for generic platform path
            if (IsGeneric) {
                ret = CheckGenericPlatform(GenericPlatformLocSettingName, LocalizedName, GetBinDir);
            }

            return ret;
        }
    }
}
