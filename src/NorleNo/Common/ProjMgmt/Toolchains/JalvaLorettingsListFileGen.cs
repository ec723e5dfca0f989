/*
 * A settings page that can also report whether listing-file generation is enabled. It reads the
 * setting whose ID was given as the listing key and parses that value as a boolean.
 */
using System.Collections.Generic;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    public class JalvaLorettingsListFileGen : JalvaLorettings, ICyListingFileGenerator
    {
        /// <summary>
        /// This is the setting ID checked by IsListFileGenerationEnabled, and Clone passes it on to
        /// the copy.
        /// </summary>
        readonly string ListFileGenerationKey;

        public JalvaLorettingsListFileGen(CyPropertyPagesEnums id, string name, IList<CyToolChainSetting> settings, string helpTopic, string listKey)
            : this(id, name, settings, helpTopic, listKey, new string[0])
        {
        }

        public JalvaLorettingsListFileGen(CyPropertyPagesEnums id, string name, IList<CyToolChainSetting> settings, string helpTopic, string listKey, IList<string> defaultArgs)
            : base(id, name, settings, helpTopic, defaultArgs)
        {
            ListFileGenerationKey = listKey;
        }

        bool ICyListingFileGenerator.IsListFileGenerationEnabled
        {
            get
            {
                bool enabled = false;
                string value = GetValue(ListFileGenerationKey);
                if (value != null)
                {
                    // TryParse leaves enabled false when parsing fails. A missing key gives an
                    // empty string, so the result is false. "True" or "false" parse without regard
                    // to case, while a value such as "1" counts as disabled.
                    bool.TryParse(value, out enabled);
                }
                return enabled;
            }
        }


        /// <summary>
        /// Overridden so a clone keeps its type and listing key instead of becoming a plain
        /// JalvaLorettings.
        /// </summary>
        internal override JalvaLorettings Clone()
        {
            List<CyToolChainSetting> settings = new List<CyToolChainSetting>();
            foreach (var setting in Settings)
            {
                settings.Add(setting.Clone());
            }
            // DefaultArgs is passed through so the copy emits the same leading tokens. The list
            // itself is shared with the original.
            return new JalvaLorettingsListFileGen(ID, Name, settings, HelpTopic, ListFileGenerationKey, DefaultArgs);
        }

    }
}
