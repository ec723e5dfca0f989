/*
 * Represents the datasheet of a PrivoNo executable project's boot component, titled "System
 * Reference Guide" with a version taken from the component name. Path and AllPaths each resolve
 * the component's block master on every call, using the project's library and its currently
 * selected device. A changed device or boot component therefore shows up on the next read. The
 * title, by contrast, is fixed when the object is constructed.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Library;

namespace NorleNo.Common.ProjMgmt.Model
{
    public class CySystemRefGuideDoc : CyDatasheetDoc
    {
        private CyPrjMgmtProjectPrivoNoExe m_project;

        public override string Path {
            get {
                CyLibrary library = m_project.Library;
                ICyDcDevice device = m_project.SelectedDevice;
                CyBlockSelector selector = new CyBlockSelector(device);
                // When no block master matches the boot component for this device, the property
                // returns an empty string.
                CyBlockMaster bm = library.GetBlockMaster(m_project.BootComponent, selector);
                if (bm != null) {
                    return CyDatasheetProvider.GetDatasheet(bm, selector, library, false);
                }
                return "";
            }
        }

        public CySystemRefGuideDoc(CyPrjMgmtProjectPrivoNoExe project)
        {
            string bootName = project.BootComponent;
            // Splitting on "_v" makes the text after the last occurrence the version. For example,
            // "Boot_v4_20" splits into "Boot" and "4_20", giving "System Reference Guide v4_20". A
            // name without "_v" yields one element and the plain title.
            string[] blocklist = bootName.Split(new string[] { "_v" }, System.StringSplitOptions.None);
            if (blocklist.Length > 1)
            {
                string version = blocklist[blocklist.Length - 1];
                Name = "System Reference Guide v" + version;
            }
            else
            {
                Name = "System Reference Guide";
            }
            m_project = project;
        }

        public override List<string> AllPaths() {
            CyLibrary library = m_project.Library;
            ICyDcDevice device = m_project.SelectedDevice;
            CyBlockSelector selector = new CyBlockSelector(device);
            CyBlockMaster bm = library.GetBlockMaster(m_project.BootComponent, selector);
            if (bm != null) {
                return CyDatasheetProvider.GetDatasheetPaths(bm, selector, library, false);
            }
            // An empty list, not null, is returned when no block master is found.
            return new List<string>(0);
        }
    }
}
