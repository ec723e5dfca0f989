/*
 * A project as an item container with configurations, components, a toolchain, output directories,
 * dependency lists and component-item import and export. IsPmDsnPrj and IsPmLibPrj pair with
 * AsPmDsnPrj and AsPmLibPrj, so a caller holding a plain project can reach the design or library
 * interface. Changes that can fail are methods returning CyAutoErr, while the matching reads are
 * properties.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    public interface ICyAutoPmPrj : ICyAutoPmItemContainer
    {
        bool                            IsPmDsnPrj                                                                                                          { get; }
        ICyAutoPmDsnPrj                 AsPmDsnPrj                                                                                                          { get; }
        bool                            IsPmLibPrj                                                                                                          { get; }
        ICyAutoPmLibPrj                 AsPmLibPrj                                                                                                          { get; }

        /// <summary>
        /// Configuration names are strings, the same type as the config arguments of
        /// GetBuildSettings and OutputDirectoryForContext.
        /// </summary>
        IEnumerable<string>             Configurations                                                      { get; }
        IEnumerable<ICyAutoPmComponentFolder>   
                                        Components                                                          { get; }

        /// <summary>
        /// The toolchain is read back as a name, but SetToolchain takes an ID;
        /// ICyAutoPmPrjMgr.GetToolchainName and GetToolchainID translate between the two.
        /// </summary>
        string                          CurrentToolchainName                                                { get; }

        bool                            GenerateDescriptionFiles                                            { get; }
        CyAutoErr                       SetGenerateDescriptionFiles                                         (bool enabled);

        /// <summary>
        /// Folders made here are ICyAutoPmFilterFolder, unlike ICyAutoPmWks.AddNewFolder, which
        /// gives ICyAutoPmWksFolder.
        /// </summary>
        CyAutoErr                       AddNewFolder                                                        (string folderName, out ICyAutoPmFilterFolder folder);

        /// <summary>
        /// Returns an IEnumerable here, whereas ICyAutoPmWks.GetBuildOrder fills a List; a
        /// workspace is not a project, so the two are separate members.
        /// </summary>
        CyAutoErr                       GetBuildOrder                                                       (out IEnumerable<string> buildOrder);
        CyAutoErr                       GetGeneratedFiles                                                   (out IEnumerable<ICyAutoPmItem> genFiles);

        CyAutoErr                       ShowAllFiles                                                        ();

        CyAutoErr                       Archive                                                             (CyAutoPmArchiveInfo archiveInfo);

        CyAutoErr                       SetToolchain                                                        (string toolchainID);

        string                          OutputDirectory                                                     { get; }
        IEnumerable<string>             OutputDirectories                                                   { get; }
        /// <summary>
        /// Takes the toolchain as a Guid, unlike the string passed to SetToolchain;
        /// OutputDirectories lists directories as strings without their contexts.
        /// </summary>
        string                          OutputDirectoryForContext                                           (Guid toolchainID, string processorName, string config);

        /// <summary>
        /// ICyAutoPmSysDepCollection has no members that change it, so a change goes through
        /// SetSystemDependencies with a whole collection; user dependencies use a plain List
        /// instead.
        /// </summary>
        CyAutoErr                       GetSystemDependencies                                               (out ICyAutoPmSysDepCollection deps);
        CyAutoErr                       SetSystemDependencies                                               (ICyAutoPmSysDepCollection deps);
        CyAutoErr                       GetUserDependencies                                                 (out List<CyAutoPmPrjDep> deps);
        CyAutoErr                       SetUserDependencies                                                 (List<CyAutoPmPrjDep> deps);

        CyAutoErr                       CreateNewCompItem                                                   (CyAutoPmNewComponentItemInfo info, out ICyAutoPmItem item);
        CyAutoErr                       ImportCompItem                                                      (string canonicalPathToSrcProject, string canonicalCompItemName, out ICyAutoPmItem item);
        /// <summary>
        /// Archive import returns a List of items, while ImportCompItem returns one item, chosen by
        /// canonical name from a source project.
        /// </summary>
        CyAutoErr                       ImportCompItemFromArchive                                           (string canonicalPathToCompArchive, out List<ICyAutoPmItem> items);
        CyAutoErr                       ExportCompItem                                                      (string componentToExport, string canonicalExportFileName, bool createNewArchive);
    }
}
