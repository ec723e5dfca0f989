using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.ProjMgmt.IDE
{
    /**
     * Interface for generating Project Files, opening in an IDE,
     * building the project.
     * @see CyIDE
     * @since v1.1.0
     */
    internal interface ICyIdeLibProjectBuilder
    {
        /// <summary>
        /// Contract for one IDE backend that validates, builds and names library projects for a
        /// device.
        /// </summary>
        string Name { get; }
        CyIDE IDE { get; }
        string ProjectFileExt { get; }

        /**
         * This function determines if the given device
         * is supported in the implementing builder.
         * For example, some IDEs will support the 8051
         * family of projects, and other IDEs will
         * just support ARM based projects
         * @return true if the Builder supports the given
         * device, otherwise false.
         */
        bool SupportsDevice(ICyDcDevice device);
        
        /// <summary>
        /// Checks that the IDE project's device and its flash and SRAM base addresses and sizes
        /// match the given values.
        /// </summary>
        CyErr ValidateProjectDevice(string ideProj, ICyDcDevice device, uint flashAddr, uint flashSize, uint sramAddr, uint sramSize);
        
        /// <summary>
        /// True when the project's generated output for this build context needs no rebuild.
        /// </summary>
        bool IsUpToDate(CyPrjMgmtProjectPrivoNoExe project, CyBuildContext context);

        /**
         * Builds the project locally so that if
         * it was created / used outside of the Designer
         * that there is a >= 1 build done on the project
         * before we launch Designer.
         */
        CyBuildStatus GenerateLibraryFiles(CyPrjMgmtProjectPrivoNoExe project, CyBuildContext context);

        /**
         * Checks if the given string is valid for an IDE project name
         * For most IDE's this will include >0 and <32 and valid C variable name
         * @see CyCommonLibrary::IsNameLegal
         */
        CyErr IsNewProjectNameLegal(CyPrjMgmtProjectPrivoNoExe project, string newName);
    }
}
