namespace NorleNo.Common.Properties {
    
    
    [global::System.Configuration.SettingsProviderAttribute(typeof(NorleNo.Common.Base.CyLocalFileSettingsProvider))]
    public sealed class CyFileEditorSettings : NorleNo.Common.Base.CyApplicationSettingsBase {
        
        public const string ShowLineNumbersName = "ShowLineNumbers";
        public const string TabSizeName = "TabSize";
        public const string ColumnGuideEnabledName = "ColumnGuideEnabled";
        public const string HighlightLineEnabledName = "HighlightLineEnabled_v1";
        public const string ColumnGuideLoocationName = "ColumnGuideLoocation";
        public const string FontSizeName = "FontSize";
        private const string SoftTabsName = "SoftTabs";
        public const string SoftTabsName_v1 = "SoftTabs_v1";
        public const string SavedLineModificationColorName = "SavedLineModificationColor";
        public const string UnsavedLineModificationColorName = "UnsavedLineModificationColor";

        public CyFileEditorSettings()
        {
            if (this.UpgradeRequired)
            {
                this.Upgrade();
                this.UpgradeRequired = false;
                if (GetPreviousVersion(CyFileEditorSettings.SoftTabsName) != null) SoftTabs_v1 = SoftTabs;
            }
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
                return ((bool)(this[CyFileEditorSettings.ShowLineNumbersName]));
            }
            set {
                this[CyFileEditorSettings.ShowLineNumbersName] = value;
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
                return ((int)(this[CyFileEditorSettings.TabSizeName]));
            }
            set {
                this[CyFileEditorSettings.TabSizeName] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ColumnGuideEnabled {
            get {
                return ((bool)(this[CyFileEditorSettings.ColumnGuideEnabledName]));
            }
            set {
                this[CyFileEditorSettings.ColumnGuideEnabledName] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool HighlightLineEnabled_v1 {
            get {
                return ((bool)(this[CyFileEditorSettings.HighlightLineEnabledName]));
            }
            set {
                this[CyFileEditorSettings.HighlightLineEnabledName] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("80")]
        public int ColumnGuideLoocation {
            get {
                return ((int)(this[CyFileEditorSettings.ColumnGuideLoocationName]));
            }
            set {
                this[CyFileEditorSettings.ColumnGuideLoocationName] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public float FontSize {
            get {
                return ((float)(this[CyFileEditorSettings.FontSizeName]));
            }
            set {
                this[CyFileEditorSettings.FontSizeName] = value;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public bool SoftTabs {
            get {
                return ((bool)(this[CyFileEditorSettings.SoftTabsName]));
            }
            set {
                this[CyFileEditorSettings.SoftTabsName] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SoftTabs_v1 {
            get {
                return ((bool)(this[CyFileEditorSettings.SoftTabsName_v1]));
            }
            set {
                this[CyFileEditorSettings.SoftTabsName_v1] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public ActiproSoftware.SyntaxEditor.FindReplaceOptions FROptions {
            get {
                return ((ActiproSoftware.SyntaxEditor.FindReplaceOptions)(this["FROptions"]));
            }
            set {
                this["FROptions"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("255, 108, 226, 108")]
        public global::System.Drawing.Color SavedLineModificationColor {
            get {
                return ((global::System.Drawing.Color)(this[CyFileEditorSettings.SavedLineModificationColorName]));
            }
            set {
                this[CyFileEditorSettings.SavedLineModificationColorName] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("255, 255, 238, 98")]
        public global::System.Drawing.Color UnsavedLineModificationColor {
            get {
                return ((global::System.Drawing.Color)(this[CyFileEditorSettings.UnsavedLineModificationColorName]));
            }
            set {
                this[CyFileEditorSettings.UnsavedLineModificationColorName] = value;
            }
        }
    }
}
