/*
 * Exposes project-management preferences, toolchain install paths and default project dependencies
 * through the ICyAutoPmSettings automation interface. The class keeps no state of its own: every
 * accessor fetches a settings object from CyApp.AquireSettings and reads or writes one of its
 * fields inside SafeCallCustom or SafeCall. Methods that return data through an out parameter fill
 * a local inside the delegate and copy it out after SafeCall returns. Dependency reads merge two
 * stored path lists into flagged entries. Dependency writes split those entries back into separate
 * code, component and unused lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using NorleNo.Framework;
using NorleNo.Framework.Properties;
using NorleNo.JalneMex;
using NorleNo.Common.ProjMgmt.GUI.Properties;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Toolchains;
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.Common.ProjMgmt
{
    /// <summary>
    /// Holds no fields; the framework instance only flows to CyAutoFwkBase, so each member goes
    /// back to the settings stores on every call.
    /// </summary>
    public class CyAutoPmSettings : CyAutoFwkBase, ICyAutoPmSettings
    {
        public CyAutoPmSettings(WellaTo fwk) : 
            base(fwk)
        {
        }

        /// <summary>
        /// AquireSettings is called on each access rather than cached, so DefaultPrjLocation's
        /// getter and setter each fetch the settings object separately.
        /// </summary>
        private CyNewProjectDialogSettings NewPrjDialogSettings
        {
            get { return CyApp.AquireSettings<CyNewProjectDialogSettings>(); }
        }
        
        
        #pragma warning disable 612,618
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private ICyToolChain ARMCCGenericToolchain
        {
            get { return CyToolchainMgr.GetAppPlugin().GetToolchain(CyToolchainMgr.TOOLCHAIN_GUID_ARM_GCC_GENERIC); }
        }
        
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private ICyToolChain ARMMDKGenericToolchain
        {
            get { return CyToolchainMgr.GetAppPlugin().GetToolchain(CyToolchainMgr.TOOLCHAIN_GUID_ARM_MDK_GENERIC); }
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private ICyToolChain KeilGenericToolchain
        {
            get { return CyToolchainMgr.GetAppPlugin().GetToolchain(CyToolchainMgr.TOOLCHAIN_GUID_8051_PK51_GENERIC); }
        }
        #pragma warning restore 612,618

        /// <summary>
        /// The plugin is looked up again on every use; GetToolchainPath and SetToolchainPath
        /// resolve IDs through it.
        /// </summary>
        private CyToolchainMgr ToolchainMgr
        {
            get { 
                return CyToolchainMgr.GetAppPlugin();
            }
        }

        private static string GetMyTemplatesLocation() { return CyApp.AquireSettings<CyMyTemplatesLocationSettings>().MyTemplatesLocation; }

        private CyPrjMgmtSettings GetPrjMgrSettings()
        {
            return CyApp.AquireSettings<CyPrjMgmtSettings>();
        }
        #region ICyAutoPmSettings Members

        public string DefaultPrjLocation
        {
            get { return SafeCallCustom(() => NewPrjDialogSettings.DefaultLocation); }
            set { SafeCallCustom(() => NewPrjDialogSettings.DefaultLocation = value); }
        }

        public string MyTemplatePrjLoacation
        {
            get { return SafeCallCustom(() => GetMyTemplatesLocation()); }
            set 
            {
                // Validation runs before SafeCallCustom, so an invalid path reaches the caller as
                // a thrown DirectoryNotFoundException and nothing is stored.
                if (CyDirectory.IsValidPath(value).IsNotOk)
                {
                    throw new DirectoryNotFoundException(string.Format("{0} is not a valid path",value));
                }
                SafeCallCustom(() => CyApp.AquireSettings<CyMyTemplatesLocationSettings>().MyTemplatesLocation = value); 
            }
        }

        public string PdlLocation
        {
            get { return SafeCallCustom(() => CyApp.AquireSettings<CyPrjMgmtSettings>().PdlLocation); }
            set { SafeCallCustom(() => CyApp.AquireSettings<CyPrjMgmtSettings>().PdlLocation = value); }
        }

        public string Pdl3Location
        {
            get { return SafeCallCustom(() => CyApp.AquireSettings<CyPrjMgmtSettings>().Pdl3Location); }
            set { SafeCallCustom(() => CyApp.AquireSettings<CyPrjMgmtSettings>().Pdl3Location = value); }
        }


        /// <summary>
        /// This and the following flags map to differently named CyPrjMgmtSettings fields, for
        /// example AlwaysShowErrorListIfBuildHasErrors to ShowErrorWin and AutoBackupDesigns to
        /// AutoArchiveWksp, so renaming either side must keep the pairing.
        /// </summary>
        public bool AlwaysShowErrorListIfBuildHasErrors
        {
            get { return SafeCallCustom(() => GetPrjMgrSettings().ShowErrorWin); }
            set { SafeCallCustom(() => GetPrjMgrSettings().ShowErrorWin = value); }
        }

        public bool AlwaysDisplayWorkspaceInExplorer
        {
            get { return SafeCallCustom(() => GetPrjMgrSettings().ShowWrkspc); }
            set { SafeCallCustom(() => GetPrjMgrSettings().ShowWrkspc = value); }
        }



        public bool DisplayOutputWindowWhenBuildStarts
        {
            get { return SafeCallCustom(() => GetPrjMgrSettings().ShowOutput); }
            set { SafeCallCustom(() => GetPrjMgrSettings().ShowOutput = value); }
        }

        public bool ReloadOpenDocumentsWhenWorkspaceOpened
        {
            get { return SafeCallCustom(() => GetPrjMgrSettings().ReloadDocs); }
            set { SafeCallCustom(() => GetPrjMgrSettings().ReloadDocs = value); }
        }

        public bool ReloadLastWorkspaceOnStartup
        {
            get { return SafeCallCustom(() => GetPrjMgrSettings().ReloadWrkspc); }
            set { SafeCallCustom(() => GetPrjMgrSettings().ReloadWrkspc = value); }
        }

        public bool AutoBackupDesigns
        {
            get { return SafeCallCustom(() => GetPrjMgrSettings().AutoArchiveWksp); }
            set { SafeCallCustom(() => GetPrjMgrSettings().AutoArchiveWksp = value); }
        }

        public bool DontShowKeilRegistrationOnStartup
        {
            get { return SafeCallCustom(() => GetPrjMgrSettings().NoKeilRegistrationDialog); }
            set { SafeCallCustom(() => GetPrjMgrSettings().NoKeilRegistrationDialog = value); }
        }

        public bool OpenCodeExampleDocsOnProjectCreation
        {
            get { return SafeCallCustom(() => GetPrjMgrSettings().OpenCodeExampleDocsOnProjectCreation); }
            set { SafeCallCustom(() => GetPrjMgrSettings().OpenCodeExampleDocsOnProjectCreation = value); }
        }

        /// <summary>
        /// The out parameter cannot be assigned inside the lambda, so the result goes into the
        /// captured _path and is copied out afterwards. A malformed ID string makes the Guid
        /// constructor throw inside the SafeCall delegate.
        /// </summary>
        public CyAutoErr GetToolchainPath(string toolchainID, out string path)
        {
            string _path = null;
            var err = SafeCall(() =>
            {
                var tc = ToolchainMgr.GetToolchain(new Guid(toolchainID));
                if (tc == null)
                {
                    var msg = "Unknown toolchainID: " + toolchainID;
                    return new CyAutoErr(msg);
                }
                // The settings field is chosen by the toolchain's exact, case-sensitive display
                // name; only these three names are accepted. A toolchain named "ARM MDK Generic"
                // returns KeilMDKArmGenericPlatLoc, while any other name produces the error below.
                if (tc.Name.Equals("ARM GCC Generic"))
                {
                    _path = GetPrjMgrSettings().GnuArmGenericPlatLoc;
                }
                else if (tc.Name.Equals("ARM MDK Generic"))
                {
                    _path = GetPrjMgrSettings().KeilMDKArmGenericPlatLoc;
                }
                else if (tc.Name.Equals("DP8051 Keil Generic"))
                {
                    _path = GetPrjMgrSettings().DP8051KeilGenericPlatLoc;
                }
                else
                    return new CyAutoErr("Toolchain path can be retrieved only for generic toolchains. This toolchain, " +
                        tc.Name+", is not a generic toolchain");
                return CyAutoErr.OK;
            });
            // On the unknown-ID and non-generic branches _path is never set, so the caller
            // receives null alongside the error.
            path = _path;
            return err;
        }

        /// <summary>
        /// Mirrors GetToolchainPath's name-to-field mapping; the path is stored as given, without
        /// any check that it exists.
        /// </summary>
        public CyAutoErr SetToolchainPath(string toolchainID, string path)
        {
            return SafeCall(() =>
            {
                var tc = ToolchainMgr.GetToolchain(new Guid(toolchainID));
                if (tc == null)
                {
                    var msg = "Unknown toolchainID: " + toolchainID;
                    return new CyAutoErr(msg);
                }
                if (tc.Name.Equals("ARM GCC Generic"))
                {
                    GetPrjMgrSettings().GnuArmGenericPlatLoc = path;
                }
                else if (tc.Name.Equals("ARM MDK Generic"))
                {
                    GetPrjMgrSettings().KeilMDKArmGenericPlatLoc = path;
                }
                else if (tc.Name.Equals("DP8051 Keil Generic"))
                {
                    GetPrjMgrSettings().DP8051KeilGenericPlatLoc = path;
                }
                else
                    return new CyAutoErr("Toolchain path can be modified only for generic toolchains. This toolchain, " +
                        tc.Name + ", is not a generic toolchain");
                return CyAutoErr.OK;
            });
        }



        public CyAutoErr GetDefaultDependencies(out List<CyAutoPmPrjDep> deps)
        {
            List<CyAutoPmPrjDep> _deps = null;
            var err  = SafeCall(() =>
            {
                _deps = new List<CyAutoPmPrjDep>();

                // Keys are paths and the default string comparer is case-sensitive, so two
                // spellings that differ only in case become separate entries.
                var depTypeByPathAndName = new Dictionary<string, CyPrjMgmtDependencyTypeFlags>();
                var prjMgrSettings = CyApp.AquireSettings<CyPrjMgmtSettings>();
                foreach (var code in prjMgrSettings.DefaultCodeDependencies)
                {
                    // Indexer assignment collapses a path repeated in the code list into one
                    // entry.
                    depTypeByPathAndName[code] = CyPrjMgmtDependencyTypeFlags.Code;
                }
                foreach (string comp in prjMgrSettings.DefaultComponentDependencies)
                {
                    // A path found in both lists gets both flags OR-ed together instead of being
                    // listed twice. Example: code {A, B} and components {B, C} give A=Code,
                    // B=Code|Component, C=Component.
                    if (depTypeByPathAndName.ContainsKey(comp))
                        depTypeByPathAndName[comp] |= CyPrjMgmtDependencyTypeFlags.Component;
                    else
                        depTypeByPathAndName[comp] = CyPrjMgmtDependencyTypeFlags.Component;
                }
                foreach(string keyReadonly in depTypeByPathAndName.Keys.ToArray())
                {
                    // Each merged key yields exactly one CyAutoPmPrjDep, with the flag bits split
                    // into two booleans; the example above yields three entries.
                    bool isCode = (depTypeByPathAndName[keyReadonly] & CyPrjMgmtDependencyTypeFlags.Code) != 0;
                    bool isComp = (depTypeByPathAndName[keyReadonly] & CyPrjMgmtDependencyTypeFlags.Component) != 0;
                    _deps.Add(new CyAutoPmPrjDep(keyReadonly, isCode, isComp));
                }
                return CyAutoErr.Ok;
            });
            // Stays null if the delegate failed before the list was created.
            deps = _deps;
            return err;
        }

        public CyAutoErr SetDefaultDependencies(List<CyAutoPmPrjDep> deps)
        {
            return SafeCall(() =>
            {
                // Every entry is validated before any settings field is written, so the first bad
                // name or missing file returns an error and leaves all stored lists unchanged.
                foreach (var dep in deps)
                {
                    {
                        var err = CyPrjMgmtItem.IsValidName(dep.PathAndName);
                        if (err.IsNotOk)
                            return CyAutoHost.CreateAutoErr(err);
                    }
                    {
                        // The path must name an existing file on disk, not just a well-formed
                        // name.
                        if (!File.Exists(dep.PathAndName))
                            return new CyAutoErr("Project '{0}' does not exist on disk.", dep.PathAndName);
                    }
                }
                var prjMgrSettings = GetPrjMgrSettings();
                var codeDependencies = new List<string>();
                var compDependencies = new List<string>();
                // Working copies of the stored unused and built-in lists; entries are added to and
                // removed from these copies, and the unused list is written back at the end.
                var oldUnusedCompDeps = new List<string>(prjMgrSettings.DefaultUnusedDependencies);
                var oldBuiltInsCompDeps = new List<string>(prjMgrSettings.InstalledDefaultDependencies);
                deps.ForEach(dep => {
                    if (dep.IsCode)
                        codeDependencies.Add(dep.PathAndName);
                });
                // The stored code list is replaced wholesale; entries not flagged IsCode in the
                // input are dropped.
                prjMgrSettings.DefaultCodeDependencies = codeDependencies.ToArray();
                deps.ForEach(dep =>
                {
                    if (dep.IsComponent)
                    {
                        // Choosing a component removes it from the unused list case-insensitively,
                        // so a built-in default that had been dropped counts as used again.
                        CyBasic.ListRemoveCaseInsensitive(oldUnusedCompDeps,dep.PathAndName);
                        compDependencies.Add(dep.PathAndName);
                    }
                });
                prjMgrSettings.DefaultComponentDependencies = compDependencies.ToArray();
                // A built-in default that is no longer among the chosen components is recorded as
                // unused, so the choice to drop it is kept. A path already in the unused list is
                // not added again.
                oldBuiltInsCompDeps.ForEach(depPath =>
                {
                    // Both checks are case-insensitive. Example: built-ins {X, Y}, chosen
                    // components {x}, unused {} leaves X out because it matches x, and adds Y to
                    // the unused list.
                    if (!CyBasic.ListContainsStringCaseInsensitive(compDependencies,depPath) &&
                        !CyBasic.ListContainsStringCaseInsensitive(oldUnusedCompDeps,depPath))
                        oldUnusedCompDeps.Add(depPath);
                });
                // Written last, after the component list, so the unused list reflects the
                // components chosen in this call.
                prjMgrSettings.DefaultUnusedDependencies = oldUnusedCompDeps.ToArray();
                return CyAutoErr.Ok;
            });
        }

        #endregion

        /// <summary>
        /// Declared outside the interface region; it reads and writes CyDocumentManagerSettings
        /// rather than the project-management settings.
        /// </summary>
        public bool OpenDocumentsWithCDM
        {
            get { return SafeCallCustom(() =>
                {
                    var key = CyApp.AquireSettings<CyDocumentManagerSettings>();
                    return key.OpenDocsWithCDM;
                }); }
            // The setter's block returns value, which the setter then discards.
            set { SafeCallCustom(() =>
                {
                    var key = CyApp.AquireSettings<CyDocumentManagerSettings>();
                    key.OpenDocsWithCDM = value;
                    return value;
                }); }
        }
    }
}
