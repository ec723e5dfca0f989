/*
 * Holds the settings for one IDE export, either filled in through the properties or built from an
 * automation export record together with a list of API files. The record constructor turns the IDE
 * name into a CyIDE value and derives the project and workspace paths for that IDE. It also picks
 * a generic toolchain name when none was given and copies the pack settings into a CyPackName.
 */
using System;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.PDL;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.IDE
{
    public class CyIDEData
    {
        #region members
        public CyIDE IDE { get; set; }
        public Boolean IsMerge { get; set; }
        public String AppPrjPath { get; set; }
        public String WksPath { get; set; }
        public NorleNo.Common.Base.ICyEnumerable<String> AppFiles { get; set; }
        /// <summary>
        /// Adding Datasheet to the Device Pack 
        /// </summary>
        public bool AddDatasheetToPack { get; set; }
        public String PathToToolsINI { get; set; }
        public Boolean InstallPackChecked { get; set; }
        public CmsisPack.CyPackName PackName { get; set; }
        public String Toolchain { get; set; }
        public bool IsLegacyExport { get; set; }
        #endregion;

        #region constructors
        public CyIDEData()
        {
            // Starts empty so that Toolchain is not null after default construction.
            Toolchain = string.Empty;
        }

        public CyIDEData(NorleNo.JalneMex.CyAutoPmIdeExportInfo info, NorleNo.Common.Base.ICyEnumerable<String> apiFiles)
        {
            // Enum.Parse matches the member name case-sensitively and throws when IdeType names no
            // CyIDE value.
            IDE = (CyIDE)Enum.Parse(typeof(CyIDE), info.IdeType);
            IsMerge = info.IsMerge;
            AppPrjPath = CyIdeUtils.CreateAppPrjPath(IDE, info.Location, info.ProjectName);
            WksPath = CyIdeUtils.CreateWksPath(IDE, info.Location, info.WorkspaceName);
            Toolchain = info.Toolchain;
            // A null or empty toolchain is replaced only for the IDEs listed; for any other IDE it
            // keeps the value from the record, which may be null.
            if (string.IsNullOrEmpty(Toolchain))
            {
                if (IDE == CyIDE.EWA)
                {
                    Toolchain = "ARM IAR Generic";
                }
                if (IDE == CyIDE.uVision || IDE == CyIDE.uVisionSoftwarePack)
                {
                    Toolchain = "ARM MDK Generic";
                }
                if (IDE == CyIDE.Eclipse || IDE == CyIDE.CmsisPack)
                {
                    Toolchain = "ARM GCC Generic";
                }
            }
            // The caller's collection is stored as given, not copied here.
            AppFiles = apiFiles;
            AddDatasheetToPack = info.AddDatasheetToPack;
            // for pack creation 
            PathToToolsINI = info.PackToolsIniPath;
            InstallPackChecked = info.PackInstallDvp;
            PackName = new CmsisPack.CyPackName(info.PackVendor, info.PackName, info.PackMajor, info.PackMinor, info.PackRevision);
        }
        #endregion;
    }
}
