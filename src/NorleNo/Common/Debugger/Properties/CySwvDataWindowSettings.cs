/*
 * Holds persisted user options for the SWV data window, saved through the local-file settings
 * provider under the SWV preference group. The options are the encoding, a clock value, and five
 * flags that choose which packet kinds are shown. Each property reads and writes the settings
 * indexer with a key constant and casts the stored object back to the declared type. Each key
 * string is spelled like its property, and the indexer finds the value and the attribute default
 * by that property name.
 */
using System.Configuration;
using System.Text;
using NorleNo.Common.Base;
using NorleNo.Common.Transport;
using NorleNo.Common.Debugger.Preferences;

namespace NorleNo.Common.Debugger.Properties
{
    [SettingsProvider(typeof(CyLocalFileSettingsProvider))]
    public sealed class CySwvDataWindowSettings : CyWindowDisplaySettings
    {
        private const string ENCODING_NAME = "Encoding";
        private const string CLOCK_NAME = "Clock";
        private const string DISPLAY_SYNC_PACKETS_NAME = "DisplaySyncPackets";
        /// <summary>
        /// The constant's name is shorter, but its string matches the property
        /// DisplayTimeStampPackets, and that string is the lookup key.
        /// </summary>
        private const string DISPLAY_TIME_PACKETS_NAME = "DisplayTimeStampPackets";
        private const string DISPLAY_OVERFLOW_PACKETS_NAME = "DisplayOverflowPackets";
        private const string DISPLAY_RESERVED_PACKETS_NAME = "DisplayReservedPackets";
        private const string DISPLAY_DATA_PACKETS_NAME = "DisplayDataPackets";

        /// <summary>
        /// Only passes the preference group. No extra font or colour entries are registered here.
        /// </summary>
        public CySwvDataWindowSettings()
            : base(cypreferencemsg.preference_group_swv)
        {

        }

        /// <summary>
        /// The default "0" is converted to CySwvEncoding by the settings system, so the encoding
        /// member whose value is zero is the initial choice.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public CySwvEncoding Encoding
        {
            get
            {
                return ((CySwvEncoding)(this[ENCODING_NAME]));
            }
            set
            {
                this[ENCODING_NAME] = value;
            }
        }

        /// <summary>
        /// Defaults to 6000000. The getter unboxes to int, so any value stored under this key must
        /// be an int.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("6000000")]
        public int Clock
        {
            get
            {
                return ((int)(this[CLOCK_NAME]));
            }
            set
            {
                this[CLOCK_NAME] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("true")]
        public bool DisplaySyncPackets
        {
            get
            {
                return ((bool)(this[DISPLAY_SYNC_PACKETS_NAME]));
            }
            set
            {
                this[DISPLAY_SYNC_PACKETS_NAME] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("true")]
        public bool DisplayTimeStampPackets
        {
            get
            {
                return ((bool)(this[DISPLAY_TIME_PACKETS_NAME]));
            }
            set
            {
                this[DISPLAY_TIME_PACKETS_NAME] = value;
            }
        }

        /// <summary>
        /// Overflow and reserved packets default to hidden, while sync, time stamp and data packets
        /// default to shown.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("false")]
        public bool DisplayOverflowPackets
        {
            get
            {
                return ((bool)(this[DISPLAY_OVERFLOW_PACKETS_NAME]));
            }
            set
            {
                this[DISPLAY_OVERFLOW_PACKETS_NAME] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("false")]
        public bool DisplayReservedPackets
        {
            get
            {
                return ((bool)(this[DISPLAY_RESERVED_PACKETS_NAME]));
            }
            set
            {
                this[DISPLAY_RESERVED_PACKETS_NAME] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("true")]
        public bool DisplayDataPackets
        {
            get
            {
                return ((bool)(this[DISPLAY_DATA_PACKETS_NAME]));
            }
            set
            {
                this[DISPLAY_DATA_PACKETS_NAME] = value;
            }
        }
    }
}
