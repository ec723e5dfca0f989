/*
 * Models one property page of toolchain settings: an ID, a display name, a help topic and a fixed
 * list of settings looked up by ID. Values are read with GetValue and written with SetValue or
 * SetFromPersistedValue. GetCommandLine turns the page into argument tokens. Clone copies each
 * setting, so the copy's values can change without affecting the original. The category argument
 * is not used by these base lookups.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    [DebuggerDisplay("{ID} Name={Name} Settings={Settings.Count}")]
    public class JalvaLorettings
    {
        public readonly CyPropertyPagesEnums ID;
        public readonly string Name;
        public readonly string HelpTopic;
        public readonly IList<CyToolChainSetting> Settings;

        /// <summary>
        /// These arguments are emitted before any setting token. The four-argument constructor
        /// supplies an empty array.
        /// </summary>
        readonly internal IList<String> DefaultArgs;

        public virtual CyBuildSettingCustomControl CustomControl { get { return null; } }

        public JalvaLorettings(CyPropertyPagesEnums id, string name, IList<CyToolChainSetting> settings, string helpTopic)
            : this(id, name, settings, helpTopic, new string[0])
        {
        }

        public JalvaLorettings(CyPropertyPagesEnums id, string name, IList<CyToolChainSetting> settings, string helpTopic, IList<string> defaultArgs)
        {
            ID = id;
            Name = name;
            HelpTopic = helpTopic;
            // The wrapper stops the list of settings from changing after construction, though each
            // setting's value can still change. It is a view over the caller's list, not a copy of
            // it.
            Settings = new ReadOnlyCollection<CyToolChainSetting>(settings);
            DefaultArgs = defaultArgs;
        }

        public string GetValue(string settingId)
        {
            foreach (CyToolChainSetting setting in Settings)
            {
                if (setting.ID == settingId)
                {
                    return setting.CurrentValue;
                }
            }

            // An unknown ID gives an empty string rather than null, so a caller cannot tell a
            // missing setting from an empty value.
            return string.Empty; 
        }

        /// <summary>
        /// Only the first setting with a matching ID is updated. Returns false when no setting
        /// matches.
        /// </summary>
        public virtual bool SetFromPersistedValue(string category, string settingId, string value)
        {
            bool settingFound = false;
            foreach (CyToolChainSetting setting in Settings)
            {
                if (setting.ID == settingId)
                {
                    settingFound = true;
                    setting.SetFromPersistedValue(value);
                    break;
                }
            }
            return settingFound;
        }

        /// <summary>
        /// Uses the same first-match lookup as SetFromPersistedValue, but calls the setting's
        /// SetValue instead.
        /// </summary>
        public virtual bool SetValue(string category, string settingId, string value)
        {
            bool settingFound = false;
            foreach (CyToolChainSetting setting in Settings)
            {
                if (setting.ID == settingId)
                {
                    settingFound = true;
                    setting.SetValue(value);
                    break;
                }
            }
            return settingFound;
        }

        /// <summary>
        /// Tokens come out in a fixed order: default arguments, then each setting's tokens in list
        /// order, then any additional flags. For example, defaults ["-a"], settings giving ["-b"]
        /// and [], and flags ["-c"] yield "-a", "-b", "-c".
        /// </summary>
        public IEnumerable<string> GetCommandLine(CyPrjMgmtProject proj)
        {
            List<string> tokens = new List<string>();
            foreach (string arg in DefaultArgs)
            {
                tokens.Add(arg);
            }
            foreach (CyToolChainSetting setting in Settings)
            {
                tokens.AddRange(setting.GetCommandLine(proj));
            }

            // Check to see if AdditionalToochainFlags are available.
            CyPrjMgmtProjectPrivoNoExe projectPrivono = proj as CyPrjMgmtProjectPrivoNoExe;
            // Extra flags apply only to PrivoNo executable projects, keyed by the current toolchain's
            // generic name and this page's Name.
            if (projectPrivono != null)
            {
                CyAdditionalToolChainFlags additionalToochainFlags = projectPrivono.AdditionalToochainFlags;
                if (additionalToochainFlags != null)
                {
                    var flags = additionalToochainFlags.GetFlags(proj.GetCurrentToolchain().GenericName, Name);
                    tokens.AddRange(flags);
                }
            }


            return tokens;
        }

        /// <summary>
        /// Unlike GetValue, this returns null for an unknown ID, so callers must check the result.
        /// </summary>
        internal CyToolChainSetting GetSetting(string settingId)
        {
            foreach (CyToolChainSetting setting in Settings)
            {
                if (setting.ID == settingId)
                {
                    return setting;
                }
            }

            return null;
        }

        /// <summary>
        /// Subclasses must override this to keep their own type. The DefaultArgs list is passed by
        /// reference, so the clone and the original share it.
        /// </summary>
        internal virtual JalvaLorettings Clone()
        {
            List<CyToolChainSetting> settings = new List<CyToolChainSetting>();
            foreach (var setting in Settings)
            {
                settings.Add(setting.Clone());
            }
            return new JalvaLorettings(ID, Name, settings, HelpTopic, DefaultArgs);
        }

    }
}
