namespace NorleNo.Common.Editors.Properties {
    
    /// <summary>
    /// What the autocomplete list offers of the preprocessor macros.
    /// </summary>
    public enum CyFileEditorCompletionMacroOption {
        INCLUDE_ALL,
        INCLUDE_ALL_BUT_SYSTEM,
        INCLUDE_FUNCTION_LIKE,
        EXCLUDE_ALL
    }
    
    /// <summary>
    /// What the Tab key does while the autocomplete list is open.
    /// </summary>
    public enum CyFileEditorCompletionTabOption {
        NO_ACTION,
        ACCEPT_COMPLETION,
        CLOSE_COMPLETION_WINDOW,
        TAB_COMPLETION
    }
    
    [global::System.Configuration.SettingsProviderAttribute(typeof(NorleNo.Common.Base.CyLocalFileSettingsProvider))]
    public sealed class CyFileEditorSettings : NorleNo.Common.Base.CyApplicationSettingsBase {
        
        private const string SoftTabsName = "SoftTabs";

        public CyFileEditorSettings()
        {
            if (this.UpgradeRequired)
            {
                this.Upgrade();
                this.UpgradeRequired = false;
                if (GetPreviousVersion(CyFileEditorSettings.SoftTabsName) != null) SoftTabs_v1 = SoftTabs;
            }
        }
        
        /// <summary>
        /// The value saved by the previous version, asked of the settings provider (Mono's
        /// ApplicationSettingsBase leaves GetPreviousVersion unimplemented).
        /// </summary>
        private new object GetPreviousVersion(string propertyName)
        {
            global::System.Configuration.SettingsProperty property = this.Properties[propertyName];
            global::System.Configuration.SettingsPropertyValue value =
                ((global::System.Configuration.IApplicationSettingsProvider)property.Provider).GetPreviousVersion(this.Context, property);
            return value == null ? null : value.PropertyValue;
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("true")]
        public bool UpgradeRequired {
            get {
                return ((bool)(this["UpgradeRequired"]));
            }
            set {
                this["UpgradeRequired"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("true")]
        public bool ShowLineNumbers {
            get {
                return ((bool)(this["ShowLineNumbers"]));
            }
            set {
                this["ShowLineNumbers"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("false")]
        public bool ViewWhiteSpace {
            get {
                return ((bool)(this["ViewWhiteSpace"]));
            }
            set {
                this["ViewWhiteSpace"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("4")]
        public int TabSize {
            get {
                return ((int)(this["TabSize"]));
            }
            set {
                this["TabSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ColumnGuideEnabled {
            get {
                return ((bool)(this["ColumnGuideEnabled"]));
            }
            set {
                this["ColumnGuideEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool HighlightLineEnabled_v1 {
            get {
                return ((bool)(this["HighlightLineEnabled_v1"]));
            }
            set {
                this["HighlightLineEnabled_v1"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("80")]
        public int ColumnGuideLoocation {
            get {
                return ((int)(this["ColumnGuideLoocation"]));
            }
            set {
                this["ColumnGuideLoocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public float FontSize {
            get {
                return ((float)(this["FontSize"]));
            }
            set {
                this["FontSize"] = value;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.ComponentModel.BrowsableAttribute(false)]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SoftTabs {
            get {
                return ((bool)(this["SoftTabs"]));
            }
            set {
                this["SoftTabs"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SoftTabs_v1 {
            get {
                return ((bool)(this["SoftTabs_v1"]));
            }
            set {
                this["SoftTabs_v1"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("255, 108, 226, 108")]
        public global::System.Drawing.Color SavedLineModificationColor {
            get {
                return ((global::System.Drawing.Color)(this["SavedLineModificationColor"]));
            }
            set {
                this["SavedLineModificationColor"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("255, 255, 238, 98")]
        public global::System.Drawing.Color UnsavedLineModificationColor {
            get {
                return ((global::System.Drawing.Color)(this["UnsavedLineModificationColor"]));
            }
            set {
                this["UnsavedLineModificationColor"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool EnableSemanticParsing {
            get {
                return ((bool)(this["EnableSemanticParsing"]));
            }
            set {
                this["EnableSemanticParsing"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool EnableInlineDiagnostics {
            get {
                return ((bool)(this["EnableInlineDiagnostics"]));
            }
            set {
                this["EnableInlineDiagnostics"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool EnableAutoComplete {
            get {
                return ((bool)(this["EnableAutoComplete"]));
            }
            set {
                this["EnableAutoComplete"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CompletionsShowAutomatically {
            get {
                return ((bool)(this["CompletionsShowAutomatically"]));
            }
            set {
                this["CompletionsShowAutomatically"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CompletionsSortAlphabetically {
            get {
                return ((bool)(this["CompletionsSortAlphabetically"]));
            }
            set {
                this["CompletionsSortAlphabetically"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CompletionsFilter {
            get {
                return ((bool)(this["CompletionsFilter"]));
            }
            set {
                this["CompletionsFilter"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CompletionsAnywhere {
            get {
                return ((bool)(this["CompletionsAnywhere"]));
            }
            set {
                this["CompletionsAnywhere"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("INCLUDE_ALL_BUT_SYSTEM")]
        public CyFileEditorCompletionMacroOption CompletionsMacros {
            get {
                return ((CyFileEditorCompletionMacroOption)(this["CompletionsMacros"]));
            }
            set {
                this["CompletionsMacros"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ACCEPT_COMPLETION")]
        public CyFileEditorCompletionTabOption CompletionsTabs {
            get {
                return ((CyFileEditorCompletionTabOption)(this["CompletionsTabs"]));
            }
            set {
                this["CompletionsTabs"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public uint CompletionMinCharsTyped {
            get {
                return ((uint)(this["CompletionMinCharsTyped"]));
            }
            set {
                this["CompletionMinCharsTyped"] = value;
            }
        }
    }
}
