/*
 * Top-level project manager: reaches sub-services, lists toolchains, processors and templates,
 * exposes the current workspace, opens and creates workspaces and projects, and starts builds,
 * cleans, application generation and datasheet generation. Actions report through CyAutoErr, with
 * results in out parameters. Toolchains appear in two forms, names and IDs, and GetToolchainName
 * and GetToolchainID map one to the other; elsewhere IDs are passed as strings or as Guids.
 * Workspace build calls take no argument, while project builds name the ICyAutoPmPrj.
 */
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    public interface ICyAutoPmPrjMgr
    {
        /// <summary>
        /// WcdMgr, ExampleProjectBrowser and KitBrowser are sub-services reached from here, as is
        /// DeviceCatalog below.
        /// </summary>
        ICyAutoPmWcdMgr                 WcdMgr                                                          { get; }
        ICyAutoPmExPrjBrowser           ExampleProjectBrowser                                           { get; }
        IEnumerable<string>             MyTemplates                                                     { get; }
        ICyAutoPmKitBrowser             KitBrowser                                                      { get; }

        /// <summary>
        /// The two lists are separate enumerables and the interface does not pair them by position,
        /// so use GetToolchainName or GetToolchainID to map one to the other.
        /// </summary>
        IEnumerable<string>             ToolchainNames                                                  { get; }
        IEnumerable<string>             ToolchainIDs                                                    { get; }

        /// <summary>
        /// The configuration is read as a property and changed through SetConfiguration, whose
        /// CyAutoErr reports the outcome.
        /// </summary>
        string                          ActiveToolchainName                                             { get; }
        string                          ActiveConfigurationName                                         { get; }
        CyAutoErr                       SetConfiguration                                                (string config);

        CyAutoErr                       GetToolchainName                                                (string toolchainID, out string toolchainName);
        CyAutoErr                       GetToolchainID                                                  (string toolchainName, out string toolchainID);

        CyAutoErr                       GetStarterPrjNamesForFamily                                     (string familyDisplayName, out IEnumerable<string> starterPrjNames);

        IEnumerable<string>             Processors                                                      { get; }

        IEnumerable<string>             SheetTemplates                                                  { get; }

        ICyAutoPmDevCat                 DeviceCatalog                                                   { get; }

        /// <summary>
        /// Get the current worksapce
        /// </summary>
        ICyAutoPmWks                    CurrentWks                                                      { get; }

        /// <summary>
        /// Open the specified workspace.
        /// </summary>
        CyAutoErr                       OpenWks                                                         (string canonicalWksName, out ICyAutoPmWks wks);

        /// <summary>
        /// Open the specified project in its own workspace.
        /// </summary>
        CyAutoErr                       OpenPrj                                                         (string canonicalPrjName, out ICyAutoPmPrj prj);

        /// <summary>
        /// Close any open workspace
        /// </summary>
        CyAutoErr                       CloseWks                                                        ();

        /// <summary>
        /// Each creator takes its own info type; the starter variant returns a plain ICyAutoPmPrj
        /// rather than a design or library view, so narrow it with IsPmDsnPrj and AsPmDsnPrj when
        /// needed.
        /// </summary>
        CyAutoErr                       CreateNewDsnPrj                                                 (CyAutoPmNewDsnPrjInfo prjInfo, out ICyAutoPmDsnPrj prj);
        CyAutoErr                       CreateNewLibPrj                                                 (CyAutoPmNewLibPrjInfo prjInfo, out ICyAutoPmLibPrj prj);
        CyAutoErr                       CreateNewStarterPrj                                             (CyAutoPmNewStarterPrjInfo prjInfo, out ICyAutoPmPrj prj);

        CyAutoErr                       ExcludePrj                                                      (ICyAutoPmPrj prj);

        CyAutoErr                       CreateNewEmptyWks                                               (CyAutoPmNewWksInfo info, out ICyAutoPmWks wks);

        CyAutoErr                       RenameWks                                                       (ICyAutoPmWks wks, string newName);

        /// <summary>
        /// The workspace-wide build calls take no argument, while the per-project ones name an
        /// ICyAutoPmPrj; CancelBuild and WaitForBuild take none either. The per-project rebuild is
        /// StartRebuild, without a Prj suffix.
        /// </summary>
        CyAutoErr                       StartBuildWks                                                   ();
        CyAutoErr                       StartCleanWks                                                   ();
        CyAutoErr                       StartRebuildWks                                                 ();

        CyAutoErr                       StartBuildPrj                                                   (ICyAutoPmPrj prj);
        CyAutoErr                       StartCleanPrj                                                   (ICyAutoPmPrj prj);
        CyAutoErr                       StartRebuild                                                    (ICyAutoPmPrj prj);
        CyAutoErr                       CancelBuild                                                     ();
        CyAutoErr                       WaitForBuild                                                    ();

        /// <summary>
        /// Takes the design-project view, so a plain ICyAutoPmPrj must first pass IsPmDsnPrj and be
        /// converted with AsPmDsnPrj.
        /// </summary>
        CyAutoErr                       StartGenerateApplication                                        (ICyAutoPmDsnPrj prj);

        /// <summary>
        /// Start the project datasheet generation, but do not wait for it to finish.
        /// </summary>
        CyAutoErr                       StartGenerateProjectDatasheet                                   (ICyAutoPmDsnPrj prj);

        /// <summary>
        /// Use in conjunction with the StartGenerateProjectDatasheet API.
        /// </summary>
        CyAutoErr                       WaitForProjectDatasheetGeneration                               ();

        /// <summary>
        /// Takes ICyAutoPmPrjFile, so an ICyAutoPmItem from a container needs an is or as check
        /// before it can be passed.
        /// </summary>
        CyAutoErr                       StartCompileFile                                                (ICyAutoPmPrjFile file);

        CyAutoErr                       ClearRecentOpenedPrjs                                           ();
        CyAutoErr                       GetRecentOpenedPrjs                                             (out IEnumerable<string> prjNames);

        /// <summary>
        /// Defaults are keyed by a processor-family string and hold a toolchain ID, not a name.
        /// </summary>
        CyAutoErr                       GetDefaultToolchain                                             (string processorFamily, out string defaultToolchainId);
        CyAutoErr                       SetDefaultToolchain                                             (string processorFamily, string defaultToolchainId);
    }
}
