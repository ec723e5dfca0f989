/*
 * Design-project operations on top of ICyAutoPmPrj: choosing and checking the target part, export
 * to IDEs and packs, template and resource actions, documentation retrieval and paths to build
 * outputs. A design project is still an ICyAutoPmPrj, so it is also reached through
 * ICyAutoPmPrj.AsPmDsnPrj once IsPmDsnPrj is true.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    public interface ICyAutoPmDsnPrj : ICyAutoPmPrj
    {
        string                          PartNumber                                                          { get; }
        /// <summary>
        /// The part number is read through a property but changed only through this method, whose
        /// CyAutoErr reports the outcome of the change.
        /// </summary>
        CyAutoErr                       SetPartNumber                                                       (string partNumber);

        string                          PdlPath                                                             { get; set; }
        CyAutoPmInternalExport.ISettings    
                                        ExportSettings                                                      { get; }
        /// <summary>
        /// Takes candidate part numbers, for example from ICyAutoPmDevCat lookups, and returns
        /// through legalPartNumbers the list the implementation accepts.
        /// </summary>
        CyAutoErr                       DoAutoDeviceSelection                                               (IEnumerable<string> partNumbers, out List<string> legalPartNumbers);

        IEnumerable<string>             IdeTypes                                                            { get; }
        /// <summary>
        /// Get and Set mirror each other: vendor, pack name, then major, minor and revision as int,
        /// in the same order.
        /// </summary>
        CyAutoErr                       GetPackInternalExportSettings                                       (out string vendor, out string packName, out int major, out int minor, out int revision);
        CyAutoErr                       SetPackInternalExportSettings                                       (string vendor, string packName, int major, int minor, int revision);
        CyAutoErr                       ExportPrj                                                           (CyAutoPmIdeExportInfo info);

        CyAutoErr                       CopyToMyTemplates                                                   ();
        CyAutoErr                       OpenPrjResource                                                      ();
        CyAutoErr                       SetAsActive                                                         ();
        CyAutoErr                       SetAsTopComponent                                                   (ICyAutoPmComponentFolder comp);

        CyAutoErr                       GetDevDocs                                                          (out CyAutoPmDevDocs docs);
        CyAutoErr                       GetCompDocs                                                         (out List<CyAutoPmCompDoc> docs);
        CyAutoErr                       GetProjectDatasheet                                                 (out CyAutoPmProjectDatasheetDoc doc);
        CyAutoErr                       GetAppFilesForMakeExport                                            (out string[] files);

        string                          ComponentDebugFilePath                                              { get; }

        string                          ReportFilePath                                                      { get; }
        string                          TimingReportFilePath                                                { get; }

        /// <summary>
        /// The plain path properties name no toolchain, processor or configuration; the ForContext
        /// overloads take all three.
        /// </summary>
        string                          HexFilePath                                                         { get; }
        /// <summary>
        /// The context overloads take the toolchain as a Guid, while ICyAutoPmItem.GetBuildSettings
        /// and ICyAutoPmPrj.SetToolchain take a string ID; Guid.Parse and ToString convert between
        /// them as long as the string holds a Guid.
        /// </summary>
        string                          HexFilePathForContext                                               (Guid toolchainID, string processorName, string config);
        string                          ElfFilePath                                                         { get; }
        string                          ElfFilePathForContext                                               (Guid toolchainID, string processorName, string config);
    }
}
