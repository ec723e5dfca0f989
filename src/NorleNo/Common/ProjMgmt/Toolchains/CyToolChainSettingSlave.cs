/*
 * A setting that mirrors a setting on another property page. Its ID is the source ID prefixed with
 * "SHARED ", it has no name, description or default, and it cannot be edited. Its command line
 * comes from the master setting, which is found through ParentSettings. PopulateParentData must
 * run before GetCommandLine, because ParentSettings is otherwise unset.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    public class CyToolChainSettingSlave:
        CyToolChainSetting
    {
        public readonly CyPropertyPagesEnums MasterPage;
        public readonly string MasterID;
        public CyToolChainSettings ParentSettings { get; private set; }

        const string ID_PREFIX = "SHARED ";

        public CyToolChainSettingSlave(CyPropertyPagesEnums sourcePage, string sourceId,
            CyToolChainSetting.Group group, Func<CyPrjMgmtProject, string, IEnumerable<string>> format = null)
            : base(ID_PREFIX + sourceId, group, string.Empty, string.Empty, string.Empty, CyToolChainEditStyle.NO_EDIT, format)
        {
            MasterID = sourceId;
            MasterPage = sourcePage;
        }

        public override IEnumerable<string> GetCommandLine(CyPrjMgmtProject proj)
        {
            var  masterSettings = ParentSettings.GetSettings(MasterPage);
            var masterSetting = masterSettings.GetSetting(MasterID);
            // When a format function was given, it receives the master's current value instead of
            // using the master's own command-line output.
            if (m_cmdLineFormat != null)
            {
                return m_cmdLineFormat(proj, masterSetting.CurrentValue);
            }

            return masterSetting.GetCommandLine(proj);
        }

        public override CyToolChainSetting Clone()
        {
            // The clone carries over the same parent reference, so it resolves the same master
            // without another PopulateParentData call.
            return new CyToolChainSettingSlave(MasterPage, MasterID, Category, m_cmdLineFormat) {ParentSettings = this.ParentSettings};
        }

        public override void PopulateParentData(CyToolChainSettings parent)
        {
            this.ParentSettings = parent;
        }
    }
}
