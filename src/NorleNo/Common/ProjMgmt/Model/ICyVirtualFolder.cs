using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Toolchains;

namespace NorleNo.Common.ProjMgmt.Model
{
    #region ICyVirtualFolder
    /**
     * @brief This class represents a Virtual Folder in IDE (not exported)
     */
    public interface ICyVirtualFolder : ICyFolder
    {
        /// <summary>
        /// Renames only the folder shown in the IDE; no folder on disk is named.
        /// </summary>
        CyErr SetVirtualFolderName(string displayName);
    }
    #endregion
}
