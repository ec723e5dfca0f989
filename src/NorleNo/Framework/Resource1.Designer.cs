namespace NorleNo.Framework {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Written by hand in the style of the StronglyTypedResourceBuilder output; the names
    // are those the code uses, the values are in Resource1.resx.
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resource1 {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resource1() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("NorleNo.Framework.Resource1", typeof(Resource1).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &amp;About.
        /// </summary>
        public static string AboutCmdText {
            get {
                return ResourceManager.GetString("AboutCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All Open Documents.
        /// </summary>
        public static string AllOpenDoc {
            get {
                return ResourceManager.GetString("AllOpenDoc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No source control.
        /// </summary>
        public static string AnonymousSCC {
            get {
                return ResourceManager.GetString("AnonymousSCC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap bar1 {
            get {
                object obj = ResourceManager.GetObject("bar1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap bar2 {
            get {
                object obj = ResourceManager.GetObject("bar2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap BeginPanCursorImage {
            get {
                object obj = ResourceManager.GetObject("BeginPanCursorImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Component Author Guide.
        /// </summary>
        public static string CagCmdText {
            get {
                return ResourceManager.GetString("CagCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Component Author Reference Guide.
        /// </summary>
        public static string CargCmdText {
            get {
                return ResourceManager.GetString("CargCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The component datasheet manager is not installed. The docume....
        /// </summary>
        public static string CDMNotInstalledText {
            get {
                return ResourceManager.GetString("CDMNotInstalledText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Datasheet Manager Not Installed.
        /// </summary>
        public static string CDMNotInstalledTitle {
            get {
                return ResourceManager.GetString("CDMNotInstalledTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to https://www.galdenia.example/datasheets/zh.
        /// </summary>
        public static string CdsChinese {
            get {
                return ResourceManager.GetString("CdsChinese", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to https://www.galdenia.example/datasheets/ja.
        /// </summary>
        public static string CdsJapanese {
            get {
                return ResourceManager.GetString("CdsJapanese", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Component Datasheets (Chinese).
        /// </summary>
        public static string ChineseLanguageComponentDatasheetsCmdText {
            get {
                return ResourceManager.GetString("ChineseLanguageComponentDatasheetsCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Chinese Translations.
        /// </summary>
        public static string ChineseLanguageTranslationCmdText {
            get {
                return ResourceManager.GetString("ChineseLanguageTranslationCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap clear_all {
            get {
                object obj = ResourceManager.GetObject("clear_all", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to closing.
        /// </summary>
        public static string closing {
            get {
                return ResourceManager.GetString("closing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Developer Community.
        /// </summary>
        public static string CommunityText {
            get {
                return ResourceManager.GetString("CommunityText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to https://www.galdenia.example/community.
        /// </summary>
        public static string CommunityURL {
            get {
                return ResourceManager.GetString("CommunityURL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Custom.
        /// </summary>
        public static string ControlColorCustom {
            get {
                return ResourceManager.GetString("ControlColorCustom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default.
        /// </summary>
        public static string ControlColorDefault {
            get {
                return ResourceManager.GetString("ControlColorDefault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Create a Support Case.
        /// </summary>
        public static string CreateCaseCmdText {
            get {
                return ResourceManager.GetString("CreateCaseCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Create a support case.
        /// </summary>
        public static string CreateCaseText {
            get {
                return ResourceManager.GetString("CreateCaseText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to https://www.galdenia.example/support/case/new.
        /// </summary>
        public static string CreateCaseURL {
            get {
                return ResourceManager.GetString("CreateCaseURL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to https://www.galdenia.example/docs/user-guide/zh.
        /// </summary>
        public static string CreatorUG_ZHURL {
            get {
                return ResourceManager.GetString("CreatorUG_ZHURL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User Guide.
        /// </summary>
        public static string CreatorUGCmdText {
            get {
                return ResourceManager.GetString("CreatorUGCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to https://www.galdenia.example/docs/user-guide.
        /// </summary>
        public static string CreatorUGURL {
            get {
                return ResourceManager.GetString("CreatorUGURL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Current Document.
        /// </summary>
        public static string CurrentDoc {
            get {
                return ResourceManager.GetString("CurrentDoc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Current Window.
        /// </summary>
        public static string CurrentWindow {
            get {
                return ResourceManager.GetString("CurrentWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Send basic information about the installed tools and the com....
        /// </summary>
        public static string DataCollectionLvl1 {
            get {
                return ResourceManager.GetString("DataCollectionLvl1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Basic.
        /// </summary>
        public static string DataCollectionLvl1Title {
            get {
                return ResourceManager.GetString("DataCollectionLvl1Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Send basic information and how the features of the tools are....
        /// </summary>
        public static string DataCollectionLvl2 {
            get {
                return ResourceManager.GetString("DataCollectionLvl2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Standard.
        /// </summary>
        public static string DataCollectionLvl2Title {
            get {
                return ResourceManager.GetString("DataCollectionLvl2Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Send basic information, feature use and the devices and comp....
        /// </summary>
        public static string DataCollectionLvl3 {
            get {
                return ResourceManager.GetString("DataCollectionLvl3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Full.
        /// </summary>
        public static string DataCollectionLvl3Title {
            get {
                return ResourceManager.GetString("DataCollectionLvl3Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Device &amp;Datasheets.
        /// </summary>
        public static string DatasheetCmdText {
            get {
                return ResourceManager.GetString("DatasheetCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No datasheet is available for this item..
        /// </summary>
        public static string DatasheetNotAvailable {
            get {
                return ResourceManager.GetString("DatasheetNotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to https://www.galdenia.example/datasheets.
        /// </summary>
        public static string DatasheetURL {
            get {
                return ResourceManager.GetString("DatasheetURL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  [locked by the debugger].
        /// </summary>
        public static string DebuggerLockedMsg {
            get {
                return ResourceManager.GetString("DebuggerLockedMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Always show documents in the datasheet manager.
        /// </summary>
        public static string DisplayInCDMText {
            get {
                return ResourceManager.GetString("DisplayInCDMText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap DocumentImages {
            get {
                object obj = ResourceManager.GetObject("DocumentImages", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The document was not found..
        /// </summary>
        public static string DocumentNotFound {
            get {
                return ResourceManager.GetString("DocumentNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do not show this notice again.
        /// </summary>
        public static string DontShowNoticeAgain {
            get {
                return ResourceManager.GetString("DontShowNoticeAgain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Datapath Configuration Tool.
        /// </summary>
        public static string DPConfigCmdText {
            get {
                return ResourceManager.GetString("DPConfigCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Environment.
        /// </summary>
        public static string Environment {
            get {
                return ResourceManager.GetString("Environment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        public static string error {
            get {
                return ResourceManager.GetString("error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Send &amp;Feedback.
        /// </summary>
        public static string FeedbackCmdText {
            get {
                return ResourceManager.GetString("FeedbackCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The following files have changes. Save them before {0}?.
        /// </summary>
        public static string FilesNeedSavingBeforeCloseMsg {
            get {
                return ResourceManager.GetString("FilesNeedSavingBeforeCloseMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clear All.
        /// </summary>
        public static string FRCLearAll {
            get {
                return ResourceManager.GetString("FRCLearAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Go to Current Line.
        /// </summary>
        public static string FRCurrentLine {
            get {
                return ResourceManager.GetString("FRCurrentLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Go to Next Line.
        /// </summary>
        public static string FRNextLine {
            get {
                return ResourceManager.GetString("FRNextLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Go to Previous Line.
        /// </summary>
        public static string FRPreviousLine {
            get {
                return ResourceManager.GetString("FRPreviousLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stop Find.
        /// </summary>
        public static string FRStopBackground {
            get {
                return ResourceManager.GetString("FRStopBackground", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Galdenia Semiconductor.
        /// </summary>
        public static string Galdenia {
            get {
                return ResourceManager.GetString("Galdenia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This file is installed with the product and cannot be change....
        /// </summary>
        public static string GaldeniaInstalledMsg {
            get {
                return ResourceManager.GetString("GaldeniaInstalledMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Assembler (as).
        /// </summary>
        public static string GccAsHelpCmdTxt {
            get {
                return ResourceManager.GetString("GccAsHelpCmdTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to C Preprocessor (cpp).
        /// </summary>
        public static string GccCppHelpCmdTxt {
            get {
                return ResourceManager.GetString("GccCppHelpCmdTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to C Preprocessor Internals.
        /// </summary>
        public static string GccCppInternalsHelpCmdTxt {
            get {
                return ResourceManager.GetString("GccCppInternalsHelpCmdTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Compiler (gcc).
        /// </summary>
        public static string GccHelpCmdText {
            get {
                return ResourceManager.GetString("GccHelpCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Compiler Internals.
        /// </summary>
        public static string GccInternalsHelpCmdTxt {
            get {
                return ResourceManager.GetString("GccInternalsHelpCmdTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Linker (ld).
        /// </summary>
        public static string GccLdHelpCmdTxt {
            get {
                return ResourceManager.GetString("GccLdHelpCmdTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to C Library (newlib).
        /// </summary>
        public static string GccLibcHelpCmdTxt {
            get {
                return ResourceManager.GetString("GccLibcHelpCmdTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &amp;GCC Documentation.
        /// </summary>
        public static string GccMainHelpCmdTxt {
            get {
                return ResourceManager.GetString("GccMainHelpCmdTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to General.
        /// </summary>
        public static string General {
            get {
                return ResourceManager.GetString("General", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The given name is not a full, canonical path..
        /// </summary>
        public static string GivenNameNotCanonical {
            get {
                return ResourceManager.GetString("GivenNameNotCanonical", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap goto_current_line {
            get {
                object obj = ResourceManager.GetObject("goto_current_line", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap goto_next {
            get {
                object obj = ResourceManager.GetObject("goto_next", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap goto_previous {
            get {
                object obj = ResourceManager.GetObject("goto_previous", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} Files.
        /// </summary>
        public static string GroupFormatString {
            get {
                return ResourceManager.GetString("GroupFormatString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Info.
        /// </summary>
        public static string info {
            get {
                return ResourceManager.GetString("info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to https://www.galdenia.example/intro/creator.
        /// </summary>
        public static string IntroToCreatorURL {
            get {
                return ResourceManager.GetString("IntroToCreatorURL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to https://www.galdenia.example/intro/privono3.
        /// </summary>
        public static string IntroToPrivoNo3URL {
            get {
                return ResourceManager.GetString("IntroToPrivoNo3URL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to https://www.galdenia.example/intro/privono4.
        /// </summary>
        public static string IntroToPrivoNo4URL {
            get {
                return ResourceManager.GetString("IntroToPrivoNo4URL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to https://www.galdenia.example/intro/privono5lp.
        /// </summary>
        public static string IntroToPrivoNo5LPURL {
            get {
                return ResourceManager.GetString("IntroToPrivoNo5LPURL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to https://www.galdenia.example/intro/privono-ble.
        /// </summary>
        public static string IntroToPrivoNoBleURL {
            get {
                return ResourceManager.GetString("IntroToPrivoNoBleURL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to https://www.galdenia.example/intro/proc-ble.
        /// </summary>
        public static string IntroToPRoCBleURL {
            get {
                return ResourceManager.GetString("IntroToPRoCBleURL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to https://www.galdenia.example/intro/psoc.
        /// </summary>
        public static string IntroToPSoCURL {
            get {
                return ResourceManager.GetString("IntroToPSoCURL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Component Datasheets (Japanese).
        /// </summary>
        public static string JapaneseLanguageComponentDatasheetsCmdText {
            get {
                return ResourceManager.GetString("JapaneseLanguageComponentDatasheetsCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Japanese Translations.
        /// </summary>
        public static string JapaneseLanguageTranslationsCmdText {
            get {
                return ResourceManager.GetString("JapaneseLanguageTranslationsCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &amp;Knowledge Base.
        /// </summary>
        public static string KnowledgebaseCmdText {
            get {
                return ResourceManager.GetString("KnowledgebaseCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Knowledge base.
        /// </summary>
        public static string KnowledgebaseText {
            get {
                return ResourceManager.GetString("KnowledgebaseText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to https://www.galdenia.example/knowledgebase.
        /// </summary>
        public static string KnowledgebaseURL {
            get {
                return ResourceManager.GetString("KnowledgebaseURL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Known Problems and Solutions.
        /// </summary>
        public static string KpsCmdText {
            get {
                return ResourceManager.GetString("KpsCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to https://www.galdenia.example/docs/known-problems.
        /// </summary>
        public static string KpsURL {
            get {
                return ResourceManager.GetString("KpsURL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Main Menu.
        /// </summary>
        public static string MainMenuText {
            get {
                return ResourceManager.GetString("MainMenuText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Make Writable.
        /// </summary>
        public static string MakeWritable {
            get {
                return ResourceManager.GetString("MakeWritable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Modified Files.
        /// </summary>
        public static string ModifiedFilesTitleText {
            get {
                return ResourceManager.GetString("ModifiedFilesTitleText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to https://www.galdenia.example/news.
        /// </summary>
        public static string NewsAndNotesURL {
            get {
                return ResourceManager.GetString("NewsAndNotesURL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Opening {0}....
        /// </summary>
        public static string OpeningFile {
            get {
                return ResourceManager.GetString("OpeningFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Order Samples.
        /// </summary>
        public static string OrderText {
            get {
                return ResourceManager.GetString("OrderText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to https://www.galdenia.example/order.
        /// </summary>
        public static string OrderURL {
            get {
                return ResourceManager.GetString("OrderURL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap PanCursorImage {
            get {
                object obj = ResourceManager.GetObject("PanCursorImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Peripheral Driver Library.
        /// </summary>
        public static string PdlCmdText {
            get {
                return ResourceManager.GetString("PdlCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to https://www.galdenia.example/programmer.
        /// </summary>
        public static string PrivoNoProgrammerURL {
            get {
                return ResourceManager.GetString("PrivoNoProgrammerURL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} Files.
        /// </summary>
        public static string ProductFilesFormatString {
            get {
                return ResourceManager.GetString("ProductFilesFormatString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &amp;Quick Start Guide.
        /// </summary>
        public static string QuickStartGuideCmdText {
            get {
                return ResourceManager.GetString("QuickStartGuideCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  [read only].
        /// </summary>
        public static string ReadOnly {
            get {
                return ResourceManager.GetString("ReadOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reload Modified Files.
        /// </summary>
        public static string RelaodModifiedFilesTitleText {
            get {
                return ResourceManager.GetString("RelaodModifiedFilesTitleText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reload Files.
        /// </summary>
        public static string RelaodUnodifiedFilesTitleText {
            get {
                return ResourceManager.GetString("RelaodUnodifiedFilesTitleText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &amp;Release Notes.
        /// </summary>
        public static string ReleaseNotesCmdText {
            get {
                return ResourceManager.GetString("ReleaseNotesCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to These files were changed outside {0} and also have unsaved c....
        /// </summary>
        public static string ReloadModifiedFilesText {
            get {
                return ResourceManager.GetString("ReloadModifiedFilesText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to These files were changed outside {0}. Select the files to re....
        /// </summary>
        public static string ReloadUnmodifiedFilesText {
            get {
                return ResourceManager.GetString("ReloadUnmodifiedFilesText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rename Folder.
        /// </summary>
        public static string RenameDir {
            get {
                return ResourceManager.GetString("RenameDir", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rename File.
        /// </summary>
        public static string RenameFile {
            get {
                return ResourceManager.GetString("RenameFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Restricted File.
        /// </summary>
        public static string RestrictedFile {
            get {
                return ResourceManager.GetString("RestrictedFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save {0} &amp;As....
        /// </summary>
        public static string SaveAsFileFmt {
            get {
                return ResourceManager.GetString("SaveAsFileFmt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &amp;Save {0}.
        /// </summary>
        public static string SaveFileFmt {
            get {
                return ResourceManager.GetString("SaveFileFmt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The action "{0}" is not supported by the source control plug....
        /// </summary>
        public static string SCCActionUnsupported {
            get {
                return ResourceManager.GetString("SCCActionUnsupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Loads the source control plugins of {0}..
        /// </summary>
        public static string SCCManagerDescStringFormat {
            get {
                return ResourceManager.GetString("SCCManagerDescStringFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Source Control Manager.
        /// </summary>
        public static string SCCManagerName {
            get {
                return ResourceManager.GetString("SCCManagerName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Source Control.
        /// </summary>
        public static string SCCSettings {
            get {
                return ResourceManager.GetString("SCCSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Selection.
        /// </summary>
        public static string Selection {
            get {
                return ResourceManager.GetString("Selection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Keyboard &amp;Shortcuts.
        /// </summary>
        public static string ShortCutsCmdText {
            get {
                return ResourceManager.GetString("ShortCutsCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to System Reference Guide.
        /// </summary>
        public static string SrgCmdText {
            get {
                return ResourceManager.GetString("SrgCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap stop_find {
            get {
                object obj = ResourceManager.GetObject("stop_find", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Support.
        /// </summary>
        public static string SupportText {
            get {
                return ResourceManager.GetString("SupportText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Technical Reference Guide.
        /// </summary>
        public static string TargCmdText {
            get {
                return ResourceManager.GetString("TargCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &amp;Topics.
        /// </summary>
        public static string TopicsCmdText {
            get {
                return ResourceManager.GetString("TopicsCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Training.
        /// </summary>
        public static string TrainingText {
            get {
                return ResourceManager.GetString("TrainingText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to https://www.galdenia.example/training.
        /// </summary>
        public static string TrainingURL {
            get {
                return ResourceManager.GetString("TrainingURL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Technical Reference Manual Data.
        /// </summary>
        public static string TrmDataCmdText {
            get {
                return ResourceManager.GetString("TrmDataCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to https://www.galdenia.example/docs/trm.
        /// </summary>
        public static string TrmDataURL {
            get {
                return ResourceManager.GetString("TrmDataURL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to UDB Editor Guide.
        /// </summary>
        public static string UdbugCmdText {
            get {
                return ResourceManager.GetString("UdbugCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Check for &amp;Updates.
        /// </summary>
        public static string UpdateManagerText {
            get {
                return ResourceManager.GetString("UpdateManagerText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The user declined permission to write the file..
        /// </summary>
        public static string UserDeclinedPermission {
            get {
                return ResourceManager.GetString("UserDeclinedPermission", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User Guide.
        /// </summary>
        public static string UserGuideCmdName {
            get {
                return ResourceManager.GetString("UserGuideCmdName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User Guide Chinese.
        /// </summary>
        public static string UserGuideZHCmdName {
            get {
                return ResourceManager.GetString("UserGuideZHCmdName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User Guide (Chinese).
        /// </summary>
        public static string UserGuideZHCmdText {
            get {
                return ResourceManager.GetString("UserGuideZHCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View My Support Cases.
        /// </summary>
        public static string ViewCasesCmdText {
            get {
                return ResourceManager.GetString("ViewCasesCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View my support cases.
        /// </summary>
        public static string ViewCasesText {
            get {
                return ResourceManager.GetString("ViewCasesText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to https://www.galdenia.example/support/cases.
        /// </summary>
        public static string ViewCasesURL {
            get {
                return ResourceManager.GetString("ViewCasesURL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ViewImages {
            get {
                object obj = ResourceManager.GetObject("ViewImages", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Warning.
        /// </summary>
        public static string warning {
            get {
                return ResourceManager.GetString("warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Warp Verilog Reference Guide.
        /// </summary>
        public static string WvrgCmdText {
            get {
                return ResourceManager.GetString("WvrgCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom.
        /// </summary>
        public static string ZoomCmdText {
            get {
                return ResourceManager.GetString("ZoomCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ZoomImages {
            get {
                object obj = ResourceManager.GetObject("ZoomImages", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom &amp;In.
        /// </summary>
        public static string ZoomInCmdText {
            get {
                return ResourceManager.GetString("ZoomInCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ZoomInCursorImage {
            get {
                object obj = ResourceManager.GetObject("ZoomInCursorImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom &amp;Out.
        /// </summary>
        public static string ZoomOutCmdText {
            get {
                return ResourceManager.GetString("ZoomOutCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom to &amp;Page.
        /// </summary>
        public static string ZoomToPageCmdText {
            get {
                return ResourceManager.GetString("ZoomToPageCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom to Page.
        /// </summary>
        public static string ZoomToPageText {
            get {
                return ResourceManager.GetString("ZoomToPageText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom to &amp;Selection.
        /// </summary>
        public static string ZoomToSelectionCmdText {
            get {
                return ResourceManager.GetString("ZoomToSelectionCmdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom to Selection.
        /// </summary>
        public static string ZoomToSelectionText {
            get {
                return ResourceManager.GetString("ZoomToSelectionText", resourceCulture);
            }
        }
    }
}
