/*
 * Holds per-user preferences for schematic drawing: wire and terminal sizes and colors, grid and
 * canvas appearance, annotation fonts, rubber-banding options, state styling and customizer dialog
 * sizes. Each property reads and writes the base class's string-keyed indexer through a key
 * constant declared at the top. Its attributes mark it as user scoped and give the text used as
 * its default when nothing is stored. Storage goes through the provider named on the class, and
 * the shared instance comes from CyApp through Default. Constructing an instance first runs
 * Upgrade if the UpgradeRequired flag is still true.
 */
using System.Configuration;
using System.Drawing;

using NorleNo.Common.Base;
using NorleNo.Extensions.Gde;
using System.Drawing.Drawing2D;

namespace NorleNo.Common.Db.GarreTec.Properties {
    /// <summary>
    /// Every setting below is read and written through CyLocalFileSettingsProvider, which decides
    /// where and how values are kept; the class also serves as an IDralaLixEntryPrefs_v1.
    /// </summary>
    [SettingsProvider(typeof(CyLocalFileSettingsProvider))]
    public sealed class GarreTecSettings : CyApplicationSettingsBase, IDralaLixEntryPrefs_v1 {

        /// <summary>
        /// The application's instance of these settings.
        /// </summary>
        public static GarreTecSettings Default {
            // Asks CyApp.AquireSettings for the instance on each access; whether repeated calls
            // share one object is decided there, not here.
            get { return CyApp.AquireSettings<GarreTecSettings>(); }
        }

        #region Partial User Settings
        /// <summary>
        /// Each constant's text is the key under which one setting is stored, and it matches the
        /// name of the property that uses it; changing the text separates that property from values
        /// already stored under the old key.
        /// </summary>
        public const string WIRE_DOT_SIZE = "WireDotSize";
        public const string WIRE_BUS_SIZE = "WireBusSize";
        public const string WIRE_SIZE = "WireSize";
        public const string TERMINAL_CONTACT_SIZE = "TerminalContactSize";
        public const string TERMINAL_CONTACT_COLOR = "TerminalContactColor";
        public const string TERMINAL_CONNECT_COLOR = "TerminalConnectColor";
        public const string DIGITAL_WIRE_COLOR = "DigitalWireColor";
        public const string SYMBOL_DIGITAL_TERMINAL_COLOR = "SymbolDigitalTerminalColor";
        public const string SCHEMATIC_DIGITAL_TERMINAL_COLOR = "SchematicDigitalTerminalColor";
        public const string ANALOG_WIRE_COLOR = "AnalogWireColor";
        public const string SYMBOL_ANALOG_TERMINAL_COLOR = "SymbolAnalogTerminalColor";
        public const string SCHEMATIC_ANALOG_TERMINAL_COLOR = "SchematicAnalogTerminalColor";
        public const string ANNOTATION_WIRE_COLOR = "AnnotationWireColor";
        public const string SYMBOL_ANNOTATION_TERMINAL_COLOR = "SymbolAnnotationTerminalColor";
        public const string SCHEMATIC_ANNOTATION_TERMINAL_COLOR = "SchematicAnnotationTerminalColor";
        public const string ANNOTATION_WIRE_STYLE = "AnnotationWireStyle";
        public const string SCHEMATIC_RUBBER_BANDING = "SchematicRubberBanding";
        public const string SCHEMATIC_RUBBER_BANDING_NOTICE_CHECKED = "SchematicRubberBandingNoticeChecked";
        public const string SCHEMATIC_RUBBER_BANDING_RATS_NEST_COLOR = "SchematicRubberBandingRatsNestColor";
        public const string SCHEMATIC_RUBBER_BANDING_MANHATTAN_COLOR = "SchematicRubberBandingManhattanColor";
        public const string MAJOR_GRID_COLOR = "MajorGridColor";
        public const string MINOR_GRID_COLOR = "MinorGridColor";
        /// <summary>
        /// Constant names and key texts differ here: TERMINAL_ANNOTATION_COLOR holds
        /// "TerminalFontColor" and TERMINAL_ANNOTATION_FONT holds "TerminalFont", matching the
        /// TerminalFontColor and TerminalFont properties, and the two WIRE_ANNOTATION keys follow
        /// the same pattern with WireFontColor and WireFont.
        /// </summary>
        public const string TERMINAL_ANNOTATION_COLOR = "TerminalFontColor";
        public const string TERMINAL_ANNOTATION_FONT = "TerminalFont";
        public const string WIRE_ANNOTATION_COLOR = "WireFontColor";
        public const string WIRE_ANNOTATION_FONT = "WireFont";
        /// <summary>
        /// These two keys are shorter than their constant names; EnableTermNameDialog and
        /// EnableDEPTerminal are the property names they match.
        /// </summary>
        public const string Enable_TERMINAL_NAME_Dialog = "EnableTermNameDialog";
        public const string Enable_DEP_TERMINAL = "EnableDEPTerminal";
        public const string CANVAS_BACKCOLOR_NAME = "CanvasBackColor";
        public const string SHOW_GRID_NAME = "ShowGrid";
        public const string SHOW_GRID_AS_LINES_NAME = "ShowGridAsLines";
        public const string TemplatePaths1Name = "TemplatePaths1";


