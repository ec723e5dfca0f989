/*
 * Exposes a project-management folder to automation clients as a virtual filter folder. Each
 * public call gets the wrapped CyPrjMgmtFolder through GetPrjFolder, does its work inside SafeCall
 * and returns a CyAutoErr. Values made inside the SafeCall lambda are held in locals and copied to
 * the out parameters only after SafeCall returns, so they stay null if the lambda does not reach
 * the assignment. New subfolders are created through PrjMgr.CreateNewFolder and handed back as
 * their automation proxies.
 */
using System.Collections.Generic;
using NorleNo.JalneMex;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Model
{
    public class CyAutoPmFilterFolder : CyAutoPmItemContainer, ICyAutoPmFilterFolder
    {
        public CyAutoPmFilterFolder(NorleNo.Framework.WellaTo fwk, CyPrjMgmtFolder folder) : base(fwk, folder)
        {
        }
        #region Methods
        #region Internal Methods

        /// <summary>
        /// Uses `as`, so it yields null when the container held by the base class is not a
        /// CyPrjMgmtFolder.
        /// </summary>
        internal CyPrjMgmtFolder GetPrjFolder()
        {
            return GetContainer() as CyPrjMgmtFolder;
        }
        #endregion
        #endregion

        #region Properties
        #region ICyAutoPmFilterFolder Members

        /// <summary>
        /// Overrides the base value with a constant true for every instance.
        /// </summary>
        public override bool IsVirtual
        {
            get { return true; }
        }

        public CyAutoErr SetFilters(params string[] filters)
        {
            return SafeCall(() =>
            {
                CyPrjMgmtFolder folder = GetPrjFolder();
                // Copies the params array into a fresh list, so later changes to the caller's
                // array do not reach the folder; with no arguments the filters become an empty
                // list.
                folder.Filters = new List<string>(filters);
                return CyAutoErr.OK;
            });
        } 

        public CyAutoErr GetFilters(out List<string> filters)
        {
            List<string> _filters = null;
            CyAutoErr ret = SafeCall(() =>
            {
                CyPrjMgmtFolder folder = GetPrjFolder();
                _filters = folder.Filters;
                return CyAutoErr.OK;
            });
            filters = _filters;
            return ret;
        }

        public CyAutoErr AddNewFolder(string folderName, out ICyAutoPmFilterFolder folder)
        {
            ICyAutoPmFilterFolder _folder = null;
            CyAutoErr ret = SafeCall(() =>
            {
                //get proj folder 
                CyPrjMgmtFolder prjFolder = GetPrjFolder();
                ICyFolder newFolder;
                CyErr err = PrjMgr.CreateNewFolder(prjFolder, folderName, out newFolder);
                // On failure the CyErr is converted to a CyAutoErr and returned before _folder is
                // set, so the out parameter stays null.
                if (err.IsNotOk)
                {
                    return NorleNo.Framework.CyAutoHost.CreateAutoErr(err);
                }
                // The proxy is cast with `as`, so folder is null, with an OK result, if the proxy
                // does not implement ICyAutoPmFilterFolder.
                _folder = ((newFolder as CyPrjMgmtFolder).CreateAutomationPrjMgmtItemProxy()) as ICyAutoPmFilterFolder;
                return CyAutoErr.OK;
            });
            folder = _folder;
            return ret;            
        }

        /// <summary>
        /// Passes a null name, leaving the choice of name to PrjMgr.CreateNewFolder.
        /// </summary>
        public CyAutoErr AddNewFolder(out ICyAutoPmFilterFolder folder)
        {
            return AddNewFolder(null, out folder);
        }

        #endregion
        #endregion
    }
}
