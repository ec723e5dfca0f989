/*
 * Holds application-wide, user-scoped debugger options saved by the local-file settings provider.
 * They cover the default radix, deletion, source matching, how many children expand, where a debug
 * run stops, and on/off behaviour for reads, stepping, programming, disassembly, failed builds and
 * attach. The class implements ICyRadixPreference, so callers can read the radix as a value or by
 * its key. The constructor carries earlier saved settings forward the first time it sees a store
 * still marked as needing an upgrade. Each property casts the indexer's boxed value back to its
 * declared type.
 */
namespace NorleNo.Common.Debugger.Properties
{
    using NorleNo.Common.Base;
    using NorleNo.JalneMex;
    using NorleNo.Common.Debugger.Extensions.Debugger;
    using System.Configuration;
    

    
    [SettingsProvider(typeof(CyLocalFileSettingsProvider))]
    public sealed class GarneZaSettings : CyApplicationSettingsBase, ICyRadixPreference
    {        
        /// <summary>
        /// Public so other code can name these keys. UpgradeRequired has no constant and uses its
        /// literal name instead.
        /// </summary>
        public const string DEFAULT_RADIX_NAME = "DefaultRadix";
        public const string DELETE_ALL_NAME = "DeleteAll";
        public const string SOURCE_MATCH_NAME = "SourceMatch";
        public const string EXPAND_CHILDREN_NAME = "ExpandChildren";
        public const string RUN_TO_NAME = "RunTo";
        public const string DISABLE_CLEAR_ON_READ_NAME = "DisableClearOnRead";
        public const string DISABLE_ISR_ON_STEP_NAME = "DisableIsrOnStep";
        public const string AUTO_RESET_AFTER_PROGRAM_NAME = "AutoResetAfterProgram";
        public const string AUTO_OPEN_DISASSEMBLY_NAME = "AutoOpenDisassembly";
        public const string ALLOW_DEBUG_IF_BUILD_FAILED = "AllowDebugIfBuildFailed";
        public const string HALT_ON_ATTACH = "HaltOnAttach";

        public GarneZaSettings()
        {
            
            // UpgradeRequired defaults to true, so a store without a saved flag runs Upgrade,
            // which copies earlier saved values in. Setting the flag to false stops later
            // constructions from repeating this, but only once these settings have been saved.
            if (this.UpgradeRequired)
            {
                this.Upgrade();
                this.UpgradeRequired = false;
            }
        }

        /// <summary>
        /// Returns the key, not the radix value.
        /// </summary>
        public string DefaultRadixName { get { return DEFAULT_RADIX_NAME; } }

        /// <summary>
        /// When no stored value exists, the settings system converts the string default "16" into a
        /// CyAutoDbgRadix.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("16")]
        public CyAutoDbgRadix DefaultRadix
        {
            get
            {
                return ((CyAutoDbgRadix)(this[DEFAULT_RADIX_NAME]));
            }
            set
            {
                this[DEFAULT_RADIX_NAME] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("true")]        
        public bool UpgradeRequired
        {
            get
            {
                return ((bool)(this["UpgradeRequired"]));
            }
            set
            {
                this["UpgradeRequired"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("true")]
        public bool DeleteAll
        {
            get
            {
                return ((bool)(this[DELETE_ALL_NAME]));
            }
            set
            {
                this[DELETE_ALL_NAME] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("true")]
        public bool SourceMatch
        {
            get
            {
                return ((bool)(this[SOURCE_MATCH_NAME]));
            }
            set
            {
                this[SOURCE_MATCH_NAME] = value;
            }
        }

        /// <summary>
        /// Defaults to 32. The getter unboxes to int, so the stored value must be an int.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("32")]
        public int ExpandChildren
        {
            get
            {
                return ((int)(this[EXPAND_CHILDREN_NAME]));
            }
            set
            {
                this[EXPAND_CHILDREN_NAME] = value;
            }
        }

        /// <summary>
        /// The string default "1" is converted to a CyRunDebugTill on first load.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public CyRunDebugTill RunTo
        {
            get
            {
                return ((CyRunDebugTill)(this[RUN_TO_NAME]));
            }
            set
            {
                this[RUN_TO_NAME] = value;
            }
        }

        /// <summary>
        /// Off by default. The step-related flag below defaults to on.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("false")]
        public bool DisableClearOnRead
        {
            get
            {
                return ((bool)(this[DISABLE_CLEAR_ON_READ_NAME]));
            }
            set
            {
                this[DISABLE_CLEAR_ON_READ_NAME] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("true")]
        public bool DisableIsrOnStep
        {
            get
            {
                return ((bool)(this[DISABLE_ISR_ON_STEP_NAME]));
            }
            set
            {
                this[DISABLE_ISR_ON_STEP_NAME] = value;
            }
        }

        /// <summary>
        /// Both this flag and AutoOpenDisassembly default to true.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("true")]
        public bool AutoResetAfterProgram
        {
            get
            {
                return ((bool)(this[AUTO_RESET_AFTER_PROGRAM_NAME]));
            }
            set
            {
                this[AUTO_RESET_AFTER_PROGRAM_NAME] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("true")]
        public bool AutoOpenDisassembly
        {
            get
            {
                return ((bool)(this[AUTO_OPEN_DISASSEMBLY_NAME]));
            }
            set
            {
                this[AUTO_OPEN_DISASSEMBLY_NAME] = value;
            }
        }

        /// <summary>
        /// Defaults to false, unlike most flags here, which default to true.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("false")]
        public bool AllowDebugIfBuildFailed
        {
            get
            {
                return ((bool)(this[ALLOW_DEBUG_IF_BUILD_FAILED]));
            }
            set
            {
                this[ALLOW_DEBUG_IF_BUILD_FAILED] = value;
            }
        }

        /// <summary>
        /// Defaults to true.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("true")]
        public bool HaltOnAttach
        {
            get
            {
                return ((bool)(this[HALT_ON_ATTACH]));
            }
            set
            {
                this[HALT_ON_ATTACH] = value;
            }
        }
    }
}