        public const string DISPLAY_UNEVALUATED_EXPRESSION = "DisplayUnevaluatedExpression";
        public const string OWNER_LINE_COLOR = "OwnerLineColor";
        public const string STATE_FILL_COLOR = "StateFillColor";
        public const string STATE_TEXT_COLOR = "StateTextColor";
        public const string STATE_TEXT_FONT = "StateTextFont";
        public const string STATE_TEXT_FONT_SIZE = "StateTextFontSize";
        public const string STATE_TEXT_FONT_STYLE = "StateTextFontStyle";
        public const string SCHEMATIC_EXPRESS_DEP_COLOR = "SchematicExpressDepColor";

        public const string SHOW_HIDDEN_COMPONENTS = "ShowHiddenComponents";

        public const string Enable_Param_Edit_Views = "EnableParamEditViews";

        /// <summary>
        /// The customizer size keys and size values are two separate settings, and nothing in this
        /// class ties an entry in one array to an entry in the other or keeps their lengths equal.
        /// </summary>
        public const string CUSTOMIZER_DIALOG_SIZE_KEYS = "CustomizerDialogSizeKeys";
        public const string CUSTOMIZER_DIALOG_SIZE_VALUES = "CustomizerDialogSizeValues";
        public const string REMEMBER_CUSTOMIZER_DIALOG_SIZES = "RememberCustomizerDialogSizes";
        public const string ONLY_SHOW_SOLDER_DOTS_ON_WIRES = "OnlyShowSolderDotsOnWires";

        public const string UDB_FSM_DISPLAY_ASSIGNMENTS = "UdbFsmDisplayAssignments";
        #endregion

        /// <summary>
        /// The upgrade check runs in the constructor, so it happens before any property is read
        /// through this instance.
        /// </summary>
        public GarreTecSettings() {
            // UpgradeRequired defaults to true, so a store with no saved value for it triggers
            // Upgrade; setting it to false right afterwards means a later instance that reads
            // false from the store skips this step.
            if (UpgradeRequired) {
                Upgrade();
                UpgradeRequired = false;
            }
        }

        #region NorleNo.Extensions.Gde.IDralaLixEntryPrefs_v1 Members

