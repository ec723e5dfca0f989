/*
 * Wraps the project-management workspace for automation clients, giving project listing and count,
 * folder creation, build order and archiving. Each member gets the underlying CyPrjMgmtWrkspc
 * through GetWorkspace and runs inside SafeCall or SafeCallCustom. Results meant for out
 * parameters are held in locals and assigned only after the call returns. As the top of the
 * container hierarchy it reports no parent.
 */
using System.Collections.Generic;
using NorleNo.Common.ProjMgmt.Common;
using NorleNo.JalneMex;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Model
{
    public class CyAutoPmWks : CyAutoPmPrjContainer, ICyAutoPmWks
    {
        public CyAutoPmWks(NorleNo.Framework.WellaTo fwk, CyPrjMgmtWrkspc wks) : base(fwk, wks)
        {
        }

        #region Methods
        #region Internal Methods

        /// <summary>
        /// Yields null through `as` when the base container is not a CyPrjMgmtWrkspc.
        /// </summary>
        internal CyPrjMgmtWrkspc GetWorkspace()
        {
            return GetContainer() as CyPrjMgmtWrkspc;
        }
        #endregion
        #endregion

        #region Properties

        #region ICyAutoPmItemContainer Members
        /// <summary>
        /// Null marks the workspace as the root; no container sits above it.
        /// </summary>
        public override NorleNo.JalneMex.ICyAutoPmItemContainer Parent
        {
            get { return null; }
        }
        #endregion

        #region ICyAutoPmWks Members

        public int AllProjectsCount
        {
            get 
            {
                return SafeCallCustom(() =>
                {
                    CyPrjMgmtWrkspc ws = GetWorkspace();
                    // Counts ws.AllProjects directly, without building the proxies that
                    // AllProjects creates.
                    return ws.AllProjects.Count;
                });
            }
        }

        public IEnumerable<ICyAutoPmPrj> AllProjects
        {
            get 
            {
                return SafeCallCustom<IEnumerable<ICyAutoPmPrj>>(() =>
                {
                    // Builds a new list on every get, so each caller gets a snapshot; projects
                    // added later do not appear in an earlier result.
                    List<ICyAutoPmPrj> ret = new List<ICyAutoPmPrj>();
                    CyPrjMgmtWrkspc ws = GetWorkspace();
                    // The loop variable's type casts each element to CyPrjMgmtProject, and the
                    // proxy is cast explicitly. A type mismatch therefore throws inside
                    // SafeCallCustom rather than yielding null.
                    foreach (CyPrjMgmtProject prj in ws.AllProjects)
                    {
                        ret.Add((ICyAutoPmPrj)prj.CreateAutomationPrjMgmtItemProxy());
                    }
                    return ret;
                });
            }
        }

        public CyAutoErr AddNewFolder(string folderName, out ICyAutoPmWksFolder folder)
        {
            ICyAutoPmWksFolder _folder = null;
            CyAutoErr ret = SafeCall(() =>
            {
                CyPrjMgmtWrkspc wks = GetWorkspace();
                ICyFolder newFolder;
                CyErr err = PrjMgr.CreateNewFolder(wks, folderName, out newFolder);
                if (err.IsNotOk)
                {
                    return NorleNo.Framework.CyAutoHost.CreateAutoErr(err);
                }
                // Unlike the folder classes, this builds the CyAutoPmWksFolder wrapper directly
                // from the framework and the new folder, instead of asking the folder for its
                // proxy.
                _folder = new CyAutoPmWksFolder(GetFramework(), newFolder as CyPrjMgmtWrkspcFolder);
                return CyAutoErr.OK;
            });
            folder = _folder;
            return ret;            
        }

        public CyAutoErr GetBuildOrder(out List<string> buildOrder)
        {
            List<string> _buildOrder = null;
            CyAutoErr ret = SafeCall(() =>
            {
                CyPrjMgmtWrkspc wks = GetWorkspace();
                // The out list is whatever wks.GetBuildOrder returns; it stays null if the lambda
                // does not reach this assignment.
                _buildOrder = wks.GetBuildOrder();
                return CyAutoErr.OK;
            });
            buildOrder = _buildOrder;
            return ret;
        }

        public CyAutoErr Archive(CyAutoPmArchiveInfo archiveInfo)
        {
            return SafeCall(() =>
            {
                CyPrjMgmtWrkspc wks = GetWorkspace();
                CyArchivingData archivingData = new CyArchivingData(archiveInfo, wks);
                // Passes null as the second argument. The CyErr is converted whatever its status,
                // so both success and failure come from CreateAutoErr.
                CyErr err = CyPrjMgmtArchivingCommon.CreateArchive(archivingData, null);
                return NorleNo.Framework.CyAutoHost.CreateAutoErr(err);
            });
        }
        #endregion
        #endregion
    }
}
