/*
 * Wraps a project-management file item and reports its default build type, which comes from the
 * extension of the file's virtual name. GetBuildType runs its lookup through SafeCall and hands
 * the result back via an out parameter.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;

using NorleNo.JalneMex;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.Model
{
    public class CyAutoPmPrjFile : CyAutoPmItem, ICyAutoPmPrjFile
    {
        #region Constructor
        public CyAutoPmPrjFile(WellaTo fwk, CyPrjMgmtFile file)
            : base(fwk, file)
        {
        }
        #endregion

        #region Private members
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyDocumentManager DocumentManager
        {
            get { return  GetFramework().DocumentManager; }
        }
        #endregion

        #region Internal functions
        /// <summary>
        /// The as-cast yields null if the managed item is not a CyPrjMgmtFile.
        /// </summary>
        internal CyPrjMgmtFile GetPrjFile()
        {
            return  GetPrjMgmtItem() as CyPrjMgmtFile;
        }
        #endregion

        #region ICyAutoPmPrjFile methods
        public CyAutoErr GetBuildType(out string buildType)
        {
            // A local is needed because C# forbids capturing an out parameter inside an anonymous
            // delegate.
            string _buildType = null;
            CyAutoErr rtnErr = SafeCall(delegate {
                string name = GetPrjFile().VirtualName;
                _buildType = CyBuildType.GetDefaultBuildTypeForFileExtention(Path.GetExtension(name)).ToString();
                return CyAutoErr.OK;
            });

            // Stays null if the delegate did not reach the assignment.
            buildType = _buildType;

            return rtnErr;
        }
        #endregion
    }
}
