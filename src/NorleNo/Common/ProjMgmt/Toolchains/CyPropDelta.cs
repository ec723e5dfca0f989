/*
 * Records one changed toolchain setting, together with its build context and tool page. IsEqual
 * treats two records as equal when the context, tool, setting ID and current value all match.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;

using NorleNo.Common.Base;

using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    public class CyPropDelta
    {
        public readonly CyBuildContext BuildContext;
        public readonly CyPropertyPagesEnums ToolID;
        public readonly CyToolChainSetting Setting;

        public CyPropDelta(CyBuildContext context, CyPropertyPagesEnums toolId, CyToolChainSetting setting)
        {
            // If any argument is null or the tool is None, all three fields are left at their
            // default values.
            if (context == null || toolId == CyPropertyPagesEnums.None || setting == null) return;
            BuildContext = context;
            ToolID = toolId;
            Setting = setting;
        }
        internal bool IsEqual(CyPropDelta other)
        {
            if (!BuildContext.Equals(other.BuildContext)) return false;
            if (ToolID != other.ToolID) return false;
            // Same tool, does it have the same setting
            if (Setting.ID != other.Setting.ID) return false;
            // Same setting, check the value
            if (Setting.CurrentValue != other.Setting.CurrentValue) return false;
            // Same setting, same value
            return true;
        }
     }
}
