namespace NorleNo.Common.Debugger.GDB {
    
    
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("NorleNo.Common.Debugger.GDB.resource", typeof(resource).Assembly);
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
        
        internal static string BackendTargetLost {
            get {
                return ResourceManager.GetString("BackendTargetLost", resourceCulture);
            }
        }
        
        internal static string GdbLimitedDebugInfo {
            get {
                return ResourceManager.GetString("GdbLimitedDebugInfo", resourceCulture);
            }
        }
        
        internal static string IssChannelName {
            get {
                return ResourceManager.GetString("IssChannelName", resourceCulture);
            }
        }
        
        internal static string IssChannelStatus {
            get {
                return ResourceManager.GetString("IssChannelStatus", resourceCulture);
            }
        }
        
        internal static string MiErrorMessage {
            get {
                return ResourceManager.GetString("MiErrorMessage", resourceCulture);
            }
        }
        
        internal static string MiInitTimeout {
            get {
                return ResourceManager.GetString("MiInitTimeout", resourceCulture);
            }
        }
        
        internal static string MiInvalidState {
            get {
                return ResourceManager.GetString("MiInvalidState", resourceCulture);
            }
        }
        
        internal static string MiInvalidWhileRunning {
            get {
                return ResourceManager.GetString("MiInvalidWhileRunning", resourceCulture);
            }
        }
        
        internal static string MiNoRegisterNamesDefined {
            get {
                return ResourceManager.GetString("MiNoRegisterNamesDefined", resourceCulture);
            }
        }
        
        internal static string MiProgramExitMessage {
            get {
                return ResourceManager.GetString("MiProgramExitMessage", resourceCulture);
            }
        }
        
        internal static string MiResponseBadType {
            get {
                return ResourceManager.GetString("MiResponseBadType", resourceCulture);
            }
        }
        
        internal static string MiResponseBadValue {
            get {
                return ResourceManager.GetString("MiResponseBadValue", resourceCulture);
            }
        }
        
        internal static string MiResponseCatchAll {
            get {
                return ResourceManager.GetString("MiResponseCatchAll", resourceCulture);
            }
        }
        
        internal static string MiResponseExpectedValue {
            get {
                return ResourceManager.GetString("MiResponseExpectedValue", resourceCulture);
            }
        }
        
        internal static string MiResponseInvalidName {
            get {
                return ResourceManager.GetString("MiResponseInvalidName", resourceCulture);
            }
        }
        
        internal static string MiResponseMemorySizeMismatch {
            get {
                return ResourceManager.GetString("MiResponseMemorySizeMismatch", resourceCulture);
            }
        }
        
        internal static string MiResponseMissingClosingBracker {
            get {
                return ResourceManager.GetString("MiResponseMissingClosingBracker", resourceCulture);
            }
        }
        
        internal static string MiResponseNoEqual {
            get {
                return ResourceManager.GetString("MiResponseNoEqual", resourceCulture);
            }
        }
        
        internal static string MiResponseTrailingBackslashInString {
            get {
                return ResourceManager.GetString("MiResponseTrailingBackslashInString", resourceCulture);
            }
        }
        
        internal static string MiResponseUnknownResultRecordType {
            get {
                return ResourceManager.GetString("MiResponseUnknownResultRecordType", resourceCulture);
            }
        }
        
        internal static string MiResponseUnterminatedValue {
            get {
                return ResourceManager.GetString("MiResponseUnterminatedValue", resourceCulture);
            }
        }
        
        internal static string TargetDisconnected {
            get {
                return ResourceManager.GetString("TargetDisconnected", resourceCulture);
            }
        }
    }
}
