/*
 * Builds toolchain linker-script and scatter-file names by processor type, and fills a Windows
 * Forms tree with a toolchain's property pages and tools. ToolChainToTreeView first adds one node
 * per top-level page of the chain. It then adds one node per enabled tool, with a child node for
 * each of that tool's pages. Each node's Tag holds the page or tool object it shows, so selection
 * handlers can reach the settings directly.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Common;

namespace NorleNo.Common.ProjMgmt.Platforms {
    public class BrisaTiaToolsUtils {
        #region Linker Script Constants

        private const string Cm3GCCLinkScriptName = "cm3gcc";
        private const string Cm3RealViewScatterName = "Cm3RealView";

        private const string Cm0GCCLinkScriptName = "cm0gcc";
        private const string Cm0RealViewScatterName = "Cm0RealView";

        #endregion

        #region Tags
        internal const string ToolChainSettingsNodeTag = "TOOLCHAIN_TAG";

        #endregion

        #region Util functions
        /// <summary>
        /// Any processor other than CM0 falls back to the CM3 name. For CM0 with suffix "_Boot",
        /// the result is "cm0gcc_Boot.ld".
        /// </summary>
        public static string CyArmGCCLinkScriptName(CyDcProcessorType mcu, string suffix) {
            string ret = (mcu == CyDcProcessorType.CYPROCTYPE_ARM_CM0) ? Cm0GCCLinkScriptName : Cm3GCCLinkScriptName;
            return ret + suffix + ".ld";
        }

        public static string CyArmRealViewScatterName(CyDcProcessorType mcu, string suffix) {
            string ret = (mcu == CyDcProcessorType.CYPROCTYPE_ARM_CM0) ? Cm0RealViewScatterName : Cm3RealViewScatterName;
            return ret + suffix + ".scat";
        }
        #endregion

        #region Common To Tree View Conversion
        /// <summary>
        /// A null chain adds nothing and still returns true, and every path returns true. Nodes are
        /// appended to configNode without clearing its existing children, so calling this twice
        /// duplicates them.
        /// </summary>
        public static bool ToolChainToTreeView(CyToolChainSettings chain, TreeNode configNode) {
            if (chain == null) {
                return true;
            }

            TreeNode node;
            foreach (CyPropBag page in chain.Pages) {
                node = new TreeNode(page.LocalizedName);
                node.Tag = page;

                configNode.Nodes.Add(node);
            }

            foreach (KeyValuePair<string, JalvaLorettings> toolPair in chain) {
                // A tool is skipped when its page enum value shares no bit with the chain's
                // EnabledPropertyPages mask.
                if ((toolPair.Value.PropertyPageEnumVal & chain.EnabledPropertyPages) == 0) {
                    continue;
                }

                string toolName = toolPair.Value.LocalizedName;

                TreeNode toolNode = new TreeNode(toolName);
                toolNode.Tag = toolPair.Value;

                foreach (KeyValuePair<string, CyPropBag> pagePair in toolPair.Value) {
                    string pageName = pagePair.Value.LocalizedName;

                    node = new TreeNode(pageName);
                    node.Tag = pagePair.Value;

                    toolNode.Nodes.Add(node);
                }

                configNode.Nodes.Add(toolNode);
            }

            return true;
        }
        #endregion
    }
}