        /// <summary>
        /// This setting uses the literal key "UpgradeRequired" instead of a constant; its default
        /// of "true" is what sends a first run with no stored flag down the upgrade path in the
        /// constructor.
        /// </summary>
        [global::System.Configuration.DefaultSettingValueAttribute("true")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool UpgradeRequired {
            get {
                return ((bool)(this["UpgradeRequired"]));
            }
            set {
                this["UpgradeRequired"] = value;
            }
        }

        /// <summary>
        /// Size defaults are text converted to float: WireDotSize starts at 5, WireBusSize at 2,
        /// WireSize at 0.25 and TerminalContactSize at 6, and each getter unboxes the stored object
        /// straight to float.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public float WireDotSize {
            get {
                return ((float)(this[WIRE_DOT_SIZE]));
            }
            set {
                this[WIRE_DOT_SIZE] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public float WireBusSize {
            get {
                return ((float)(this[WIRE_BUS_SIZE]));
            }
            set {
                this[WIRE_BUS_SIZE] = value;
            }
        }

        /// <summary>
        /// The default ".25" has no leading zero and converts to 0.25, the smallest of the four
        /// size defaults.
        /// </summary>
        [global::System.Configuration.DefaultSettingValueAttribute(".25")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public float WireSize {
            get {
                return ((float)(this[WIRE_SIZE]));
            }
            set {
                this[WIRE_SIZE] = value;
            }
        }

        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("6")]
        public float TerminalContactSize {
            get {
                return ((float)(this[TERMINAL_CONTACT_SIZE]));
            }
            set {
                this[TERMINAL_CONTACT_SIZE] = value;
            }
        }

        /// <summary>
        /// Color defaults are converted from comma-separated text, in which four numbers are alpha,
        /// red, green and blue; "255,255,0,0" therefore has full alpha of 255 and only the red
        /// channel set.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("255,255,0,0")]
        public Color TerminalContactColor {
            get {
                return ((Color)(this[TERMINAL_CONTACT_COLOR]));
            }
            set {
                this[TERMINAL_CONTACT_COLOR] = value;
            }
        }

        /// <summary>
        /// The default "255,128,128,128" sets red, green and blue to the same value, 128, at full
        /// alpha.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("255,128,128,128")]
        public Color TerminalConnectColor {
            get {
                return ((Color)(this[TERMINAL_CONNECT_COLOR]));
            }
            set {
                this[TERMINAL_CONNECT_COLOR] = value;
            }
        }

        /// <summary>
        /// The digital wire, symbol terminal and schematic terminal colors share the default
        /// "255,0,128,0", but they are stored under three keys, so each one can be changed on its
        /// own.
        /// </summary>
        [global::System.Configuration.DefaultSettingValueAttribute("255,0,128,0")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public Color DigitalWireColor {
            get {
                return ((Color)(this[DIGITAL_WIRE_COLOR]));
            }
            set {
                this[DIGITAL_WIRE_COLOR] = value;
            }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("255,0,128,0")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public Color SymbolDigitalTerminalColor {
            get {
                return ((Color)(this[SYMBOL_DIGITAL_TERMINAL_COLOR]));
            }
            set {
                this[SYMBOL_DIGITAL_TERMINAL_COLOR] = value;
            }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("255,0,128,0")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public Color SchematicDigitalTerminalColor {
            get {
                return ((Color)(this[SCHEMATIC_DIGITAL_TERMINAL_COLOR]));
            }
            set {
                this[SCHEMATIC_DIGITAL_TERMINAL_COLOR] = value;
            }
        }

        /// <summary>
        /// The three analog colors likewise share "255,192,64,0" while remaining separate settings.
        /// </summary>
        [global::System.Configuration.DefaultSettingValueAttribute("255,192,64,0")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public Color AnalogWireColor {
            get {
                return ((Color)(this[ANALOG_WIRE_COLOR]));
            }
            set {
                this[ANALOG_WIRE_COLOR] = value;
            }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("255,192,64,0")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public Color SymbolAnalogTerminalColor {
            get {
                return ((Color)(this[SYMBOL_ANALOG_TERMINAL_COLOR]));
            }
            set {
                this[SYMBOL_ANALOG_TERMINAL_COLOR] = value;
            }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("255,192,64,0")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public Color SchematicAnalogTerminalColor {
            get {
                return ((Color)(this[SCHEMATIC_ANALOG_TERMINAL_COLOR]));
            }
            set {
                this[SCHEMATIC_ANALOG_TERMINAL_COLOR] = value;
            }
        }

        /// <summary>
        /// The three annotation colors share "255,0,0,255", with only the blue channel set at full
        /// alpha, and they are again three independent settings.
        /// </summary>
        [global::System.Configuration.DefaultSettingValueAttribute("255,0,0,255")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public Color AnnotationWireColor {
            get {
                return ((Color)(this[ANNOTATION_WIRE_COLOR]));
            }
            set {
                this[ANNOTATION_WIRE_COLOR] = value;
            }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("255,0,0,255")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public Color SymbolAnnotationTerminalColor {
            get {
                return ((Color)(this[SYMBOL_ANNOTATION_TERMINAL_COLOR]));
            }
            set {
                this[SYMBOL_ANNOTATION_TERMINAL_COLOR] = value;
            }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("255,0,0,255")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public Color SchematicAnnotationTerminalColor {
            get {
                return ((Color)(this[SCHEMATIC_ANNOTATION_TERMINAL_COLOR]));
            }
            set {
                this[SCHEMATIC_ANNOTATION_TERMINAL_COLOR] = value;
            }
        }

        /// <summary>
        /// The default text "Dash" is converted to a CyAnnotationWireStyle value by member name, so
        /// that enum must keep a member with exactly that name for the default to convert.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Dash")]
        public CyAnnotationWireStyle AnnotationWireStyle {
            get {
                return ((CyAnnotationWireStyle)(this[ANNOTATION_WIRE_STYLE]));
            }
            set {
                this[ANNOTATION_WIRE_STYLE] = value;
            }
        }

        /// <summary>
        /// The default "On" is likewise matched to a member name of CyRubberBandingOffOn.
        /// </summary>
        [global::System.Configuration.DefaultSettingValueAttribute("On")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public CyRubberBandingOffOn SchematicRubberBanding {
            get {
                return ((CyRubberBandingOffOn)(this[SCHEMATIC_RUBBER_BANDING]));
            }
            set {
                this[SCHEMATIC_RUBBER_BANDING] = value;
            }
        }

        
        /// <summary>
        /// Defaults to true; it is stored separately from SchematicRubberBanding, so changing one
        /// does not change the other.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("true")]
        public bool SchematicRubberBandingNoticeChecked {
            get {
                return ((bool)(this[SCHEMATIC_RUBBER_BANDING_NOTICE_CHECKED]));
            }
            set {
                this[SCHEMATIC_RUBBER_BANDING_NOTICE_CHECKED] = value;
            }
        }

        /// <summary>
        /// The rubber-banding colors use three-number defaults, which the color conversion reads as
        /// red, green and blue with alpha left at 255, so "255,192,203" is fully opaque.
        /// </summary>
        [global::System.Configuration.DefaultSettingValueAttribute("255,192,203")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public Color SchematicRubberBandingRatsNestColor {
            get {
                return ((Color)(this[SCHEMATIC_RUBBER_BANDING_RATS_NEST_COLOR]));
            }
            set {
                this[SCHEMATIC_RUBBER_BANDING_RATS_NEST_COLOR] = value;
            }
        }

        /// <summary>
        /// Uses the same three-number form: "255,0,255" sets red and blue to 255 and green to 0,
        /// with full alpha.
        /// </summary>
        [global::System.Configuration.DefaultSettingValueAttribute("255,0,255")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public Color SchematicRubberBandingManhattanColor {
            get {
                return ((Color)(this[SCHEMATIC_RUBBER_BANDING_MANHATTAN_COLOR]));
            }
            set {
                this[SCHEMATIC_RUBBER_BANDING_MANHATTAN_COLOR] = value;
            }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("255,169,169,169")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public Color MajorGridColor {
            get {
                return ((Color)(this[MAJOR_GRID_COLOR]));
            }
            set {
                this[MAJOR_GRID_COLOR] = value;
            }
        }

        /// <summary>
        /// The minor and major grid colors share red, green and blue values of 169 but differ in
        /// alpha: 100 out of 255 here against 255 for MajorGridColor, so the minor grid default is
        /// partly transparent.
        /// </summary>
        [global::System.Configuration.DefaultSettingValueAttribute("100,169,169,169")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public Color MinorGridColor {
            get {
                return ((Color)(this[MINOR_GRID_COLOR]));
            }
            set {
                this[MINOR_GRID_COLOR] = value;
            }
        }

        /// <summary>
        /// Stored under the key "TerminalFontColor" through TERMINAL_ANNOTATION_COLOR; the default
        /// has full alpha with all three color channels at 0.
        /// </summary>
        [global::System.Configuration.DefaultSettingValueAttribute("255,0,0,0")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public Color TerminalFontColor {
            get {
                return ((Color)(this[TERMINAL_ANNOTATION_COLOR]));
            }
            set {
                this[TERMINAL_ANNOTATION_COLOR] = value;
            }
        }

        /// <summary>
        /// The default text gives a font family and a point size and is converted to a Font when no
        /// value is stored; the getter casts the stored object to Font.
        /// </summary>
        [global::System.Configuration.DefaultSettingValueAttribute("Microsoft Sans Serif, 10pt")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public Font TerminalFont {
            get {
                return ((Font)(this[TERMINAL_ANNOTATION_FONT]));
            }
            set {
                this[TERMINAL_ANNOTATION_FONT] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("255,0,0,0")]
        public Color WireFontColor {
            get {
                return ((Color)(this[WIRE_ANNOTATION_COLOR]));
            }
            set {
                this[WIRE_ANNOTATION_COLOR] = value;
            }
        }

        /// <summary>
        /// Shares the terminal font default but is an independent setting stored under the key
        /// "WireFont".
        /// </summary>
        [global::System.Configuration.DefaultSettingValueAttribute("Microsoft Sans Serif, 10pt")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public Font WireFont {
            get {
                return ((Font)(this[WIRE_ANNOTATION_FONT]));
            }
            set {
                this[WIRE_ANNOTATION_FONT] = value;
            }
        }

        /// <summary>
        /// Defaults to true, unlike EnableDEPTerminal just below, which defaults to false.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("true")]
        public bool EnableTermNameDialog {
            get {
                return ((bool)(this[Enable_TERMINAL_NAME_Dialog]));
            }
            set {
                this[Enable_TERMINAL_NAME_Dialog] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("false")]
        public bool EnableDEPTerminal {
            get {
                return ((bool)(this[Enable_DEP_TERMINAL]));
            }
            set {
                this[Enable_DEP_TERMINAL] = value;
            }
        }

        /// <summary>
        /// The default "255,255,255,255" sets every channel, alpha included, to its maximum value.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("255,255,255,255")]
        public Color CanvasBackColor {
            get {
                return ((Color)(this[CANVAS_BACKCOLOR_NAME]));
            }
            set {
                this[CANVAS_BACKCOLOR_NAME] = value;
            }
        }

        /// <summary>
        /// ShowGrid defaults to true and ShowGridAsLines to false; they are two separate flags, so
        /// the second can be true while the first is false.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("true")]
        public bool ShowGrid {
            get {
                return ((bool)(this[SHOW_GRID_NAME]));
            }
            set {
                this[SHOW_GRID_NAME] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("false")]
        public bool ShowGridAsLines {
            get {
                return ((bool)(this[SHOW_GRID_AS_LINES_NAME]));
            }
            set {
                this[SHOW_GRID_AS_LINES_NAME] = value;
            }
        }

        /// <summary>
        /// The default is an XML-serialized string array with a single entry, the relative path
        /// templates\sheets, so the getter returns a one-element array until another value is
        /// stored.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <string>templates\\sheets</string>\r\n</ArrayOfString>")]
        public string[] TemplatePaths1 {
            get {
                return ((string[])(this[TemplatePaths1Name]));
            }
            set {
                this[TemplatePaths1Name] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("false")]
        public bool DisplayUnevaluatedExpression {
            get {
                return ((bool)(this[DISPLAY_UNEVALUATED_EXPRESSION]));
            }
            set {
                this[DISPLAY_UNEVALUATED_EXPRESSION] = value;
            }
        }

        /// <summary>
        /// Uses the same default as TerminalConnectColor but is stored under its own key.
        /// </summary>
        [global::System.Configuration.DefaultSettingValueAttribute("255,128,128,128")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public Color OwnerLineColor {
            get {
                return ((Color)(this[OWNER_LINE_COLOR]));
            }
            set {
                this[OWNER_LINE_COLOR] = value;
            }
        }

        /// <summary>
        /// The state fill and text colors share red 255, green 128 and blue 0 but differ in alpha,
        /// with 50 for the fill and 150 for the text, so the text default is the more opaque of the
        /// two.
        /// </summary>
        [global::System.Configuration.DefaultSettingValueAttribute("50, 255, 128, 0")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public Color StateFillColor {
            get {
                return ((Color)(this[STATE_FILL_COLOR]));
            }
            set {
                this[STATE_FILL_COLOR] = value;
            }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("150, 255, 128, 0")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public Color StateTextColor {
            get {
                return ((Color)(this[STATE_TEXT_COLOR]));
            }
            set {
                this[STATE_TEXT_COLOR] = value;
            }
        }

        /// <summary>
        /// Unlike the Font settings, this is a plain string: the default is the literal text
        /// "FontFamily.GenericSansSerif", and this property does no lookup of a font family.
        /// </summary>
        [global::System.Configuration.DefaultSettingValueAttribute("FontFamily.GenericSansSerif")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string StateTextFont {
            get {
                return ((string)(this[STATE_TEXT_FONT]));
            }
            set {
                this[STATE_TEXT_FONT] = value;
            }
        }

        /// <summary>
        /// The size "8.0" and the style below are kept as separate settings from the family name,
        /// so the three settings together describe the state text font.
        /// </summary>
        [global::System.Configuration.DefaultSettingValueAttribute("8.0")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public float StateTextFontSize {
            get {
                return ((float)(this[STATE_TEXT_FONT_SIZE]));
            }
            set {
                this[STATE_TEXT_FONT_SIZE] = value;
            }
        }

        /// <summary>
        /// The default "Bold" is converted to a FontStyle member by name.
        /// </summary>
        [global::System.Configuration.DefaultSettingValueAttribute("Bold")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public FontStyle StateTextFontStyle {
            get {
                return ((FontStyle)(this[STATE_TEXT_FONT_STYLE]));
            }
            set {
                this[STATE_TEXT_FONT_STYLE] = value;
            }
        }

        /// <summary>
        /// Alpha 128 with only red at 255, so this default is about half transparent.
        /// </summary>
        [global::System.Configuration.DefaultSettingValueAttribute("128,255,0,0")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public Color SchematicExpressDepColor {
            get {
                return ((Color)(this[SCHEMATIC_EXPRESS_DEP_COLOR]));
            }
            set {
                this[SCHEMATIC_EXPRESS_DEP_COLOR] = value;
            }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("false")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool ShowHiddenComponents {
            get {
                return ((bool)(this[SHOW_HIDDEN_COMPONENTS]));
            }
            set {
                this[SHOW_HIDDEN_COMPONENTS] = value;
            }
        }

        /// <summary>
        /// Defaults to false, and its key constant Enable_Param_Edit_Views holds the text
        /// "EnableParamEditViews".
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("false")]
        public bool EnableParamEditViews {
            get {
                return ((bool)(this[Enable_Param_Edit_Views]));
            }
            set {
                this[Enable_Param_Edit_Views] = value;
            }
        }

        /// <summary>
        /// A null default means no default text is converted, so the getter can return null until
        /// an array has been stored, and code that reads the keys must handle null.
        /// </summary>
        [global::System.Configuration.DefaultSettingValueAttribute(null)]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string[] CustomizerDialogSizeKeys {
            get {
                return ((string[])(this[CUSTOMIZER_DIALOG_SIZE_KEYS]));
            }
            set {
                this[CUSTOMIZER_DIALOG_SIZE_KEYS] = value;
            }
        }

        /// <summary>
        /// Also defaults to null, so the same null case applies to the sizes array.
        /// </summary>
        [global::System.Configuration.DefaultSettingValueAttribute(null)]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public Size[] CustomizerDialogSizeValues {
            get {
                return ((Size[])(this[CUSTOMIZER_DIALOG_SIZE_VALUES]));
            }
            set {
                this[CUSTOMIZER_DIALOG_SIZE_VALUES] = value;
            }
        }

        /// <summary>
        /// Defaults to true; this flag and the two arrays above are separate settings, and this
        /// class does not clear the arrays when the flag is false.
        /// </summary>
        [global::System.Configuration.DefaultSettingValueAttribute("true")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool RememberCustomizerDialogSizes {
            get {
                return ((bool)(this[REMEMBER_CUSTOMIZER_DIALOG_SIZES]));
            }
            set {
                this[REMEMBER_CUSTOMIZER_DIALOG_SIZES] = value;
            }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("false")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool OnlyShowSolderDotsOnWires {
            get {
                return ((bool)(this[ONLY_SHOW_SOLDER_DOTS_ON_WIRES]));
            }
            set {
                this[ONLY_SHOW_SOLDER_DOTS_ON_WIRES] = value;
            }
        }

        /// <summary>
        /// Off by default, this last setting follows the same pattern as the others: a key constant
        /// from the top region, the user-scoped and default attributes, and a cast of the indexer's
        /// object to bool.
        /// </summary>
        [global::System.Configuration.DefaultSettingValueAttribute("false")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool UdbFsmDisplayAssignments {
            get {
                return ((bool)(this[UDB_FSM_DISPLAY_ASSIGNMENTS]));
            }
            set {
                this[UDB_FSM_DISPLAY_ASSIGNMENTS] = value;
            }
        }

        #endregion
    }
}
