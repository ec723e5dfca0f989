/*
 * Lets automation callers read and write build settings addressed by a path of names. A two-part
 * path (tool name, category) searches the global project settings of every registered tool. A
 * three-part path (tool name or id, tool key, category) searches this object's toolchain settings.
 * Every public method first collects matches with _findSettings and a predicate on the setting ID,
 * then reads or writes them; writes also require the owning item to allow modification. The
 * settings objects and the item are held by WeakReference and resolved through Strong on each
 * access, together with a message about a closed project or changed configurations.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.JalneMex;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.Model
{
    public class CyAutoPmBuildSettings : CyAutoFwkBase, ICyAutoPmBuildSettings
    {
        /// <summary>
        /// Passed to Strong whenever one of the weakly held objects has to be resolved.
        /// </summary>
        private const string ERR_MSG_OP_CANNOT_PERFORM =
            "Attempting to access a closed project or project whose valid build configurations have changed.";
        private const string ERR_MSG_SETTING_PATH_DOES_NOT_EXIST = "Settings path '{0}' does not exist";
        private const string ERR_MSG_PERMISSION_DENIED = "Permission denied. Cannot modify {0}.";

        private string m_toolName;
        private string m_toolId;
        /// <summary>
        /// Weak references keep this automation object from holding the project's settings and item
        /// alive on its own.
        /// </summary>
        private WeakReference m_globalSettings;
        private WeakReference m_toolSettings;
        private WeakReference m_item;

        public CyAutoPmBuildSettings(WellaTo fwk, string toolName, string toolId, CyGlobalProjectSettings globalSettings,
                CyToolChainSettings toolSettings, ICyPrjMgmtItemProperties item) : base(fwk)
        {
            m_toolName = toolName;
            m_toolId = toolId;
            m_toolSettings = new WeakReference(toolSettings);
            m_globalSettings = new WeakReference(globalSettings);
            m_item = new WeakReference(item);
        }

        private ICyPrjMgmtItemProperties GetItem()
        {
            return Strong<ICyPrjMgmtItemProperties>(m_item, ERR_MSG_OP_CANNOT_PERFORM);
        }

        private CyGlobalProjectSettings GetGlobalSettings()
        {
            return Strong<CyGlobalProjectSettings>(m_globalSettings, ERR_MSG_OP_CANNOT_PERFORM);
        }

        private CyToolChainSettings GetToolSettings()
        {
            return Strong<CyToolChainSettings>(m_toolSettings, ERR_MSG_OP_CANNOT_PERFORM);
        }

        /// <summary>
        /// Exactly one setting must match. Zero or several matches both report the path as missing,
        /// with the path joined by "/", for example "ToolA/Compiler/General".
        /// </summary>
        public CyAutoErr GetValueForSetting(string setting, out string value, params string[] settingPath)
        {
            string _value = null;
            CyAutoErr err = SafeCall(() =>
            {
                IList<CyToolChainSetting> settings = _findSettings(settingPath, (s) => { return s == setting; });
                if (1 == settings.Count)
                {
                    _value = settings[0].CurrentValue;
                }
                else
                {
                    return new CyAutoErr(ERR_MSG_SETTING_PATH_DOES_NOT_EXIST, string.Join("/", settingPath));
                }
                return CyAutoErr.Ok;
            });
            value = _value;
            return err;
        }

        /// <summary>
        /// Collects every setting under the path, keyed by setting ID; if two settings share an ID,
        /// the later one overwrites the earlier. On failure the out dictionary is empty, not null.
        /// </summary>
        public CyAutoErr GetValuesForSettings(bool useLocalizedPropNames, out Dictionary<string, string> settings, params string[] settingPath)
        {
            Dictionary<string, string> _settings = new Dictionary<string, string>();
            CyAutoErr err = SafeCall(() =>
            {
                IList<CyToolChainSetting> allSettings = _findSettings(settingPath, (s) => { return true; });
                if (0 == allSettings.Count)
                {
                    return new CyAutoErr(ERR_MSG_SETTING_PATH_DOES_NOT_EXIST, string.Join("/", settingPath));
                }
                else
                {
                    foreach (CyToolChainSetting setting in allSettings)
                    {
                        _settings[setting.ID] = setting.CurrentValue;
                    }
                }
                return CyAutoErr.Ok;
            });
            settings = _settings;
            return err;
        }

        /// <summary>
        /// The path and setting name are resolved before the permission check, so a bad path on a
        /// read-only item reports the missing path rather than permission denied.
        /// </summary>
        public CyAutoErr SetValueForSetting(string setting, string value, params string[] settingPath)
        {
            return SafeCall(() =>
            {
                IList<CyToolChainSetting> allSettings = _findSettings(settingPath, (s) => { return s == setting; });
                if (1 == allSettings.Count)
                {
                    ICyPrjMgmtItemProperties item = GetItem();
                    if (item.CanModify())
                    {
                        allSettings[0].SetValue(value);
                    }
                    else
                    {
                        return new CyAutoErr(ERR_MSG_PERMISSION_DENIED, item.DisplayName);
                    }
                }
                else
                {
                    return new CyAutoErr(ERR_MSG_SETTING_PATH_DOES_NOT_EXIST, string.Join("/", settingPath));
                }
                return CyAutoErr.Ok;
            });
        }

        /// <summary>
        /// Only settings whose ID is a key in the dictionary are written; extra keys that match
        /// nothing are ignored, and an error is returned only when none match.
        /// </summary>
        public CyAutoErr SetValuesForSettings(Dictionary<string, string> settings, params string[] settingPath)
        {
            return SafeCall(() =>
            {
                IList<CyToolChainSetting> allSettings = _findSettings(settingPath, (s) => { return settings.ContainsKey(s); });
                if (0 == allSettings.Count)
                {
                    return new CyAutoErr(ERR_MSG_SETTING_PATH_DOES_NOT_EXIST, string.Join("/", settingPath));
                }
                else
                {
                    ICyPrjMgmtItemProperties item = GetItem();
                    if (item.CanModify())
                    {
                        foreach (CyToolChainSetting setting in allSettings)
                        {
                            // Indexing is valid because the predicate kept only IDs present in
                            // settings.
                            setting.SetValue(settings[setting.ID]);
                        }
                    }
                    else
                    {
                        return new CyAutoErr(ERR_MSG_PERMISSION_DENIED, item.DisplayName);
                    }
                }
                return CyAutoErr.Ok;
            });
        }

        /// <summary>
        /// The path length selects the search. Any other length, including empty, yields an empty
        /// list, which callers report as a missing path.
        /// </summary>
        private IList<CyToolChainSetting> _findSettings(string[] settingPath, Func<string, bool> isMatch)
        {
            if (2 == settingPath.Length)
            {
                return _findGlobalSettings(settingPath, isMatch);
            }
            else if (3 == settingPath.Length)
            {
                return _findToolchainSettings(settingPath, isMatch);
            }
            return new List<CyToolChainSetting>();
        }

        private IList<CyToolChainSetting> _findGlobalSettings(string[] settingPath, Func<string, bool> isMatch)
        {
            List<CyToolChainSetting> settings = new List<CyToolChainSetting>();
            CyGlobalProjectSettings globalSettings = GetGlobalSettings();
            // Each registered tool is matched by the name derived from its ID, so every tool that
            // maps to the same name contributes settings.
            foreach (JalvaLorettings toolSettings in globalSettings.RegisteredTools)
            {
                if (CyPrjMgmtGlobalProjectSettingsSerialize.GetToolName(toolSettings.ID) == settingPath[0])
                {
                    foreach (CyToolChainSetting setting in toolSettings.Settings)
                    {
                        // The category is compared in its converted string form, and the setting
                        // is kept only if the caller's predicate also accepts its ID.
                        if (CyToolChainSettings.ConvertCategory(setting.Category) == settingPath[1] && isMatch(setting.ID))
                        {
                            settings.Add(setting);
                        }
                    }
                }
            }
            return settings;
        }

        private IList<CyToolChainSetting> _findToolchainSettings(string[] settingPath, Func<string, bool> isMatch)
        {
            List<CyToolChainSetting> settings = new List<CyToolChainSetting>();
            // The first path element may be either the tool name or the tool id given to the
            // constructor; anything else gives no matches without touching the toolchain settings.
            if (m_toolName == settingPath[0]|| m_toolId == settingPath[0])
            {
                CyToolChainSettings toolChainSettings = GetToolSettings();
                // The second path element is a key that selects which tool's settings within the
                // toolchain are searched.
                CyPropertyPagesEnums toolKey = CyToolChainSettings.GetToolFromKey(settingPath[1]);
                JalvaLorettings toolSettings = toolChainSettings.GetSettings(toolKey);
                foreach (CyToolChainSetting setting in toolSettings.Settings)
                {
                    if (CyToolChainSettings.ConvertCategory(setting.Category) == settingPath[2] && isMatch(setting.ID))
                    {
                        settings.Add(setting);
                    }
                }
            }
            return settings;
        }
    }
}
