/*
 * Wraps a workspace folder for automation clients as a virtual folder that can hold nested
 * workspace folders. GetWksFolder recovers the underlying CyPrjMgmtWrkspcFolder. AddNewFolder
 * creates a child through PrjMgr.CreateNewFolder inside SafeCall and returns the new folder's
 * automation proxy through an out parameter, which is set only after SafeCall returns.
 */
using NorleNo.JalneMex;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Model
{
    public class CyAutoPmWksFolder : CyAutoPmPrjContainer, ICyAutoPmWksFolder
    {
        public CyAutoPmWksFolder(NorleNo.Framework.WellaTo fwk, CyPrjMgmtWrkspcFolder folder) : base(fwk, folder)
        {
        }

        #region Methods

        #region Internal Methods
        /// <summary>
        /// Yields null through `as` when the base container is not a CyPrjMgmtWrkspcFolder.
        /// </summary>
        internal CyPrjMgmtWrkspcFolder GetWksFolder()
        {
            return GetContainer() as CyPrjMgmtWrkspcFolder;
        }
        #endregion

        #endregion
        #region Properties
        #region ICyAutoPmWksFolder Members

        public override bool IsVirtual
        {
            get { return true; }
        }

        public CyAutoErr AddNewFolder(string folderName, out ICyAutoPmWksFolder folder)
        {
            ICyAutoPmWksFolder _folder = null;
            CyAutoErr ret = SafeCall(() =>
            {
                CyPrjMgmtWrkspcFolder prjFolder = GetWksFolder();
                ICyFolder newFolder;
                CyErr err = PrjMgr.CreateNewFolder(prjFolder, folderName, out newFolder);
                if (err.IsNotOk)
                {
                    return NorleNo.Framework.CyAutoHost.CreateAutoErr(err);
                }
                // Asks the new folder itself for its proxy and casts with `as`, so a proxy of
                // another type gives null with an OK result.
                _folder = (newFolder.CreateAutomationPrjMgmtItemProxy()) as ICyAutoPmWksFolder;
                return CyAutoErr.OK;
            });
            folder = _folder;
            return ret;
        }

        /// <summary>
        /// Delegates with a null name, leaving the name to PrjMgr.CreateNewFolder.
        /// </summary>
        public CyAutoErr AddNewFolder(out ICyAutoPmWksFolder folder)
        {
            return AddNewFolder(null, out folder);
        }

        #endregion
        #endregion
    }
}
