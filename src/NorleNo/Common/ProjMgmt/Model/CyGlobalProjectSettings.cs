using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Toolchains;

namespace NorleNo.Common.ProjMgmt.Model
{
    public class CyGlobalProjectSettings : ICyReadonlyGlobalProjectSettings
    {
        /// <summary>
        /// The name of the page in the "tool settings" that are being stored.
        /// </summary>
        internal const string PAGE_NAME = "General";

        /// <summary>
        /// Gets the collection of tools registered in this global project settings instance.
        /// </summary>
        public IEnumerable<JalvaLorettings> RegisteredTools
        {
            // The returned view is live, so adding or removing tools while a caller enumerates it
            // throws InvalidOperationException.
            get { return m_settings.Values; }
        }

        public JalvaLorettings GetTool(CyPropertyPagesEnums toolID)
        {
            JalvaLorettings toolChainSettings;
            // An unknown tool gives null rather than an error, so callers must check the result.
            m_settings.TryGetValue(toolID, out toolChainSettings);

            return toolChainSettings;
        }

        /// <summary>
        /// Copies tool settings from the specified collection into this global project settings instance.
        /// </summary>
        /// <param name="tools">The tools whose settings to copy.</param>
        internal void CopyFrom(IList<JalvaLorettings> tools)
        {
            foreach(JalvaLorettings tool in tools)
            {
                foreach(CyToolChainSetting s in tool.Settings)
                {
                    // Convert category from CyWorkspaceData.CyDefaultCategories.Common to "Res Compiler" (or w/e)
                    // Hack? Yes, but both are known to use "General" as first csgen page, which is the important bit
                    string category = CyToolChainSettings.ConvertCategory(s.Category);

                    // Any error from SetProperty is ignored, so settings for unregistered tools or
                    // unknown IDs are skipped without notice.
                    SetProperty(tool.ID, category, s.ID, s.CurrentValue);
                }
            }
        }

        public CyRsltOrErr<string> GetPropertyAsString(CyPropertyPagesEnums toolID, string settingID)
        {
            JalvaLorettings tool;
            if (m_settings.TryGetValue(toolID, out tool))
            {
                string val = tool.GetValue(settingID);
                // A null value means the tool has no such setting; an empty string still counts as
                // found.
                if(val != null)
                {
                    return new CyRsltOrErr<string>(val);
                }
                return new CyRsltOrErr<string>(new CyErr("Unable to find setting: " + settingID));
            }

            return new CyRsltOrErr<string>(new CyErr("Unable to find tool: " + toolID));
        }

        public CyErr SetProperty(CyPropertyPagesEnums toolID, string category, string settingID, string val)
        {
            JalvaLorettings toolChainSettings;
            if (m_settings.TryGetValue(toolID, out toolChainSettings))
            {
                if (!toolChainSettings.SetValue(category, settingID, val))
                {
                    return new CyErr("Unable to find setting: " + settingID);
                }
                else
                {
                    return CyErr.Ok;
                }
            }
            return new CyErr("Unable to find tool: " + toolID);
        }

        public IEnumerable<string> GetOptionString(CyPrjMgmtProject proj, CyPropertyPagesEnums type)
        {
            foreach (JalvaLorettings settings in RegisteredTools)
            {
                if (settings.ID == type)
                {
                    // Only the first tool whose ID matches is used; with no match the caller gets
                    // an empty list, never null.
                    return settings.GetCommandLine(proj);
                }
            }
            return new List<string>();
        }

        internal void AddGlobalTools(JalvaLorettings settings)
        {
            // Dictionary.Add throws ArgumentException if a tool with the same ID is already
            // registered.
            m_settings.Add(settings.ID, settings);
        }

        internal void AddGlobalTools(CyPropertyPagesEnums id)
        {
            // This overload removes the tool with that ID, and does nothing if none is registered.
            m_settings.Remove(id);
        }

        internal void Initialize(CyPrjMgmtGlobalProjectSettingsSerialize serializedData)
        {
            // At this point we grabbed a list. Let's loop through each item(which is an enum, deserialized from a string. Yay .net.
            // and then using that as a key find the actual tool. Then set the settings for the tool. Sounds easy, from a high level sense.
            foreach (var kvp in serializedData.Settings)
            {
                // Saved entries for tools that are not registered are skipped, so data can only
                // refresh existing tools, not add new ones.
                var tool = GetTool(kvp.Key);
                if (tool != null)
                {
                    var settings = kvp.Value;
                    foreach (var setting in settings)
                    {
                        // Every restored value goes into the PAGE_NAME page, and a failed SetValue
                        // is ignored.
                        tool.SetValue(PAGE_NAME, setting.Key, setting.Value);
                    }
                }
            }
        }

        private Dictionary<CyPropertyPagesEnums, JalvaLorettings> m_settings = new Dictionary<CyPropertyPagesEnums, JalvaLorettings>();
    }
}
