namespace NorleNo.Gde {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class gde {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal gde() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("NorleNo.Gde.gde", typeof(gde).Assembly);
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
        
        internal static string CannotCreateClosedShape {
            get {
                return ResourceManager.GetString("CannotCreateClosedShape", resourceCulture);
            }
        }

        internal static string CannotDeleteBuiltinParamOrCatRow {
            get {
                return ResourceManager.GetString("CannotDeleteBuiltinParamOrCatRow", resourceCulture);
            }
        }

        internal static string CannotInsertPicture {
            get {
                return ResourceManager.GetString("CannotInsertPicture", resourceCulture);
            }
        }

        internal static string CannotLaunchPDFReader {
            get {
                return ResourceManager.GetString("CannotLaunchPDFReader", resourceCulture);
            }
        }

        internal static string CannotLoadDocument {
            get {
                return ResourceManager.GetString("CannotLoadDocument", resourceCulture);
            }
        }

        internal static string ConfirmComponentDrop {
            get {
                return ResourceManager.GetString("ConfirmComponentDrop", resourceCulture);
            }
        }

        internal static string ConfirmDeleteRow {
            get {
                return ResourceManager.GetString("ConfirmDeleteRow", resourceCulture);
            }
        }

        internal static string DocNotAvailable {
            get {
                return ResourceManager.GetString("DocNotAvailable", resourceCulture);
            }
        }

        internal static string GenerateSymbolSaveDialog {
            get {
                return ResourceManager.GetString("GenerateSymbolSaveDialog", resourceCulture);
            }
        }

        internal static string IncorrectSymbolHierarchy {
            get {
                return ResourceManager.GetString("IncorrectSymbolHierarchy", resourceCulture);
            }
        }

        internal static string InvalidFontSize {
            get {
                return ResourceManager.GetString("InvalidFontSize", resourceCulture);
            }
        }

        internal static string InvalidParameterName {
            get {
                return ResourceManager.GetString("InvalidParameterName", resourceCulture);
            }
        }

        internal static string InvalidPath {
            get {
                return ResourceManager.GetString("InvalidPath", resourceCulture);
            }
        }

        internal static string NoSearchResult {
            get {
                return ResourceManager.GetString("NoSearchResult", resourceCulture);
            }
        }

        internal static string NotImplemented {
            get {
                return ResourceManager.GetString("NotImplemented", resourceCulture);
            }
        }

        internal static string SaveFailed {
            get {
                return ResourceManager.GetString("SaveFailed", resourceCulture);
            }
        }

        internal static string SchematicCannotBeLoaded {
            get {
                return ResourceManager.GetString("SchematicCannotBeLoaded", resourceCulture);
            }
        }

        internal static string SchematicMissingFontFamily {
            get {
                return ResourceManager.GetString("SchematicMissingFontFamily", resourceCulture);
            }
        }

        internal static string SchematicNotOpen {
            get {
                return ResourceManager.GetString("SchematicNotOpen", resourceCulture);
            }
        }

        internal static string TunerCannotBeLoaded {
            get {
                return ResourceManager.GetString("TunerCannotBeLoaded", resourceCulture);
            }
        }

        internal static string TunerStillRunning {
            get {
                return ResourceManager.GetString("TunerStillRunning", resourceCulture);
            }
        }

        internal static string UnableToSaveInstalledFile {
            get {
                return ResourceManager.GetString("UnableToSaveInstalledFile", resourceCulture);
            }
        }

        internal static string UnableToSaveLockedFile {
            get {
                return ResourceManager.GetString("UnableToSaveLockedFile", resourceCulture);
            }
        }

        internal static string UnableToSaveReadOnlyFile {
            get {
                return ResourceManager.GetString("UnableToSaveReadOnlyFile", resourceCulture);
            }
        }
    }
}
