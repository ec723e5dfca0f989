namespace NorleNo.Gde {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class ValleRixResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ValleRixResource() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("NorleNo.Gde.ValleRixResource", typeof(ValleRixResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static System.Drawing.Bitmap Add {
            get {
                object obj = ResourceManager.GetObject("Add", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string AddAnalogInOutTerm {
            get {
                return ResourceManager.GetString("AddAnalogInOutTerm", resourceCulture);
            }
        }

        internal static string AddAnnotationInOutTerm {
            get {
                return ResourceManager.GetString("AddAnnotationInOutTerm", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap AddControlRegImage {
            get {
                object obj = ResourceManager.GetObject("AddControlRegImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap AddCount7Image {
            get {
                object obj = ResourceManager.GetObject("AddCount7Image", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap AddDatapathImage {
            get {
                object obj = ResourceManager.GetObject("AddDatapathImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string AddDigitalInOutTerm {
            get {
                return ResourceManager.GetString("AddDigitalInOutTerm", resourceCulture);
            }
        }

        internal static string AddDigitalInputTerm {
            get {
                return ResourceManager.GetString("AddDigitalInputTerm", resourceCulture);
            }
        }

        internal static string AddDigitalOutputTerm {
            get {
                return ResourceManager.GetString("AddDigitalOutputTerm", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap AddFsmStateImage {
            get {
                object obj = ResourceManager.GetObject("AddFsmStateImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string AddPage {
            get {
                return ResourceManager.GetString("AddPage", resourceCulture);
            }
        }

        internal static string AddSheetConn {
            get {
                return ResourceManager.GetString("AddSheetConn", resourceCulture);
            }
        }

        internal static string AddSpecificPageFmtString {
            get {
                return ResourceManager.GetString("AddSpecificPageFmtString", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap AddStatusIRegImage {
            get {
                object obj = ResourceManager.GetObject("AddStatusIRegImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap AddStatusRegImage {
            get {
                object obj = ResourceManager.GetObject("AddStatusRegImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string Advanced {
            get {
                return ResourceManager.GetString("Advanced", resourceCulture);
            }
        }

        internal static string AlignCenter {
            get {
                return ResourceManager.GetString("AlignCenter", resourceCulture);
            }
        }

        internal static string AlignLeft {
            get {
                return ResourceManager.GetString("AlignLeft", resourceCulture);
            }
        }

        internal static string AlignRight {
            get {
                return ResourceManager.GetString("AlignRight", resourceCulture);
            }
        }

        internal static string AlreadyExists {
            get {
                return ResourceManager.GetString("AlreadyExists", resourceCulture);
            }
        }

        internal static string AlwaysEnableDEPTerminal {
            get {
                return ResourceManager.GetString("AlwaysEnableDEPTerminal", resourceCulture);
            }
        }

        internal static string AlwaysEnableDEPTerminalDesc {
            get {
                return ResourceManager.GetString("AlwaysEnableDEPTerminalDesc", resourceCulture);
            }
        }

        internal static string AlwaysEnableTermDialogDesc {
            get {
                return ResourceManager.GetString("AlwaysEnableTermDialogDesc", resourceCulture);
            }
        }

        internal static string AlwaysEnableTerminalDialog {
            get {
                return ResourceManager.GetString("AlwaysEnableTerminalDialog", resourceCulture);
            }
        }

        internal static string AnalogWireColor {
            get {
                return ResourceManager.GetString("AnalogWireColor", resourceCulture);
            }
        }

        internal static string AnalogWireColorDesc {
            get {
                return ResourceManager.GetString("AnalogWireColorDesc", resourceCulture);
            }
        }

        internal static string AnnotationGroup {
            get {
                return ResourceManager.GetString("AnnotationGroup", resourceCulture);
            }
        }

        internal static string AnnotationWireColor {
            get {
                return ResourceManager.GetString("AnnotationWireColor", resourceCulture);
            }
        }

        internal static string AnnotationWireColorDesc {
            get {
                return ResourceManager.GetString("AnnotationWireColorDesc", resourceCulture);
            }
        }

        internal static string AnnotationWireStyle {
            get {
                return ResourceManager.GetString("AnnotationWireStyle", resourceCulture);
            }
        }

        internal static string AnnotationWireStyleDesc {
            get {
                return ResourceManager.GetString("AnnotationWireStyleDesc", resourceCulture);
            }
        }

        internal static string ArcTool {
            get {
                return ResourceManager.GetString("ArcTool", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap BackButton {
            get {
                object obj = ResourceManager.GetObject("BackButton", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string BackSearchToolTip {
            get {
                return ResourceManager.GetString("BackSearchToolTip", resourceCulture);
            }
        }

        internal static string Bold {
            get {
                return ResourceManager.GetString("Bold", resourceCulture);
            }
        }

        internal static string BringToFront {
            get {
                return ResourceManager.GetString("BringToFront", resourceCulture);
            }
        }

        internal static string CancelOperation {
            get {
                return ResourceManager.GetString("CancelOperation", resourceCulture);
            }
        }

        internal static string CanvasBackColor {
            get {
                return ResourceManager.GetString("CanvasBackColor", resourceCulture);
            }
        }

        internal static string CanvasBackColorDesc {
            get {
                return ResourceManager.GetString("CanvasBackColorDesc", resourceCulture);
            }
        }

        internal static string CatalogSearchToolbar {
            get {
                return ResourceManager.GetString("CatalogSearchToolbar", resourceCulture);
            }
        }

        internal static string ChangeTemplateCmd {
            get {
                return ResourceManager.GetString("ChangeTemplateCmd", resourceCulture);
            }
        }

        internal static string ChangeTemplateDialogText {
            get {
                return ResourceManager.GetString("ChangeTemplateDialogText", resourceCulture);
            }
        }

        internal static string ChangeTemplateText {
            get {
                return ResourceManager.GetString("ChangeTemplateText", resourceCulture);
            }
        }

        internal static string CheckTranslatedDS {
            get {
                return ResourceManager.GetString("CheckTranslatedDS", resourceCulture);
            }
        }

        internal static string ClearResultsToolTip {
            get {
                return ResourceManager.GetString("ClearResultsToolTip", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap ClipboardErrorImage {
            get {
                object obj = ResourceManager.GetObject("ClipboardErrorImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string CollapseAll {
            get {
                return ResourceManager.GetString("CollapseAll", resourceCulture);
            }
        }

        internal static string Color {
            get {
                return ResourceManager.GetString("Color", resourceCulture);
            }
        }

        internal static string ColorsText {
            get {
                return ResourceManager.GetString("ColorsText", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap Component {
            get {
                object obj = ResourceManager.GetObject("Component", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string ComponentCatalog {
            get {
                return ResourceManager.GetString("ComponentCatalog", resourceCulture);
            }
        }

        internal static string ComponentCatalogCmdText {
            get {
                return ResourceManager.GetString("ComponentCatalogCmdText", resourceCulture);
            }
        }

        internal static string ComponentCatalogToolbar {
            get {
                return ResourceManager.GetString("ComponentCatalogToolbar", resourceCulture);
            }
        }

        internal static string ComponentSecurity {
            get {
                return ResourceManager.GetString("ComponentSecurity", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap CopyImage {
            get {
                object obj = ResourceManager.GetObject("CopyImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string CopyParamDefsText {
            get {
                return ResourceManager.GetString("CopyParamDefsText", resourceCulture);
            }
        }

        internal static string CreatePolygonText {
            get {
                return ResourceManager.GetString("CreatePolygonText", resourceCulture);
            }
        }

        internal static string CreatePoygonTool {
            get {
                return ResourceManager.GetString("CreatePoygonTool", resourceCulture);
            }
        }

        internal static string CreatingAnnotationStatusMsg {
            get {
                return ResourceManager.GetString("CreatingAnnotationStatusMsg", resourceCulture);
            }
        }

        internal static string CreatingArcStatusMsg {
            get {
                return ResourceManager.GetString("CreatingArcStatusMsg", resourceCulture);
            }
        }

        internal static string CreatingEllipseStatusMsg {
            get {
                return ResourceManager.GetString("CreatingEllipseStatusMsg", resourceCulture);
            }
        }

        internal static string CreatingLineStatusMsg {
            get {
                return ResourceManager.GetString("CreatingLineStatusMsg", resourceCulture);
            }
        }

        internal static string CreatingPictureStatusMsg {
            get {
                return ResourceManager.GetString("CreatingPictureStatusMsg", resourceCulture);
            }
        }

        internal static string CreatingRectangleStatusMsg {
            get {
                return ResourceManager.GetString("CreatingRectangleStatusMsg", resourceCulture);
            }
        }

        internal static string CreatingSheetConnStatusMsg {
            get {
                return ResourceManager.GetString("CreatingSheetConnStatusMsg", resourceCulture);
            }
        }

        internal static string CreatingTerminalStatusMsg {
            get {
                return ResourceManager.GetString("CreatingTerminalStatusMsg", resourceCulture);
            }
        }

        internal static string CreatingWireStatusMsg {
            get {
                return ResourceManager.GetString("CreatingWireStatusMsg", resourceCulture);
            }
        }

        internal static string CurrentVersion {
            get {
                return ResourceManager.GetString("CurrentVersion", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap CursorX {
            get {
                object obj = ResourceManager.GetObject("CursorX", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string CustomViewCmdText {
            get {
                return ResourceManager.GetString("CustomViewCmdText", resourceCulture);
            }
        }

        internal static string CyCutUi_NA {
            get {
                return ResourceManager.GetString("CyCutUi_NA", resourceCulture);
            }
        }

        internal static string CyCutUi_WelcomeMessage {
            get {
                return ResourceManager.GetString("CyCutUi_WelcomeMessage", resourceCulture);
            }
        }

        internal static string DWRFileCaption {
            get {
                return ResourceManager.GetString("DWRFileCaption", resourceCulture);
            }
        }

        internal static string DWRFileDescription {
            get {
                return ResourceManager.GetString("DWRFileDescription", resourceCulture);
            }
        }

        internal static string DataSheet {
            get {
                return ResourceManager.GetString("DataSheet", resourceCulture);
            }
        }

        internal static string DataSheetCategory {
            get {
                return ResourceManager.GetString("DataSheetCategory", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap DataSheetImages {
            get {
                object obj = ResourceManager.GetObject("DataSheetImages", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string DataSheetNotAvailable {
            get {
                return ResourceManager.GetString("DataSheetNotAvailable", resourceCulture);
            }
        }

        internal static string DataSheetToolWindowToolTip {
            get {
                return ResourceManager.GetString("DataSheetToolWindowToolTip", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap DeleteImage {
            get {
                object obj = ResourceManager.GetObject("DeleteImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string DeleteParamDefsText {
            get {
                return ResourceManager.GetString("DeleteParamDefsText", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap DeleteRow {
            get {
                object obj = ResourceManager.GetObject("DeleteRow", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap DigitalInputImage {
            get {
                object obj = ResourceManager.GetObject("DigitalInputImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap DigitalOutputImage {
            get {
                object obj = ResourceManager.GetObject("DigitalOutputImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string DigitalWireColor {
            get {
                return ResourceManager.GetString("DigitalWireColor", resourceCulture);
            }
        }

        internal static string DigitalWireColorDesc {
            get {
                return ResourceManager.GetString("DigitalWireColorDesc", resourceCulture);
            }
        }

        internal static string DirInout {
            get {
                return ResourceManager.GetString("DirInout", resourceCulture);
            }
        }

        internal static string DirInput {
            get {
                return ResourceManager.GetString("DirInput", resourceCulture);
            }
        }

        internal static string DirOutput {
            get {
                return ResourceManager.GetString("DirOutput", resourceCulture);
            }
        }

        internal static string DisableInstMenuText {
            get {
                return ResourceManager.GetString("DisableInstMenuText", resourceCulture);
            }
        }

        internal static string DisablePage {
            get {
                return ResourceManager.GetString("DisablePage", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap DisableSchematicPageImage {
            get {
                object obj = ResourceManager.GetObject("DisableSchematicPageImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap DisabledImage {
            get {
                object obj = ResourceManager.GetObject("DisabledImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string DisplayUnevalExpr {
            get {
                return ResourceManager.GetString("DisplayUnevalExpr", resourceCulture);
            }
        }

        internal static string DisplayUnevalExprDesc {
            get {
                return ResourceManager.GetString("DisplayUnevalExprDesc", resourceCulture);
            }
        }

        internal static string DrawWire {
            get {
                return ResourceManager.GetString("DrawWire", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap DrawingImages {
            get {
                object obj = ResourceManager.GetObject("DrawingImages", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string EllipseTool {
            get {
                return ResourceManager.GetString("EllipseTool", resourceCulture);
            }
        }

        internal static string EmptySymbolCaption {
            get {
                return ResourceManager.GetString("EmptySymbolCaption", resourceCulture);
            }
        }

        internal static string EmptySymbolDescription {
            get {
                return ResourceManager.GetString("EmptySymbolDescription", resourceCulture);
            }
        }

        internal static string EnableInstMenuText {
            get {
                return ResourceManager.GetString("EnableInstMenuText", resourceCulture);
            }
        }

        internal static string EnablePage {
            get {
                return ResourceManager.GetString("EnablePage", resourceCulture);
            }
        }

        internal static string EnableSchematicHardCommentText {
            get {
                return ResourceManager.GetString("EnableSchematicHardCommentText", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap EnableSchematicPageImage {
            get {
                object obj = ResourceManager.GetObject("EnableSchematicPageImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string EnableSchematicSoftCommentText {
            get {
                return ResourceManager.GetString("EnableSchematicSoftCommentText", resourceCulture);
            }
        }

        internal static string ExpandAll {
            get {
                return ResourceManager.GetString("ExpandAll", resourceCulture);
            }
        }

        internal static string ExpressionViewCmdText {
            get {
                return ResourceManager.GetString("ExpressionViewCmdText", resourceCulture);
            }
        }

        internal static string FillBrush {
            get {
                return ResourceManager.GetString("FillBrush", resourceCulture);
            }
        }

        internal static string FillColor {
            get {
                return ResourceManager.GetString("FillColor", resourceCulture);
            }
        }

        internal static string FillColors {
            get {
                return ResourceManager.GetString("FillColors", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap Find {
            get {
                object obj = ResourceManager.GetObject("Find", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap FindClear {
            get {
                object obj = ResourceManager.GetObject("FindClear", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string FindExPrj {
            get {
                return ResourceManager.GetString("FindExPrj", resourceCulture);
            }
        }

        internal static string FlipHorizontal {
            get {
                return ResourceManager.GetString("FlipHorizontal", resourceCulture);
            }
        }

        internal static string FlipVertical {
            get {
                return ResourceManager.GetString("FlipVertical", resourceCulture);
            }
        }

        internal static string Font {
            get {
                return ResourceManager.GetString("Font", resourceCulture);
            }
        }

        internal static string FontColor {
            get {
                return ResourceManager.GetString("FontColor", resourceCulture);
            }
        }

        internal static string FontColors {
            get {
                return ResourceManager.GetString("FontColors", resourceCulture);
            }
        }

        internal static string FontSize {
            get {
                return ResourceManager.GetString("FontSize", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap FormalImage {
            get {
                object obj = ResourceManager.GetObject("FormalImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string FormatFill {
            get {
                return ResourceManager.GetString("FormatFill", resourceCulture);
            }
        }

        internal static string FormatLine {
            get {
                return ResourceManager.GetString("FormatLine", resourceCulture);
            }
        }

        internal static string FormatShape {
            get {
                return ResourceManager.GetString("FormatShape", resourceCulture);
            }
        }

        internal static string FormatText {
            get {
                return ResourceManager.GetString("FormatText", resourceCulture);
            }
        }

        internal static string FormattingCategory {
            get {
                return ResourceManager.GetString("FormattingCategory", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap FormattingImages {
            get {
                object obj = ResourceManager.GetObject("FormattingImages", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string FormattingToolbarImages {
            get {
                return ResourceManager.GetString("FormattingToolbarImages", resourceCulture);
            }
        }

        internal static string FormattingToolbarText {
            get {
                return ResourceManager.GetString("FormattingToolbarText", resourceCulture);
            }
        }

        internal static string Gde {
            get {
                return ResourceManager.GetString("Gde", resourceCulture);
            }
        }

        internal static string GdeCategory {
            get {
                return ResourceManager.GetString("GdeCategory", resourceCulture);
            }
        }

        internal static string GdeViewCategory {
            get {
                return ResourceManager.GetString("GdeViewCategory", resourceCulture);
            }
        }

        internal static string General {
            get {
                return ResourceManager.GetString("General", resourceCulture);
            }
        }

        internal static string GenerateMacro {
            get {
                return ResourceManager.GetString("GenerateMacro", resourceCulture);
            }
        }

        internal static string GenerateSymbol {
            get {
                return ResourceManager.GetString("GenerateSymbol", resourceCulture);
            }
        }

        internal static string Group {
            get {
                return ResourceManager.GetString("Group", resourceCulture);
            }
        }

        internal static string InsertPicture {
            get {
                return ResourceManager.GetString("InsertPicture", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap Instance {
            get {
                object obj = ResourceManager.GetObject("Instance", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string Italic {
            get {
                return ResourceManager.GetString("Italic", resourceCulture);
            }
        }

        internal static string LaunchTuner {
            get {
                return ResourceManager.GetString("LaunchTuner", resourceCulture);
            }
        }

        internal static string LineColor {
            get {
                return ResourceManager.GetString("LineColor", resourceCulture);
            }
        }

        internal static string LineColors {
            get {
                return ResourceManager.GetString("LineColors", resourceCulture);
            }
        }

        internal static string LineTool {
            get {
                return ResourceManager.GetString("LineTool", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap LocalImage {
            get {
                object obj = ResourceManager.GetObject("LocalImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string MajorGridColor {
            get {
                return ResourceManager.GetString("MajorGridColor", resourceCulture);
            }
        }

        internal static string MajorGridColorDesc {
            get {
                return ResourceManager.GetString("MajorGridColorDesc", resourceCulture);
            }
        }

        internal static string MergeDisabledCurrentNameColumn {
            get {
                return ResourceManager.GetString("MergeDisabledCurrentNameColumn", resourceCulture);
            }
        }

        internal static string MergeDisabledExplanitoryText {
            get {
                return ResourceManager.GetString("MergeDisabledExplanitoryText", resourceCulture);
            }
        }

        internal static string MergeDisabledIllegalName {
            get {
                return ResourceManager.GetString("MergeDisabledIllegalName", resourceCulture);
            }
        }

        internal static string MergeDisabledNameInUse {
            get {
                return ResourceManager.GetString("MergeDisabledNameInUse", resourceCulture);
            }
        }

        internal static string MergeDisabledNewNameColumn {
            get {
                return ResourceManager.GetString("MergeDisabledNewNameColumn", resourceCulture);
            }
        }

        internal static string MergeDisabledTypeColumn {
            get {
                return ResourceManager.GetString("MergeDisabledTypeColumn", resourceCulture);
            }
        }

        internal static string MinorGridColor {
            get {
                return ResourceManager.GetString("MinorGridColor", resourceCulture);
            }
        }

        internal static string MinorGridColorDesc {
            get {
                return ResourceManager.GetString("MinorGridColorDesc", resourceCulture);
            }
        }

        internal static string MoveDown {
            get {
                return ResourceManager.GetString("MoveDown", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap MoveDownImage {
            get {
                object obj = ResourceManager.GetObject("MoveDownImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string MoveLeft {
            get {
                return ResourceManager.GetString("MoveLeft", resourceCulture);
            }
        }

        internal static string MoveRight {
            get {
                return ResourceManager.GetString("MoveRight", resourceCulture);
            }
        }

        internal static string MoveUp {
            get {
                return ResourceManager.GetString("MoveUp", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap MoveUpImage {
            get {
                object obj = ResourceManager.GetObject("MoveUpImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }

        internal static System.Drawing.Icon NewSchematicIcon {
            get {
                object obj = ResourceManager.GetObject("NewSchematicIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Icon NewSchematicMacroIcon {
            get {
                object obj = ResourceManager.GetObject("NewSchematicMacroIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Icon NewSymbolIcon {
            get {
                object obj = ResourceManager.GetObject("NewSymbolIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static string NewVersion {
            get {
                return ResourceManager.GetString("NewVersion", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap NextButton {
            get {
                object obj = ResourceManager.GetObject("NextButton", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string NextSearchToolTip {
            get {
                return ResourceManager.GetString("NextSearchToolTip", resourceCulture);
            }
        }

        internal static string NoDataSheet {
            get {
                return ResourceManager.GetString("NoDataSheet", resourceCulture);
            }
        }

        internal static string NoFill {
            get {
                return ResourceManager.GetString("NoFill", resourceCulture);
            }
        }

        internal static string NoLine {
            get {
                return ResourceManager.GetString("NoLine", resourceCulture);
            }
        }

        internal static string NoParamsToolTip {
            get {
                return ResourceManager.GetString("NoParamsToolTip", resourceCulture);
            }
        }

        internal static string OpenCompWebpage {
            get {
                return ResourceManager.GetString("OpenCompWebpage", resourceCulture);
            }
        }

        internal static string OpenDS {
            get {
                return ResourceManager.GetString("OpenDS", resourceCulture);
            }
        }

        internal static string OpenDSWith {
            get {
                return ResourceManager.GetString("OpenDSWith", resourceCulture);
            }
        }

        internal static string OwnerLineColor {
            get {
                return ResourceManager.GetString("OwnerLineColor", resourceCulture);
            }
        }

        internal static string OwnerLineColorDesc {
            get {
                return ResourceManager.GetString("OwnerLineColorDesc", resourceCulture);
            }
        }

        internal static string PageCategory {
            get {
                return ResourceManager.GetString("PageCategory", resourceCulture);
            }
        }

        internal static string ParamDesc_ErrorMessage {
            get {
                return ResourceManager.GetString("ParamDesc_ErrorMessage", resourceCulture);
            }
        }

        internal static string ParamDesc_NoDesc {
            get {
                return ResourceManager.GetString("ParamDesc_NoDesc", resourceCulture);
            }
        }

        internal static string ParamDesc_Type {
            get {
                return ResourceManager.GetString("ParamDesc_Type", resourceCulture);
            }
        }

        internal static string ParamDesc_Value {
            get {
                return ResourceManager.GetString("ParamDesc_Value", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap PasteImage {
            get {
                object obj = ResourceManager.GetObject("PasteImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string PasteParamDefsText {
            get {
                return ResourceManager.GetString("PasteParamDefsText", resourceCulture);
            }
        }

        internal static string PictureTool {
            get {
                return ResourceManager.GetString("PictureTool", resourceCulture);
            }
        }

        internal static string PrivoNo6Help {
            get {
                return ResourceManager.GetString("PrivoNo6Help", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap Project {
            get {
                object obj = ResourceManager.GetObject("Project", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string PropDesc_Category {
            get {
                return ResourceManager.GetString("PropDesc_Category", resourceCulture);
            }
        }

        internal static string PropDesc_Description {
            get {
                return ResourceManager.GetString("PropDesc_Description", resourceCulture);
            }
        }

        internal static string PropDesc_DisplayName {
            get {
                return ResourceManager.GetString("PropDesc_DisplayName", resourceCulture);
            }
        }

        internal static string PropDesc_DisplayOnHover {
            get {
                return ResourceManager.GetString("PropDesc_DisplayOnHover", resourceCulture);
            }
        }

        internal static string PropDesc_EvalOnCopy {
            get {
                return ResourceManager.GetString("PropDesc_EvalOnCopy", resourceCulture);
            }
        }

        internal static string PropDesc_IsHardware {
            get {
                return ResourceManager.GetString("PropDesc_IsHardware", resourceCulture);
            }
        }

        internal static string PropDesc_RangeCheck {
            get {
                return ResourceManager.GetString("PropDesc_RangeCheck", resourceCulture);
            }
        }

        internal static string PropDesc_Readonly {
            get {
                return ResourceManager.GetString("PropDesc_Readonly", resourceCulture);
            }
        }

        internal static string PropDesc_Scope {
            get {
                return ResourceManager.GetString("PropDesc_Scope", resourceCulture);
            }
        }

        internal static string PropDesc_SortIndex {
            get {
                return ResourceManager.GetString("PropDesc_SortIndex", resourceCulture);
            }
        }

        internal static string PropDesc_Tab {
            get {
                return ResourceManager.GetString("PropDesc_Tab", resourceCulture);
            }
        }

        internal static string PropDesc_Validators {
            get {
                return ResourceManager.GetString("PropDesc_Validators", resourceCulture);
            }
        }

        internal static string PropDesc_Visible {
            get {
                return ResourceManager.GetString("PropDesc_Visible", resourceCulture);
            }
        }

        internal static string Properties {
            get {
                return ResourceManager.GetString("Properties", resourceCulture);
            }
        }

        internal static string REFileCaption {
            get {
                return ResourceManager.GetString("REFileCaption", resourceCulture);
            }
        }

        internal static string REFileDescription {
            get {
                return ResourceManager.GetString("REFileDescription", resourceCulture);
            }
        }

        internal static string RectangleTool {
            get {
                return ResourceManager.GetString("RectangleTool", resourceCulture);
            }
        }

        internal static string Refresh {
            get {
                return ResourceManager.GetString("Refresh", resourceCulture);
            }
        }

        internal static System.Drawing.Icon ResourceIcon {
            get {
                object obj = ResourceManager.GetObject("ResourceIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static string RotateLeft {
            get {
                return ResourceManager.GetString("RotateLeft", resourceCulture);
            }
        }

        internal static string RotateRight {
            get {
                return ResourceManager.GetString("RotateRight", resourceCulture);
            }
        }

        internal static string RubberBanding {
            get {
                return ResourceManager.GetString("RubberBanding", resourceCulture);
            }
        }

        internal static string RubberBandingDesc {
            get {
                return ResourceManager.GetString("RubberBandingDesc", resourceCulture);
            }
        }

        internal static string RubberBandingError {
            get {
                return ResourceManager.GetString("RubberBandingError", resourceCulture);
            }
        }

        internal static string RubberBandingManhattanPreviewColor {
            get {
                return ResourceManager.GetString("RubberBandingManhattanPreviewColor", resourceCulture);
            }
        }

        internal static string RubberBandingRatsNestPreviewColor {
            get {
                return ResourceManager.GetString("RubberBandingRatsNestPreviewColor", resourceCulture);
            }
        }

        internal static string RubberbandingNotification {
            get {
                return ResourceManager.GetString("RubberbandingNotification", resourceCulture);
            }
        }

        internal static string RubberbandingNotificationDesc {
            get {
                return ResourceManager.GetString("RubberbandingNotificationDesc", resourceCulture);
            }
        }

        internal static string SchMacroCaption {
            get {
                return ResourceManager.GetString("SchMacroCaption", resourceCulture);
            }
        }

        internal static string SchMacroDescription {
            get {
                return ResourceManager.GetString("SchMacroDescription", resourceCulture);
            }
        }

        internal static string SchMacroTemplateDisplayName {
            get {
                return ResourceManager.GetString("SchMacroTemplateDisplayName", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap Schematic {
            get {
                object obj = ResourceManager.GetObject("Schematic", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string SchematicAlreadyExists {
            get {
                return ResourceManager.GetString("SchematicAlreadyExists", resourceCulture);
            }
        }

        internal static string SchematicAnalogTerminalColor {
            get {
                return ResourceManager.GetString("SchematicAnalogTerminalColor", resourceCulture);
            }
        }

        internal static string SchematicAnalogTerminalColorDesc {
            get {
                return ResourceManager.GetString("SchematicAnalogTerminalColorDesc", resourceCulture);
            }
        }

        internal static string SchematicAnnotationTerminalColor {
            get {
                return ResourceManager.GetString("SchematicAnnotationTerminalColor", resourceCulture);
            }
        }

        internal static string SchematicAnnotationTerminalColorDesc {
            get {
                return ResourceManager.GetString("SchematicAnnotationTerminalColorDesc", resourceCulture);
            }
        }

        internal static string SchematicCaption {
            get {
                return ResourceManager.GetString("SchematicCaption", resourceCulture);
            }
        }

        internal static string SchematicCategory {
            get {
                return ResourceManager.GetString("SchematicCategory", resourceCulture);
            }
        }

        internal static string SchematicDescription {
            get {
                return ResourceManager.GetString("SchematicDescription", resourceCulture);
            }
        }

        internal static string SchematicDigitalTerminalColor {
            get {
                return ResourceManager.GetString("SchematicDigitalTerminalColor", resourceCulture);
            }
        }

        internal static string SchematicDigitalTerminalColorDesc {
            get {
                return ResourceManager.GetString("SchematicDigitalTerminalColorDesc", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap SchematicImages {
            get {
                object obj = ResourceManager.GetObject("SchematicImages", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string SchematicString {
            get {
                return ResourceManager.GetString("SchematicString", resourceCulture);
            }
        }

        internal static string SearchTextBox {
            get {
                return ResourceManager.GetString("SearchTextBox", resourceCulture);
            }
        }

        internal static string SearchToolTip {
            get {
                return ResourceManager.GetString("SearchToolTip", resourceCulture);
            }
        }

        internal static string SelectionTool {
            get {
                return ResourceManager.GetString("SelectionTool", resourceCulture);
            }
        }

        internal static string SendToBack {
            get {
                return ResourceManager.GetString("SendToBack", resourceCulture);
            }
        }

        internal static string Shape {
            get {
                return ResourceManager.GetString("Shape", resourceCulture);
            }
        }

        internal static string ShapeCategory {
            get {
                return ResourceManager.GetString("ShapeCategory", resourceCulture);
            }
        }

        internal static string ShapeFormattingCategory {
            get {
                return ResourceManager.GetString("ShapeFormattingCategory", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap ShapeFormattingImages {
            get {
                object obj = ResourceManager.GetObject("ShapeFormattingImages", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string ShapeFormattingToolbarImages {
            get {
                return ResourceManager.GetString("ShapeFormattingToolbarImages", resourceCulture);
            }
        }

        internal static string ShapeFormattingToolbarText {
            get {
                return ResourceManager.GetString("ShapeFormattingToolbarText", resourceCulture);
            }
        }

        internal static string ShapeTags {
            get {
                return ResourceManager.GetString("ShapeTags", resourceCulture);
            }
        }

        internal static string ShapeTagsDesc {
            get {
                return ResourceManager.GetString("ShapeTagsDesc", resourceCulture);
            }
        }

        internal static string SheetCategory {
            get {
                return ResourceManager.GetString("SheetCategory", resourceCulture);
            }
        }

        internal static string SheetTemplateAddDesc {
            get {
                return ResourceManager.GetString("SheetTemplateAddDesc", resourceCulture);
            }
        }

        internal static System.Drawing.Icon SheetTemplateIcon {
            get {
                object obj = ResourceManager.GetObject("SheetTemplateIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static string SheetTemplates {
            get {
                return ResourceManager.GetString("SheetTemplates", resourceCulture);
            }
        }

        internal static string ShowAllVersions {
            get {
                return ResourceManager.GetString("ShowAllVersions", resourceCulture);
            }
        }

        internal static string ShowDataSheet {
            get {
                return ResourceManager.GetString("ShowDataSheet", resourceCulture);
            }
        }

        internal static string ShowFill {
            get {
                return ResourceManager.GetString("ShowFill", resourceCulture);
            }
        }

        internal static string ShowGrid {
            get {
                return ResourceManager.GetString("ShowGrid", resourceCulture);
            }
        }

        internal static string ShowGridAsLines {
            get {
                return ResourceManager.GetString("ShowGridAsLines", resourceCulture);
            }
        }

        internal static string ShowGridAsLinesDesc {
            get {
                return ResourceManager.GetString("ShowGridAsLinesDesc", resourceCulture);
            }
        }

        internal static string ShowGridDesc {
            get {
                return ResourceManager.GetString("ShowGridDesc", resourceCulture);
            }
        }

        internal static string ShowLatestVersions {
            get {
                return ResourceManager.GetString("ShowLatestVersions", resourceCulture);
            }
        }

        internal static string ShowLine {
            get {
                return ResourceManager.GetString("ShowLine", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap StateMachineImage {
            get {
                object obj = ResourceManager.GetObject("StateMachineImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string SymbolAlreadyExists {
            get {
                return ResourceManager.GetString("SymbolAlreadyExists", resourceCulture);
            }
        }

        internal static string SymbolAnalogTerminalColor {
            get {
                return ResourceManager.GetString("SymbolAnalogTerminalColor", resourceCulture);
            }
        }

        internal static string SymbolAnalogTerminalColorDesc {
            get {
                return ResourceManager.GetString("SymbolAnalogTerminalColorDesc", resourceCulture);
            }
        }

        internal static string SymbolAnnotationTerminalColor {
            get {
                return ResourceManager.GetString("SymbolAnnotationTerminalColor", resourceCulture);
            }
        }

        internal static string SymbolAnnotationTerminalColorDesc {
            get {
                return ResourceManager.GetString("SymbolAnnotationTerminalColorDesc", resourceCulture);
            }
        }

        internal static string SymbolDigitalTerminalColor {
            get {
                return ResourceManager.GetString("SymbolDigitalTerminalColor", resourceCulture);
            }
        }

        internal static string SymbolDigitalTerminalColorDesc {
            get {
                return ResourceManager.GetString("SymbolDigitalTerminalColorDesc", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap SymbolParamImage {
            get {
                object obj = ResourceManager.GetObject("SymbolParamImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string SymbolToolbox {
            get {
                return ResourceManager.GetString("SymbolToolbox", resourceCulture);
            }
        }

        internal static string SymbolWithWizardCaption {
            get {
                return ResourceManager.GetString("SymbolWithWizardCaption", resourceCulture);
            }
        }

        internal static string SymbolWithWizardDescription {
            get {
                return ResourceManager.GetString("SymbolWithWizardDescription", resourceCulture);
            }
        }

        internal static string SystemReferenceGuide {
            get {
                return ResourceManager.GetString("SystemReferenceGuide", resourceCulture);
            }
        }

        internal static string TabPageNotFound {
            get {
                return ResourceManager.GetString("TabPageNotFound", resourceCulture);
            }
        }

        internal static string TermAnalog {
            get {
                return ResourceManager.GetString("TermAnalog", resourceCulture);
            }
        }

        internal static string TermAnnotation {
            get {
                return ResourceManager.GetString("TermAnnotation", resourceCulture);
            }
        }

        internal static string TermClock {
            get {
                return ResourceManager.GetString("TermClock", resourceCulture);
            }
        }

        internal static string TermDigital {
            get {
                return ResourceManager.GetString("TermDigital", resourceCulture);
            }
        }

        internal static string TermDigitalInout {
            get {
                return ResourceManager.GetString("TermDigitalInout", resourceCulture);
            }
        }

        internal static string TermDigitalInput {
            get {
                return ResourceManager.GetString("TermDigitalInput", resourceCulture);
            }
        }

        internal static string TermDigitalOutput {
            get {
                return ResourceManager.GetString("TermDigitalOutput", resourceCulture);
            }
        }

        internal static string TerminalCategory {
            get {
                return ResourceManager.GetString("TerminalCategory", resourceCulture);
            }
        }

        internal static string TerminalConnectColor {
            get {
                return ResourceManager.GetString("TerminalConnectColor", resourceCulture);
            }
        }

        internal static string TerminalConnectColorDesc {
            get {
                return ResourceManager.GetString("TerminalConnectColorDesc", resourceCulture);
            }
        }

        internal static string TerminalContactColor {
            get {
                return ResourceManager.GetString("TerminalContactColor", resourceCulture);
            }
        }

        internal static string TerminalContactColorDesc {
            get {
                return ResourceManager.GetString("TerminalContactColorDesc", resourceCulture);
            }
        }

        internal static string TerminalFontColor {
            get {
                return ResourceManager.GetString("TerminalFontColor", resourceCulture);
            }
        }

        internal static string TerminalFontColorDesc {
            get {
                return ResourceManager.GetString("TerminalFontColorDesc", resourceCulture);
            }
        }

        internal static string TextTool {
            get {
                return ResourceManager.GetString("TextTool", resourceCulture);
            }
        }

        internal static string ToggleInstEnabledState {
            get {
                return ResourceManager.GetString("ToggleInstEnabledState", resourceCulture);
            }
        }

        internal static string TunerCannotSave {
            get {
                return ResourceManager.GetString("TunerCannotSave", resourceCulture);
            }
        }

        internal static string TunerCrash {
            get {
                return ResourceManager.GetString("TunerCrash", resourceCulture);
            }
        }

        internal static string TunerDllCaption {
            get {
                return ResourceManager.GetString("TunerDllCaption", resourceCulture);
            }
        }

        internal static string TunerDllDescription {
            get {
                return ResourceManager.GetString("TunerDllDescription", resourceCulture);
            }
        }

        internal static string TunerFileNotFound {
            get {
                return ResourceManager.GetString("TunerFileNotFound", resourceCulture);
            }
        }

        internal static string TunerNoClass {
            get {
                return ResourceManager.GetString("TunerNoClass", resourceCulture);
            }
        }

        internal static string TunerNullItem {
            get {
                return ResourceManager.GetString("TunerNullItem", resourceCulture);
            }
        }

        internal static string Underline {
            get {
                return ResourceManager.GetString("Underline", resourceCulture);
            }
        }

        internal static string Ungroup {
            get {
                return ResourceManager.GetString("Ungroup", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap UpdateImage {
            get {
                object obj = ResourceManager.GetObject("UpdateImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap VariableGreenImage {
            get {
                object obj = ResourceManager.GetObject("VariableGreenImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap VariableImage {
            get {
                object obj = ResourceManager.GetObject("VariableImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap VariablePurpleImage {
            get {
                object obj = ResourceManager.GetObject("VariablePurpleImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap VerilogTabImage {
            get {
                object obj = ResourceManager.GetObject("VerilogTabImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string WireBusSize {
            get {
                return ResourceManager.GetString("WireBusSize", resourceCulture);
            }
        }

        internal static string WireBusSizeDesc {
            get {
                return ResourceManager.GetString("WireBusSizeDesc", resourceCulture);
            }
        }

        internal static string WireCategory {
            get {
                return ResourceManager.GetString("WireCategory", resourceCulture);
            }
        }

        internal static string WireDotSize {
            get {
                return ResourceManager.GetString("WireDotSize", resourceCulture);
            }
        }

        internal static string WireDotSizeDesc {
            get {
                return ResourceManager.GetString("WireDotSizeDesc", resourceCulture);
            }
        }

        internal static string WireName {
            get {
                return ResourceManager.GetString("WireName", resourceCulture);
            }
        }

        internal static string WireSize {
            get {
                return ResourceManager.GetString("WireSize", resourceCulture);
            }
        }

        internal static string WireSizeDesc {
            get {
                return ResourceManager.GetString("WireSizeDesc", resourceCulture);
            }
        }

        internal static string WireTextColor {
            get {
                return ResourceManager.GetString("WireTextColor", resourceCulture);
            }
        }

        internal static string WireTextColorDesc {
            get {
                return ResourceManager.GetString("WireTextColorDesc", resourceCulture);
            }
        }

        internal static string Zoom {
            get {
                return ResourceManager.GetString("Zoom", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap ZoomIncursor {
            get {
                object obj = ResourceManager.GetObject("ZoomIncursor", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap ZoomOutCursor {
            get {
                object obj = ResourceManager.GetObject("ZoomOutCursor", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap data_sheet {
            get {
                object obj = ResourceManager.GetObject("data_sheet", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
