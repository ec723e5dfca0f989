namespace NorleNo.Common.Transport.PPDeviceIO {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class cyppioresource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal cyppioresource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("NorleNo.Common.Transport.PPDeviceIO.cyppioresource", typeof(cyppioresource).Assembly);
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
        
        internal static string PluginCompany {
            get {
                return ResourceManager.GetString("PluginCompany", resourceCulture);
            }
        }
        
        internal static string PluginDesc {
            get {
                return ResourceManager.GetString("PluginDesc", resourceCulture);
            }
        }
        
        internal static string PluginName {
            get {
                return ResourceManager.GetString("PluginName", resourceCulture);
            }
        }
        
        internal static string ProgrammerErrorException {
            get {
                return ResourceManager.GetString("ProgrammerErrorException", resourceCulture);
            }
        }
        
        internal static string ProgrammerErrorExternal {
            get {
                return ResourceManager.GetString("ProgrammerErrorExternal", resourceCulture);
            }
        }
        
        internal static string ProgrammerErrorStart {
            get {
                return ResourceManager.GetString("ProgrammerErrorStart", resourceCulture);
            }
        }
        
        internal static string ProgrammerName {
            get {
                return ResourceManager.GetString("ProgrammerName", resourceCulture);
            }
        }
        
        internal static string ProgrammerStatusAborted {
            get {
                return ResourceManager.GetString("ProgrammerStatusAborted", resourceCulture);
            }
        }
        
        internal static string ProgrammerStatusFinished {
            get {
                return ResourceManager.GetString("ProgrammerStatusFinished", resourceCulture);
            }
        }
    }
}
