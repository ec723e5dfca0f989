namespace NorleNo.Common.Debugger {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal resource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("NorleNo.Common.Debugger.resource", typeof(resource).Assembly);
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
        
        internal static string HardwareMemoryDesc {
            get {
                return ResourceManager.GetString("HardwareMemoryDesc", resourceCulture);
            }
        }
        
        internal static string HardwareMemoryTitle {
            get {
                return ResourceManager.GetString("HardwareMemoryTitle", resourceCulture);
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
        
        internal static string TargetAcquired {
            get {
                return ResourceManager.GetString("TargetAcquired", resourceCulture);
            }
        }
        
        internal static string TargetErrorAddress {
            get {
                return ResourceManager.GetString("TargetErrorAddress", resourceCulture);
            }
        }
        
        internal static string TargetGaldeniaId {
            get {
                return ResourceManager.GetString("TargetGaldeniaId", resourceCulture);
            }
        }
        
        internal static string TargetRevision {
            get {
                return ResourceManager.GetString("TargetRevision", resourceCulture);
            }
        }
        
        internal static string TargetSiliconId {
            get {
                return ResourceManager.GetString("TargetSiliconId", resourceCulture);
            }
        }
        
        internal static string TargetUnacquired {
            get {
                return ResourceManager.GetString("TargetUnacquired", resourceCulture);
            }
        }
    }
}
