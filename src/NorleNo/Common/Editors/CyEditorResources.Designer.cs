namespace NorleNo.Common.Editors {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class CyEditorResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal CyEditorResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("NorleNo.Common.Editors.CyEditorResources", typeof(CyEditorResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap AdvancedEditor {
            get {
                object obj = ResourceManager.GetObject("AdvancedEditor", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Showing all items.
        /// </summary>
        internal static string AllItemsDisplayedText {
            get {
                return ResourceManager.GetString("AllItemsDisplayedText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A file with this name already exists..
        /// </summary>
        internal static string AlreadyExists {
            get {
                return ResourceManager.GetString("AlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to API C File.
        /// </summary>
        internal static string ApiCFileCaption {
            get {
                return ResourceManager.GetString("ApiCFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A C source file of the component API.
        /// </summary>
        internal static string ApiCFileDescription {
            get {
                return ResourceManager.GetString("ApiCFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to API Header File.
        /// </summary>
        internal static string ApiHeaderFileCaption {
            get {
                return ResourceManager.GetString("ApiHeaderFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A header file of the component API.
        /// </summary>
        internal static string ApiHeaderFileDescription {
            get {
                return ResourceManager.GetString("ApiHeaderFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon asmIcon {
            get {
                object obj = ResourceManager.GetObject("asmIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Assembly Editor.
        /// </summary>
        internal static string AssemblyEditorMode {
            get {
                return ResourceManager.GetString("AssemblyEditorMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap BookmarkImage {
            get {
                object obj = ResourceManager.GetObject("BookmarkImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot find the symbol{0}'..
        /// </summary>
        internal static string CannotFindSymbol {
            get {
                return ResourceManager.GetString("CannotFindSymbol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to C File.
        /// </summary>
        internal static string CFileCaption {
            get {
                return ResourceManager.GetString("CFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A C source file.
        /// </summary>
        internal static string cFileDescription {
            get {
                return ResourceManager.GetString("cFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to C Editor.
        /// </summary>
        internal static string CFileEditorMode {
            get {
                return ResourceManager.GetString("CFileEditorMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon cIcon {
            get {
                object obj = ResourceManager.GetObject("cIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to cfile.
        /// </summary>
        internal static string CNameTemplateWithoutExtension {
            get {
                return ResourceManager.GetString("CNameTemplateWithoutExtension", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Code E&amp;xplorer.
        /// </summary>
        internal static string CodeExplorerCmdText {
            get {
                return ResourceManager.GetString("CodeExplorerCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Code Explorer.
        /// </summary>
        internal static string CodeOutlining {
            get {
                return ResourceManager.GetString("CodeOutlining", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap collapse_all {
            get {
                object obj = ResourceManager.GetObject("collapse_all", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Common.
        /// </summary>
        internal static string Common {
            get {
                return ResourceManager.GetString("Common", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Galdenia.
        /// </summary>
        internal static string CompanyName {
            get {
                return ResourceManager.GetString("CompanyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The component already has a control file..
        /// </summary>
        internal static string ControlFileAlreadyExists {
            get {
                return ResourceManager.GetString("ControlFileAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Control File.
        /// </summary>
        internal static string ControlFileCaption {
            get {
                return ResourceManager.GetString("ControlFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A control file of the component.
        /// </summary>
        internal static string ControlFileDescription {
            get {
                return ResourceManager.GetString("ControlFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CSharp.
        /// </summary>
        internal static string CSharp {
            get {
                return ResourceManager.GetString("CSharp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to C# Editor.
        /// </summary>
        internal static string CSharpEditorMode {
            get {
                return ResourceManager.GetString("CSharpEditorMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to C# File.
        /// </summary>
        internal static string CSharpFileCaption {
            get {
                return ResourceManager.GetString("CSharpFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A C# source file.
        /// </summary>
        internal static string CSharpFileDescription {
            get {
                return ResourceManager.GetString("CSharpFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to C# files.
        /// </summary>
        internal static string CSharpFilterText {
            get {
                return ResourceManager.GetString("CSharpFilterText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon CSharpIcon {
            get {
                object obj = ResourceManager.GetObject("CSharpIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to csfile.
        /// </summary>
        internal static string CSharpNameTemplateWithoutExtension {
            get {
                return ResourceManager.GetString("CSharpNameTemplateWithoutExtension", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon CtrIcon {
            get {
                object obj = ResourceManager.GetObject("CtrIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add Access Watchpoint.
        /// </summary>
        internal static string DebugAddAccessWatchPoint {
            get {
                return ResourceManager.GetString("DebugAddAccessWatchPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add Read Watchpoint.
        /// </summary>
        internal static string DebugAddReadWatchPoint {
            get {
                return ResourceManager.GetString("DebugAddReadWatchPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add Watch.
        /// </summary>
        internal static string DebugAddWatch {
            get {
                return ResourceManager.GetString("DebugAddWatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Watchpoint.
        /// </summary>
        internal static string DebugAddWatchPoint {
            get {
                return ResourceManager.GetString("DebugAddWatchPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add Write Watchpoint.
        /// </summary>
        internal static string DebugAddWriteWatchPoint {
            get {
                return ResourceManager.GetString("DebugAddWriteWatchPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert Breakpoint.
        /// </summary>
        internal static string DebugInsBreak {
            get {
                return ResourceManager.GetString("DebugInsBreak", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Run to Cursor.
        /// </summary>
        internal static string DebugRunCursor {
            get {
                return ResourceManager.GetString("DebugRunCursor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set Next Statement.
        /// </summary>
        internal static string DebugSetNextInsn {
            get {
                return ResourceManager.GetString("DebugSetNextInsn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert Temporary Breakpoint.
        /// </summary>
        internal static string DebugTempBreak {
            get {
                return ResourceManager.GetString("DebugTempBreak", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DMA Capability File.
        /// </summary>
        internal static string DMACapabilityCaption {
            get {
                return ResourceManager.GetString("DMACapabilityCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An XML file that describes the DMA capabilities of the component.
        /// </summary>
        internal static string DMACapabilityDescription {
            get {
                return ResourceManager.GetString("DMACapabilityDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Document File.
        /// </summary>
        internal static string DocFileCaption {
            get {
                return ResourceManager.GetString("DocFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A documentation file of the component.
        /// </summary>
        internal static string DocFileDescription {
            get {
                return ResourceManager.GetString("DocFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to document.
        /// </summary>
        internal static string DocNameTemplateWithoutExtension {
            get {
                return ResourceManager.GetString("DocNameTemplateWithoutExtension", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Text Editor.
        /// </summary>
        internal static string EditorFactoryPluginName {
            get {
                return ResourceManager.GetString("EditorFactoryPluginName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edits source code, markup and text files.
        /// </summary>
        internal static string EditorFactoyPluginDescription {
            get {
                return ResourceManager.GetString("EditorFactoyPluginDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Exclude File.
        /// </summary>
        internal static string ExcludeFileCaption {
            get {
                return ResourceManager.GetString("ExcludeFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A file that lists what the component leaves out.
        /// </summary>
        internal static string ExcludeFileDescription {
            get {
                return ResourceManager.GetString("ExcludeFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon ExcludeIcon {
            get {
                object obj = ResourceManager.GetObject("ExcludeIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap expand_all {
            get {
                object obj = ResourceManager.GetObject("expand_all", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Find All References.
        /// </summary>
        internal static string FindAllReferences {
            get {
                return ResourceManager.GetString("FindAllReferences", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Find and Replace.
        /// </summary>
        internal static string FindReplace {
            get {
                return ResourceManager.GetString("FindReplace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to GNU ARM Assembly File.
        /// </summary>
        internal static string GnuArmAssemblyFileCaption {
            get {
                return ResourceManager.GetString("GnuArmAssemblyFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An assembly file for the GNU ARM assembler.
        /// </summary>
        internal static string GnuArmAssemblyFileDescription {
            get {
                return ResourceManager.GetString("GnuArmAssemblyFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to GNU ARM assembly files.
        /// </summary>
        internal static string GnuArmAssemblyFileFilterText {
            get {
                return ResourceManager.GetString("GnuArmAssemblyFileFilterText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to asmfile.
        /// </summary>
        internal static string GnuArmAssemblyFileNameTemplateWithoutExtension {
            get {
                return ResourceManager.GetString("GnuArmAssemblyFileNameTemplateWithoutExtension", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to GNU Cortex-M0 Library.
        /// </summary>
        internal static string GNUCM0LibFileCaption {
            get {
                return ResourceManager.GetString("GNUCM0LibFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A GNU library built for Cortex-M0.
        /// </summary>
        internal static string GNUCM0LibFileDescription {
            get {
                return ResourceManager.GetString("GNUCM0LibFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to libgnucm0.
        /// </summary>
        internal static string GNUCM0LibTemplateNoExt {
            get {
                return ResourceManager.GetString("GNUCM0LibTemplateNoExt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to GNU Cortex-M0+ Library.
        /// </summary>
        internal static string GNUCM0pLibFileCaption {
            get {
                return ResourceManager.GetString("GNUCM0pLibFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A GNU library built for Cortex-M0+.
        /// </summary>
        internal static string GNUCM0pLibFileDescription {
            get {
                return ResourceManager.GetString("GNUCM0pLibFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to libgnucm0p.
        /// </summary>
        internal static string GNUCM0pLibTemplateNoExt {
            get {
                return ResourceManager.GetString("GNUCM0pLibTemplateNoExt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to GNU Cortex-M3 Library.
        /// </summary>
        internal static string GNUCM3LibFileCaption {
            get {
                return ResourceManager.GetString("GNUCM3LibFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A GNU library built for Cortex-M3.
        /// </summary>
        internal static string GNUCM3LibFileDescription {
            get {
                return ResourceManager.GetString("GNUCM3LibFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to libgnucm3.
        /// </summary>
        internal static string GNUCM3LibTemplateNoExt {
            get {
                return ResourceManager.GetString("GNUCM3LibTemplateNoExt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to GNU Cortex-M4 Library.
        /// </summary>
        internal static string GNUCM4LibFileCaption {
            get {
                return ResourceManager.GetString("GNUCM4LibFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A GNU library built for Cortex-M4.
        /// </summary>
        internal static string GNUCM4LibFileDescription {
            get {
                return ResourceManager.GetString("GNUCM4LibFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to libgnucm4.
        /// </summary>
        internal static string GNUCM4LibTemplateNoExt {
            get {
                return ResourceManager.GetString("GNUCM4LibTemplateNoExt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to GNU Cortex-M7 Library.
        /// </summary>
        internal static string GNUCM7LibFileCaption {
            get {
                return ResourceManager.GetString("GNUCM7LibFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A GNU library built for Cortex-M7.
        /// </summary>
        internal static string GNUCM7LibFileDescription {
            get {
                return ResourceManager.GetString("GNUCM7LibFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to libgnucm7.
        /// </summary>
        internal static string GNUCM7LibTemplateNoExt {
            get {
                return ResourceManager.GetString("GNUCM7LibTemplateNoExt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Navigate Backward.
        /// </summary>
        internal static string GoBack {
            get {
                return ResourceManager.GetString("GoBack", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Navigate Forward.
        /// </summary>
        internal static string GoForward {
            get {
                return ResourceManager.GetString("GoForward", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Go To Declaration.
        /// </summary>
        internal static string GotoDeclaration {
            get {
                return ResourceManager.GetString("GotoDeclaration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Go To Definition.
        /// </summary>
        internal static string GotoDefinition {
            get {
                return ResourceManager.GetString("GotoDefinition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Header File.
        /// </summary>
        internal static string HeaderFileCaption {
            get {
                return ResourceManager.GetString("HeaderFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A C header file.
        /// </summary>
        internal static string headerFileDescription {
            get {
                return ResourceManager.GetString("headerFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Header files.
        /// </summary>
        internal static string HeaderFileFlterText {
            get {
                return ResourceManager.GetString("HeaderFileFlterText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to header.
        /// </summary>
        internal static string HeaderFileNameTemplateWithoutExtension {
            get {
                return ResourceManager.GetString("HeaderFileNameTemplateWithoutExtension", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon headerIcon {
            get {
                object obj = ResourceManager.GetObject("headerIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HTML Editor.
        /// </summary>
        internal static string HtmlEditorMode {
            get {
                return ResourceManager.GetString("HtmlEditorMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HTML File.
        /// </summary>
        internal static string HtmlFileCaption {
            get {
                return ResourceManager.GetString("HtmlFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An HTML file.
        /// </summary>
        internal static string HtmlFileDescription {
            get {
                return ResourceManager.GetString("HtmlFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HTML files.
        /// </summary>
        internal static string HtmlFilterText {
            get {
                return ResourceManager.GetString("HtmlFilterText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon HtmlIcon {
            get {
                object obj = ResourceManager.GetObject("HtmlIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IAR Cortex-M0 Library.
        /// </summary>
        internal static string IARCM0LibFileCaption {
            get {
                return ResourceManager.GetString("IARCM0LibFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A IAR library built for Cortex-M0.
        /// </summary>
        internal static string IARCM0LibFileDescription {
            get {
                return ResourceManager.GetString("IARCM0LibFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to libiarcm0.
        /// </summary>
        internal static string IARCM0LibTemplateNoExt {
            get {
                return ResourceManager.GetString("IARCM0LibTemplateNoExt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IAR Cortex-M0+ Library.
        /// </summary>
        internal static string IARCM0pLibFileCaption {
            get {
                return ResourceManager.GetString("IARCM0pLibFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A IAR library built for Cortex-M0+.
        /// </summary>
        internal static string IARCM0pLibFileDescription {
            get {
                return ResourceManager.GetString("IARCM0pLibFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to libiarcm0p.
        /// </summary>
        internal static string IARCM0pLibTemplateNoExt {
            get {
                return ResourceManager.GetString("IARCM0pLibTemplateNoExt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IAR Cortex-M3 Library.
        /// </summary>
        internal static string IARCM3LibFileCaption {
            get {
                return ResourceManager.GetString("IARCM3LibFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A IAR library built for Cortex-M3.
        /// </summary>
        internal static string IARCM3LibFileDescription {
            get {
                return ResourceManager.GetString("IARCM3LibFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to libiarcm3.
        /// </summary>
        internal static string IARCM3LibTemplateNoExt {
            get {
                return ResourceManager.GetString("IARCM3LibTemplateNoExt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IAR Cortex-M4 Library.
        /// </summary>
        internal static string IARCM4LibFileCaption {
            get {
                return ResourceManager.GetString("IARCM4LibFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A IAR library built for Cortex-M4.
        /// </summary>
        internal static string IARCM4LibFileDescription {
            get {
                return ResourceManager.GetString("IARCM4LibFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to libiarcm4.
        /// </summary>
        internal static string IARCM4LibTemplateNoExt {
            get {
                return ResourceManager.GetString("IARCM4LibTemplateNoExt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IAR Cortex-M7 Library.
        /// </summary>
        internal static string IARCM7LibFileCaption {
            get {
                return ResourceManager.GetString("IARCM7LibFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A IAR library built for Cortex-M7.
        /// </summary>
        internal static string IARCM7LibFileDescription {
            get {
                return ResourceManager.GetString("IARCM7LibFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to libiarcm7.
        /// </summary>
        internal static string IARCM7LibTemplateNoExt {
            get {
                return ResourceManager.GetString("IARCM7LibTemplateNoExt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Java Editor.
        /// </summary>
        internal static string JavaEditorMode {
            get {
                return ResourceManager.GetString("JavaEditorMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Java File.
        /// </summary>
        internal static string JavaFileCaption {
            get {
                return ResourceManager.GetString("JavaFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Java files.
        /// </summary>
        internal static string JavaFilterText {
            get {
                return ResourceManager.GetString("JavaFilterText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 8051 assembly files.
        /// </summary>
        internal static string Keil8051AssemblyFileFilterText {
            get {
                return ResourceManager.GetString("Keil8051AssemblyFileFilterText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 8051 Assembly File.
        /// </summary>
        internal static string KeilAssemblyFileCaption {
            get {
                return ResourceManager.GetString("KeilAssemblyFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An assembly file for the 8051 assembler.
        /// </summary>
        internal static string KeilAssemblyFileDescription {
            get {
                return ResourceManager.GetString("KeilAssemblyFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to asmfile.
        /// </summary>
        internal static string KeilAssemblyFileNameTemplateWithoutExtension {
            get {
                return ResourceManager.GetString("KeilAssemblyFileNameTemplateWithoutExtension", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 8051 Library.
        /// </summary>
        internal static string KeilLibFileCaption {
            get {
                return ResourceManager.GetString("KeilLibFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A library for the 8051 linker.
        /// </summary>
        internal static string KeilLibFileDescription {
            get {
                return ResourceManager.GetString("KeilLibFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to lib8051.
        /// </summary>
        internal static string KeilLibTemplateNoExt {
            get {
                return ResourceManager.GetString("KeilLibTemplateNoExt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon lib_icon {
            get {
                object obj = ResourceManager.GetObject("lib_icon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MDK ARM Assembly File.
        /// </summary>
        internal static string MDKArmAsmFileCaption {
            get {
                return ResourceManager.GetString("MDKArmAsmFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An assembly file for the MDK ARM assembler.
        /// </summary>
        internal static string MDKArmAsmFileDescription {
            get {
                return ResourceManager.GetString("MDKArmAsmFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MDK ARM assembly files.
        /// </summary>
        internal static string MDKArmAsmFileFilterText {
            get {
                return ResourceManager.GetString("MDKArmAsmFileFilterText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to asmfile.
        /// </summary>
        internal static string MDKArmAsmFileNameTemplateWithoutExtension {
            get {
                return ResourceManager.GetString("MDKArmAsmFileNameTemplateWithoutExtension", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MDK Cortex-M0 Library.
        /// </summary>
        internal static string MDKCM0LibFileCaption {
            get {
                return ResourceManager.GetString("MDKCM0LibFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A MDK library built for Cortex-M0.
        /// </summary>
        internal static string MDKCM0LibFileDescription {
            get {
                return ResourceManager.GetString("MDKCM0LibFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to libmdkcm0.
        /// </summary>
        internal static string MDKCM0LibTemplateNoExt {
            get {
                return ResourceManager.GetString("MDKCM0LibTemplateNoExt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MDK Cortex-M0+ Library.
        /// </summary>
        internal static string MDKCM0pLibFileCaption {
            get {
                return ResourceManager.GetString("MDKCM0pLibFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A MDK library built for Cortex-M0+.
        /// </summary>
        internal static string MDKCM0pLibFileDescription {
            get {
                return ResourceManager.GetString("MDKCM0pLibFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to libmdkcm0p.
        /// </summary>
        internal static string MDKCM0pLibTemplateNoExt {
            get {
                return ResourceManager.GetString("MDKCM0pLibTemplateNoExt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MDK Cortex-M3 Library.
        /// </summary>
        internal static string MDKCM3LibFileCaption {
            get {
                return ResourceManager.GetString("MDKCM3LibFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A MDK library built for Cortex-M3.
        /// </summary>
        internal static string MDKCM3LibFileDescription {
            get {
                return ResourceManager.GetString("MDKCM3LibFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to libmdkcm3.
        /// </summary>
        internal static string MDKCM3LibTemplateNoExt {
            get {
                return ResourceManager.GetString("MDKCM3LibTemplateNoExt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MDK Cortex-M4 Library.
        /// </summary>
        internal static string MDKCM4LibFileCaption {
            get {
                return ResourceManager.GetString("MDKCM4LibFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A MDK library built for Cortex-M4.
        /// </summary>
        internal static string MDKCM4LibFileDescription {
            get {
                return ResourceManager.GetString("MDKCM4LibFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to libmdkcm4.
        /// </summary>
        internal static string MDKCM4LibTemplateNoExt {
            get {
                return ResourceManager.GetString("MDKCM4LibTemplateNoExt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MDK Cortex-M7 Library.
        /// </summary>
        internal static string MDKCM7LibFileCaption {
            get {
                return ResourceManager.GetString("MDKCM7LibFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A MDK library built for Cortex-M7.
        /// </summary>
        internal static string MDKCM7LibFileDescription {
            get {
                return ResourceManager.GetString("MDKCM7LibFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to libmdkcm7.
        /// </summary>
        internal static string MDKCM7LibTemplateNoExt {
            get {
                return ResourceManager.GetString("MDKCM7LibTemplateNoExt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No matches found.
        /// </summary>
        internal static string NoMatchesFound {
            get {
                return ResourceManager.GetString("NoMatchesFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Showing all items except macros.
        /// </summary>
        internal static string NonMacroItemsDisplayedText {
            get {
                return ResourceManager.GetString("NonMacroItemsDisplayedText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Showing macros only.
        /// </summary>
        internal static string OnlyMacroItemsDisplayedText {
            get {
                return ResourceManager.GetString("OnlyMacroItemsDisplayedText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Perl Editor.
        /// </summary>
        internal static string PerlEditorMode {
            get {
                return ResourceManager.GetString("PerlEditorMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Perl File.
        /// </summary>
        internal static string PerlFileCaption {
            get {
                return ResourceManager.GetString("PerlFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Perl files.
        /// </summary>
        internal static string PerlFilterText {
            get {
                return ResourceManager.GetString("PerlFilterText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file is read-only; nothing can be replaced in it..
        /// </summary>
        internal static string ReplaceInLockedFileError {
            get {
                return ResourceManager.GetString("ReplaceInLockedFileError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report Editor.
        /// </summary>
        internal static string ReportEditorMode {
            get {
                return ResourceManager.GetString("ReportEditorMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report File.
        /// </summary>
        internal static string ReportFileCaption {
            get {
                return ResourceManager.GetString("ReportFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report files.
        /// </summary>
        internal static string ReportFileFitlerText {
            get {
                return ResourceManager.GetString("ReportFileFitlerText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resource File.
        /// </summary>
        internal static string ResxFileCaption {
            get {
                return ResourceManager.GetString("ResxFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A .NET resource file.
        /// </summary>
        internal static string ResxFileDescription {
            get {
                return ResourceManager.GetString("ResxFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to resources.
        /// </summary>
        internal static string ResxNameTemplateWithoutExtension {
            get {
                return ResourceManager.GetString("ResxNameTemplateWithoutExtension", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap sort {
            get {
                object obj = ResourceManager.GetObject("sort", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap sort_alphabetical {
            get {
                object obj = ResourceManager.GetObject("sort_alphabetical", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap sort_position {
            get {
                object obj = ResourceManager.GetObject("sort_position", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to source.
        /// </summary>
        internal static string SourceFileNameTemplateWithoutExtension {
            get {
                return ResourceManager.GetString("SourceFileNameTemplateWithoutExtension", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to C source files.
        /// </summary>
        internal static string SourceFilesFilterText {
            get {
                return ResourceManager.GetString("SourceFilesFilterText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap text_edit {
            get {
                object obj = ResourceManager.GetObject("text_edit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Text Editor.
        /// </summary>
        internal static string TextEditorMode {
            get {
                return ResourceManager.GetString("TextEditorMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Text File.
        /// </summary>
        internal static string TextFileCaption {
            get {
                return ResourceManager.GetString("TextFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A plain text file.
        /// </summary>
        internal static string textFileDescription {
            get {
                return ResourceManager.GetString("textFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to text.
        /// </summary>
        internal static string TextFileNameTemplateWithoutExtension {
            get {
                return ResourceManager.GetString("TextFileNameTemplateWithoutExtension", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Text files.
        /// </summary>
        internal static string TextFilesFilterText {
            get {
                return ResourceManager.GetString("TextFilesFilterText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon textIcon {
            get {
                object obj = ResourceManager.GetObject("textIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap tree_expand {
            get {
                object obj = ResourceManager.GetObject("tree_expand", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to VB.NET Editor.
        /// </summary>
        internal static string VbDotNetEditorMode {
            get {
                return ResourceManager.GetString("VbDotNetEditorMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to VB.NET File.
        /// </summary>
        internal static string VbDotNetFileCaption {
            get {
                return ResourceManager.GetString("VbDotNetFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to VB.NET files.
        /// </summary>
        internal static string VbDotNetFilterText {
            get {
                return ResourceManager.GetString("VbDotNetFilterText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon verilog {
            get {
                object obj = ResourceManager.GetObject("verilog", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Verilog Editor.
        /// </summary>
        internal static string VerilogEditorMode {
            get {
                return ResourceManager.GetString("VerilogEditorMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The component already has a Verilog file..
        /// </summary>
        internal static string VerilogFileAlreadyExists {
            get {
                return ResourceManager.GetString("VerilogFileAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Verilog File.
        /// </summary>
        internal static string VerilogFileCaption {
            get {
                return ResourceManager.GetString("VerilogFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A Verilog file of the component.
        /// </summary>
        internal static string VerilogFileDescription {
            get {
                return ResourceManager.GetString("VerilogFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Verilog files.
        /// </summary>
        internal static string VerilogFilterText {
            get {
                return ResourceManager.GetString("VerilogFilterText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to verilog.
        /// </summary>
        internal static string VerilogNameTemplateWithoutFileExtension {
            get {
                return ResourceManager.GetString("VerilogNameTemplateWithoutFileExtension", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to xmlfile.
        /// </summary>
        internal static string WebfileNameTemplateWithoutExtension {
            get {
                return ResourceManager.GetString("WebfileNameTemplateWithoutExtension", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to XML Debug File.
        /// </summary>
        internal static string XmlDebugFileCaption {
            get {
                return ResourceManager.GetString("XmlDebugFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An XML file that describes the component to the debugger.
        /// </summary>
        internal static string XmlDebugFileDescription {
            get {
                return ResourceManager.GetString("XmlDebugFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to XML Editor.
        /// </summary>
        internal static string XmlEditorMode {
            get {
                return ResourceManager.GetString("XmlEditorMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to XML File.
        /// </summary>
        internal static string XmlFileCaption {
            get {
                return ResourceManager.GetString("XmlFileCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An XML file.
        /// </summary>
        internal static string XmlFileDescription {
            get {
                return ResourceManager.GetString("XmlFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to XML files.
        /// </summary>
        internal static string XmlFilterText {
            get {
                return ResourceManager.GetString("XmlFilterText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon XmlIcon {
            get {
                object obj = ResourceManager.GetObject("XmlIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
    }
}
