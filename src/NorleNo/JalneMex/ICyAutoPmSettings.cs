/*
 * Application settings: default locations for projects, templates and Pdl files, display and
 * startup flags, per-toolchain paths and default project dependencies. Plain properties cannot
 * report failure, while the toolchain path and dependency accessors return a CyAutoErr.
 */
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    public interface ICyAutoPmSettings
    {
        /// <summary>
        /// Locations are strings with both get and set, so an assignment gives back no status
        /// result.
        /// </summary>
        string                          DefaultPrjLocation                                              { get; set; }
        string                          MyTemplatePrjLoacation                                          { get; set; }
        string                          PdlLocation                                                     { get; set; }
        string                          Pdl3Location                                                    { get; set; }

        bool                            AlwaysShowErrorListIfBuildHasErrors                             { get; set; }
        bool                            AlwaysDisplayWorkspaceInExplorer                                { get; set; }
        bool                            DisplayOutputWindowWhenBuildStarts                              { get; set; }
        bool                            ReloadOpenDocumentsWhenWorkspaceOpened                          { get; set; }
        bool                            ReloadLastWorkspaceOnStartup                                    { get; set; }
        bool                            AutoBackupDesigns                                               { get; set; }

        bool                            DontShowKeilRegistrationOnStartup                               { get; set; }

        bool                            OpenCodeExampleDocsOnProjectCreation                            { get; set; }

        /// <summary>
        /// Paths are keyed by toolchain ID, not name; ICyAutoPmPrjMgr.GetToolchainID turns a name
        /// into the key.
        /// </summary>
        CyAutoErr                       GetToolchainPath                                                (string toolchainID, out string path);
        CyAutoErr                       SetToolchainPath                                                (string toolchainID, string path);

        /// <summary>
        /// The default list uses the same CyAutoPmPrjDep type as the ICyAutoPmPrj user
        /// dependencies, passed as a List in both places.
        /// </summary>
        CyAutoErr                       GetDefaultDependencies                                          (out List<CyAutoPmPrjDep> deps);
        CyAutoErr                       SetDefaultDependencies                                          (List<CyAutoPmPrjDep> deps);

        bool                            OpenDocumentsWithCDM                                            { get; set; }
    }
}
